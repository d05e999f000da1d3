// Stand-in for the host program's interface assembly (Obvivia.Interfaces.MediaExchange), which
// can't be had here: only the members that the connector calls, and one call for a host.
using System;
using System.IO;

namespace Obvivia.Interfaces.MediaExchange
{
    /// <summary>
    /// The class a connector derives from; the host creates it and sends it invoke requests.
    /// </summary>
    public abstract class MediaController
    {
        public abstract string ControllerName { get; }
        public abstract string ShortName { get; }
        public abstract string LicenseID { get; }
        /// <summary>
        /// Used by the host program's licence check, which is not rebuilt here.
        /// </summary>
        protected abstract string LicenseSecret { get; }
        public abstract string VendorNotice { get; }
        public abstract string Settings { get; set; }
        public abstract MediaInvokePoint[] InvokePoints { get; }

        protected abstract MediaOperation CreateInvokeHandler(InvokeRequestMessage Message);

        /// <summary>
        /// The host sends a request and gets back the started operation.
        /// </summary>
        public MediaOperation Invoke(InvokeRequestMessage Message)
        {
            MediaOperation op = CreateInvokeHandler(Message);
            op.Start();
            return op;
        }

        /// <summary>
        /// The stream's bytes as the host hands them: here the file that the stream names.
        /// </summary>
        public virtual byte[] RequestStream(MediaStream Target)
        {
            return File.ReadAllBytes(Target.Location);
        }

        public virtual void PostMessageToHost(Exception ex, bool IsError)
        {
            Console.WriteLine("{0}: {1}", IsError ? "Error" : "Message", ex.Message);
        }
    }
}
