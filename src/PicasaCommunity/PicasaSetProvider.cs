namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// Someone whose photo sets can be browsed
  /// </summary>
  public abstract class PicasaSetProvider
  {
    /// <summary>
    /// Session the sets are read through
    /// </summary>
    protected PicasaSession objSession;

    protected PicasaSetProvider(PicasaSession Host)
    {
      objSession = Host;
    }

    public abstract string Name { get; }

    public abstract string Location { get; }

    public abstract PicasaPhotoProvider[] GetAlbums();
  }
}
