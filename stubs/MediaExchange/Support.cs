// Stand-in for the host program's interface assembly (Obvivia.Interfaces.MediaExchange), which
// can't be had here: the helpers that the connector calls.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Obvivia.Interfaces.MediaExchange
{
    public static class MediaErrorLog
    {
        public static void Log(Exception ex)
        {
            Console.Error.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
        }

        public static void Show(Exception ex)
        {
            Log(ex);
            MessageBox.Show(ex.Message, "Error");
        }
    }

    /// <summary>
    /// Owns a fresh folder under the temp path.
    /// </summary>
    public class TempFolder
    {
        protected string sDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public TempFolder()
        {
            Directory.CreateDirectory(sDir);
        }
    }

    public static class GCSupport
    {
        public static T SafeDispose<T>(T Target) where T : class, IDisposable
        {
            if (Target != null)
            {
                Target.Dispose();
            }
            return null;
        }
    }

    public static class BitmapSupport
    {
        public static Bitmap CreateColored(Color Fill, int Width, int Height)
        {
            Bitmap b = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Fill);
            }
            return b;
        }
    }

    public static class WebSupport
    {
        /// <summary>
        /// Opens the address in the system's browser; where none can be started, names the
        /// address on the console instead.
        /// </summary>
        public static void ShowPage(string URL)
        {
            try
            {
                System.Diagnostics.Process.Start(URL);
            }
            catch (Exception ex)
            {
                Console.WriteLine("No browser could be started for {0}: {1}", URL, ex.Message);
            }
        }
    }
}
