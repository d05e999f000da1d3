using Obvivia.ConnectorCommon;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// An album in the list of photo sets, shown with its cover
  /// </summary>
  public class PicasaPhotProviderItem : DisplayListItem
  {
    public readonly PicasaPhotoProvider Album;

    public PicasaPhotProviderItem(PicasaPhotoProvider Target) : base(Target.Name, Target.CoverURL)
    { Album = Target; }
  }
}
