/*
 * Orders photo-set providers by Name using culture-sensitive string comparison.
 */
using System.Collections.Generic;

namespace Obvivia.PicasaCommunity
{
    public class PicasaUserCompare
        : IComparer<PicasaSetProvider>
    {
        #region IComparer<PicasaSetProvider> Members

        /// <summary>
        /// Puts nulls last, so Compare(null, a) is 1; a non-null argument that isn't a
        /// PicasaSetProvider makes the cast throw.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (y == null)
            {
                return -1;
            }
            return string.Compare(((PicasaSetProvider)x).Name, ((PicasaSetProvider)y).Name);
        }

        /// <summary>
        /// Has no null check, so a null argument throws a NullReferenceException.
        /// </summary>
        public int Compare(PicasaSetProvider x, PicasaSetProvider y)
        {
            return string.Compare(x.Name, y.Name);
        }

        #endregion
    }
}
