/*
 * Draws a page strip by hand: Prev, up to nine page numbers with "..." markers where pages are
 * hidden, and Next, centred between image-count and page-count labels. PageCount, SelectedPage and
 * MoveFirst clear the viewer list, and the next OnPaint rebuilds it from nFirst and nSelected and
 * lays it out. Mouse handlers hit-test against the bounds from the last paint; a click calls the
 * viewer's Hit, which for page and nav viewers sets SelectedPage, so the list is rebuilt and
 * PageChanged is raised.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;

using Obvivia.Interfaces.MediaExchange;

namespace Obvivia.ConnectorCommon
{
    public partial class PageNavigator : UserControl
    {
        /// <summary>
        /// The most page numbers shown at once; SelectedPage also uses it to centre the selection,
        /// putting it four places from the left.
        /// </summary>
        private int nMaxShowing = 9;
        private Color clrSelected = Color.LightBlue;
        private Color clrBorder = Color.Silver;

        #region Events
        public event EventHandler PageChanged;
        #endregion

        #region Private Members
        /// <summary>
        /// Both nav viewers are reused across rebuilds, so BuildViewers sets their Enabled state
        /// again each time.
        /// </summary>
        private PageNavigator.NavViewer navPrevious;
        private PageNavigator.NavViewer navNext;
        private int nPageCount;
        private int nImageCount;
        /// <summary>
        /// Zero-based first visible page; it may be out of range until BuildViewers clamps it.
        /// </summary>
        private int nFirst;
        private int nSelected;
        /// <summary>
        /// An empty list means the layout must be rebuilt on the next paint.
        /// </summary>
        private List<Viewer> lstViewers = new List<Viewer>();
        #endregion

        #region Construction and rendering
        public PageNavigator()
        {
            InitializeComponent();

            // User painting with double buffering draws each frame off-screen, and ResizeRedraw
            // re-centres the row when the control is resized.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            navPrevious = new NavViewer(this, false);
            navNext = new NavViewer(this, true);
        }
        #endregion

        #region Designable properties
        public Color SelectedColor
        {
            get { return clrSelected; }
            set 
            { 
                clrSelected = value;
                Invalidate();
            }
        }

        public Color BorderColor
        {
            get { return clrBorder; }
            set { clrBorder = value; Invalidate(); }
        }

        /// <summary>
        /// Any set, even to the same value, resets the selection and window to page 0 and raises
        /// PageChanged.
        /// </summary>
        public int PageCount
        {
            get { return nPageCount; }
            set 
            {
                //  Reset everything
                nPageCount = value;
                nSelected = 0;
                nFirst = 0;
                lstViewers.Clear();
                Invalidate();
                SignalPageChange();
            }
        }

        public int ImageCount
        {
            get { return nImageCount; }
            set { nImageCount = value; Invalidate(); }
        }

        /// <summary>
        /// Shifts the window without changing the selection. For example, with 20 pages and nFirst
        /// at 8, MoveFirst(5) gives 13, which the next BuildViewers clamps to 11.
        /// </summary>
        public void MoveFirst(int Move)
        {
            nFirst += Move;
            lstViewers.Clear();
            Invalidate();
        }

        /// <summary>
        /// No range check here. With 20 pages, selecting 10 sets nFirst to 6, so pages 6 to 14 are
        /// shown, labelled 7 to 15.
        /// </summary>
        public int SelectedPage
        {
            get { return nSelected; }
            set 
            {
                nSelected = value;
                nFirst = nSelected - ((nMaxShowing - 1) / 2);
                lstViewers.Clear();
                Invalidate();
                SignalPageChange();
            }
        }
        #endregion

        /// <summary>
        /// Handler exceptions reach the caller; when the change came from a click, OnMouseDown logs
        /// them.
        /// </summary>
        private void SignalPageChange()
        {
            if (PageChanged != null)
            {
                PageChanged(this, System.EventArgs.Empty);
            }
        }

        #region Event handling
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Rectangle rTotal = ClientRectangle;
                Graphics g = e.Graphics;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

                if (lstViewers.Count == 0)
                {
                    BuildViewers();
                }

                if (lstViewers.Count <= 0)
                {
                    return;
                }

                // New PageViewers start unselected, so the highlight is applied on each paint.
                UpdateSelectedPage();

                //  First the text items COUNT and IMAGE in each corner
                string sText = ((nImageCount == 1) ? "1 image" 
                    : string.Format("{0} images", nImageCount));
                Size szText = Size.Ceiling(g.MeasureString(sText, Font));
                g.DrawString(sText, Font, Brushes.Silver, new Point(0,
                    (rTotal.Height - szText.Height) / 2));
                sText = ((nPageCount == 1) ? "1 page"
                    : string.Format("{0} pages", nPageCount));
                szText = Size.Ceiling(g.MeasureString(sText, Font));
                g.DrawString(sText, Font, Brushes.Silver, new Point(rTotal.Right - szText.Width,
                    (rTotal.Height - szText.Height) / 2));

                //  Now measure the viewers
                int nTotal = 0; //  ie, NO preceeding spacing
                // Each viewer gets its Spacing before and after itself. For Prev (16) followed by
                // a page (2), the gap between them is 18 px, and neighbouring pages are 4 px
                // apart.
                foreach (Viewer v in lstViewers)
                {
                    nTotal += v.Spacing;
                    Size sz = v.Measure(g);
                    v.DrawBounds = new Rectangle(nTotal, (rTotal.Height - sz.Height) / 2, sz.Width, sz.Height);
                    nTotal += v.DrawBounds.Width + v.Spacing;
                }

                //  Center it
                int nStart = (rTotal.Width - nTotal) / 2;
                foreach (Viewer v in lstViewers)
                {
                    v.DrawBounds.X += nStart;
                    v.Draw(g);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged instead of escaping the paint handler, and the finally block
                // still raises the Paint event.
                MediaErrorLog.Log(ex);
            }
            finally
            {
                base.OnPaint(e);
            }
        }


        /// <summary>
        /// Only the viewer under the pointer is marked hovered; each setter repaints just the
        /// bounds of a viewer whose state changed.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                base.OnMouseMove(e);

                Viewer v = HitTest(e.X, e.Y);
                foreach (Viewer test in lstViewers)
                {
                    test.MouseOver = test == v;
                }
            }
            catch (Exception ex)
            {
                MediaErrorLog.Log(ex);
            }
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                base.OnMouseDown(e);

                Viewer v = HitTest(e.X, e.Y);
                // Misses and disabled viewers are ignored, for example Prev on the first page;
                // "..." markers are enabled but their Hit does nothing.
                if (v == null || !v.Enabled)
                {
                    return;
                }
                v.Hit();
            }
            catch (Exception ex)
            {
                MediaErrorLog.Log(ex);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            try
            {
                base.OnMouseLeave(e);

                foreach (Viewer v in lstViewers)
                {
                    v.MouseOver = false;
                }
            }
            catch (Exception ex)
            {
                MediaErrorLog.Log(ex);
            }
        }
        #endregion

        /// <summary>
        /// Uses the bounds from the last paint; while the list is cleared and waiting to be
        /// rebuilt, this returns null.
        /// </summary>
        private Viewer HitTest(int X, int Y)
        {
            foreach (Viewer v in lstViewers)
            {
                if (v.DrawBounds.Contains(X, Y))
                {
                    return (v);
                }
            }
            return null;
        }

        #region Layout buider

        /// <summary>
        /// Builds one of three layouts: both nav buttons disabled when there are no pages, every
        /// page when there are nine or fewer, or a window of nine pages with "..." markers.
        /// </summary>
        private void BuildViewers()
        {
            lstViewers = new List<Viewer>();

            //  If we don't have any pages, just leave it GREY
            if (nPageCount == 0)
            {
                navNext.Enabled = false;
                navPrevious.Enabled = false;
                lstViewers.Add(navPrevious);
                lstViewers.Add(navNext);
                return;
            }

            navPrevious.Enabled = (nSelected > 0);
            navNext.Enabled = (nSelected < (nPageCount - 1));

            if (nPageCount <= nMaxShowing)
            {
                lstViewers.Add(navPrevious);
                for (int i = 0; i < nPageCount; ++i)
                {
                    lstViewers.Add(new PageViewer(this, i));
                }
                lstViewers.Add(navNext);
                return;
            }

            //  Else we have too many pages, handle the off-sets
            if ((nFirst + nMaxShowing) > nPageCount)
            {
                nFirst = nPageCount - nMaxShowing;
            }
            if (nFirst < 0)
            {
                nFirst = 0;
            }

            lstViewers.Add(navPrevious);
            // A leading "..." marks pages hidden before the window, and the trailing one below
            // marks pages hidden after it.
            if (nFirst > 0)
            {
                lstViewers.Add(new ShiftViewer(this));
            }
            for (int i = 0; i < nMaxShowing; ++i)
            {
                int nPage = (nFirst + i);
                if (nPage >= nPageCount)
                {
                    //  Stop the count
                    break;
                }
                lstViewers.Add(new PageViewer(this, nPage));
            }

            if ((nFirst + nMaxShowing) < nPageCount)
            {
                lstViewers.Add(new ShiftViewer(this));
            }
            lstViewers.Add(navNext);
        }
        #endregion

        private void UpdateSelectedPage()
        {
            foreach (Viewer v in lstViewers)
            {
                if (!(v is PageViewer))
                {
                    continue;
                }
                PageViewer pv = v as PageViewer;
                pv.Selected = (pv.nPage == nSelected);
            }
        }

        #region Internal classes
        /// <summary>
        /// Base for one clickable cell of the strip; OnPaint sets DrawBounds, and the hover,
        /// selection and enabled setters repaint only that area.
        /// </summary>
        private abstract class Viewer
        {
            protected PageNavigator host;
            protected int nMargin = 4;
            protected bool bEnabled = true;
            protected bool bShowBorder = true;
            protected bool bCanSelect = true;
            protected string sText;
            protected bool bSelected;
            protected bool bMouseOver;

            public Viewer(PageNavigator Target, string Text)
            {
                host = Target;
                sText = Text;
            }

            public abstract void Hit();

            public Rectangle DrawBounds = Rectangle.Empty;

            /// <summary>
            /// Adds a 4 px margin on each side of the text and makes the cell at least as wide as
            /// it is tall. For example, text of 7x13 gives 15x21, widened to 21x21.
            /// </summary>
            public Size Measure(Graphics g)
            {
                Size szText = Size.Ceiling(g.MeasureString(sText, host.Font));
                szText.Width += (nMargin * 2);
                szText.Height += (nMargin * 2);
                if (szText.Width < szText.Height)
                {
                    szText.Width = szText.Height;
                }
                return szText;
            }

            public abstract int Spacing { get; }

            /// <summary>
            /// Fills a vertical gradient from white to FillColor whose bell peaks at 40% of the
            /// height, then draws the text centred inside the margin; ShiftViewer skips the border.
            /// </summary>
            public void Draw(Graphics g)
            {
                //  Background
                using (LinearGradientBrush lb = new LinearGradientBrush(DrawBounds,
                    Color.White, FillColor, LinearGradientMode.Vertical))
                {
                    lb.SetSigmaBellShape(0.4f);
                    g.FillRectangle(lb, DrawBounds);
                }

                //  Text
                using (Brush b = new SolidBrush(TextColor))
                using (StringFormat sf = new StringFormat(StringFormatFlags.NoClip))
                {
                    sf.Alignment = StringAlignment.Center;

                    g.DrawString(sText, host.Font, b,
                        Rectangle.Inflate(DrawBounds, -nMargin, -nMargin), sf);
                }

                if (!bShowBorder)
                {
                    return;
                }
                using (Pen p = new Pen(BorderColor))
                {
                    g.DrawRectangle(p, DrawBounds);
                }
            }

            /// <summary>
            /// Viewers that cannot be selected are forced to false, and the cell is repainted only
            /// when the value changes.
            /// </summary>
            public bool Selected
            {
                get { return bSelected; }
                set 
                {
                    if (!bCanSelect)
                    {
                        value = false;
                    }
                    if (value == bSelected)
                    {
                        return;
                    }
                    bSelected = value;
                    host.Invalidate(DrawBounds);
                }
            }


            public bool MouseOver
            {
                get { return bMouseOver; }
                set 
                {
                    if (!bCanSelect)
                    {
                        value = false;
                    }
                    if (value == bMouseOver)
                    {
                        return;
                    }
                    bMouseOver = value;
                    host.Invalidate(DrawBounds);
                }
            }

            public bool Enabled
            {
                get { return bEnabled; }
                set 
                {
                    if (value == bEnabled)
                    {
                        return;
                    }
                    bEnabled = value;
                    host.Invalidate(DrawBounds);
                }
            }

            protected Color TextColor
            {
                get
                {
                    if (!bEnabled)
                    {
                        return Color.Gainsboro;
                    }
                    return host.ForeColor;
                }
            }

            protected Color BorderColor
            {
                get {
                    if (!bEnabled)
                    {
                        return Color.Gainsboro;
                    }
                    return host.BorderColor;
                }
            }

            /// <summary>
            /// Priority: disabled, then selected, then hovered, then plain white.
            /// </summary>
            protected Color FillColor
            {
                get
                {
                    if (!bEnabled)
                    {
                        return Color.White;
                    }
                    if (bSelected)
                    {
                        return host.clrSelected;
                    }
                    if (bMouseOver)
                    {
                        return Color.WhiteSmoke;
                    }
                    return Color.White;
                }
            }
        }

        /// <summary>
        /// nPage is zero-based and its label is one-based, so page 0 shows "1".
        /// </summary>
        private class PageViewer : Viewer
        {
            public int nPage;

            public PageViewer(PageNavigator Target, int Page)
                : base(Target, ((Page + 1).ToString()))
            {
                nPage = Page;
            }

            public override void Hit()
            {
                host.SelectedPage = nPage;
            }

            public override int Spacing
            {
                get { return 2; }
            }
        }

        /// <summary>
        /// Marks hidden pages; it has no border, is never highlighted, and ignores clicks.
        /// </summary>
        private class ShiftViewer : Viewer
        {
            public ShiftViewer(PageNavigator Target)
                : base(Target, "...")
            {
                bShowBorder = false;
                bCanSelect = false;
            }

            public override void Hit()
            {
                //  Do nothing
            }

            public override int Spacing
            {
                get { return 2; }
            }
        }

        /// <summary>
        /// Hit moves the selection by one page; BuildViewers enables it only when that move stays
        /// within the page range.
        /// </summary>
        private class NavViewer : Viewer
        {
            private bool bForward;

            public NavViewer(PageNavigator Target, bool Direction)
                : base(Target, Direction ? "Next" : "Prev")
            {
                bForward = Direction;
            }

            public override void Hit()
            {
                host.SelectedPage += (bForward ? 1 : -1);
            }

            public override int Spacing
            {
                get { return 16; }
            }
        }

        #endregion
    }
}
