/*
 * Wraps a user account through the session's GData service. GetAlbums queries the user's album
 * feed once and caches a PicasaAlbum for each entry. CreateAlbum inserts a new album entry and
 * clears that cache, so the next GetAlbums queries again. GetFriends wraps each contacts-feed
 * entry as a new entry-built user.
 */
using Google.GData.Client;
using Google.GData.Photos;
using System;
using System.Collections.Generic;

namespace Obvivia.PicasaCommunity
{
    /// <summary>
    /// A user is built either from a name or from a contact entry; only a name-built user can
    /// create albums.
    /// </summary>
    public class PicasaUser : PicasaSetProvider
    {
        /// <summary>
        /// Null for a user built from a name.
        /// </summary>
        private PicasaEntry entryUser;
        /// <summary>
        /// Null means the albums are not loaded yet; CreateAlbum resets it to null.
        /// </summary>
        private List<PicasaPhotoProvider> lstAlbums;
        private string sUserName = string.Empty;

        internal PicasaUser(PicasaSession Host, string TargetUser)
            : base(Host)
        {
            sUserName = TargetUser;
        }

        internal PicasaUser(PicasaSession Host, PicasaEntry TargetEntity)
            : base(Host)
        {
            entryUser = TargetEntity;
        }

        public override string Name
        {
            // A user built from a contact entry is named by the entry's title.
            get { return string.IsNullOrEmpty(sUserName) ? entryUser.Title.Text : sUserName; }
        }

        public override string Location
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns a new array on each call; service errors propagate to the caller.
        /// </summary>
        public override PicasaPhotoProvider[] GetAlbums()
        {
            if (lstAlbums == null)
            {
                lstAlbums = new List<PicasaPhotoProvider>();
                AlbumQuery query = new AlbumQuery();
                // Chooses the feed owner the same way Name does.
                if (string.IsNullOrEmpty(sUserName))
                {
                    query.Uri = new Uri(PicasaQuery.CreatePicasaUri(entryUser.Title.Text));
                }
                else
                {
                    query.Uri = new Uri(PicasaQuery.CreatePicasaUri(sUserName));
                }

                PicasaFeed albumFeed = objSession.Service.Query(query);
                foreach (PicasaEntry entry in albumFeed.Entries)
                {
                    lstAlbums.Add(new PicasaAlbum(objSession, entry));
                }
            }
            return lstAlbums.ToArray();
        }

        /// <summary>
        /// Returns an album that wraps the entry the service sent back, not the local one, so it
        /// carries the fields the server filled in.
        /// </summary>
        public PicasaAlbum CreateAlbum(string NewName)
        {
            if (string.IsNullOrEmpty(sUserName))
            {
                throw new Exception("An album can only be created for the currently connected user.");
            }

            AlbumEntry entry = new AlbumEntry();
            entry.Title.Text = NewName;
            entry.Summary.Text = "";

            Uri feedUri = new Uri(PicasaQuery.CreatePicasaUri(sUserName));
            PicasaEntry newEntry = objSession.Service.Insert<AlbumEntry>(feedUri, entry);
            PicasaAlbum returnItem = new PicasaAlbum(objSession, newEntry);

            lstAlbums = null;
            return returnItem;
        }

        /// <summary>
        /// Queries the contacts feed by name; an entry-built user is named by the entry's title.
        /// </summary>
        public PicasaUser[] GetFriends()
        {
            // Not cached: each call queries the service again and returns new user objects.
            List<PicasaUser> lstReturn = new List<PicasaUser>();
            FeedQuery query = new FeedQuery();
            query.Uri = new Uri(string.Format(
                "http://picasaweb.google.com/data/feed/api/user/{0}/contacts?kind=user", Name));
            AtomFeed userFeed = objSession.Service.Query(query);
            foreach (PicasaEntry entry in userFeed.Entries)
            {
                lstReturn.Add(new PicasaUser(objSession, entry));
            }
            return lstReturn.ToArray();
        }
    }
}
