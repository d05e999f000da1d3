using Obvivia.ConnectorCommon;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// A user in the list of where to look
  /// </summary>
  public class PicasaUserItem : DisplayListItem
  {
    public readonly PicasaSetProvider User;

    public PicasaUserItem(PicasaSetProvider Target) : base(Target.Name, null)
    { User = Target; }
  }
}
