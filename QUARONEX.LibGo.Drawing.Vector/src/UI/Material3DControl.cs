/*
 * Edits a Material3DSettings object through a property grid, name and category boxes, and azimuth
 * and elevation track bars, with a symbol list and a rendered preview. The caller runs
 * SetDefaultSymbols to build the list helper, then LoadMaterial, and calls InitializePreviewer
 * once a handle can exist; until then UpdatePreview does nothing. Every edit path writes into the
 * shared Material3D settings and then calls UpdatePreview, which sends a fresh material to the
 * previewer. Grid edits return through the IProperties callback PropValueEdited, which refreshes
 * and reruns adjustPropertyVisibility so the grid only shows rows that apply to the current style,
 * shading flag and textures.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// User interface for material symbols.
    /// </summary>
    public partial class Material3DControl : UserControl, IProperties
    {
        /// <summary>
        /// Binds PropBags to the grid; its Suspend/Resume pair brackets visibility changes.
        /// </summary>
        private readonly PropBagManager propBagManager;

        /// <summary>
        /// Stays null if SetDefaultSymbols gets null, in which case the list helper gets no
        /// material list and the save panel stays visible.
        /// </summary>
        private SymbolLists DefaultSymbolLists;

        /// <summary>
        /// Gets the current material settings.
        /// </summary>
        private Material3DSettings Material3D { get; set; }

        /// <summary>
        /// Null until InitializePreviewer runs, which makes UpdatePreview a no-op; released in
        /// OnDisposed.
        /// </summary>
        private IMaterial3DPreviewer previewer;
        public ImagedListBox ListBox { get { return symbolListControl1.listBox_defaultSymbols; } }

        private SymbolListHelper<Material3D> listHelper;

        public Material3DControl()
        {
            InitializeComponent();

            // Runs before the grid manager is created and before any material can be loaded into
            // it.
            FilePathConverter.RegisterDefaultFolders();

            propBagManager = new PropBagManager(propertyGrid_PointSymbolProperties);
            Disposed += OnDisposed;
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            MiscHelpers.Dispose(ref previewer);
        }

        private void PointSymbolControl_Load(object sender, EventArgs e)
        {
            GuiHelpers.ResizeDescriptionArea(propertyGrid_PointSymbolProperties, 5);
        }

        /// <summary>
        /// Initializes the dependent objects that rely on a valid Handle.
        /// This method must be called after the Form has been fully initialized.
        /// </summary>
        public void InitializePreviewer()
        {
            var previewerProvider = MultiPointSymbol3DPreviewerProvider.Instance;
            // Reading Handle needs a window handle for the viewer, which is why this must follow
            // full form setup; the preview size is taken from the viewer's size at this moment.
            previewViewerControl1.Previewer = previewer = previewerProvider.CreateMaterialPreviewer(
                previewViewerControl1.Width,
                previewViewerControl1.Height, 4,
                GuiHelpers.DpiScaling,
                previewViewerControl1.Handle);
        }

        /// <summary>
        /// Set the default symbol lists.
        /// </summary>
        /// <param name="defaultSymbolLists">The default symbol lists</param>
        public void SetDefaultSymbols(SymbolLists defaultSymbolLists)
        {
            // load the symbols, and set the search patterns and file extensions
            if (defaultSymbolLists != null)
            {
                DefaultSymbolLists = defaultSymbolLists;
                // The same AllowNewFiles flag that hides the save panel is passed to the list
                // helper below.
                if (!DefaultSymbolLists.AllowNewFiles)
                {
                    panelSave.Visible = false;
                }
            }

            // Example: null lists give a null source and true for the flag; lists with
            // AllowNewFiles false give their Materials3D list and false, with the save panel
            // hidden.
            listHelper = new SymbolListHelper<Material3D>(symbolListControl1, DefaultSymbolLists?.Materials3D, GuiHelpers.GetDpiScaledSize(32, 32),
                DefaultSymbolLists == null || DefaultSymbolLists.AllowNewFiles, SelectionMode.One, true, ToolStripTextDirection.Vertical270);
            listHelper.SelectedSymbolChanged += ListHelperOnSelectedSymbolChanged;
        }

        private void ListHelperOnSelectedSymbolChanged(Material3D selectedSymbol)
        {
            LoadMaterial(selectedSymbol);
        }

        /// <summary>
        /// Loads the specified material.
        /// </summary>
        /// <param name="material">The material to edit.</param>
        public void LoadMaterial(Material3D material)
        {
            // Wraps the material in new settings; edits land there and come out only through
            // GetMaterial.
            LoadMaterial(new Material3DSettings(material));
        }

        /// <summary>
        /// Loads the specified material.
        /// </summary>
        /// <param name="material">The material to edit.</param>
        public void LoadMaterial(Material3DSettings material)
        {
            // While this is null, the Scroll and Validating handlers return without writing, so
            // nothing from the reload leaks into the previous settings.
            Material3D = null;

            // TrackBar.Value throws ArgumentOutOfRangeException outside its range, so
            // PreviewAzimuth must lie in -180..180 and PreviewElevation in -90..90, as set in the
            // designer.
            trackBarAzimuth.Value = material.PreviewAzimuth;
            trackBarElevation.Value = material.PreviewElevation;

            Material3D = material;

            UpdatePreview();

            textBox_PointSymbolName.Text = Material3D.Name;
            textBox_Category.Text = Material3D.Category;

            var propBag = new PropBag();
            // Passes this control, an IProperties, with the settings so grid edits can reach
            // PropValueEdited.
            propBag.addProperties(Material3D, this, "Material3D", new Attribute[]
            {
                new PropGridAttribute()
            }, false, false);
            propBag.Localize(Symbology.LocalizedProperties);

            // Visibility is set before LoadProperties so the grid first appears already filtered.
            adjustPropertyVisibility(propBag);
            propBagManager.LoadProperties(propBag);

            // Selects the matching list entry; skipped when SetDefaultSymbols has not run.
            listHelper?.LoadCategoryAndSelectSymbol(this.Material3D.GetMaterial());
        }

        /// <summary>
        /// Edits to style, shading or a texture path change which rows apply, so visibility is
        /// recomputed; a null spec or bag skips only that step.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
            RefreshGUI();
            if (propSpec?.PropBag != null)
            {
                adjustPropertyVisibility(propSpec.PropBag);
            }
        }

        /// <summary>
        /// Style gates which texture rows exist: only ComplexMaterial exposes opacity, emissive,
        /// occlusion, roughness, metallic and normal-map textures, and the last four also need
        /// shading. A non-empty texture path swaps the plain value row for channel or factor rows.
        /// </summary>
        private void adjustPropertyVisibility(PropBag propBag)
        {
            // try/finally makes sure Resume runs even if a lookup throws.
            propBagManager.SuspendPropBagChanges();
            try
            {
                var style = Material3D.Material3DStyle;
                bool shading = Material3D.Shading;
                
                bool hasAlbedoTexture = !string.IsNullOrEmpty(Material3D.AlbedoTexture);
                bool hasOpacityTexture = !string.IsNullOrEmpty(Material3D.OpacityTexture);
                bool hasEmissiveTexture = !string.IsNullOrEmpty(Material3D.EmissiveTexture);
                // These four count only with shading on: with shading false and a RoughnessTexture
                // path set, both Roughness and RoughnessChannel stay hidden.
                bool hasOcclusionTexture = shading && !string.IsNullOrEmpty(Material3D.OcclusionTexture);
                bool hasRoughnessTexture = shading && !string.IsNullOrEmpty(Material3D.RoughnessTexture);
                bool hasMetallicTexture = shading && !string.IsNullOrEmpty(Material3D.MetallicTexture);
                bool hasNormalmapTexture = shading && !string.IsNullOrEmpty(Material3D.NormalMapTexture);
                // Example: only EmissiveTexture set makes this true, so all scale and rotation
                // rows below appear.
                bool hasAnyTextureTransforms = hasAlbedoTexture || hasOpacityTexture ||
                                                 hasEmissiveTexture || hasOcclusionTexture ||
                                                 hasRoughnessTexture || hasMetallicTexture ||
                                                 hasNormalmapTexture;

                propBag["AlbedoTexture"].Browsable = style != Material3DStyle.Color;
                propBag["AlbedoFactor"].Browsable = hasAlbedoTexture;
                propBag["AlbedoColor"].Browsable = !hasAlbedoTexture;
                
                propBag["OpacityTexture"].Browsable = style == Material3DStyle.ComplexMaterial;
                propBag["OpacityChannel"].Browsable = hasOpacityTexture;
                propBag["OpacityFactor"].Browsable = hasOpacityTexture;
                propBag["Opacity"].Browsable = !hasOpacityTexture;
                propBag["AlphaMode"].Browsable = hasOpacityTexture;
                // AlphaMode is tested as a bit flag; AlphaClipOff shows only when the ClipOff bit
                // is set.
                propBag["AlphaClipOff"].Browsable = hasOpacityTexture && (Material3D.AlphaMode & TextureAlphaMode.ClipOff) != 0;
                
                propBag["EmissiveTexture"].Browsable = style == Material3DStyle.ComplexMaterial;
                propBag["EmissiveFactor"].Browsable = hasEmissiveTexture;
                propBag["EmissiveColor"].Browsable = !hasEmissiveTexture;

                propBag["OcclusionTexture"].Browsable = shading && style == Material3DStyle.ComplexMaterial;
                propBag["OcclusionChannel"].Browsable = hasOcclusionTexture;
                propBag["OcclusionFactor"].Browsable = hasOcclusionTexture;

                propBag["RoughnessTexture"].Browsable = shading && style == Material3DStyle.ComplexMaterial;
                propBag["RoughnessChannel"].Browsable = hasRoughnessTexture;
                propBag["RoughnessFactor"].Browsable = hasRoughnessTexture;
                propBag["Roughness"].Browsable = shading && !hasRoughnessTexture;

                propBag["MetallicTexture"].Browsable = shading && style == Material3DStyle.ComplexMaterial;
                propBag["MetallicChannel"].Browsable = hasMetallicTexture;
                propBag["MetallicFactor"].Browsable = hasMetallicTexture;
                propBag["Metallic"].Browsable = shading && !hasMetallicTexture;

                propBag["NormalMapTexture"].Browsable = shading && style == Material3DStyle.ComplexMaterial;
                propBag["NormalMapConvention"].Browsable = hasNormalmapTexture;
                propBag["NormalMapScale"].Browsable = hasNormalmapTexture;
                
                propBag["ScaleUnitX"].Browsable = hasAnyTextureTransforms;
                // Meter and Object rows each show only when the unit for that axis matches, so at
                // most one of the two is visible per axis.
                propBag["ScaleMeterX"].Browsable = hasAnyTextureTransforms && Material3D.ScaleUnitX == TextureScaleUnit.Meter;
                propBag["ScaleObjectX"].Browsable = hasAnyTextureTransforms && Material3D.ScaleUnitX == TextureScaleUnit.Object;
                propBag["ScaleUnitY"].Browsable = hasAnyTextureTransforms;
                propBag["ScaleMeterY"].Browsable = hasAnyTextureTransforms && Material3D.ScaleUnitY == TextureScaleUnit.Meter;
                propBag["ScaleObjectY"].Browsable = hasAnyTextureTransforms && Material3D.ScaleUnitY == TextureScaleUnit.Object;
                propBag["Rotation"].Browsable = hasAnyTextureTransforms;
            }
            finally
            {
                propBagManager.ResumePropBagChanges();
            }
        }

        /// <summary>
        /// Nothing happens before an edit is committed; only PropValueEdited reacts.
        /// </summary>
        public void PropValueEditing(PropBag.APropSpec propSpec)
        {
        }

        /// <summary>
        /// Refresh the UI
        /// </summary>
        private void RefreshGUI()
        {
            //also update name if it was auto set by the category change
            UpdatePreview();
            textBox_PointSymbolName.Text = Material3D.Name;
        }

        /// <summary>
        /// Returns the current material.
        /// </summary>
        /// <returns>Current Material</returns>
        public Material3D GetMaterial()
        {
            // Material3D is null until LoadMaterial runs, so a material must be loaded first.
            return Material3D.GetMaterial();
        }

        /// <summary>
        /// Refreshes the preview.
        /// </summary>
        private void UpdatePreview()
        {
            if (previewer != null)
            {
                // A new material is built from the settings on every call, then the viewer
                // repaints.
                previewer.SetMaterial(Material3D.GetMaterial(), true);
                previewViewerControl1.Refresh();
            }
        }

        private void button_Save_Click(object sender, EventArgs e)
        {
            var material = GetMaterial();
            // Relies on listHelper, so SetDefaultSymbols must have run before a save.
            listHelper.SaveSymbol(material);
        }

        private void textBox_PointSymbolName_Validating(object sender, CancelEventArgs e)
        {
            if (Material3D == null)
                return;
            // Validating runs when focus leaves the box; the name is written then, not on each
            // keystroke.
            Material3D.Name = textBox_PointSymbolName.Text;
            UpdatePreview();
        }
        
        private void textBox_Category_Validating(object sender, CancelEventArgs e)
        {
            if (Material3D == null)
                return;
            Material3D.Category = textBox_Category.Text;
            UpdatePreview();
            // Setting Category can change Name in the settings, so the name box is read back.
            textBox_PointSymbolName.Text = Material3D.Name;
        }

        private void trackBarAzimuth_Scroll(object sender, EventArgs e)
        {
            if (Material3D != null)
            {
                Material3D.PreviewAzimuth = trackBarAzimuth.Value;
                UpdatePreview();
                // The name box is read back here as well, in case the settings altered Name.
                textBox_PointSymbolName.Text = Material3D.Name;
            }
        }

        private void trackBarElevation_Scroll(object sender, EventArgs e)
        {
            if (Material3D != null)
            {
                Material3D.PreviewElevation = trackBarElevation.Value;
                UpdatePreview();
                textBox_PointSymbolName.Text = Material3D.Name;
            }
        }
    }
}
