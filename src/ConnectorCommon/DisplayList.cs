/*
 * Draws a scrollable set of items as picture cells, each with its name underneath, and keeps track
 * of which ones are selected. ArrangeItems works out every item's cell rectangle in content
 * coordinates from the icon size, aspect, padding and margin, and sets the scroll range to match.
 * OnPaint shifts drawing by the scroll position, and HitTest undoes that shift to map a mouse
 * point back to an item. GetImage fetches pictures lazily from the shared cache and shows a blank
 * until an entry completes; the completion handler then queues a repaint. Selection lives in each
 * item's bSelected flag and is reported through SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Obvivia.Interfaces.MediaExchange;

namespace Obvivia.ConnectorCommon
{
    /// <summary>
    /// A list of items drawn as pictures with their names, in cells that wrap into rows or run in
    /// one strip. Pictures load through the one InternetCache that serves the connector.
    /// </summary>
    public class DisplayList : UserControl
    {
        public enum SelectMode
        {
            Single, Multi
        }

        /// <summary>
        /// Created on first use by Cache and then shared by every DisplayList in the process.
        /// </summary>
        private static InternetCache objCache;
        private Color clrSelected = Color.FromArgb(203, 210, 242);

        #region Events
        public event EventHandler SelectionChanged;
        #endregion

        #region Private Members
        private int nIconSize = 100;
        private float fIconAspect = 1;
        private int nIconMargin = 4;
        private int nIconPadding = 4;
        private bool bVertical = true;
        private SelectMode nMode = SelectMode.Single;
        private List<DisplayListItem> lstItems = new List<DisplayListItem>();
        /// <summary>
        /// Item under the most recent mouse-down, or null when that press landed on empty space.
        /// OnDoubleClick reads it to decide whether to pass the double click on.
        /// </summary>
        private DisplayListItem itemMouseDown;
        /// <summary>
        /// Loaded once per list from BlankURL and drawn for every item whose picture isn't ready
        /// yet.
        /// </summary>
        private Bitmap bmpBlank;
        #endregion

        #region Construction
        public DisplayList()
        {
            // User painting together with double buffering lets OnPaint draw every cell itself
            // without flicker. ResizeRedraw repaints the whole control whenever its size changes.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // Scroll bars appear only when ArrangeItems sets AutoScrollMinSize larger than the
            // client area.
            AutoScroll = true;
        }

        /// <summary>
        /// The cache shared by every list and by whatever else the connector downloads.
        /// </summary>
        public static InternetCache Cache
        {
            get
            {
                // The lock makes two threads that read Cache for the first time at once get the
                // same instance.
                lock (InternetCache.ThreadingLock)
                {
                    if (objCache == null)
                    {
                        objCache = new InternetCache();
                    }
                    return objCache;
                }
            }
        }
        #endregion

        #region Designable properties
        public int IconSize
        {
            get { return nIconSize; }
            // Every cell's size and place depends on this value, so the list is re-laid out at
            // once; the same holds for the setters below.
            set { nIconSize = value; ArrangeItems(); }
        }

        /// <summary>
        /// Width over height of the picture: 6 gives a picture six times wider than high.
        /// </summary>
        public float IconAspect
        {
            get { return fIconAspect; }
            set { fIconAspect = value; ArrangeItems(); }
        }

        public int IconMargin
        {
            get { return nIconMargin; }
            set { nIconMargin = value; ArrangeItems(); }
        }

        public int IconPadding
        {
            get { return nIconPadding; }
            set { nIconPadding = value; ArrangeItems(); }
        }

        /// <summary>
        /// True wraps the cells into rows that scroll up and down; false runs them in one strip
        /// that scrolls sideways.
        /// </summary>
        public bool IsVerticalScroll
        {
            get { return bVertical; }
            set { bVertical = value; ArrangeItems(); }
        }

        public SelectMode SelectionMode
        {
            get { return nMode; }
            // Changing the mode leaves the current selection as it is and doesn't repaint.
            set { nMode = value; }
        }
        #endregion

        #region Items and selection
        public void AddItem(DisplayListItem Target)
        {
            lstItems.Add(Target);
            // Each addition re-places every cell and repaints the control.
            ArrangeItems();
        }

        /// <summary>
        /// Empties the list and its selection without raising SelectionChanged.
        /// </summary>
        public void ClearItems()
        {
            lstItems.Clear();
            // Forgetting the pressed item stops a later double click from acting on an item that
            // was just removed.
            itemMouseDown = null;
            ArrangeItems();
        }

        public DisplayListItem[] AllItems
        {
            // The array is a fresh copy, so changing it doesn't change the list; the items
            // themselves are shared.
            get { return lstItems.ToArray(); }
        }

        public DisplayListItem[] SelectedItems
        {
            // Selected items come back in list order, not in the order they were clicked.
            get { return lstItems.FindAll(delegate(DisplayListItem di) { return di.bSelected; }).ToArray(); }
        }

        public DisplayListItem SelectedItem
        {
            get
            {
                DisplayListItem[] lstSelected = SelectedItems;
                return (lstSelected.Length > 0) ? lstSelected[0] : null;
            }
            set
            {
                // Setting null clears the selection and raises no event. Setting an item raises
                // SelectionChanged even when that item was already the only one selected, because
                // the result of SelectOnly isn't checked here.
                SelectOnly(value);
                if (value != null)
                {
                    SignalSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Selects the one item and tells whether the selection changed.
        /// </summary>
        private bool SelectOnly(DisplayListItem Target)
        {
            bool bChanged = false;
            foreach (DisplayListItem di in lstItems)
            {
                // An item counts as a change only if its flag flips. For example, if the target is
                // already the only selected item, no flag flips and the method returns false.
                bChanged |= (di.bSelected != (di == Target));
                di.bSelected = (di == Target);
            }
            Invalidate();
            return bChanged;
        }

        private void SignalSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Layout
        private Size CellSize
        {
            get
            {
                // Example: size 100, aspect 1 and padding 4 give a cell 108 wide and 100 + 8 +
                // Font.Height + 2 high. With aspect 6 the picture height is 100 / 6, cast to 16.
                return new Size(nIconSize + (nIconPadding * 2),
                    (int)(nIconSize / fIconAspect) + (nIconPadding * 2) + Font.Height + 2);
            }
        }

        /// <summary>
        /// Places every cell and sets the scroll range to what the cells cover.
        /// </summary>
        private void ArrangeItems()
        {
            Size szCell = CellSize;
            // Example: client width 500, margin 4 and cell width 108 give (500 - 4) / 112 = 4
            // cells per row. Math.Max keeps at least one column when the control is narrower than
            // a cell, so the % and / below never divide by zero. In strip mode int.MaxValue keeps
            // every item in row 0 with column equal to its index.
            int nPerLine = bVertical ? Math.Max(1, (ClientSize.Width - nIconMargin) / (szCell.Width + nIconMargin)) : int.MaxValue;
            Size szTotal = Size.Empty;
            for (int i = 0; i < lstItems.Count; ++i)
            {
                int nColumn = i % nPerLine;
                int nRow = i / nPerLine;
                // Rectangles are in unscrolled content coordinates; OnPaint and HitTest apply the
                // scroll offset themselves.
                Rectangle rect = new Rectangle(nIconMargin + nColumn * (szCell.Width + nIconMargin),
                    nIconMargin + nRow * (szCell.Height + nIconMargin), szCell.Width, szCell.Height);
                lstItems[i].rectCell = rect;
                // The total includes one trailing margin past the last cell, so the last row or
                // column isn't flush against the edge when scrolled to the end.
                szTotal = new Size(Math.Max(szTotal.Width, rect.Right + nIconMargin),
                    Math.Max(szTotal.Height, rect.Bottom + nIconMargin));
            }
            // Only the scrolling axis gets a minimum size. The other axis stays 0, so no scroll
            // bar is forced across it.
            AutoScrollMinSize = bVertical ? new Size(0, szTotal.Height) : new Size(szTotal.Width, 0);
            Invalidate();
        }

        private DisplayListItem HitTest(int X, int Y)
        {
            // AutoScrollPosition is negative once the control is scrolled, so subtracting it adds
            // the offset. Example: scrolled down 50 gives Y = -50, and a click at client Y 10 maps
            // to content Y 60.
            Point pt = new Point(X - AutoScrollPosition.X, Y - AutoScrollPosition.Y);
            return lstItems.Find(delegate(DisplayListItem di) { return di.rectCell.Contains(pt); });
        }
        #endregion

        #region Pictures
        /// <summary>
        /// The item's picture once its cache entry holds it, else the cache's blank image.
        /// </summary>
        private Bitmap GetImage(DisplayListItem Target)
        {
            // A picture that has loaded is kept on the item and never looked up again.
            if (Target.bmpImage == null)
            {
                if (Target.ceImage == null)
                {
                    Target.ceImage = Cache.Find(Target.ImageURL);
                    // The handler is attached only when the entry is first fetched, so each item
                    // subscribes once.
                    Target.ceImage.Complete += new EventHandler(HandleImageComplete);
                }
                if (Target.ceImage.IsAvailable)
                {
                    // If decoding fails, LoadImage gives null and bmpImage stays null, so the next
                    // paint tries to load it again.
                    Target.bmpImage = LoadImage(Target.ceImage);
                }
            }
            if (Target.bmpImage != null)
            {
                return Target.bmpImage;
            }
            if (bmpBlank == null)
            {
                // If the blank can't be decoded, this gives null; OnPaint then draws no picture
                // for that cell.
                bmpBlank = LoadImage(Cache.Find(InternetCache.BlankURL));
            }
            return bmpBlank;
        }

        private static Bitmap LoadImage(InternetCache.CacheEntry Entry)
        {
            try
            {
                // The picture is decoded from the entry's bytes in memory. A failed decode is
                // logged and gives null rather than throwing into OnPaint.
                using (MemoryStream ms = new MemoryStream(Entry.GetData()))
                {
                    return new Bitmap(ms);
                }
            }
            catch (Exception ex)
            {
                MediaErrorLog.Log(ex);
                return null;
            }
        }

        private void HandleImageComplete(object sender, EventArgs e)
        {
            // Complete may be raised on another thread, so the repaint is posted to the control's
            // thread. BeginInvoke needs a live window handle, so the event is ignored before the
            // handle exists or after disposal.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new MethodInvoker(Invalidate));
            }
        }
        #endregion

        #region Event handling
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                // The cells are in content coordinates, so the whole drawing is shifted by the
                // scroll position.
                g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
                StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
                sf.Alignment = StringAlignment.Center;
                sf.Trimming = StringTrimming.EllipsisCharacter;

                foreach (DisplayListItem di in lstItems)
                {
                    Rectangle rectCell = di.rectCell;
                    if (di.bSelected)
                    {
                        using (Brush b = new SolidBrush(clrSelected))
                        {
                            g.FillRectangle(b, rectCell);
                        }
                        g.DrawRectangle(Pens.Silver, rectCell);
                    }

                    // The picture area is nIconSize wide and nIconSize / aspect high, inset by the
                    // padding, which matches the size that CellSize reserves.
                    Rectangle rectPicture = new Rectangle(rectCell.X + nIconPadding, rectCell.Y + nIconPadding,
                        nIconSize, (int)(nIconSize / fIconAspect));
                    Bitmap bmp = GetImage(di);
                    if (bmp != null)
                    {
                        g.DrawImage(bmp, Fit(bmp.Size, rectPicture));
                    }

                    // The name sits one pixel below the picture, spans the full cell width, is
                    // centred on a single line and is cut with an ellipsis when too long.
                    Rectangle rectText = new Rectangle(rectCell.X, rectPicture.Bottom + 1, rectCell.Width, Font.Height + 2);
                    using (Brush b = new SolidBrush(ForeColor))
                    {
                        g.DrawString(di.Name, Font, b, rectText, sf);
                    }
                }
                sf.Dispose();
            }
            catch (Exception ex)
            {
                MediaErrorLog.Log(ex);
            }
            finally
            {
                // Running base.OnPaint in finally keeps Paint event handlers working even when
                // drawing a cell throws.
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// The largest rectangle of the picture's aspect that fits in the area, centred.
        /// </summary>
        private static Rectangle Fit(Size Picture, Rectangle Area)
        {
            // Example: a 200x100 picture in a 100x100 area scales by min(0.5, 1) = 0.5 to 100x50
            // and is moved down (100 - 50) / 2 = 25.
            float fScale = Math.Min((float)Area.Width / Picture.Width, (float)Area.Height / Picture.Height);
            int nWidth = (int)(Picture.Width * fScale);
            int nHeight = (int)(Picture.Height * fScale);
            return new Rectangle(Area.X + (Area.Width - nWidth) / 2, Area.Y + (Area.Height - nHeight) / 2, nWidth, nHeight);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A new width can change how many cells fit per row, so the cells are placed again.
            ArrangeItems();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            // The cells are drawn relative to the scroll position, so the whole client area is
            // repainted after a scroll.
            Invalidate();
        }

        /// <summary>
        /// A click selects the item under the mouse; in Multi mode Ctrl+click adds or removes it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                base.OnMouseDown(e);
                // Taking focus on the click lets keyboard input reach this list.
                Focus();

                itemMouseDown = HitTest(e.X, e.Y);
                if (itemMouseDown == null)
                {
                    // A click on empty space leaves the selection as it is, but clears
                    // itemMouseDown, so a following double click is swallowed.
                    return;
                }
                if (nMode == SelectMode.Multi && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    // Ctrl+click in Multi mode flips only this item and always raises
                    // SelectionChanged.
                    itemMouseDown.bSelected = !itemMouseDown.bSelected;
                    Invalidate();
                }
                else if (!SelectOnly(itemMouseDown))
                {
                    // A plain click on the item that is already the only one selected raises no
                    // event.
                    return;
                }
                SignalSelectionChanged();
            }
            catch (Exception ex)
            {
                // Exceptions from SelectionChanged handlers are also caught and logged here.
                MediaErrorLog.Log(ex);
            }
        }

        /// <summary>
        /// Only a double click on an item raises DoubleClick.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            // itemMouseDown was set by the mouse-down that came before the double click.
            if (itemMouseDown != null)
            {
                base.OnDoubleClick(e);
            }
        }
        #endregion
    }
}
