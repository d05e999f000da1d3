/*
 * Tests the connector's shared helpers with xUnit: the settings container, the download cache, the
 * background-operation base class and the page navigator control. Tests that make controls or need
 * posted completions run their bodies through Ui.Run on one long-lived thread that keeps pumping
 * messages. Ui.Until polls while pumping messages so those completions can arrive. Private state,
 * such as the cache's request list and the navigator's buttons, is read by reflection, and clicks
 * go straight to the protected OnMouseDown. Parallel test runs are switched off for the assembly
 * so tests never use that thread at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Obvivia.ConnectorCommon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obvivia.Tests
{
    /// <summary>
    /// What the tests share: pictures on disk, waiting while pumping messages, and the
    /// protected mouse handlers that a real click reaches.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// A control created on the pumping thread; Run calls Invoke on it to get work onto that
        /// thread.
        /// </summary>
        private static Control objUi;

        /// <summary>
        /// One thread runs every test that makes controls. Under Mono every
        /// WindowsFormsSynchronizationContext posts to the thread that made the first one, so that
        /// thread is made here and kept pumping.
        /// </summary>
        static Ui()
        {
            // The static constructor blocks on this event until the thread has made its control,
            // so objUi is never read while still null.
            ManualResetEvent evReady = new ManualResetEvent(false);
            Control ctrl = null;
            Thread t = new Thread(delegate()
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ctrl = new Control();
                ctrl.CreateControl();
                evReady.Set();
                // A message loop with no form keeps the thread pumping for the whole run. As a
                // background thread, it doesn't keep the process alive when tests finish.
                Application.Run();
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            evReady.WaitOne();
            objUi = ctrl;
        }

        /// <summary>
        /// Invoke blocks until Body finishes on the pumping thread. An exception there is caught
        /// and rethrown on the test thread, wrapped with the original kept as its inner exception.
        /// </summary>
        public static void Run(Action Body)
        {
            Exception exError = null;
            objUi.Invoke(new MethodInvoker(delegate
            {
                try
                {
                    Body();
                }
                catch (Exception ex)
                {
                    exError = ex;
                }
            }));
            if (exError != null)
            {
                throw new Exception(exError.Message, exError);
            }
        }

        /// <summary>
        /// Writes a PNG filled with one colour, 8x6 unless a size is given, and returns its path.
        /// </summary>
        public static string Picture(string Folder, string Name, Color Fill, int Width = 8, int Height = 6)
        {
            Directory.CreateDirectory(Folder);
            string sPath = Path.Combine(Folder, Name);
            using (Bitmap b = new Bitmap(Width, Height))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Fill);
                }
                b.Save(sPath, ImageFormat.Png);
            }
            return sPath;
        }

        public static string TempFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        public static void Until(Func<bool> Condition)
        {
            // Checks every 20 ms for up to 30 seconds. DoEvents lets completions posted to the
            // current thread run in between, and the assertion fails the test on timeout.
            DateTime dtEnd = DateTime.Now.AddSeconds(30);
            while (!Condition())
            {
                Assert.True(DateTime.Now < dtEnd, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Calls a protected handler such as "OnMouseDown" by name, with one left-button click at
        /// the given point.
        /// </summary>
        public static void Mouse(Control Target, string Handler, int X, int Y)
        {
            typeof(Control).GetMethod(Handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Target, new object[] { new MouseEventArgs(MouseButtons.Left, 1, X, Y, 0) });
        }

        public static Bitmap Paint(Control Target)
        {
            // DrawToBitmap runs the control's own painting; the caller disposes the bitmap.
            Bitmap b = new Bitmap(Target.Width, Target.Height);
            Target.DrawToBitmap(b, new Rectangle(0, 0, Target.Width, Target.Height));
            return b;
        }
    }

    public class SettingsContainerTests
    {
        [Fact]
        public void ValuesRoundTripThroughBase64()
        {
            SettingsContainer settings = new SettingsContainer();
            settings["UserName"] = "alice";
            // An '=' and a newline in a value must survive the Base64 round trip unchanged.
            settings["Password"] = "p=w\nx";
            SettingsContainer copy = new SettingsContainer();
            copy.Load(settings.ToBase64());
            Assert.Equal("alice", copy["UserName"]);
            Assert.Equal("p=w\nx", copy["Password"]);
            // After loading an empty string, a missing key reads as an empty string, not null.
            copy.Load("");
            Assert.Equal("", copy["UserName"]);
        }
    }

    public class InternetCacheTests
    {
        private string sDir = Ui.TempFolder();

        [Fact]
        public void DownloadsFindsAndAdds()
        {
            InternetCache cache = new InternetCache();
            string sPath = Ui.Picture(sDir, "red.png", Color.Red);
            // A file URI lets the cache be tested without a network.
            string sURL = new Uri(sPath).AbsoluteUri;

            using (Bitmap b = cache.DownloadImage(sURL, 10))
            {
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(3, 3).ToArgb());
            }
            Assert.Equal(File.ReadAllBytes(sPath), cache.DownloadData(sURL, 10));
            // Looking up the same address twice gives the same entry object.
            Assert.Same(cache.Find(sURL), cache.Find(sURL));

            using (Bitmap blue = new Bitmap(4, 4))
            using (Bitmap green = new Bitmap(2, 2))
            {
                blue.SetPixel(1, 1, Color.Blue);
                cache.Add("seed:one", blue);
                // Adding under an address that is already there keeps the first picture, which is
                // why the width read below is 4, not 2.
                cache.Add("seed:one", green);
            }
            InternetCache.CacheEntry ce = cache.Find("seed:one");
            Assert.True(ce.IsAvailable);
            using (Bitmap b = new Bitmap(new MemoryStream(ce.GetData())))
            {
                Assert.Equal(4, b.Width);
            }
            Assert.True(cache.Find(InternetCache.BlankURL).IsAvailable);
        }

        [Fact]
        public void FailedAddressGivesNull()
        {
            InternetCache cache = new InternetCache();
            string sURL = new Uri(Path.Combine(sDir, "missing.png")).AbsoluteUri;
            // A file that doesn't exist gives null from both download calls and an entry that
            // never becomes available.
            Assert.Null(cache.DownloadData(sURL, 10));
            Assert.Null(cache.DownloadImage(sURL, 10));
            Assert.False(cache.Find(sURL).IsAvailable);
        }

        [Fact]
        public void AtMostEightRequestsInFlight()
        {
            // Runs on the pumping thread because completions arrive through that thread's
            // messages.
            Ui.Run(delegate
            {
                InternetCache cache = new InternetCache();
                List<InternetCache.CacheEntry> lstEntries = new List<InternetCache.CacheEntry>();
                for (int i = 0; i < 10; ++i)
                {
                    lstEntries.Add(cache.Find(new Uri(Ui.Picture(sDir, i + ".png", Color.Red)).AbsoluteUri));
                }
                // Completions come through this thread's messages, so none has ended yet.
                object lstRequested = typeof(InternetCache).GetField("lstRequested", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cache);
                // Ten lookups leave eight requests in flight, so the last two entries wait in a
                // queue.
                Assert.Equal(8, ((ICollection)lstRequested).Count);
                Assert.False(lstEntries[9].IsComplete);

                // A queued entry is waited for until the queue reaches it.
                Assert.Equal(File.ReadAllBytes(Path.Combine(sDir, "9.png")), cache.DownloadData(lstEntries[9].URL, 10));
                // Pumping until every entry is available shows that the two queued entries were
                // started once earlier requests ended.
                Ui.Until(() => lstEntries.TrueForAll(ce => ce.IsAvailable));
            });
        }
    }

    public class MediaAsyncOperationTests
    {
        public class GatedOperation : MediaAsyncOperation
        {
            public ManualResetEvent Gate = new ManualResetEvent(false);
            public bool Fail;
            public Thread Worker;

            protected override void DoOperation()
            {
                Worker = Thread.CurrentThread;
                // Sets progress and then blocks on Gate, so a test can watch or cancel the
                // operation mid-run.
                Percent = 0.5f;
                Gate.WaitOne();
                if (Fail)
                {
                    throw new IOException("upload failed");
                }
            }
        }

        [Fact]
        public void RunsToCompleteRaisingChanged()
        {
            GatedOperation op = new GatedOperation();
            int nChanges = 0;
            op.Changed += delegate { Interlocked.Increment(ref nChanges); };
            op.Start();
            Assert.Equal(MediaAsyncOperation.State.Running, op.CurrentState);
            // Starting an operation that is already running throws. Assert.Throws<Exception> in
            // xUnit requires exactly that type, not a subclass.
            Assert.Throws<Exception>(() => op.Start());
            op.Gate.Set();
            Ui.Until(() => op.CurrentState == MediaAsyncOperation.State.Complete);
            // Two Changed events in all reach the handler over the whole run.
            Assert.Equal(2, nChanges);
        }

        [Fact]
        public void CancelWinsOverALaterComplete()
        {
            GatedOperation op = new GatedOperation();
            op.Start();
            op.Cancel();
            // Cancel sets the state at once, while the worker is still blocked on the gate.
            Assert.Equal(MediaAsyncOperation.State.Canceled, op.CurrentState);
            Assert.True(op.CancelRequested);
            op.Gate.Set();
            // The pause gives the released worker time to finish; the state must still read
            // Canceled afterwards.
            Thread.Sleep(200);
            Assert.Equal(MediaAsyncOperation.State.Canceled, op.CurrentState);
        }

        [Fact]
        public void ExceptionInDoOperationAborts()
        {
            GatedOperation op = new GatedOperation();
            op.Fail = true;
            // The gate is open before Start, so the worker throws at once instead of blocking.
            op.Gate.Set();
            op.Start();
            Ui.Until(() => op.CurrentState == MediaAsyncOperation.State.Aborted);
            // The worker thread must also end after the exception, not stay blocked.
            Assert.True(op.Worker.Join(5000));
        }

        [Fact]
        public void PercentIsHeldToZeroToOne()
        {
            GatedOperation op = new GatedOperation();
            // Values outside 0 to 1 are clamped: 1.5 reads back as 1 and -2 as 0, while 0.25 is
            // kept as it is.
            op.Percent = 1.5f;
            Assert.Equal(1f, op.Percent);
            op.Percent = -2f;
            Assert.Equal(0f, op.Percent);
            op.Percent = 0.25f;
            Assert.Equal(0.25f, op.Percent);
        }
    }

    public class PageNavigatorTests
    {
        /// <summary>
        /// The page buttons as last painted: text and bounds.
        /// </summary>
        private static Dictionary<string, Rectangle> Buttons(PageNavigator Nav)
        {
            // Painting lays out the buttons, so their bounds are current before they are read.
            Ui.Paint(Nav).Dispose();
            Dictionary<string, Rectangle> lstButtons = new Dictionary<string, Rectangle>();
            foreach (object v in (IList)typeof(PageNavigator).GetField("lstViewers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Nav))
            {
                Type t = v.GetType().BaseType;
                // Text comes from a private field and bounds from a public field on each viewer's
                // base type. The result is keyed by text, so buttons with the same text collapse
                // into one entry, the last one winning.
                lstButtons[(string)t.GetField("sText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(v)]
                    = (Rectangle)t.GetField("DrawBounds").GetValue(v);
            }
            return lstButtons;
        }

        private static void Click(PageNavigator Nav, string Button)
        {
            Rectangle r = Buttons(Nav)[Button];
            // Clicks the centre of the button's last painted bounds.
            Ui.Mouse(Nav, "OnMouseDown", r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        [Fact]
        public void PrevNextAndPageClicksChangeThePage()
        {
            Ui.Run(delegate
            {
                using (Form f = new Form())
                {
                    PageNavigator nav = new PageNavigator();
                    nav.Size = new Size(356, 38);
                    f.Controls.Add(nav);
                    f.Show();
                    int nChanges = 0;
                    nav.PageChanged += delegate { ++nChanges; };

                    nav.PageCount = 3;
                    // Setting the page count raises PageChanged once on its own.
                    Assert.Equal(1, nChanges);
                    Click(nav, "Prev");
                    // SelectedPage counts from 0. Prev on the first page stays at 0 and raises no
                    // event.
                    Assert.Equal(0, nav.SelectedPage);
                    Click(nav, "Next");
                    Assert.Equal(1, nav.SelectedPage);
                    Click(nav, "3");
                    // The button labelled "3" selects page index 2.
                    Assert.Equal(2, nav.SelectedPage);
                    Click(nav, "Next");
                    // Next on the last page stays put and raises no event.
                    Assert.Equal(2, nav.SelectedPage);
                    Click(nav, "Prev");
                    Assert.Equal(1, nav.SelectedPage);
                    // Four events in all: the page count, Next, "3" and the final Prev.
                    Assert.Equal(4, nChanges);
                }
            });
        }

        [Fact]
        public void ManyPagesShowAWindowThatMoves()
        {
            Ui.Run(delegate
            {
                using (Form f = new Form())
                {
                    PageNavigator nav = new PageNavigator();
                    nav.Size = new Size(600, 38);
                    f.Controls.Add(nav);
                    f.Show();
                    nav.PageCount = 20;
                    Assert.Contains("9", Buttons(nav).Keys);
                    // At this width with 20 pages, the numbered buttons start at 1 and stop before
                    // 10.
                    Assert.DoesNotContain("10", Buttons(nav).Keys);

                    nav.SelectedPage = 19;
                    Dictionary<string, Rectangle> lstButtons = Buttons(nav);
                    // Selecting the last page moves the window so it ends at 20 and starts at 12,
                    // with "..." shown outside the window.
                    Assert.Contains("12", lstButtons.Keys);
                    Assert.Contains("20", lstButtons.Keys);
                    Assert.DoesNotContain("11", lstButtons.Keys);
                    Assert.Contains("...", lstButtons.Keys);

                    nav.MoveFirst(-20);
                    Assert.Contains("1", Buttons(nav).Keys);
                    Assert.DoesNotContain("12", Buttons(nav).Keys);
                    // MoveFirst shifts the window of page buttons back to the start without
                    // changing the selected page.
                    Assert.Equal(19, nav.SelectedPage);
                }
            });
        }
    }
}
