using System;
using System.Collections.Generic;
using Obvivia.Interfaces.MediaExchange;
using System.Windows.Forms;
using Obvivia.ConnectorCommon;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// Manages uploading to Picasa
  /// </summary>
  public class UploadInvoke : MediaOperation
  {
    /// <summary>
    /// Create an operation invoke
    /// </summary>
    /// <param name="Host">Host controller</param>
    /// <param name="TargetID">Target operation ID</param>
    /// <param name="TargetStreams">Target streams, if none, invoke host to ask for per invokepoint</param>
    public UploadInvoke(MediaController Host, string TargetID, MediaStream[] TargetStreams) : base(Host, TargetID)
    { streams = TargetStreams; }

    /// <summary>
    /// The start form
    /// </summary>
    private FormStartUpload frmStart;
    /// <summary>
    /// The upload progress form
    /// </summary>
    private FormUploadParallel frmUpload;
    /// <summary>
    /// The controller exposed as a picasa controller
    /// </summary>
    private PicasaController Picasa
    { get { return (PicasaController)this.controller; } }
    /// <summary>
    /// Target streams
    /// </summary>
    private MediaStream[] streams;
    /// <summary>
    /// Target album
    /// </summary>
    private PicasaAlbum album = null;

    /// <summary>
    /// Operation cancelled
    /// </summary>
    protected override void OnCancel()
    {
      HelperCloseForm(frmStart);
      HelperCloseForm(frmUpload);
    }

    /// <summary>
    /// Show this operation
    /// </summary>
    public override void Show()
    {
      HelperShowForm(frmStart);
      HelperShowForm(frmUpload);
    }

    /// <summary>
    /// Asynchronous Operation
    /// </summary>
    protected override void DoWork()
    {
      if (!this.Picasa.VerifyLogin()) return;
      // The form is disposed once an album is picked; clearing the field afterwards keeps Show and
      // OnCancel from touching a disposed form.
      using (frmStart = new FormStartUpload())
        album = frmStart.SelectAlbum(this.Picasa);
      frmStart = null;
      // Null means the user cancelled album selection, so nothing is uploaded.
      if (album == null) return;
      List<PicasaPhotoUpload> lstOps = new List<PicasaPhotoUpload>();
      // Streams come straight from the invoke request; each one becomes its own upload with its
      // own progress row.
      foreach (MediaStream objStream in this.streams)
      {
        lstOps.Add(new PicasaPhotoUpload(this.Picasa, album, objStream));
      }
      // ShowOperations returns only after the uploads finish or are cancelled, and the form is
      // cleared for the same reason as the start form.
      using (frmUpload = new FormUploadParallel())
        frmUpload.ShowOperations("Uploading to Picasa...", lstOps.ToArray());
      frmUpload = null;
    }

    /// <summary>
    /// Upload this stream
    /// </summary>
    /// <param name="Target">Target stream</param>
    public void Upload(MediaStream Target)
    {
      // The host supplies the whole photo in memory before sending.
      byte[] btData = this.controller.RequestStream(Target);
      using (System.IO.MemoryStream stmData = new System.IO.MemoryStream(btData))
        album.UploadPhoto(stmData, Target.ContentType, Target.Caption, Target.Description);
    }

    /// <summary>
    /// Upload error occurred
    /// </summary>
    /// <param name="ex">Error</param>
    public void LogError(Exception ex)
    {
      this.controller.PostMessageToHost(ex, true);
    }
  }
}
