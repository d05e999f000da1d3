using System.Drawing;
using Google.GData.Photos;
using Obvivia.ConnectorCommon;
using Obvivia.Interfaces.MediaExchange;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// A photo on Picasa
  /// </summary>
  public class PicasaPhoto
  {
    private PicasaEntry entryPhoto;

    internal PicasaPhoto(PicasaEntry TargetEntry)
    {
      entryPhoto = TargetEntry;
    }

    public string Caption
    {
      get { return entryPhoto.Summary.Text; }
    }

    /// <summary>
    /// Address of the photo's thumbnail
    /// </summary>
    public string ThumbnailURL
    {
      get { return entryPhoto.ThumbnailUrl; }
    }

    /// <summary>
    /// The full picture, or null when it can't be had
    /// </summary>
    public Bitmap GetImage()
    {
      return DisplayList.Cache.DownloadImage(entryPhoto.ContentUrl, 60);
    }

    /// <summary>
    /// The stream handed to the host for this photo
    /// </summary>
    public MediaStream CreateMediaStream()
    {
      MediaStream stream = new MediaStream();
      stream.Filename = entryPhoto.Title.Text;
      stream.ContentType = entryPhoto.ContentType;
      stream.Caption = Caption;
      stream.Description = entryPhoto.Description;
      stream.Location = entryPhoto.ContentUrl;
      return stream;
    }
  }
}
