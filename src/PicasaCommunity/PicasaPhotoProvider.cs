namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// A set of photos, read whole or a page at a time
  /// </summary>
  public abstract class PicasaPhotoProvider
  {
    public abstract string Name { get; }

    public abstract int PhotoCount { get; }

    /// <summary>
    /// Address of the set's cover picture
    /// </summary>
    public abstract string CoverURL { get; }

    public abstract bool SupportsPagedAccess { get; }

    public abstract PicasaPhoto[] GetPhotos();

    /// <summary>
    /// Photos of one page; pages are counted from 1
    /// </summary>
    public abstract PicasaPhoto[] GetPhotos(int Page, int PhotoPerPage);
  }
}
