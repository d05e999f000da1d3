// Example host: plays the part of the host program that loads the connector, which can't be had
// here. It creates PicasaController as a host does, hands it its settings, sends it invoke
// requests through the host's stand-in and prints what comes back.
using System;
using System.IO;
using System.Threading;

using Obvivia.ConnectorCommon;
using Obvivia.Interfaces.MediaExchange;
using Obvivia.PicasaCommunity;

namespace ExampleHost
{
    public static class Program
    {
        /// <summary>
        /// Runs the main thread as a single-threaded apartment, as Windows Forms code expects.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // "info" needs no other argument. Every other command needs a user, so "browse" alone
            // prints the usage line and returns 2.
            if (args.Length < 1 || (args[0] != "info" && args.Length < 2))
            {
                Console.WriteLine("usage: ExampleHost info | browse USER [PASSWORD] | upload USER FILE...");
                return 2;
            }
            PicasaController controller = new PicasaController();
            if (args[0] == "info")
            {
                Console.WriteLine("{0} ({1}) by {2}, licence id {3}", controller.ControllerName,
                    controller.ShortName, controller.VendorNotice, controller.LicenseID);
                foreach (MediaInvokePoint point in controller.InvokePoints)
                {
                    Console.WriteLine("  {0}: {1} - {2} [{3}, {4}]", point.ID, point.Title,
                        point.Description, point.SinkGroup, point.Direction);
                }
                return 0;
            }

            SettingsContainer settings = new SettingsContainer();
            settings[PicasaSession.SettingUserName] = args[1];
            // Only browse takes a password; upload always sends an empty one.
            settings[PicasaSession.SettingPassword] = (args[0] == "browse" && args.Length > 2) ? args[2] : string.Empty;
            // The settings are serialised to Base64 and handed over before any Invoke call.
            controller.Settings = settings.ToBase64();

            InvokeRequestMessage message = new InvokeRequestMessage();
            message.OperationID = Guid.NewGuid().ToString();
            // Any command other than "info" and "upload" takes the In path, just as browse does.
            InvokeStreamDirection direction = (args[0] == "upload") ? InvokeStreamDirection.Out : InvokeStreamDirection.In;
            foreach (MediaInvokePoint point in controller.InvokePoints)
            {
                // If several points share the direction, the last one listed is used. If none
                // matches, InvokePoint keeps its default value.
                if (point.Direction == direction)
                {
                    message.InvokePoint = point.ID;
                }
            }
            if (direction == InvokeStreamDirection.Out)
            {
                // One stream is made for each file after USER; "upload USER" alone gives an empty
                // array.
                message.Streams = new MediaStream[args.Length - 2];
                for (int i = 2; i < args.Length; ++i)
                {
                    MediaStream stream = new MediaStream();
                    stream.Filename = Path.GetFileName(args[i]);
                    stream.Location = Path.GetFullPath(args[i]);
                    stream.Caption = Path.GetFileNameWithoutExtension(args[i]);
                    string sExtension = Path.GetExtension(args[i]).TrimStart('.').ToLowerInvariant();
                    // Example: "Beach.JPG" gives the extension "jpg" and the type "image/jpeg",
                    // while "a.png" gives "image/png".
                    stream.ContentType = "image/" + ((sExtension == "jpg") ? "jpeg" : sExtension);
                    message.Streams[i - 2] = stream;
                }
            }

            MediaOperation operation = controller.Invoke(message);
            // While it runs, a line typed on the console reading "show" or "cancel" is passed on.
            Thread reader = new Thread(delegate()
            {
                for (string sLine; (sLine = Console.ReadLine()) != null; )
                {
                    if (sLine.Trim() == "show") operation.Show();
                    if (sLine.Trim() == "cancel") operation.Cancel();
                }
            });
            // As a background thread, the reader can't keep the process alive once Main returns,
            // even while it is blocked in ReadLine.
            reader.IsBackground = true;
            reader.Start();
            // Waits however long the operation takes, whether it completes or is cancelled.
            operation.Wait(Timeout.Infinite);

            if (direction == InvokeStreamDirection.Out)
            {
                Console.WriteLine("Upload operation {0} ended.", operation.OperationID);
            }
            else if (operation.Results == null)
            {
                // A browse that ended without results, for example after a cancel, has null
                // Results.
                Console.WriteLine("Browse operation ended with no result.");
            }
            else
            {
                Console.WriteLine("Browse operation returned {0} photo(s):", operation.Results.Length);
                foreach (MediaStream stream in operation.Results)
                {
                    Console.WriteLine("  {0} ({1}) caption \"{2}\" description \"{3}\" at {4}", stream.Filename,
                        stream.ContentType, stream.Caption, stream.Description, stream.Location);
                }
            }
            return 0;
        }
    }
}
