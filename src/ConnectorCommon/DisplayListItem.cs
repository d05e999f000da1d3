using System;
using System.Drawing;

namespace Obvivia.ConnectorCommon
{
    /// <summary>
    /// One entry of a DisplayList: a name and the address of its picture.
    /// </summary>
    public class DisplayListItem
    {
        private string sName;
        private string sImageURL;
        internal bool bSelected;
        internal Rectangle rectCell;
        internal InternetCache.CacheEntry ceImage;
        internal Bitmap bmpImage;

        /// <summary>
        /// Without an address the item shows the cache's blank image.
        /// </summary>
        public DisplayListItem(string Name, string ImageURL)
        {
            sName = Name ?? string.Empty;
            sImageURL = string.IsNullOrEmpty(ImageURL) ? InternetCache.BlankURL : ImageURL;
        }

        public string Name
        {
            get { return sName; }
        }

        public string ImageURL
        {
            get { return sImageURL; }
        }
    }
}
