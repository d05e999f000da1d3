using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Obvivia.Interfaces.MediaExchange;
using Obvivia.ConnectorCommon;

namespace Obvivia.PicasaCommunity
{
	public class FormBrowse : Form
	{
		private PicasaUser objUser;
		private PicasaController controller;
		private PicasaSession session;


		// Every time we find one or more images, we're going to store it here.
		private List<MediaStream> lstPhotos = new List<MediaStream>();

		//                            PRIVATE MEMBERS
		// The PhotoPage holds the photos of an album: one albumn may contain many
		// pages of photos. This class lets us get the photos in chunks only when we need
		// them.
		private class PhotoPage
		{
			/// <summary>
			/// Page is zero-based here, and -1 marks an album read in one call without paging.
			/// PhotoPerPage is ignored in that case.
			/// </summary>
			public PhotoPage(PicasaPhotoProvider Provider, int Page, int PhotoPerPage)
			{
				// Keep a reference to the provider and parameters for when we load the
				// photos.
				objProvider = Provider;
				nPage = Page;
				nPhotos = PhotoPerPage;
			}

			/// <summary>
			/// Loads on first call only and then returns the cached array, so each page goes to the
			/// provider once while this PhotoPage lives.
			/// </summary>
			public PicasaPhoto[] GetPhotos()
			{
				if (lstPhotos == null)
				{ // They're not loaded. Load 'em.
					// A negative page means the provider takes no paging arguments and returns the
					// whole album.
					if (nPage < 0)
					{
						lstPhotos = objProvider.GetPhotos();
					}
					else
					{
						// The provider's pages start at 1, so stored page 0 is requested as page
						// 1.
						lstPhotos = objProvider.GetPhotos(nPage + 1, nPhotos);
					}
				}

				// Send 'em on back.
				return lstPhotos;
			}

			// MEMBERS
			private PicasaPhotoProvider objProvider;
			private PicasaPhoto[] lstPhotos;
			private int nPage;
			private int nPhotos;
		}
		/// <summary>
		/// Holds one PhotoPage per navigator page, in the same order, so the navigator's
		/// SelectedPage indexes straight into it.
		/// </summary>
		private List<PhotoPage> lstPages = new List<PhotoPage>();
		/// <summary>
		/// Page size used when the album supports paged access.
		/// </summary>
		private int nPhotoPerPage = 100;
		
		// Display states....
		private enum DisplayState
		{ // Any change in these values means the paint routine has to change,
			// the 'SetEnable' routine must change and so must the click event of
			// the bottom-right button.
			Lists,	// We're showing the lists.
			Image,	// We're showing the image.
		}
		private DisplayState nState = DisplayState.Lists;

		// The user we're dealing with.
		private PicasaSetProvider objCurrentUser = null;

		// The albums the user has.
		private PicasaPhotoProvider[] objCurrentAlbums = null;

		// The currently selected album.
		private PicasaPhotoProvider objCurrentAlbum = null;

		// The currently displayed image.
		private Bitmap bmpImage = null;

		// The details of the displayed image.
		private PicasaPhoto objCurrentPhoto = null;

		public FormBrowse()
		{
			InitializeComponent();

			// Set the app's icon.
			this.Icon = PicasaController.AppIcon;

			// We don't show the image panel yet.
			panelImage.Visible = false;

			// Set the layout to what it should be.
			DoResize();
		}

		// Paint-related stuff.
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// In image mode the panel covers the album and photo lists, so only its outline is
			// drawn.
			if (nState == DisplayState.Lists)
			{ // Need to draw in the list 'panels'.

				// Draw in the user's lists.
				Outline(e.Graphics, Bounding(dlistPhotos, pageNavigator1), Pens.Gainsboro);
				Outline(e.Graphics, Bounding(dlistAlbums), Pens.Gainsboro);

				// Draw little lines between the albums and the photos (so it looks
				// like it's all one huge window).
				e.Graphics.DrawLine(Pens.Gainsboro, dlistPhotos.Left, dlistPhotos.Bottom,
					dlistPhotos.Right, dlistPhotos.Bottom);
			}
			else
			{ // Draw in the image panel.
				Outline(e.Graphics, Bounding(panelImage), Pens.Gainsboro);
			}

			// Draw in the friends panel.
			Outline(e.Graphics, Bounding(dlistFriends), Pens.Gainsboro);
		}

		// Figure out what area the given controls actually take up.
		private Rectangle Bounding(params Control[] Targets)
		{
			// Starts empty, so the first control is taken as it is. A union with an empty
			// rectangle at the origin would stretch the bounds out to 0,0.
			Rectangle rectBounds = Rectangle.Empty;	// Bounding rectangle we're building.

			foreach (Control ctrl in Targets)
			{ // Find this rectangle.
				Rectangle rectMe = new Rectangle(ctrl.Location, ctrl.Size);

				if (rectBounds.IsEmpty)
				{ // Found it.
					rectBounds = rectMe;
				}
				else
				{ // Need to add the existing rectangle to it.
					rectBounds = Rectangle.Union(rectBounds, rectMe);
				}
			}
			return rectBounds;	// Return what we've found.
		}

		// Draw a rectangle outline around the given rectangle.
		private void Outline(Graphics g, Rectangle Bounds, Pen TargetPen)
		{
			// Add a pixel all around us.
			Bounds.Inflate(1, 1);
			g.DrawRectangle(TargetPen, Bounds);
		}
		//                            END Paint-related stuff.

		// The window has changed size. Sort it out.
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// Figure out what we have to do with the controls.
			this.DoResize();
		}
		// Set the controls to the position the should be in.
		private void DoResize()
		{
			try
			{ // Set up the layout.
			
				// The padding around the edges.
				const int nPadding = 8;
				// Our usable rectangle in the client area.
				Rectangle rectClient = this.ClientRectangle;

				// The control panel area.
				buttonCancel.Location = new Point(rectClient.Right - nPadding - buttonCancel.Width,
					rectClient.Bottom - nPadding - buttonCancel.Height);
				// Buttons are laid out right to left from Cancel, each spaced nPadding from the
				// next.
				buttonSelect.Location = new Point(buttonCancel.Left - nPadding - buttonSelect.Width,
					buttonCancel.Top);
				buttonAll.Location = new Point(buttonSelect.Left - nPadding - buttonAll.Width,
					buttonCancel.Top);

				// Let's take off the button area.
				rectClient.Height -= buttonCancel.Height + (nPadding * 3);

				// Now, position the user list direct height.
				dlistFriends.Height = rectClient.Height - dlistFriends.Top;

				// The right-hand side of the albums list is dictated by
				// how much room is left over to the right.
				dlistAlbums.Width = rectClient.Width - dlistAlbums.Left - 16;

				// The photo area exactly covers the width of the albums list.
				dlistPhotos.Width = dlistAlbums.Width;
				// Leaves room for the navigator, which sits one pixel below the photo list.
				dlistPhotos.Height = rectClient.Height - dlistPhotos.Top - pageNavigator1.Height - 1;
				pageNavigator1.Location = new Point(dlistPhotos.Left, dlistPhotos.Bottom + 1);
				pageNavigator1.Width = dlistPhotos.Width;

				// Position the image panel over the top of the album/photo list.
				panelImage.Location = dlistAlbums.Location;
				// The image panel spans from the top of the albums list to the bottom of the
				// navigator, covering both lists.
				panelImage.Size = new Size(dlistAlbums.Width, pageNavigator1.Bottom - dlistAlbums.Top);
				panelImage.Invalidate();

				// Make sure we paint it.
				this.Invalidate();
			}
			catch (System.Exception ex)
			{
				// Errors during layout are only logged, because resizing happens often and should
				// not pop up messages.
				MediaErrorLog.Log(ex);
			}
		}


		// Entry point into this form. Show the photo list and return the list of
		// selected connectors. May return null.
		public MediaStream[] ShowPhotos(PicasaController Connector)
		{
			MediaStream[] retv;
			try
			{ // Fill up the user list with the favorites value.
				controller = Connector;
				session = controller.Session;
				objUser = session.CurrentUser;

				// Need to put ourselves at the top, then sort the list.
				PicasaUserItem dliSelf = new PicasaUserItem(objUser);
				dlistFriends.AddItem(dliSelf);
				List<PicasaSetProvider> lstSorted = new List<PicasaSetProvider>(objUser.GetFriends());
				lstSorted.Sort(new PicasaUserCompare());

				foreach (PicasaSetProvider fav in lstSorted)
				{ // Add it to the list.
					dlistFriends.AddItem(new PicasaUserItem(fav));
				}

				// Select ourselves to start.
				dlistFriends.SelectedItem = dliSelf;

				// Set up the enable.
				SetEnable();

				// Now, wait until the guy's done.
				if (ShowDialog() == DialogResult.Cancel)
				{ // We're cancelling. Do nuthin'
					retv = null;
				}
				else
				{ // We've got connectors. Return our array of them.
					retv = lstPhotos.ToArray();
				}
			}
			catch (Exception ex)
			{
				MediaErrorLog.Show(ex);
				retv = null;
			}

			// Send them on back.
			return retv;
		}
		// Set the current user.
		private PicasaSetProvider CurrentUser
		{
			get { return objCurrentUser; }
			set
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;
					
					// The album is cleared before the user is dropped, so photos, pages and the
					// navigator are reset along with the album list.
					if (objCurrentUser != null)
					{ // Clear up.
						CurrentAlbum = null;
						dlistAlbums.ClearItems();
						objCurrentUser = null;
						objCurrentAlbums = null;
					}

					// Set our new user.
					objCurrentUser = value;

					if (objCurrentUser != null)
					{
						// Get the albums.
						objCurrentAlbums = CurrentUser.GetAlbums();
						// Add each of these albums to the list.
						foreach (PicasaPhotoProvider album in objCurrentAlbums)
						{ // Add this album.
							dlistAlbums.AddItem(new PicasaPhotProviderItem(album));
						}
					}

					// Update our display.
					SetEnable();
				}
				catch (Exception ex)
				{
					MediaErrorLog.Show(ex);
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}
		// Set the current album.
		private PicasaPhotoProvider CurrentAlbum
		{
			get { return objCurrentAlbum; }
			set
			{
				try
				{
					// Everything tied to the old album is reset before the new one is stored, so a
					// null value leaves an empty photo area.
					if (objCurrentAlbum != null)
					{ // Clear up.
						dlistPhotos.ClearItems();
						objCurrentAlbum = null;
						labelShowing.Text = "Nothing selected";

						// Must be emptied before LoadPages runs, because LoadPages adds to the
						// list.
						lstPages.Clear();
						pageNavigator1.PageCount = 0;
					}

					objCurrentAlbum = value;

					if (objCurrentAlbum != null)
					{
						labelShowing.Text = string.Format("Showing the photoset '{0}'", objCurrentAlbum.Name);
						LoadPages();
					}

					SetEnable();
				}
				catch (Exception ex)
				{
					MediaErrorLog.Show(ex);
				}
			}
		}
		// Go to the current page.
		private void ShowCurrentPage()
		{
			try
			{ // Go get 'em.
				Cursor.Current = Cursors.WaitCursor;

				// Clear the display.
				dlistPhotos.ClearItems();
				// If the count is zero, we have no photos.
				if (lstPages.Count == 0) return;

				// Get the selected page.
				int nPage = pageNavigator1.SelectedPage;
				foreach (PicasaPhoto photo in lstPages[nPage].GetPhotos())
				{ // Add it to our display.
					dlistPhotos.AddItem(new PicasaPhotoItem(photo));
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		// Load the pages again.
		private void LoadPages()
		{
			try
			{ // Go load 'em.
				Cursor.Current = Cursors.WaitCursor;

				int nPhotos = objCurrentAlbum.PhotoCount;

				// Set the page navigation.
				pageNavigator1.ImageCount = nPhotos;

				// Without paged access there is always exactly one page, even for an empty album.
				if (!objCurrentAlbum.SupportsPagedAccess)
				{ // We just have the one page. Set that and leave.
					lstPages.Add(new PhotoPage(objCurrentAlbum, -1, 0));
				}
				else
				{ // We have to set each page in turn.
					int nPage = 0;
					// Gives the ceiling of photos / page size. For example, 250 photos make pages
					// 0, 1 and 2 holding 100, 100 and 50. With zero photos no page is added and
					// the count stays 0.
					while (nPhotos > 0)
					{ // Add in another page.
						lstPages.Add(new PhotoPage(objCurrentAlbum, nPage, nPhotoPerPage));
						// Set up for the next page.
						nPage++;
						nPhotos -= nPhotoPerPage;
					}
				}

				// Set the page count.
				pageNavigator1.PageCount = lstPages.Count;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		// The page changed.
		private void pageNavigator1_PageChanged(object sender, EventArgs e)
		{
			// Go show the current page.
			ShowCurrentPage();
		}
		// Open up the image selection.
		private bool OpenImage()
		{
			try
			{ // Make sure the user has something selected.
				PicasaPhotoItem ppi = (PicasaPhotoItem)dlistPhotos.SelectedItem;
				// With nothing selected, or no image returned, the state stays Lists and nothing
				// is shown.
				if (ppi == null) return false;

				Cursor.Current = Cursors.WaitCursor;

				// Now, get the particular photo of the item.
				objCurrentPhoto = ppi.Photo;

				// Load up that image.
				bmpImage = objCurrentPhoto.GetImage();
				if (bmpImage == null) return false;

				// If we've got this far, we can show the image.
				nState = DisplayState.Image;
				SetEnable();
				return true;
			}
			catch (Exception ex)
			{
				MediaErrorLog.Show(ex);
				return false;
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		// Close up the image viewing.
		private void CloseImage()
		{
			// Dispose of the memory.
			objCurrentPhoto = null;
			// The bitmap is released before returning to the lists, because only the image panel
			// paints it.
			bmpImage = GCSupport.SafeDispose(bmpImage);


			nState = DisplayState.Lists;
			SetEnable();
		}
		// Set what can and cannot be seen.
		private void SetEnable()
		{
			// In image mode the select buttons are hidden, so no selection can be taken while
			// previewing.
			if (nState == DisplayState.Lists)
			{ // Everything is enabled like normal.
				panelImage.Visible = false;
				buttonCancel.Text = "Close";

				buttonAll.Visible = true;
				buttonSelect.Visible = true;
				buttonSelect.Enabled = dlistPhotos.SelectedItems.Length > 0;
				buttonAll.Enabled = dlistPhotos.AllItems.Length > 0;

				// Labelling stuff.
				if (objCurrentUser == null)
				{ // We don't show any sets.
					labelAlbums.Text = "Not showing any photo sets";
				}
				else
				{ // Show the actual user we're going against.
					labelAlbums.Text = "Photo sets for " + objCurrentUser.Name;
				}
				if (objCurrentAlbum == null)
				{ // Not showing any photos.
					labelShowing.Text = "Not showing any photos";
				}
				else
				{ // Show the actual photoset.
					labelShowing.Text = "Photos in " + objCurrentAlbum.Name;
				}
			}
			else
			{ // Showing the image
				panelImage.Visible = true;
				buttonCancel.Text = "Hide photo";

				buttonAll.Visible = false;
				buttonSelect.Visible = false;
				labelAlbums.Text = "Showing photo (click 'Hide photo' when done).";
			}
			this.Invalidate();
		}
		// User wants to add the currently selected connector.
		private void buttonSelect_Click(object sender, EventArgs e)
		{
			try
			{ // Go through the selections.
				foreach (DisplayListItem di in dlistPhotos.SelectedItems)
				{ // Make sure it's what we *think* it is.
					if (di is PicasaPhotoItem)
					{ // It is. Add it.
						// Streams accumulate in lstPhotos. Setting DialogResult ends ShowDialog,
						// and ShowPhotos then returns them.
						lstPhotos.Add(((PicasaPhotoItem)di).Photo.CreateMediaStream());
					}
				}
				// Reached only if every stream was created. An exception leaves the dialog open,
				// with any streams made so far still in the list.
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{ // Error. Show it.
				MessageBox.Show(ex.Message);
			}
		}
		// User wants *all* photos in the album.
		private void buttonAll_Click(object sender, EventArgs e)
		{
			try
			{ // Go through all the items.
				foreach (DisplayListItem di in dlistPhotos.AllItems)
				{ // Make sure it's what we *think* it is.
					if (di is PicasaPhotoItem)
					{ // It is. Add it.
						lstPhotos.Add(((PicasaPhotoItem)di).Photo.CreateMediaStream());
					}
				}
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{ // Error. Show it.
				MessageBox.Show(ex.Message);
			}
		}

		// Change in our selection.
		private void dlistPhotos_SelectionChanged(object sender, EventArgs e)
		{
			SetEnable();
		}
		// User's double-clicked.
		private void dlistPhotos_DoubleClick(object sender, EventArgs e)
		{
			// Go view the image they've clicked on.
			OpenImage();
		}

		// Change in our album.
		private void dlistAlbums_SelectionChanged(object sender, EventArgs e)
		{
			CurrentAlbum = ((PicasaPhotProviderItem)dlistAlbums.SelectedItem).Album;
		}
		// Change in our user.
		private void dlistFriends_SelectionChanged(object sender, EventArgs e)
		{
			CurrentUser = ((PicasaUserItem)dlistFriends.SelectedItem).User;
		}
		// Paint request from the image panel.
		private void panelImage_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				Graphics g = e.Graphics;
				Rectangle rectMe = panelImage.ClientRectangle;
				Rectangle rectInner = Rectangle.Inflate(rectMe, -16, -16);	// Prettify it.

				// Draw the caption.
				if (!string.IsNullOrEmpty(objCurrentPhoto.Caption))
				{ // Find out how much height we take.
					// Measured at the inner width so the text wraps as it will when drawn.
					Size szFull = Size.Ceiling(g.MeasureString(objCurrentPhoto.Caption, panelImage.Font, rectInner.Width));

					// Make sure it's only one-quarter of the window.
					if (szFull.Height > rectInner.Height / 4)
					{ // Make sure it's no bigger than a 4th of the screen.
						szFull.Height = rectInner.Height / 4;
					}

					// Make up a drawing area.
					Rectangle rectCaption = new Rectangle(rectInner.Left,
						rectInner.Bottom - szFull.Height,
						rectInner.Width, szFull.Height);
					// Set up the drawing styles.
					using (StringFormat strFormat = new StringFormat(StringFormatFlags.LineLimit))
					{
						strFormat.Trimming = StringTrimming.EllipsisCharacter;
						strFormat.Alignment = StringAlignment.Center;
						// Draw it.
						g.DrawString(objCurrentPhoto.Caption, panelImage.Font, Brushes.DimGray, rectCaption, strFormat);
					}

					// Get rid of the space the caption took.
					rectInner.Height -= (szFull.Height + 8);
				}

				// Put padding around the picture.
				const int nPad = 8;
				Rectangle rectPad = Rectangle.Inflate(rectInner, -nPad, -nPad);

				// Calculate the picture rectangle.
				float fImgAspect = (float)bmpImage.Width / (float)bmpImage.Height;
				float fPadAspect = (float)rectPad.Width / (float)rectPad.Height;

				// Fits the image inside rectPad while keeping its aspect ratio, and centers it. For
				// example, an 800x400 image (aspect 2) in a 300x300 area gets a height of 300/2 =
				// 150, and Y moves down by (300-150)/2 = 75.
				if (fImgAspect > fPadAspect)
				{ // We have to calculate the top/bottom.
					// Get the adjusted height.
					int nVertical = (int)(rectPad.Width / fImgAspect);
					// Bump the Y position by 1/2.
					rectPad.Y += ((rectPad.Height - nVertical) / 2);
					// Use the adjusted height.
					rectPad.Height = nVertical;
				}
				else
				{ // We have to calculate the left/right.
					// Get the width.
					int nHorizontal = (int)(rectPad.Height * fImgAspect);
					// Just like way above ;)
					rectPad.X += ((rectPad.Width - nHorizontal) / 2);
					// The adjusted width.
					rectPad.Width = nHorizontal;
				}

				// At this point, rectPad is the imagesize we want.
				// Calculate the drop shadow border.
				rectInner = Rectangle.Inflate(rectPad, nPad, nPad);
				// The white fill, inflated by nPad, forms a matte around the picture before the
				// image is drawn over it.
				g.FillRectangle(Brushes.White, rectInner);

				// Slap on the image itself.
				g.DrawImage(bmpImage, rectPad);

				// Finally, draw a border.
				g.DrawRectangle(Pens.Silver, rectInner);
			}
			catch (Exception ex)
			{
				MediaErrorLog.Show(ex);
			}
		}
		// User wants to close this up.
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// This button has two roles. In image mode it hides the preview, and in list mode it
			// cancels the dialog.
			if (nState == DisplayState.Image)
			{ // We're showing the image. Close that up.
				CloseImage();
			}
			else
			{ // We're showing the initial lists. Cancel the whole
				// thing.
				this.DialogResult = DialogResult.Cancel;
			}
		}

		// User wants to go to the picassa site.
		private void picLogo_Click(object sender, EventArgs e)
		{
			// Go to the site.
			WebSupport.ShowPage("http://www.picasa.com");
		}


		// The .Net Gods' Initialization function.
		private IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				bmpImage = GCSupport.SafeDispose(bmpImage);
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBrowse));
			this.buttonSelect = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.buttonAll = new System.Windows.Forms.Button();
			this.labelShowing = new System.Windows.Forms.Label();
			this.labelAlbums = new System.Windows.Forms.Label();
			this.panelImage = new System.Windows.Forms.Panel();
			this.labelFriends = new System.Windows.Forms.Label();
			this.pageNavigator1 = new Obvivia.ConnectorCommon.PageNavigator();
			this.dlistFriends = new Obvivia.ConnectorCommon.DisplayList();
			this.dlistAlbums = new Obvivia.ConnectorCommon.DisplayList();
			this.dlistPhotos = new Obvivia.ConnectorCommon.DisplayList();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonSelect
			// 
			this.buttonSelect.Location = new System.Drawing.Point(433, 470);
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.Size = new System.Drawing.Size(125, 24);
			this.buttonSelect.TabIndex = 0;
			this.buttonSelect.Text = "Get selected";
			this.buttonSelect.UseVisualStyleBackColor = true;
			this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(581, 470);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(117, 24);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Close";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// picLogo
			// 
			this.picLogo.Image = ((System.Drawing.Image)(resources.GetObject("picLogo.Image")));
			this.picLogo.Location = new System.Drawing.Point(12, 13);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(190, 50);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.picLogo.TabIndex = 2;
			this.picLogo.TabStop = false;
			this.picLogo.Click += new System.EventHandler(this.picLogo_Click);
			// 
			// buttonAll
			// 
			this.buttonAll.Location = new System.Drawing.Point(309, 470);
			this.buttonAll.Name = "buttonAll";
			this.buttonAll.Size = new System.Drawing.Size(104, 24);
			this.buttonAll.TabIndex = 9;
			this.buttonAll.Text = "Get all";
			this.buttonAll.UseVisualStyleBackColor = true;
			this.buttonAll.Click += new System.EventHandler(this.buttonAll_Click);
			// 
			// labelShowing
			// 
			this.labelShowing.AutoSize = true;
			this.labelShowing.Location = new System.Drawing.Point(282, 205);
			this.labelShowing.Name = "labelShowing";
			this.labelShowing.Size = new System.Drawing.Size(58, 13);
			this.labelShowing.TabIndex = 10;
			this.labelShowing.Text = "<showing>";
			// 
			// labelAlbums
			// 
			this.labelAlbums.AutoSize = true;
			this.labelAlbums.Location = new System.Drawing.Point(282, 12);
			this.labelAlbums.Name = "labelAlbums";
			this.labelAlbums.Size = new System.Drawing.Size(52, 13);
			this.labelAlbums.TabIndex = 16;
			this.labelAlbums.Text = "<albums>";
			// 
			// panelImage
			// 
			this.panelImage.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panelImage.Location = new System.Drawing.Point(548, 12);
			this.panelImage.Name = "panelImage";
			this.panelImage.Size = new System.Drawing.Size(227, 127);
			this.panelImage.TabIndex = 18;
			this.panelImage.Paint += new System.Windows.Forms.PaintEventHandler(this.panelImage_Paint);
			// 
			// labelFriends
			// 
			this.labelFriends.AutoSize = true;
			this.labelFriends.Location = new System.Drawing.Point(12, 78);
			this.labelFriends.Name = "labelFriends";
			this.labelFriends.Size = new System.Drawing.Size(74, 13);
			this.labelFriends.TabIndex = 19;
			this.labelFriends.Text = "Where to look";
			// 
			// pageNavigator1
			// 
			this.pageNavigator1.BorderColor = System.Drawing.Color.Silver;
			this.pageNavigator1.ImageCount = 0;
			this.pageNavigator1.Location = new System.Drawing.Point(284, 385);
			this.pageNavigator1.Name = "pageNavigator1";
			this.pageNavigator1.PageCount = 0;
			this.pageNavigator1.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(210)))), ((int)(((byte)(242)))));
			this.pageNavigator1.SelectedPage = 0;
			this.pageNavigator1.Size = new System.Drawing.Size(356, 38);
			this.pageNavigator1.TabIndex = 20;
			this.pageNavigator1.PageChanged += new System.EventHandler(this.pageNavigator1_PageChanged);
			// 
			// dlistFriends
			// 
			this.dlistFriends.BackColor = System.Drawing.Color.White;
			this.dlistFriends.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dlistFriends.IconAspect = 6F;
			this.dlistFriends.IconMargin = 4;
			this.dlistFriends.IconPadding = 0;
			this.dlistFriends.IconSize = 256;
			this.dlistFriends.IsVerticalScroll = true;
			this.dlistFriends.Location = new System.Drawing.Point(12, 99);
			this.dlistFriends.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.dlistFriends.Name = "dlistFriends";
			this.dlistFriends.SelectionMode = Obvivia.ConnectorCommon.DisplayList.SelectMode.Single;
			this.dlistFriends.Size = new System.Drawing.Size(256, 332);
			this.dlistFriends.TabIndex = 17;
			this.dlistFriends.SelectionChanged += new System.EventHandler(this.dlistFriends_SelectionChanged);
			// 
			// dlistAlbums
			// 
			this.dlistAlbums.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dlistAlbums.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dlistAlbums.IconAspect = 1F;
			this.dlistAlbums.IconMargin = 12;
			this.dlistAlbums.IconPadding = 12;
			this.dlistAlbums.IconSize = 100;
			this.dlistAlbums.IsVerticalScroll = false;
			this.dlistAlbums.Location = new System.Drawing.Point(282, 33);
			this.dlistAlbums.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.dlistAlbums.Name = "dlistAlbums";
			this.dlistAlbums.SelectionMode = Obvivia.ConnectorCommon.DisplayList.SelectMode.Single;
			this.dlistAlbums.Size = new System.Drawing.Size(358, 156);
			this.dlistAlbums.TabIndex = 15;
			this.dlistAlbums.SelectionChanged += new System.EventHandler(this.dlistAlbums_SelectionChanged);
			// 
			// dlistPhotos
			// 
			this.dlistPhotos.BackColor = System.Drawing.Color.WhiteSmoke;
			this.dlistPhotos.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dlistPhotos.IconAspect = 1F;
			this.dlistPhotos.IconMargin = 12;
			this.dlistPhotos.IconPadding = 12;
			this.dlistPhotos.IconSize = 100;
			this.dlistPhotos.IsVerticalScroll = true;
			this.dlistPhotos.Location = new System.Drawing.Point(282, 226);
			this.dlistPhotos.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.dlistPhotos.Name = "dlistPhotos";
			this.dlistPhotos.SelectionMode = Obvivia.ConnectorCommon.DisplayList.SelectMode.Multi;
			this.dlistPhotos.Size = new System.Drawing.Size(358, 166);
			this.dlistPhotos.TabIndex = 8;
			this.dlistPhotos.DoubleClick += new System.EventHandler(this.dlistPhotos_DoubleClick);
			this.dlistPhotos.SelectionChanged += new System.EventHandler(this.dlistPhotos_SelectionChanged);
			// 
			// FormBrowse
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(884, 612);
			this.Controls.Add(this.panelImage);
			this.Controls.Add(this.pageNavigator1);
			this.Controls.Add(this.labelFriends);
			this.Controls.Add(this.dlistFriends);
			this.Controls.Add(this.labelAlbums);
			this.Controls.Add(this.dlistAlbums);
			this.Controls.Add(this.labelShowing);
			this.Controls.Add(this.buttonAll);
			this.Controls.Add(this.dlistPhotos);
			this.Controls.Add(this.picLogo);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSelect);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(700, 500);
			this.Name = "FormBrowse";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Picasa community";
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private Button buttonSelect;
		private Button buttonCancel;
		private PictureBox picLogo;
		private DisplayList dlistPhotos;
		private Button buttonAll;
		private Label labelShowing;
		private DisplayList dlistAlbums;
		private Label labelAlbums;
		private DisplayList dlistFriends;
		private Panel panelImage;
		private Label labelFriends;
		private PageNavigator pageNavigator1;
	}
}
