/*
 * Hosts the layer tree on its own. When extra controls are added as tabs, it moves the tree into a
 * first "Layers" page of a bottom-aligned tab control, and moves it back once the last extra tab
 * is removed. Each added control is mapped to its page and registered in MapControl.UsedBy, so
 * Initialize must come first. It also shows or hides the count column. It keeps the description
 * and count columns filling the tree width minus a DPI-scaled margin of 20. The
 * ignoreColumnChanges flag stops the resize handler and the width-change handler from triggering
 * each other.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Controls
{
    public partial class MapViewerTreeControl : UserControl
    {
        /// <summary>
        /// Null while only the tree is shown. It is created on the first AddTabPageControl and
        /// disposed when the last added control is removed.
        /// </summary>
        private TabControl tabControl;
        /// <summary>
        /// Holds only the added controls, not the Layers page. It is created and cleared together
        /// with tabControl.
        /// </summary>
        private Dictionary<Control, TabPage> tabPages;

        public MapViewerTreeControl()
        {
            InitializeComponent();
            _tree.Resize += _tree_Resize;
            treeColumnDescr.WidthChanged += TreeColumnDescr_WidthChanged;
            Disposed += OnDisposed;
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            _tree.Resize -= _tree_Resize;
            treeColumnDescr.WidthChanged -= TreeColumnDescr_WidthChanged;
        }

        /// <summary>
        /// Must run before adding or removing tab controls, since both of those use
        /// MapControl.UsedBy.
        /// </summary>
        public void Initialize(MapControl mapControl)
        {
            MapControl = mapControl;
        }

        public MapControl MapControl { get; private set; }

        public void AddTabPageControl(Control control, string name)
        {
            if (tabControl == null)
            {
                // hide tv
                Controls.Remove(_tree);
                // create tab control
                tabControl = new TabControl()
                {
                    Alignment = System.Windows.Forms.TabAlignment.Bottom,
                    Dock = DockStyle.Fill,
                    Margin = new Padding(0),
                    Padding = new Point(0, 0),
                };

                var tvPage = new TabPage("Layers")
                {
                    Margin = new Padding(0),
                    Padding = Padding.Empty,
                };
                // The Layers page is added first and never removed, so index 0 always refers to
                // it.
                tvPage.Controls.Add(_tree);
                tabControl.TabPages.Add(tvPage);
                tabPages = new Dictionary<Control, TabPage>();

                Controls.Add(tabControl);
            }

            var page = new TabPage(name);
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            tabControl.TabPages.Add(page);
            MapControl.UsedBy.Add(control);
            // Adding the same control twice makes Dictionary.Add throw.
            tabPages.Add(control, page);
        }

        public void RemoveTabPageControl(Control control)
        {
            // An unknown control, or a call when no tabs exist, raises ArgumentException.
            if (tabPages != null && tabPages.TryGetValue(control, out TabPage page))
            {
                page.Controls.Remove(control);
                tabControl.TabPages.Remove(page);
                MapControl.UsedBy.Remove(control);
                tabPages.Remove(control);
                page.Dispose();
                if (tabPages.Count == 0)
                {
                    // show tv
                    _tree.Parent.Controls.Remove(_tree);
                    Controls.Remove(tabControl);
                    tabControl.Dispose();
                    tabControl = null;
                    tabPages = null;
                    Controls.Add(_tree);
                }
            }
            else
            {
                throw new ArgumentException("Control has not been added before.", nameof(control));
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control ActiveTabPageControl
        {
            get
            {
                if (tabControl != null)
                {
                    // The tree is not in tabPages, so this getter returns null while the Layers
                    // page is selected.
                    Control control = tabControl.SelectedTab.Controls[0];
                    if (tabPages.ContainsKey(control))
                    {
                        return control;
                    }
                }
                return null;
            }
            set
            {
                // Null selects the Layers page. Without a tab control, nothing happens.
                if (value == null)
                {
                    if (tabControl != null)
                        tabControl.SelectedIndex = 0;
                }
                else
                {
                    // For a control that was never added, the dictionary indexer throws
                    // KeyNotFoundException.
                    tabControl.SelectedTab = tabPages[value];
                }
            }
        }

        /// <summary>
        /// Starts as true because the designer adds the count node control.
        /// </summary>
        private bool countColumnVisible = true;

        public void SetFeatureCountColumnVisible(bool newCountColumnVisible)
        {
            // Skipping unchanged values keeps the count node control from being added or removed
            // twice.
            if (this.countColumnVisible != newCountColumnVisible)
            {
                this.countColumnVisible = newCountColumnVisible;
                if (countColumnVisible)
                {
                    _tree.UseColumns = true;
                    _tree.NodeControls.Add(_nodeTextBoxCount);
                    _tree.FullRowSelect = true;
                }
                else
                {
                    _tree.UseColumns = false;
                    _tree.NodeControls.Remove(_nodeTextBoxCount);
                    _tree.FullRowSelect = false;
                }
            }
        }

        private bool ignoreColumnChanges;

        private void TreeColumnDescr_WidthChanged(object sender, EventArgs e)
        {
            if (!ignoreColumnChanges)
            {
                ignoreColumnChanges = true;
                try
                {
                    // Example with DpiScaling 1.0 and tree width 300: sum is 280. A description
                    // width of 200 gives a count width of 80, and a description width of 270 gives
                    // max(20, 10) = 20.
                    int sum = (int)(_tree.Width - QUARONEX.LibGo.Drawing.Vector.Symbology.DpiScaling * 20f);
                    treeColumnCount.Width = Math.Max(20, sum - treeColumnDescr.Width);
                }
                finally
                {
                    ignoreColumnChanges = false;
                }
            }
        }

        /// <summary>
        /// -1 never equals a real width, so the next resize always recomputes.
        /// </summary>
        private int oldWidth = -1;

        public void CheckTreeWidth()
        {
            oldWidth = -1;
            _tree_Resize(null, null);
        }

        private void _tree_Resize(object sender, EventArgs e)
        {
            // Set before any width is changed, so TreeColumnDescr_WidthChanged does not rerun its
            // own adjustment.
            ignoreColumnChanges = true;
            try
            {
                if (oldWidth != _tree.Width)
                {
                    oldWidth = _tree.Width;
                    int sum = (int)(_tree.Width - QUARONEX.LibGo.Drawing.Vector.Symbology.DpiScaling * 20f);
                    int tmp = sum - treeColumnCount.Width;

                    // With sum 280 and a count width of 80, tmp is 200, which is at least 80, so
                    // the description width becomes 200. With a count width of 150, tmp is 130, so
                    // both columns become 140.
                    if (tmp >= treeColumnCount.Width)
                    {
                        treeColumnDescr.Width = tmp;
                    }
                    else
                    {
                        treeColumnDescr.Width = (int)(0.50 * sum);
                        treeColumnCount.Width = (int)(0.50 * sum);
                    }
                }
            }
            finally
            {
                ignoreColumnChanges = false;
            }
        }
    }
}
