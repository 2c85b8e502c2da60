/*
 * A WinForms control for editing a working list of satellite entries, with a property grid beside
 * the list. InitSelectSatellitesControl copies the caller's entries into a BindingList bound to
 * listBox1, and the button handlers rely on the fields it sets. Selecting entries loads their
 * property bags into the grid, and committed grid edits come back through PropValueEdited, which
 * refreshes the list. Add, New, Remove and Import change the bound list directly, Export writes
 * the selected entries to XML, and every edit path sets HasChanges. Callers read the result
 * through SelectedSatelliteInformations, which hands out copies.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Path = System.IO.Path;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Controls;

public class SelectSatellitesControl : UserControl, IProperties
{
    /// <summary>
    /// The working list. Because listBox1 is bound to it, any Add or Remove here shows up in the
    /// list box without further code.
    /// </summary>
    private BindingList<SopLayerSatelliteInformation> selectedSatelliteInformations;
    /// <summary>
    /// The pool offered by the Add dialog. It is kept by reference and is never changed here, since
    /// chosen entries are copied before they are added.
    /// </summary>
    private List<SopLayerSatelliteInformation> availableSatelliteInformations;
    /// <summary>
    /// Only passed on to GetPropBag when the grid is filled.
    /// </summary>
    private SymbolLists symbolLists;
    /// <summary>
    /// Created after InitializeComponent, because propertyGrid1 does not exist until that method
    /// has run.
    /// </summary>
    private PropBagManager propBagManager;

    private IContainer components;
    private ListBox listBox1;
    private Button buttonRemove;
    private ToolTip toolTip1;
    private Button buttonAdd;
    private Panel panel1;
    private FlowLayoutPanel flowLayoutPanel1;
    private PropertyGrid propertyGrid1;
    private Button buttonExport;
    private Button buttonImport;
    private Button buttonNew;

    public SelectSatellitesControl()
    {
        InitializeComponent();

        propBagManager = new PropBagManager(propertyGrid1);
    }

    /// <summary>
    /// Returns fresh copies, so callers cannot change the entries this control is still editing.
    /// </summary>
    public SopLayerSatelliteInformation[] SelectedSatelliteInformations => selectedSatelliteInformations.Select(p => p.CreateCopy()).ToArray();

    /// <summary>
    /// Call this before the user works with the control. selectedInformation is matched by
    /// reference against the items of the first argument, so an equal but separate object selects
    /// nothing.
    /// </summary>
    public void InitSelectSatellitesControl(IEnumerable<SopLayerSatelliteInformation> selectedSatelliteInformations, List<SopLayerSatelliteInformation> availableSatelliteInformations,
        SymbolLists symbolLists, SopLayerSatelliteInformation selectedInformation = null)
    {
        this.availableSatelliteInformations = availableSatelliteInformations;
        this.symbolLists = symbolLists;
        SopLayerSatelliteInformation selectedCopy = null;
        // Every entry is copied, so edits made here never touch the caller's objects. The
        // requested item is found by reference to pick its copy. A null source gives an empty
        // list.
        this.selectedSatelliteInformations = new BindingList<SopLayerSatelliteInformation>(selectedSatelliteInformations?.Select(s =>
        {
            SopLayerSatelliteInformation c = s.CreateCopy();
            if (s == selectedInformation)
            {
                selectedCopy = c;
            }
            return c;
        }).ToList() ?? new List<SopLayerSatelliteInformation>());
        // Each row shows the entry's Name property.
        listBox1.DisplayMember = nameof(SopLayerSatelliteInformation.Name);
        listBox1.DataSource = this.selectedSatelliteInformations;
        if (selectedCopy != null)
        {
            // In multi-select mode, setting SelectedItem adds to the existing selection, so
            // clearing first leaves only this item selected.
            listBox1.SelectedItems.Clear();
            listBox1.SelectedItem = selectedCopy;
        }
    }

    #region GUI events
    private void buttonRemove_Click(object sender, EventArgs e)
    {
        try
        {
            // With nothing selected, nothing is removed and HasChanges keeps its value.
            if (listBox1.SelectedItems.Count > 0)
            {
                // The selection is copied to an array first because removing items from the bound
                // list changes SelectedItems while it is being enumerated.
                listBox1.SelectedItems.Cast<SopLayerSatelliteInformation>().ToArray().ForEach(s => selectedSatelliteInformations.Remove(s));
                HasChanges = true;
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and swallowed, so a failed removal never escapes the click
            // handler.
            GlobalLog.LogError(ex);
        }
    }

    private void buttonAdd_Click(object sender, EventArgs e)
    {
        // The dialog offers the available entries and labels them by Name.
        MultiSelectFromTreeForm frm = new(ResLibViewerExtSatOrbPropStrings.Select_Satellites, null, availableSatelliteInformations, null, nameof(SopLayerSatelliteInformation.Name));
        if (frm.ShowDialogEx() == DialogResult.OK)
        {
            // Copies keep edits away from the available list. Picking the same satellite twice
            // adds two separate entries.
            frm.SelectedObjects.Cast<SopLayerSatelliteInformation>().ForEach(s => selectedSatelliteInformations.Add(s.CreateCopy()));
        }
        HasChanges = true;
    }


    private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (listBox1.SelectedItems.Count > 0)
        {
            List<PropBag> properties = new();
            foreach (SopLayerSatelliteInformation satelliteInformation in listBox1.SelectedItems)
            {
                // Passing this as the IProperties target is what routes committed grid edits back
                // to PropValueEdited.
                PropBag props = SopLayerSatelliteInformation.GetPropBag(satelliteInformation, this, symbolLists);
                properties.Add(props);
            }
            // With several entries selected, the grid shows their combined properties.
            propBagManager.LoadCombinedProperties(true, properties.ToArray());
        }
        else
        {
            // Reached when the selection becomes empty, for example after every selected entry has
            // been removed.
            propertyGrid1.SelectedObject = null;
        }
    }

    /// <summary>
    /// Starts false and is only ever set to true in this control, so it reports whether anything
    /// changed since creation.
    /// </summary>
    public bool HasChanges { get; private set; }
    #endregion

    #region IProperties Members
    public void PropValueEdited(PropBag.APropSpec propSpec)
    {
        // ResetBindings refreshes the displayed names but drops the list selection and the grid
        // position, so both are saved first and restored afterwards. Restoring the indices reloads
        // the grid, which is why the grid item is set last.
        GridItem pos = propertyGrid1.SelectedGridItem;
        int[] indexes = listBox1.SelectedIndices.Cast<int>().ToArray();
        selectedSatelliteInformations.ResetBindings();
        listBox1.SelectedIndices.Clear();
        indexes.ForEach(listBox1.SelectedIndices.Add);
        propertyGrid1.SelectedGridItem = pos;
        HasChanges = true;
    }

    /// <summary>
    /// Nothing is done while a value is still being edited. Only committed edits, which arrive in
    /// PropValueEdited, are handled.
    /// </summary>
    public void PropValueEditing(PropBag.APropSpec propSpec)
    {
    }
    #endregion

    #region GUI events
    private void buttonExport_Click(object sender, EventArgs e)
    {
        // A file name is suggested only when exactly one entry is selected.
        string sugg = listBox1.SelectedItems.Count == 1 ? ((SopLayerSatelliteInformation)listBox1.SelectedItems[0]).Name.CleanFileName(false) : null;
        // With nothing selected, no save dialog is shown.
        if (listBox1.SelectedItems.Count > 0)
        {
            string fn = GuiHelpers.BrowseSaveFile("XML (*.xml)|*.xml", "xml", sugg, "SOPSatInfo", null, true, true, null);
            if (fn != null)
            {
                System.Xml.XmlDocument doc = XmlHelper.CreateEmptyDoc();
                // The live selected entries are written, not copies, as an array under the element
                // name that buttonImport_Click reads back, so an exported file can be imported
                // again. The file's directory is passed as the base path.
                XmlHelper.exportValue(new ExportImportSettings(Path.GetDirectoryName(fn), false, false), doc, doc, "SatelliteInformation", listBox1.SelectedItems.Cast<SopLayerSatelliteInformation>().ToArray());
                doc.Save(fn);
            }
        }
    }

    private void buttonImport_Click(object sender, EventArgs e)
    {
        string fn = GuiHelpers.BrowseFile("XML (*.xml)|*.xml", 0, null, "SOPSatInfo", null);
        if (fn != null)
        {
            System.Xml.XmlDocument doc = new();
            doc.Load(fn);
            ImportErrorLogger errorLog = new();
            SopLayerSatelliteInformation[] sats = null;
            // sats stays null when the file yields nothing. Import problems are collected in
            // errorLog and logged, not thrown.
            XmlHelper.importValue(new ExportImportSettings(Path.GetDirectoryName(fn)), doc, "SatelliteInformation", ref sats, errorLog);
            // Any problems gathered during the import are written to the global log in one step
            // here.
            errorLog.GlobalLogErrorIfAny(null);
            if (sats != null)
            {
                // Imported objects are new instances built from the file, so they are added
                // without copying.
                sats.ForEach(selectedSatelliteInformations.Add);
            }
            HasChanges = true;
        }
    }

    private void buttonNew_Click(object sender, EventArgs e)
    {
        // A new entry starts with placeholder text from the shared resources, which the user then
        // replaces in the grid.
        SopLayerSatelliteInformation sat = new()
        {
            Name = ResLibGoStrings.unnamed,
            SatelliteName = ResLibGoStrings.Unknown,
            TleUrl = ResLibGoStrings.Unknown
        };
        selectedSatelliteInformations.Add(sat);
        // The new entry becomes the only selection, so the grid opens it for editing.
        listBox1.SelectedItems.Clear();
        listBox1.SelectedItem = sat;
        HasChanges = true;
    }
    #endregion

    /// <summary>
    /// components owns toolTip1, which was created with it. The child controls are disposed by the
    /// base class.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-built layout. MultiExtended selection is what lets the grid show combined
    /// properties and lets Export and Remove act on several entries at once.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectSatellitesControl));
        listBox1 = new ListBox();
        toolTip1 = new ToolTip(components);
        buttonAdd = new Button();
        buttonRemove = new Button();
        buttonExport = new Button();
        buttonImport = new Button();
        buttonNew = new Button();
        panel1 = new Panel();
        propertyGrid1 = new PropertyGrid();
        flowLayoutPanel1 = new FlowLayoutPanel();
        panel1.SuspendLayout();
        flowLayoutPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // listBox1
        // 
        resources.ApplyResources(listBox1, "listBox1");
        listBox1.FormattingEnabled = true;
        listBox1.Name = "listBox1";
        listBox1.SelectionMode = SelectionMode.MultiExtended;
        listBox1.SelectedIndexChanged += listBox1_SelectedIndexChanged;
        // 
        // buttonAdd
        // 
        resources.ApplyResources(buttonAdd, "buttonAdd");
        buttonAdd.Image = ResLibViewerExtSatOrbPropImages.add;
        buttonAdd.Name = "buttonAdd";
        toolTip1.SetToolTip(buttonAdd, resources.GetString("buttonAdd.ToolTip"));
        buttonAdd.UseVisualStyleBackColor = true;
        buttonAdd.Click += buttonAdd_Click;
        // 
        // buttonRemove
        // 
        resources.ApplyResources(buttonRemove, "buttonRemove");
        buttonRemove.Image = ResLibViewerExtSatOrbPropImages.Minus;
        buttonRemove.Name = "buttonRemove";
        toolTip1.SetToolTip(buttonRemove, resources.GetString("buttonRemove.ToolTip"));
        buttonRemove.UseVisualStyleBackColor = true;
        buttonRemove.Click += buttonRemove_Click;
        // 
        // buttonExport
        // 
        resources.ApplyResources(buttonExport, "buttonExport");
        buttonExport.Image = ResLibViewerExtSatOrbPropImages.export;
        buttonExport.Name = "buttonExport";
        toolTip1.SetToolTip(buttonExport, resources.GetString("buttonExport.ToolTip"));
        buttonExport.UseVisualStyleBackColor = true;
        buttonExport.Click += buttonExport_Click;
        // 
        // buttonImport
        // 
        resources.ApplyResources(buttonImport, "buttonImport");
        buttonImport.Image = ResLibViewerExtSatOrbPropImages.import;
        buttonImport.Name = "buttonImport";
        toolTip1.SetToolTip(buttonImport, resources.GetString("buttonImport.ToolTip"));
        buttonImport.UseVisualStyleBackColor = true;
        buttonImport.Click += buttonImport_Click;
        // 
        // buttonNew
        // 
        resources.ApplyResources(buttonNew, "buttonNew");
        buttonNew.Image = ResLibViewerExtSatOrbPropImages.NewFile;
        buttonNew.Name = "buttonNew";
        toolTip1.SetToolTip(buttonNew, resources.GetString("buttonNew.ToolTip"));
        buttonNew.UseVisualStyleBackColor = true;
        buttonNew.Click += buttonNew_Click;
        // 
        // panel1
        // 
        panel1.Controls.Add(propertyGrid1);
        panel1.Controls.Add(flowLayoutPanel1);
        panel1.Controls.Add(listBox1);
        resources.ApplyResources(panel1, "panel1");
        panel1.Name = "panel1";
        // 
        // propertyGrid1
        // 
        resources.ApplyResources(propertyGrid1, "propertyGrid1");
        propertyGrid1.Name = "propertyGrid1";
        propertyGrid1.PropertySort = PropertySort.Categorized;
        propertyGrid1.ToolbarVisible = false;
        // 
        // flowLayoutPanel1
        // 
        resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
        flowLayoutPanel1.Controls.Add(buttonAdd);
        flowLayoutPanel1.Controls.Add(buttonRemove);
        flowLayoutPanel1.Controls.Add(buttonNew);
        flowLayoutPanel1.Controls.Add(buttonExport);
        flowLayoutPanel1.Controls.Add(buttonImport);
        flowLayoutPanel1.Name = "flowLayoutPanel1";
        // 
        // SelectSatellitesControl
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        Controls.Add(panel1);
        Name = "SelectSatellitesControl";
        panel1.ResumeLayout(false);
        flowLayoutPanel1.ResumeLayout(false);
        ResumeLayout(false);
    }
}
