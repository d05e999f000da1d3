using System;
using System.Drawing;
using System.Windows.Forms;
using Obvivia.Interfaces.MediaExchange;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// Picasa communications
  /// </summary>
  public class PicasaController : MediaController
  {
    /// <summary>
    /// Picasa Session
    /// </summary>
    private PicasaSession objSession = new PicasaSession();
    /// <summary>
    /// Browse invoke
    /// </summary>
    private const string InvokeBrowse = "PicasakBrowse";
    /// <summary>
    /// Upload invoke
    /// </summary>
    private const string InvokeUpload = "PicasaUpload";
    /// <summary>
    /// Settings for this controller
    /// </summary>
    private ConnectorCommon.SettingsContainer settings = new ConnectorCommon.SettingsContainer();

    /// <summary>
    /// Constructor
    /// </summary>
    public PicasaController() : this(true) { }

    /// <summary>
    /// The controller's icon
    /// </summary>
    private static Icon icoApp;

    /// <summary>
    /// The controller's logo
    /// </summary>
    private Bitmap bmpLogo;

    /// <summary>
    /// The controller's logo
    /// </summary>
    internal Bitmap Logo
    {
      get { return bmpLogo; }
    }

    /// <summary>
    /// Constructor w/options
    /// </summary>
    /// <param name="NewDomain">TRUE is application is starting a new domain</param>
    public PicasaController(bool NewDomain)
    {
      // Visual styles and text rendering are process-wide and must be set before any window is
      // created, so they are only applied when this controller starts a fresh domain.
      if (NewDomain)
      {
        //Set common UI culture settings
        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
      }
      //If we have resources, we'll need to load them here:
      string strRes;
      // The manifest resource name is the default namespace plus the file name; renaming either
      // makes the stream null and the bitmap load below throws, failing construction.
      strRes = "Obvivia.PicasaCommunity.PicasaLogo.png";
      // The logo is a copy, as an image read from a stream needs that stream open.
      using (System.IO.Stream stmImage = this.GetType().Assembly.GetManifestResourceStream(strRes))
      using (Image imgLogo = Bitmap.FromStream(stmImage))
        bmpLogo = new Bitmap(imgLogo);
      //Get application icon
      try
      {
        // The icon is optional: any failure leaves AppIcon null, so callers of AppIcon must handle
        // null.
        using (System.IO.Stream stmResource = this.GetType().Assembly.GetManifestResourceStream("Obvivia.PicasaCommunity.Resources.App.ico"))
          icoApp = new Icon(stmResource);
      }
      catch { /*We don't really care at this point*/  }
    }

    /// <summary>
    /// Picasa Session
    /// </summary>
    public PicasaSession Session 
    { 
      get { return objSession; }
    }

    #region MediaController Overrides

    /// <summary>
    /// Name of this controller
    /// </summary>
    public override string ControllerName
    {
      get { return "Valvono Picasa Connector"; }
    }

    /// <summary>
    /// Short name
    /// </summary>
    public override string ShortName
    {
      get { return "Picasa"; }
    }

    /// <summary>
    /// License ID
    /// </summary>
    public override string LicenseID
    {
      get { return "ValvonoPicasaController"; }
    }

    /// <summary>
    /// Pass phrase to generate license key
    /// </summary>
    protected override string LicenseSecret
    {
      // Returned as-is to the base class to generate the license key; changing it changes every
      // key derived from it.
      get { return "LICENSE_SECRET_PLACEHOLDER"; }
    }

    /// <summary>
    /// Belongs to
    /// </summary>
    public override string VendorNotice
    {
      get { return "Valvono, Inc."; }
    }

    /// <summary>
    /// Returns settings
    /// </summary>
    public override string Settings
    {
      // Settings round-trip as a Base64 string; whatever the getter returns must be accepted by
      // the setter.
      get { return settings.ToBase64(); }
      set { settings.Load(value); }
    }

    /// <summary>
    /// Allow static member access to  the app icon
    /// </summary>
    public static Icon AppIcon
    {
      get { return icoApp; }
    }

    /// <summary>
    /// Invoke points supported by this controller
    /// </summary>
    public override MediaInvokePoint[] InvokePoints
    {
      get 
      {
        System.Collections.Generic.List<MediaInvokePoint> lstPoints = new System.Collections.Generic.List<MediaInvokePoint>();
        //Browse
        MediaInvokePoint objPoint = new MediaInvokePoint(InvokeBrowse);
        objPoint.Title = "Browse Picasa";
        objPoint.Description = "Show me the photos that I or my friends have on Picasa.";
        objPoint.SinkGroup = MediaInvokeGroup.Community;
        objPoint.Direction = InvokeStreamDirection.In;
        objPoint.SetIcon(this.Logo);
        lstPoints.Add(objPoint);
        //Upload
        objPoint = new MediaInvokePoint(InvokeUpload);
        objPoint.Title = "Share at Picasa";
        objPoint.Description = "Share with my friends and family using Picasa.";
        // Browse brings photos in from the community group, while upload sends the host's photos
        // out, hence the opposite directions.
        objPoint.SinkGroup = MediaInvokeGroup.Photos;
        objPoint.Direction = InvokeStreamDirection.Out;
        objPoint.SetIcon(this.Logo);
        lstPoints.Add(objPoint);
        return lstPoints.ToArray();
      }
    }

    /// <summary>
    /// Create an invoke operation
    /// </summary>
    /// <param name="Message">Invoke message</param>
    /// <returns>New invoke operation</returns>
    protected override MediaOperation CreateInvokeHandler(InvokeRequestMessage Message)
    {
      // Matching is on the exact id strings, so the browse id constant must stay the same in both
      // places.
      switch (Message.InvokePoint)
      {
        case InvokeBrowse: return new BrowseInvoke(this, Message.OperationID);
        case InvokeUpload: return new UploadInvoke(this, Message.OperationID, Message.Streams);
        default: throw new Exception("Invalid invoke point");
      }
    }

    public bool VerifyLogin()
    {
      // Connects with the stored settings; every operation calls this first and quietly stops when
      // it returns false.
      return (this.objSession.Connect(this.settings));
    }
    #endregion
  }
}
