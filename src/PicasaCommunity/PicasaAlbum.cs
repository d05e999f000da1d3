/*
 * Wraps one album entry from the photo service. Name, photo count and cover address are read
 * straight from the entry. Photos are fetched by querying the album's feed through the session's
 * service, and uploads post into that same feed. The paged overload adds start-index and
 * max-results to the feed address; both overloads share QueryPhotos.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Google.GData.Photos;

namespace Obvivia.PicasaCommunity
{
  /// <summary>
  /// A Picasa album
  /// </summary>
  public class PicasaAlbum : PicasaPhotoProvider
  {
    private PicasaSession objSession;
    private PicasaEntry entryAlbum;

    internal PicasaAlbum(PicasaSession Host, PicasaEntry TargetEntry)
    {
      objSession = Host;
      entryAlbum = TargetEntry;
    }

    public override string Name
    {
      get { return entryAlbum.Title.Text; }
    }

    public override int PhotoCount
    {
      get { return entryAlbum.NumPhotos; }
    }

    public override string CoverURL
    {
      get { return entryAlbum.ThumbnailUrl; }
    }

    public override bool SupportsPagedAccess
    {
      get { return true; }
    }

    public override PicasaPhoto[] GetPhotos()
    {
      return QueryPhotos(entryAlbum.FeedUri);
    }

    public override PicasaPhoto[] GetPhotos(int Page, int PhotoPerPage)
    {
      // Pages count from 1, and the feed's start-index is 1-based. Example: page 3 at 20 per page
      // gives start-index 41 and max-results 20.
      return QueryPhotos(string.Format("{0}?start-index={1}&max-results={2}",
        entryAlbum.FeedUri, ((Page - 1) * PhotoPerPage) + 1, PhotoPerPage));
    }

    private PicasaPhoto[] QueryPhotos(string FeedUri)
    {
      PicasaQuery query = new PicasaQuery();
      query.Uri = new Uri(FeedUri);
      List<PicasaPhoto> lstPhotos = new List<PicasaPhoto>();
      // Only the entries in this one query response are returned, each wrapped as a PicasaPhoto in
      // feed order.
      foreach (PicasaEntry entry in objSession.Service.Query(query).Entries)
      {
        lstPhotos.Add(new PicasaPhoto(entry));
      }
      return lstPhotos.ToArray();
    }

    /// <summary>
    /// Upload a photo into this album
    /// </summary>
    /// <param name="Data">Photo data</param>
    /// <param name="ContentType">Its content type</param>
    /// <param name="Caption">Its caption</param>
    /// <param name="Description">Its description</param>
    public void UploadPhoto(Stream Data, string ContentType, string Caption, string Description)
    {
      // The photo is posted to the album's own feed address, so it lands in this album.
      objSession.Service.Insert(new Uri(entryAlbum.FeedUri), Data, ContentType, Caption, Description);
    }
  }
}
