using System;
using Google.GData.Photos;
using Obvivia.ConnectorCommon;
using Obvivia.Interfaces.MediaExchange;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// The connection to Picasa for the user named in the settings
  /// </summary>
  public class PicasaSession
  {
    /// <summary>
    /// Settings names of the user's credentials
    /// </summary>
    public const string SettingUserName = "UserName";
    public const string SettingPassword = "Password";

    private PicasaService objService;
    private PicasaUser objUser;

    /// <summary>
    /// The Picasa service
    /// </summary>
    public PicasaService Service
    {
      get { return objService; }
    }

    /// <summary>
    /// The connected user
    /// </summary>
    public PicasaUser CurrentUser
    {
      get { return objUser; }
    }

    /// <summary>
    /// Connect as the user in the settings
    /// </summary>
    /// <param name="Settings">Connector settings</param>
    /// <returns>FALSE with no user name, or a user that the service refuses</returns>
    public bool Connect(SettingsContainer Settings)
    {
      string sUser = Settings[SettingUserName];
      if (string.IsNullOrEmpty(sUser)) return false;
      try
      {
        objService = new PicasaService("Obvivia-PicasaCommunity");
        objService.SetUserCredentials(sUser, Settings[SettingPassword]);
        PicasaUser user = new PicasaUser(this, sUser);
        // The service refuses an unknown user when its albums are asked for.
        user.GetAlbums();
        objUser = user;
        return true;
      }
      catch (Exception ex)
      {
        MediaErrorLog.Log(ex);
        return false;
      }
    }
  }
}
