/*
 * Keeps a URL-keyed cache of downloaded files on disk, each written to a GUID-named .dat file in
 * the base folder's sDir. Find makes one entry per URL and queues it, and StartRequests keeps at
 * most eight WebClient downloads running at once. When a download finishes, the entry's handler
 * saves the bytes, frees its slot through CompleteRequest so the next queued entry starts, and
 * then raises Complete. DownloadData and DownloadImage block in Wait until the entry settles or
 * times out. The static ThreadingLock guards the dictionary, queue and in-flight list against both
 * callers and completion callbacks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.IO;

using Obvivia.Interfaces.MediaExchange;

namespace Obvivia.ConnectorCommon
{
    public class InternetCache : TempFolder
    {
        /// <summary>
        /// Key of the white placeholder seeded by the constructor, so Find returns that stored
        /// entry and never queues a download for it.
        /// </summary>
        public static string BlankURL
        {
            get { return "about:blank"; }
        }

        /// <summary>
        /// Static, so every cache instance shares it; Monitor locks are reentrant, so Find calling
        /// StartRequests and then Request, which locks again on the same thread, does not deadlock.
        /// </summary>
        public static object ThreadingLock = new object();

        /// <summary>
        /// Tracks one URL from Pending through Downloading to Available or Error; IsComplete is
        /// true for the last two.
        /// </summary>
        public class CacheEntry
        {
            private enum EntryState
            {
                Pending, Downloading, Available, Error
            }

            /// <summary>
            /// Raised from the download handler only; SetImage and a Wait timeout change state
            /// without raising it.
            /// </summary>
            public event EventHandler Complete;

            private InternetCache host;
            private EntryState nState = EntryState.Pending;
            private WebClient webClient;
            public string URL;
            public string Filename;
            private Exception exError;

            public CacheEntry(InternetCache Host, string TargetURL)
            {
                host = Host;
                URL = TargetURL;
                // A fresh GUID gives each entry its own file, even when two caches fetch the same
                // URL.
                Filename = System.IO.Path.Combine(Host.sDir, Guid.NewGuid().ToString() + ".dat");
            }

            /// <summary>
            /// Returns true only when this call moved the entry from Pending to Downloading;
            /// StartRequests counts only those against the limit. A malformed URL throws in the Uri
            /// constructor, so the entry goes to Error and takes no slot.
            /// </summary>
            public bool Request()
            {
                try
                {
                    if (nState != EntryState.Pending)
                    {
                        return (false);
                    }

                    lock (InternetCache.ThreadingLock)
                    {
                        webClient = new WebClient();
                        webClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(HandleDownloadDataCompleted);
                        // The state is set before the download starts, so the Available or Error
                        // written by the handler is the last value.
                        nState = EntryState.Downloading;
                        webClient.DownloadDataAsync(new Uri(URL));
                    }
                    return (true);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    exError = ex;
                    nState = EntryState.Error;
                    return (false);
                }
            }

            /// <summary>
            /// Returns once the entry is Available or Error. For example, Wait(30) throws on the
            /// first check after 30 seconds have passed; the entry then stays in the cache as
            /// Error, so a later Find for that URL returns the same failed entry.
            /// </summary>
            public void Wait(int Seconds)
            {
                DateTime dtEnd = DateTime.Now.AddSeconds(Seconds);
                // Pumps UI messages while waiting so completion callbacks can run on the UI
                // thread and free slots, so a queued entry also starts and is waited for.
                while (nState == EntryState.Pending || nState == EntryState.Downloading)
                {
                    if (DateTime.Now > dtEnd)
                    {
                        if (webClient != null)
                        {
                            webClient.CancelAsync();
                        }
                        nState = EntryState.Error;
                        exError = new TimeoutException();
                        throw (new Exception("Download timed out"));
                    }

                    System.Windows.Forms.Application.DoEvents();
                }
            }

            /// <summary>
            /// Runs under ThreadingLock. e.Result is read only when there was no error or cancel,
            /// because reading it after a failure throws; a failed file write also ends in Error.
            /// </summary>
            private void HandleDownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
            {
                lock(InternetCache.ThreadingLock)
                {
                    try
                    {
                        if (e.Error != null || e.Cancelled)
                        {
                            nState = EntryState.Error;
                        }
                        else
                        {
                            File.WriteAllBytes(Filename, e.Result);
                            nState = EntryState.Available;
                        }
                    }
                    catch (Exception ex)
                    {
                        exError = ex;
                        nState = EntryState.Error;
                    }
                    finally
                    {
                        // Frees a slot and starts the next queued download before listeners are
                        // told, also when the data could not be saved.
                        host.CompleteRequest(this);

                        webClient = GCSupport.SafeDispose(webClient);

                        SignalComplete();
                    }
                }
            }

            /// <summary>
            /// Exceptions from listeners are swallowed, so they cannot escape the finally block of
            /// the completion handler.
            /// </summary>
            public void SignalComplete()
            {
                try
                {
                    if (Complete != null)
                    {
                        Complete(this, EventArgs.Empty);
                    }
                }
                catch
                {
                }
            }


            public bool IsComplete
            {
                get { return (nState != EntryState.Pending && nState != EntryState.Downloading); }
            }

            public bool IsAvailable
            {
                get { return (nState == EntryState.Available); }
            }

            /// <summary>
            /// Returns null when the entry is not Available or the file can't be read; otherwise it
            /// reads a new array from disk on each call.
            /// </summary>
            public byte[] GetData()
            {
                try
                {
                    if (nState != EntryState.Available)
                    {
                        return null;
                    }
                    return (File.ReadAllBytes(Filename));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return null;
                }
            }


            /// <summary>
            /// Writes the image as PNG to the entry's .dat path and marks it Available with no
            /// download; Add uses this.
            /// </summary>
            public void SetImage(Image Target)
            {
                try
                {
                    Target.Save(Filename, ImageFormat.Png);
                    nState = EntryState.Available;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    exError = ex;
                    nState = EntryState.Error;
                }
            }
        }

        /// <summary>
        /// Holds one entry per URL for the life of the cache, failed entries included.
        /// </summary>
        private Dictionary<string, CacheEntry> lstFiles = new Dictionary<string, CacheEntry>();
        /// <summary>
        /// Entries made by Find that are waiting for a free download slot, in first-in, first-out
        /// order.
        /// </summary>
        private Queue<CacheEntry> queuePending = new Queue<CacheEntry>();
        /// <summary>
        /// Entries whose download is in flight; StartRequests keeps the count at or below
        /// nMaxPendingRequests.
        /// </summary>
        private List<CacheEntry> lstRequested = new List<CacheEntry>();
        private int nMaxPendingRequests = 8;

        public InternetCache()
        {
            using (Bitmap b = BitmapSupport.CreateColored(Color.White, 160, 160))
            {
                Add(BlankURL, b);
            }
        }

        /// <summary>
        /// A timeout exception from Wait propagates to the caller; a failed download returns null.
        /// </summary>
        public byte[] DownloadData(string URL, int WaitSeconds)
        {
            CacheEntry ce = Find(URL);
            ce.Wait(WaitSeconds);
            return ce.GetData();
        }

        /// <summary>
        /// Returns null on any failure, including a timeout, so callers only need to check for
        /// null.
        /// </summary>
        public Bitmap DownloadImage(string URL, int WaitSeconds)
        {
            try
            {
                // A failed or timed-out download gives null data, so the stream constructor throws
                // and null is returned.
                // The bitmap is a copy, as an image read from a stream needs that stream open.
                using (MemoryStream ms = new MemoryStream(DownloadData(URL, WaitSeconds)))
                using (Image img = Image.FromStream(ms))
                {
                    return new Bitmap(img);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Called from the completion handler while it holds ThreadingLock, so the list and queue
        /// are changed under the lock.
        /// </summary>
        private void CompleteRequest(CacheEntry Target)
        {
            if (lstRequested.Contains(Target))
            {
                lstRequested.Remove(Target);
            }
            StartRequests();
        }

        /// <summary>
        /// For example, with 8 running and 3 queued nothing starts; when one completes the count
        /// drops to 7, one entry is dequeued and started, and the loop stops at 8. An entry whose
        /// Request fails leaves the queue without taking a slot, and the loop goes on to the next
        /// one.
        /// </summary>
        private void StartRequests()
        {
            while (lstRequested.Count < nMaxPendingRequests)
            {
                if (queuePending.Count == 0)
                {
                    return;
                }
                CacheEntry ce = queuePending.Dequeue();
                if (ce.Request())
                {
                    lstRequested.Add(ce);
                }
            }
        }

        /// <summary>
        /// Returns the existing entry whatever its state; a new entry may start at once or wait in
        /// the queue, so callers should use Wait or Complete rather than assume it is running.
        /// </summary>
        public CacheEntry Find(string URL)
        {
            lock (ThreadingLock)
            {
                if (lstFiles.ContainsKey(URL))
                {
                    return lstFiles[URL];
                }
                CacheEntry ce = new CacheEntry(this, URL);
                lstFiles.Add(URL, ce);

                queuePending.Enqueue(ce);
                StartRequests();

                return ce;
            }
        }

        /// <summary>
        /// The first registration of a URL wins, and a later Add with a different bitmap is
        /// ignored. The image is saved before the call returns, so the caller may dispose the
        /// bitmap afterwards, as the constructor does.
        /// </summary>
        public void Add(string URL, Bitmap Target)
        {
            lock (ThreadingLock)
            {
                if (lstFiles.ContainsKey(URL))
                {
                    return;
                }

                CacheEntry ce = new CacheEntry(this, URL);
                lstFiles.Add(URL, ce);
                ce.SetImage(Target);
            }
        }
    }
}
