/*
 * Stores a remembered size, position, maximized flag and map extent for one map control, and
 * re-docks all of the manager's map controls from a list of such entries. Dock state changes are
 * suspended on every dockable window while docking runs and are resumed in finally. If an entry is
 * maximized, all forms are shown as documents and that one is activated. Otherwise the entries are
 * grouped into columns, and each form is docked to the right of its neighbour in the previous
 * column or below the form above it. Non-empty stored extents are applied last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using WeifenLuo.WinFormsUI.Docking;

namespace QUARONEX.LibViewer.Helpers
{
    public class FallBackMapControlSettings
    {
        public IMapControl mapControl;

        /// <summary>
        /// Values below 1 become the split fraction when a neighbour is docked; the default 1
        /// leaves the split at one half.
        /// </summary>
        public double width = 1;
        public double height = 1;
        public bool maximized;
        public double left;
        public double top;
        public Extent extent = Extent.Empty;

        public static void LoadFallBackWindowLayout(MapViewerManager main, List<FallBackMapControlSettings> sizeAndPositions)
        {
            var dockableWindows = (from p in main.MapControls select p.FindForm()).OfType<DockableWindow>().ToList();
            foreach (DockableWindow dock in dockableWindows)
            {
                dock.SuspendDockStateChanges();
            }
            try
            {
                foreach (IMapControl viewer in main.MapControls)
                {
                    // Controls with no entry get a default entry, which is added to the caller's
                    // list itself.
                    if (sizeAndPositions.All(p => p.mapControl != viewer))
                    {
                        sizeAndPositions.Add(new FallBackMapControlSettings { mapControl = viewer });
                    }
                }
                FallBackMapControlSettings maximized = sizeAndPositions.FirstOrDefault(s => s.maximized);
                if (maximized == null)
                {
                    List<List<FallBackMapControlSettings>> wList;
                    
                    // With up to three windows, a larger summed top than left means they were
                    // stacked vertically, so they become a single column ordered by top;
                    // otherwise each window becomes its own column ordered by left.
                    if (sizeAndPositions.Count <= 3)
                    {
                        if (sizeAndPositions.Sum(s=>s.top)> sizeAndPositions.Sum(s=>s.left))
                        {
                            wList = new List<List<FallBackMapControlSettings>> { sizeAndPositions.OrderBy(s => s.top).ToList() };
                        }
                        else
                        {
                            wList = sizeAndPositions.OrderBy(s => s.left).Select(p => new List<FallBackMapControlSettings> { p }).ToList();
                        }
                    }
                    else
                    {
                        wList = new List<List<FallBackMapControlSettings>>();
                        // Each column holds floor(sqrt(count)) controls, taken in order of left.
                        // For example, 5 entries give n = 2: the two leftmost form one column and
                        // the next two a second, and the fifth is appended to that last column,
                        // giving columns of 2 and 3. Since count is at least 4, n is at least 2,
                        // so a column always exists for the leftovers.
                        int n = (int)Math.Floor(Math.Sqrt(sizeAndPositions.Count));
                        List<FallBackMapControlSettings> list = new List<FallBackMapControlSettings>(n);
                        foreach (FallBackMapControlSettings p in sizeAndPositions.OrderBy(s => s.left))
                        {
                            list.Add(p);
                            if (list.Count == n)
                            {
                                wList.Add(list.OrderBy(s => s.top).ToList());
                                list = new List<FallBackMapControlSettings>();
                            }
                        }
                        if (list.Count > 0)
                        {
                            // Leftovers are sorted by top among themselves and appended after the
                            // full column, not merged into its order.
                            wList[wList.Count - 1].AddRange(list.OrderBy(s => s.top));
                        }
                    }
                    for (int m = 0; m < wList.Count; m++)
                    {
                        List<FallBackMapControlSettings> pList = wList[m];
                        for (int n = 0; n < pList.Count; n++)
                        {
                            DockContent form = (DockContent)wList[m][n].mapControl.FindForm();
                            DockPane prevPane = null;
                            DockAlignment alignment = DockAlignment.Right;
                            // In the first column, or in a row the previous column doesn't reach,
                            // a form docks below the one above it. Only the very first form has no
                            // neighbour and opens as a plain document. Otherwise it docks to the
                            // right of the form in the same row of the previous column.
                            if (m == 0 || wList[m - 1].Count <= n)
                            {
                                if (n != 0)
                                {
                                    prevPane = ((DockContent)wList[m][n - 1].mapControl.FindForm()).Pane;
                                    alignment = DockAlignment.Bottom;
                                }
                            }
                            else
                            {
                                prevPane = ((DockContent)wList[m - 1][n].mapControl.FindForm()).Pane;
                            }

                            if (prevPane == null)
                            {
                                form.Show(main.DockPanel, DockState.Document);
                            }
                            else
                            {
                                // Only the second form of the first column and the forms of the
                                // second column use stored sizes. For example, a first form with
                                // height 0.6 gives portion 0.4 to the pane docked beneath it;
                                // every other split stays at 0.5.
                                double portion = 0.5;
                                if (m == 0 && n == 1 && wList[0][0].height < 1)
                                    portion = 1 - wList[0][0].height;
                                else if (m == 1 && n < wList[0].Count && wList[0][n].width < 1)
                                    portion = 1 - wList[0][n].width;
                                form.Show(prevPane, alignment, portion);
                            }
                        }
                    }
                }
                else
                {
                    foreach (FallBackMapControlSettings siz in sizeAndPositions)
                    {
                        DockContent form = siz.mapControl.FindForm() as DockContent;
                        if (form != null)
                        {
                            form.Show(main.DockPanel, DockState.Document);
                        }
                    }
                    // All forms are first shown as documents, then the maximized entry's form is
                    // brought to the front.
                    if (maximized.mapControl.FindForm() is DockableWindow win)
                    {
                        win.ActivateEx();
                    }
                }
            }
            finally
            {
                foreach (DockableWindow dock in dockableWindows)
                {
                    dock.ResumeDockStateChanges();
                }
            }
            // Extents are applied after docking resumes. Layout is forced first so the extent is
            // set on the control's docked size.
            foreach (FallBackMapControlSettings sp in sizeAndPositions)
            {
                if (sp.mapControl is MapControl control && !sp.extent.isEmpty)
                {
                    control.FindForm().PerformLayout();
                    control.SetMapExtent(sp.extent);
                }
            }
        }
    }
}
