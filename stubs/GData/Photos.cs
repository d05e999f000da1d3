// Stand-in for Google's GData client for Picasa (Google.GData.Photos) together with the Picasa
// service itself, which is gone: the service answers from a store, a folder on this machine that
// the environment variable PICASA_STORE names. In it, one folder per user holding contacts.txt
// (one user name a line) and one folder per album; in an album the photo files, each with an
// optional NAME.txt beside it whose first line is the caption and the rest the description.
using System;
using System.IO;
using System.Text;

using Google.GData.Client;

namespace Google.GData.Photos
{
    public class PicasaQuery : FeedQuery
    {
        public static string CreatePicasaUri(string User)
        {
            return "http://picasaweb.google.com/data/feed/api/user/" + User;
        }
    }

    public class AlbumQuery : PicasaQuery
    {
    }

    public class PicasaFeed : AtomFeed
    {
    }

    /// <summary>
    /// A user, album or photo; the photo addresses are file:// addresses into the store.
    /// </summary>
    public class PicasaEntry : AtomEntry
    {
        public string FeedUri = string.Empty;
        public int NumPhotos;
        public string ThumbnailUrl = string.Empty;
        public string ContentUrl = string.Empty;
        public string ContentType = string.Empty;
        public string Description = string.Empty;
    }

    public class AlbumEntry : PicasaEntry
    {
    }

    public class PicasaService : Service
    {
        private static object objLock = new object();

        public PicasaService(string ApplicationName)
        {
        }

        public PicasaFeed Query(PicasaQuery Query)
        {
            PicasaFeed feed = new PicasaFeed();
            ReadFeed(Query.Uri, feed);
            return feed;
        }

        /// <summary>
        /// Writes the photo into the album named by its feed address and returns its entry.
        /// </summary>
        public PicasaEntry Insert(Uri AlbumFeedUri, Stream Data, string ContentType, string Caption, string Description)
        {
            string sAlbum = FindFolder(AlbumFeedUri, 2);
            string sExtension = "." + ContentType.Substring(ContentType.IndexOf('/') + 1).Replace("jpeg", "jpg");
            MemoryStream ms = new MemoryStream();
            byte[] btBuffer = new byte[4096];
            for (int nRead; (nRead = Data.Read(btBuffer, 0, btBuffer.Length)) > 0; )
            {
                ms.Write(btBuffer, 0, nRead);
            }
            lock (objLock)
            {
                int n = 1;
                while (Directory.GetFiles(sAlbum, string.Format("photo{0:0000}.*", n)).Length > 0)
                {
                    ++n;
                }
                string sFile = Path.Combine(sAlbum, string.Format("photo{0:0000}{1}", n, sExtension));
                File.WriteAllBytes(sFile, ms.ToArray());
                File.WriteAllText(sFile + ".txt", Caption + "\n" + Description);
                return PhotoEntry(sFile);
            }
        }

        /// <summary>
        /// Answers .../user/NAME (albums), .../user/NAME/contacts and .../user/NAME/albumid/ALBUM
        /// (photos, a page at a time with start-index and max-results).
        /// </summary>
        protected override void ReadFeed(Uri FeedUri, AtomFeed Feed)
        {
            string[] lstParts = Parts(FeedUri);
            string sUser = FindFolder(FeedUri, 0);
            if (lstParts.Length == 1)
            {
                foreach (string sAlbum in Sorted(Directory.GetDirectories(sUser)))
                {
                    Feed.Entries.Add(AlbumEntry(new AlbumEntry(), lstParts[0], sAlbum));
                }
            }
            else if (lstParts[1] == "contacts")
            {
                string sContacts = Path.Combine(sUser, "contacts.txt");
                foreach (string sLine in File.Exists(sContacts) ? File.ReadAllLines(sContacts) : new string[0])
                {
                    PicasaEntry entry = new PicasaEntry();
                    entry.Title.Text = sLine.Trim();
                    if (entry.Title.Text.Length > 0)
                    {
                        Feed.Entries.Add(entry);
                    }
                }
            }
            else
            {
                string[] lstPhotos = PhotoFiles(FindFolder(FeedUri, 2));
                int nStart = QueryValue(FeedUri, "start-index", 1) - 1;
                int nCount = QueryValue(FeedUri, "max-results", lstPhotos.Length);
                for (int i = Math.Max(nStart, 0); i < lstPhotos.Length && i < nStart + nCount; ++i)
                {
                    Feed.Entries.Add(PhotoEntry(lstPhotos[i]));
                }
            }
        }

        /// <summary>
        /// Creates the album named by the entry's title in the user's folder.
        /// </summary>
        protected override void InsertEntry(Uri FeedUri, AtomEntry Entry)
        {
            string sAlbum = Path.Combine(FindFolder(FeedUri, 0), Entry.Title.Text);
            Directory.CreateDirectory(sAlbum);
            AlbumEntry((PicasaEntry)Entry, Parts(FeedUri)[0], sAlbum);
        }

        private static string[] Parts(Uri FeedUri)
        {
            string sPath = FeedUri.AbsolutePath;
            sPath = sPath.Substring(sPath.IndexOf("/user/") + 6);
            return Array.ConvertAll(sPath.Split('/'), Uri.UnescapeDataString);
        }

        /// <summary>
        /// The store folder of the user (Depth 0) or of the album (Depth 2) that the address names;
        /// an unknown one is refused as the service did.
        /// </summary>
        private static string FindFolder(Uri FeedUri, int Depth)
        {
            string sStore = Environment.GetEnvironmentVariable("PICASA_STORE");
            if (string.IsNullOrEmpty(sStore))
            {
                throw new GDataRequestException("PICASA_STORE names no store");
            }
            string[] lstParts = Parts(FeedUri);
            string sFolder = Path.Combine(sStore, lstParts[0]);
            if (Depth > 0)
            {
                sFolder = Path.Combine(sFolder, lstParts[Depth]);
            }
            if (lstParts[0].Length == 0 || !Directory.Exists(sFolder))
            {
                throw new GDataRequestException("Not found: " + FeedUri);
            }
            return sFolder;
        }

        private static int QueryValue(Uri FeedUri, string Name, int Default)
        {
            foreach (string sPair in FeedUri.Query.TrimStart('?').Split('&'))
            {
                if (sPair.StartsWith(Name + "="))
                {
                    return int.Parse(sPair.Substring(Name.Length + 1));
                }
            }
            return Default;
        }

        private static string[] Sorted(string[] Paths)
        {
            Array.Sort(Paths, StringComparer.Ordinal);
            return Paths;
        }

        private static string[] PhotoFiles(string Album)
        {
            return Sorted(Array.FindAll(Directory.GetFiles(Album), delegate(string s) { return !s.EndsWith(".txt"); }));
        }

        private static PicasaEntry AlbumEntry(PicasaEntry Entry, string User, string Album)
        {
            string[] lstPhotos = PhotoFiles(Album);
            Entry.Title.Text = Path.GetFileName(Album);
            Entry.FeedUri = PicasaQuery.CreatePicasaUri(User) + "/albumid/" + Uri.EscapeDataString(Entry.Title.Text);
            Entry.NumPhotos = lstPhotos.Length;
            Entry.ThumbnailUrl = (lstPhotos.Length > 0) ? new Uri(lstPhotos[0]).AbsoluteUri : string.Empty;
            return Entry;
        }

        private static PicasaEntry PhotoEntry(string File)
        {
            PicasaEntry entry = new PicasaEntry();
            entry.Title.Text = Path.GetFileName(File);
            if (System.IO.File.Exists(File + ".txt"))
            {
                string sText = System.IO.File.ReadAllText(File + ".txt", Encoding.UTF8);
                int nBreak = (sText + "\n").IndexOf('\n');
                entry.Summary.Text = sText.Substring(0, nBreak).TrimEnd('\r');
                entry.Description = sText.Substring(Math.Min(nBreak + 1, sText.Length)).Trim();
            }
            entry.ContentUrl = new Uri(File).AbsoluteUri;
            entry.ThumbnailUrl = entry.ContentUrl;
            string sExtension = Path.GetExtension(File).TrimStart('.').ToLowerInvariant();
            entry.ContentType = "image/" + ((sExtension == "jpg") ? "jpeg" : sExtension);
            return entry;
        }
    }
}
