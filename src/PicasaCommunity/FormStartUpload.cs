/*
 * Modal dialog that lets the user pick one of their albums or name a new one, and returns the
 * album to upload into. SelectAlbum fills the list from the session's current user and then shows
 * the dialog. The OK handler either creates the named album or takes the selected one, and only
 * after that sets DialogResult, which closes the dialog. Cancel closes it with no album.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Obvivia.Interfaces.MediaExchange;

namespace Obvivia.PicasaCommunity
{
	/// <summary>
	/// Asks which album the photos go to: one of the user's, or a new one.
	/// </summary>
	public class FormStartUpload : Form
	{
		private PicasaUser objUser;
		private PicasaAlbum objAlbum;

		private RadioButton radioExisting = new RadioButton();
		private ListBox listAlbums = new ListBox();
		private RadioButton radioNew = new RadioButton();
		private TextBox textNewName = new TextBox();
		private Button buttonOK = new Button();
		private Button buttonCancel = new Button();

		public FormStartUpload()
		{
			Text = "Share at Picasa";
			Icon = PicasaController.AppIcon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(320, 300);

			radioExisting.Name = "radioExisting";
			radioExisting.Text = "Into the album";
			radioExisting.SetBounds(12, 12, 296, 20);
			listAlbums.Name = "listAlbums";
			listAlbums.SetBounds(28, 36, 280, 160);
			// Picking a list entry or typing a name checks the matching radio button, so the OK
			// handler follows whichever control the user touched last.
			listAlbums.SelectedIndexChanged += delegate { radioExisting.Checked = true; };
			radioNew.Name = "radioNew";
			radioNew.Text = "Into a new album named";
			radioNew.SetBounds(12, 204, 296, 20);
			textNewName.Name = "textNewName";
			textNewName.SetBounds(28, 228, 280, 20);
			textNewName.TextChanged += delegate { radioNew.Checked = true; };
			buttonOK.Name = "buttonOK";
			buttonOK.Text = "Upload";
			buttonOK.SetBounds(146, 264, 75, 24);
			// The OK button has no DialogResult of its own, so the dialog stays open until the
			// handler sets one.
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Text = "Cancel";
			buttonCancel.SetBounds(233, 264, 75, 24);
			// Cancel, Esc and the close box all give a result other than OK, so SelectAlbum
			// returns null.
			buttonCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { radioExisting, listAlbums, radioNew, textNewName, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		// Entry point: returns the chosen album, or null on Cancel.
		public PicasaAlbum SelectAlbum(PicasaController Connector)
		{
			objUser = Connector.Session.CurrentUser;
			// Each provider from GetAlbums is cast to PicasaAlbum; a provider of any other type
			// would throw here.
			foreach (PicasaPhotoProvider album in objUser.GetAlbums())
			{
				listAlbums.Items.Add(new AlbumChoice((PicasaAlbum)album));
			}
			if (listAlbums.Items.Count > 0)
			{
				listAlbums.SelectedIndex = 0;
			}
			else
			{
				// With no albums to choose from, a new album is the only option, so that button
				// starts checked.
				radioNew.Checked = true;
			}
			return (ShowDialog() == DialogResult.OK) ? objAlbum : null;
		}

		// The user has chosen; an empty new name keeps the dialog open.
		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				if (radioNew.Checked)
				{
					if (textNewName.Text.Trim().Length == 0)
					{
						MessageBox.Show(this, "Please give the new album a name.", Text);
						return;
					}
					// The album is created on the service as soon as OK is pressed, before any
					// upload. If creation fails, the error is shown and the dialog stays open.
					objAlbum = objUser.CreateAlbum(textNewName.Text.Trim());
				}
				else if (listAlbums.SelectedItem != null)
				{
					objAlbum = ((AlbumChoice)listAlbums.SelectedItem).Album;
				}
				else
				{
					// With neither option usable, the dialog simply stays open.
					return;
				}
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MediaErrorLog.Show(ex);
			}
		}

		// An album as the list box shows it.
		private class AlbumChoice
		{
			public readonly PicasaAlbum Album;

			public AlbumChoice(PicasaAlbum Target)
			{
				Album = Target;
			}

			public override string ToString()
			{
				// ListBox shows each entry through ToString, so this gives the text in the list.
				return Album.Name;
			}
		}
	}
}
