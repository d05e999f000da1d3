/*
 * Drives DisplayList and FormUploadParallel on live forms. Clicks land at computed cell positions,
 * and the selection, SelectionChanged count and DoubleClick count are checked after each step. A
 * picture item is painted before and after its download. The upload-window tests hand gated
 * operations to ShowOperations, open the gates from a thread-pool thread, and check each
 * operation's final state once the call returns.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Obvivia.ConnectorCommon;
using Xunit;

namespace Obvivia.Tests
{
    public class DisplayListTests
    {
        /// <summary>
        /// Photo-list settings: square cells 124 wide with 12 between them.
        /// </summary>
        private static DisplayList Show(Form Host, DisplayList.SelectMode Mode, params DisplayListItem[] Items)
        {
            // The list is sized to match the host's client area, so cell positions in Click and
            // the pixel probes refer to a known layout.
            DisplayList list = new DisplayList();
            list.IconSize = 100;
            list.IconMargin = 12;
            list.IconPadding = 12;
            list.Size = new Size(500, 300);
            list.SelectionMode = Mode;
            Host.Controls.Add(list);
            Host.ClientSize = new Size(500, 300);
            Host.Show();
            // Items are added after the form is shown, so each one joins a list that already has
            // its final size.
            foreach (DisplayListItem di in Items)
            {
                list.AddItem(di);
            }
            return list;
        }

        private static void Click(DisplayList List, int Cell)
        {
            // Cells step by 124 plus 12, which is 136 pixels, and the point is 20 pixels into the
            // chosen cell. Cell 1 gives x = 156; cell 3 gives 428, past the third and last item
            // used here.
            Ui.Mouse(List, "OnMouseDown", 20 + Cell * 136, 20);
        }

        [Fact]
        public void ClicksAndTheSetterSelectAndRaise()
        {
            Ui.Run(delegate
            {
                using (Form f = new Form())
                {
                    DisplayListItem a = new DisplayListItem("a", null), b = new DisplayListItem("b", null), c = new DisplayListItem("c", null);
                    DisplayList list = Show(f, DisplayList.SelectMode.Single, a, b, c);
                    int nChanges = 0, nDoubleClicks = 0;
                    list.SelectionChanged += delegate { ++nChanges; };
                    list.DoubleClick += delegate { ++nDoubleClicks; };

                    // Clicking the same item twice must raise SelectionChanged only once, because
                    // selecting what is already selected is not a change.
                    Click(list, 1);
                    Assert.Same(b, list.SelectedItem);
                    Assert.Equal(1, nChanges);
                    Click(list, 1);
                    Assert.Equal(1, nChanges);
                    // OnDoubleClick is protected on Control, so reflection raises DoubleClick here
                    // without a real double click.
                    typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                    Assert.Equal(1, nDoubleClicks);

                    // Setting SelectedItem from code raises SelectionChanged just as a click does,
                    // bringing the count to 2.
                    list.SelectedItem = c;
                    Assert.Equal(new[] { c }, list.SelectedItems);
                    Assert.Equal(2, nChanges);
                    // No item sits at the fourth cell, so this click keeps c selected and raises
                    // nothing.
                    Click(list, 3);
                    Assert.Same(c, list.SelectedItem);
                    Assert.Equal(2, nChanges);
                    Assert.Equal(new[] { a, b, c }, list.AllItems);
                }
            });
        }

        [Fact]
        public void CtrlClickAddsAndRemovesInMultiMode()
        {
            Ui.Run(delegate
            {
                using (Form f = new Form())
                {
                    DisplayListItem a = new DisplayListItem("a", null), b = new DisplayListItem("b", null), c = new DisplayListItem("c", null);
                    DisplayList list = Show(f, DisplayList.SelectMode.Multi, a, b, c);
                    int nChanges = 0;
                    list.SelectionChanged += delegate { ++nChanges; };
                    // A plain click on cell 0 selects a and is the first change.
                    Click(list, 0);
                    Point pt = list.PointToScreen(new Point(250, 250));
                    // xdotool parks the pointer at an inner point of the list and holds the ctrl
                    // key down. The later clicks are counted as ctrl-clicks only once
                    // Control.ModifierKeys reports that key.
                    Process.Start("xdotool", string.Format("mousemove {0} {1} keydown ctrl", pt.X, pt.Y)).WaitForExit();
                    try
                    {
                        Ui.Until(() => (Control.ModifierKeys & Keys.Control) == Keys.Control);
                        Click(list, 2);
                        Assert.Equal(new[] { a, c }, list.SelectedItems);
                        Click(list, 0);
                        Assert.Equal(new[] { c }, list.SelectedItems);
                    }
                    finally
                    {
                        // Ctrl is released in finally so a failed assertion cannot leave the key
                        // held for the clicks and tests that follow.
                        Process.Start("xdotool", "keyup ctrl").WaitForExit();
                        Ui.Until(() => Control.ModifierKeys == Keys.None);
                    }
                    // The three changes are: a alone, then a and c after the ctrl-click on cell 2,
                    // then c alone after the ctrl-click that removes a.
                    Assert.Equal(3, nChanges);
                    // Without ctrl, a click in Multi mode replaces the whole selection with the
                    // clicked item.
                    Click(list, 1);
                    Assert.Equal(new[] { b }, list.SelectedItems);

                    // Clearing a list that holds a selection counts as a fourth change and leaves
                    // SelectedItem null.
                    list.ClearItems();
                    Assert.Empty(list.AllItems);
                    Assert.Null(list.SelectedItem);
                    Assert.Equal(4, nChanges);
                }
            });
        }

        [Fact]
        public void PictureReplacesTheBlankWhenItsDownloadCompletes()
        {
            Ui.Run(delegate
            {
                string sURL = new Uri(Ui.Picture(Ui.TempFolder(), "red.png", Color.Red, 10, 10)).AbsoluteUri;
                using (Form f = new Form())
                {
                    DisplayList list = Show(f, DisplayList.SelectMode.Single, new DisplayListItem("red", sURL));
                    using (Bitmap b = Ui.Paint(list))
                    {
                        // Before the picture arrives, the probed point inside the first cell is
                        // white. After the cache reports the URL available, the same point must be
                        // red.
                        Assert.Equal(Color.White.ToArgb(), b.GetPixel(74, 74).ToArgb());
                    }
                    Ui.Until(() => DisplayList.Cache.Find(sURL).IsAvailable);
                    using (Bitmap b = Ui.Paint(list))
                    {
                        Assert.Equal(Color.Red.ToArgb(), b.GetPixel(74, 74).ToArgb());
                    }
                }
            });
        }
    }

    public class FormUploadParallelTests
    {
        [Fact]
        public void RunsEveryOperationAndClosesWhenTheyEnd()
        {
            Ui.Run(delegate
            {
                // The second operation is set to fail, so one run shows a normal end and the other
                // an abort.
                MediaAsyncOperationTests.GatedOperation[] ops = { new MediaAsyncOperationTests.GatedOperation(), new MediaAsyncOperationTests.GatedOperation() };
                ops[1].Fail = true;
                ThreadPool.QueueUserWorkItem(delegate
                {
                    // The gates open only after a half-second delay, so both operations are still
                    // running when ShowOperations takes them. ShowOperations returns only after
                    // both have ended.
                    Thread.Sleep(500);
                    ops[0].Gate.Set();
                    ops[1].Gate.Set();
                });
                using (FormUploadParallel frm = new FormUploadParallel())
                {
                    frm.ShowOperations("Uploading", ops);
                }
                Assert.Equal(MediaAsyncOperation.State.Complete, ops[0].CurrentState);
                Assert.Equal(MediaAsyncOperation.State.Aborted, ops[1].CurrentState);
            });
        }

        [Fact]
        public void CancelCancelsWhatStillRuns()
        {
            Ui.Run(delegate
            {
                MediaAsyncOperationTests.GatedOperation[] ops = { new MediaAsyncOperationTests.GatedOperation(), new MediaAsyncOperationTests.GatedOperation() };
                // Only the first gate opens, so the second operation is still running when the
                // cancel comes.
                ops[0].Gate.Set();
                using (FormUploadParallel frm = new FormUploadParallel())
                {
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        // Polls every 20 ms until the first operation completes, so the cancel can
                        // reach only the second one.
                        while (ops[0].CurrentState != MediaAsyncOperation.State.Complete)
                        {
                            Thread.Sleep(20);
                        }
                        // BeginInvoke puts the button clicks on the form's own thread, which owns
                        // its controls.
                        frm.BeginInvoke(new MethodInvoker(delegate
                        {
                            foreach (Control c in frm.Controls)
                            {
                                if (c is Button)
                                {
                                    ((Button)c).PerformClick();
                                }
                            }
                        }));
                    });
                    frm.ShowOperations("Uploading", ops);
                }
                Assert.Equal(MediaAsyncOperation.State.Complete, ops[0].CurrentState);
                Assert.Equal(MediaAsyncOperation.State.Canceled, ops[1].CurrentState);
                // The second gate opens after the assertions, leaving no gate closed when the test
                // ends.
                ops[1].Gate.Set();
            });
        }
    }
}
