using Obvivia.ConnectorCommon;
using Obvivia.Interfaces.MediaExchange;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// Upload operation for a photo
  /// </summary>
  public class PicasaPhotoUpload : MediaAsyncOperation
  {
    /// <summary>
    /// Picasa controller that spawned this upload
    /// </summary>
    private PicasaController controller;
    /// <summary>
    /// The album where the photo is going
    /// </summary>
    private PicasaAlbum album;
    /// <summary>
    /// The photo stream
    /// </summary>
    private MediaStream stream;


    /// <summary>
    /// Construct a photo upload operation
    /// </summary>
    /// <param name="Host">Controller that spawned this</param>
    /// <param name="TargetAlbum">Where the photo is going</param>
    /// <param name="TargetStream">Photo stream</param>
    public PicasaPhotoUpload(PicasaController Host, PicasaAlbum TargetAlbum, MediaStream TargetStream)
    { 
      controller = Host;
      album = TargetAlbum;
      this.stream = TargetStream;
      // The file name becomes the progress row title.
      this.Title = this.stream.Filename;
    }

    /// <summary>
    /// Actually perform the upload operation
    /// </summary>
    protected override void DoOperation()
    {
      byte[] btData = this.controller.RequestStream(this.stream);
      // Wrapping the bytes lets the album's reads drive the progress shown for this photo.
      using (var stmPhoto = new ProgressMemoryStream(this, btData))
        album.UploadPhoto(stmPhoto, this.stream.ContentType, this.stream.Caption, this.stream.Description);
    }

    /// <summary>
    /// A memory stream that is able to report progress made while reading it
    /// </summary>
    private class ProgressMemoryStream : System.IO.MemoryStream
    {
      /// <summary>
      /// Create a progress memory stream
      /// </summary>
      /// <param name="Host">Host operation spawning this</param>
      /// <param name="TargetData">Data to stream</param>
      public ProgressMemoryStream(PicasaPhotoUpload Host, byte[] TargetData) : base(TargetData) 
      {
        this.host = Host;
        // Stored as a float so the ratio below is fractional instead of integer division.
        this.nDataLength = TargetData.Length;
      }

      /// <summary>
      /// Host that generated this operation
      /// </summary>
      private PicasaPhotoUpload host;
      /// <summary>
      /// Length of the data
      /// </summary>
      private float nDataLength;

      /// <summary>
      /// Custom Read operation
      /// </summary>
      public override int Read(byte[] buffer, int offset, int count)
      {
        int nRead = base.Read(buffer, offset, count);
        // Percent is a fraction from 0 to 1 of the bytes read so far: reading 250 of 1000 bytes
        // gives 0.25. An empty photo gives 0 divided by 0.
        host.Percent = this.Position / nDataLength;
        return nRead;
      }
    }
  }
}
