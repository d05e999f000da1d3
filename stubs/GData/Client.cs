// Stand-in for Google's GData client (Google.GData.Client), which no registry here serves: only
// the members that the connector calls. The service's work is done by PicasaService on a store.
using System;
using System.Collections.Generic;

namespace Google.GData.Client
{
    public class FeedQuery
    {
        public Uri Uri { get; set; }
    }

    public class AtomTextConstruct
    {
        public string Text = string.Empty;
    }

    public class AtomEntry
    {
        public AtomTextConstruct Title { get; } = new AtomTextConstruct();
        public AtomTextConstruct Summary { get; } = new AtomTextConstruct();
    }

    public class AtomFeed
    {
        public List<AtomEntry> Entries { get; } = new List<AtomEntry>();
    }

    /// <summary>
    /// The service refused a request.
    /// </summary>
    public class GDataRequestException : Exception
    {
        public GDataRequestException(string Message) : base(Message)
        {
        }
    }

    public abstract class Service
    {
        protected string sUser;
        protected string sPassword;

        /// <summary>
        /// Sign-in is not rebuilt: the credentials are kept and no password is checked.
        /// </summary>
        public void SetUserCredentials(string User, string Password)
        {
            sUser = User;
            sPassword = Password;
        }

        public AtomFeed Query(FeedQuery Query)
        {
            AtomFeed feed = new AtomFeed();
            ReadFeed(Query.Uri, feed);
            return feed;
        }

        public TEntry Insert<TEntry>(Uri FeedUri, TEntry Entry) where TEntry : AtomEntry
        {
            InsertEntry(FeedUri, Entry);
            return Entry;
        }

        protected abstract void ReadFeed(Uri FeedUri, AtomFeed Feed);

        protected abstract void InsertEntry(Uri FeedUri, AtomEntry Entry);
    }
}
