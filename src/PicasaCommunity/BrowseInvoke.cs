using Obvivia.Interfaces.MediaExchange;
using System.Windows.Forms;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// Manages the photo browse request
  /// </summary>
  public class BrowseInvoke : MediaOperation
  {
    /// <summary>
    /// Create an operation invoke
    /// </summary>
    /// <param name="Host">Host controller</param>
    /// <param name="TargetID">Target operation ID</param>
    public BrowseInvoke(MediaController Host, string TargetID) : base(Host, TargetID) { }

    /// <summary>
    /// The photo browser form
    /// </summary>
    private FormBrowse frmBrowse;
    /// <summary>
    /// The controller exposed as a picasa controller
    /// </summary>
    private PicasaController Picasa
    { get { return (PicasaController)this.controller; } }

    /// <summary>
    /// Operation cancelled
    /// </summary>
    protected override void OnCancel()
    {
      HelperCloseForm(frmBrowse);
    }

    /// <summary>
    /// Show this operation
    /// </summary>
    public override void Show()
    {
      HelperShowForm(frmBrowse);
    }

    /// <summary>
    /// Asynchronous Operation
    /// </summary>
    protected override void DoWork()
    {
      // Without a session there is nothing to browse, so the operation ends with no results.
      if (!this.Picasa.VerifyLogin()) return;
      // ShowPhotos runs until the user finishes, and its return becomes the operation's results.
      // The form is then disposed, and the field cleared so Show and OnCancel skip it.
      using (frmBrowse = new FormBrowse())
        this.lstResults = frmBrowse.ShowPhotos(this.Picasa);
      frmBrowse = null;
    }

  }
}
