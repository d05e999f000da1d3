using Obvivia.ConnectorCommon;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// A photo in the photo list, shown with its thumbnail
  /// </summary>
  public class PicasaPhotoItem : DisplayListItem
  {
    public readonly PicasaPhoto Photo;

    public PicasaPhotoItem(PicasaPhoto Target) : base(Target.Caption, Target.ThumbnailURL)
    { Photo = Target; }
  }
}
