/*
 * Acts as the root layer of a map viewer. It builds the context menu for the map's tree node and
 * exposes lighting, project and on-screen info settings through a property bag that is built on
 * first use. It also saves and restores those settings with the project XML. Property grid edits
 * arrive in PropValueEdited, which recomputes which properties are visible and redraws the maps.
 * ResetProject drops the bag so the next GetPropBag rebuilds it. On import, the base properties
 * are read first, then the bag, and then any horizontal plane style other than Off is turned into
 * a 3D material.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System;
using System.ComponentModel;
using System.Linq;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.Xml;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using System.IO;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo;
using PdfSharp.Drawing;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.PropertyBag.TypeConverter;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// The IOnScreenInfo and IOnScreenLogo members are served by GetOnScreenInfo and
    /// GetOnScreenLogo. Both are virtual and by default return the stored OnScreenInfo text and
    /// OnScreenLogo image unchanged.
    /// </summary>
    public class MapLayer : RootLayer, IOnScreenInfo, IOnScreenLogo
    {
        public const string CategoryKeyLightingDirection = "Lighting Direction";
        /// <summary>
        /// Serves as the category name, the extension name checked in UpdatePropertyVisibility, the
        /// property bag key of the OnScreenInfo property and the label name passed to
        /// Labeling.Create.
        /// </summary>
        public const string CategoryKeyOnScreenInfo = "OnScreenInfo";
        /// <summary>
        /// Also used as the name of the top XML element looked up in OnResetPropertiesToCmp.
        /// </summary>
        public const string CategoryKeyProject = "Project";

        /// <summary>
        /// InitOnScreenInfoProperties must run here so that OnScreenInfoSymbology and
        /// OnScreenInfoStringFormat are non-null before any alignment or labeling property is read.
        /// </summary>
        public MapLayer(MapViewerManager main) : base(main, ResLibViewerStrings.Map)
        {
            NodeIcon = new ImageIconDrawer(ResLibViewerImages.MapLayer, Symbology.GetDefaultIconSize());

            InitOnScreenInfoProperties();
        }

        /// <summary>
        /// Which items appear depends on the map scale, the enabled extensions, whether several
        /// viewers exist and whether the control is a 2D MapControl. Items that need a 2D control
        /// are added only when the passed control is one.
        /// </summary>
        protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
        {
            LargeIconContextMenuStrip myContextMenu = new LargeIconContextMenuStrip();
            // Zoom to Extent
            myContextMenu.Items.Add(ResLibViewerStrings.Zoom_to_Full_Extent, ResLibViewerImages.FullExtent, (s, e) =>
            {
                Main.ZoomTo(this, mapControl);
                // Returns keyboard focus to the map after the menu action.
                mapControl.Focus();
            });

            // Map scale and spatial reference items are offered only when the manager reports a
            // proper map scale.
            if (Main.HasProperMapScale)
            {
                if (mapControl is MapControl mapControl2D)
                {
                    myContextMenu.Items.Add(ResLibViewerStrings.Set_Map_Scale, ResLibViewerImages.ScaleText, (s, e) =>
                    {
                        OnSetScale(mapControl2D);
                    });
                }

                myContextMenu.Items.Add(new ToolStripSeparator());
                if (Main.AppConfig.IsExtensionEnabled("AddData"))
                {
                    myContextMenu.Items.Add(ResLibViewerStrings.Set_Spatial_Reference, ResLibViewerImages.projection, OnSetSpatialReference);
                    myContextMenu.Items.Add(ResLibViewerStrings.Apply_Spatial_Reference_from_Layer, ResLibViewerImages.layer_Projection, OnApplySpatialReferenceFromLayer);
                }
            }

            if (Main.AppConfig.IsExtensionEnabled("RotationSpatRef"))
            {
                if (mapControl is MapControl mapC)
                {
                    myContextMenu.Items.Add(ResLibViewerStrings.SetRotatedSpatialReference, ResLibViewerImages.ViewPoint,
                        (s, e) =>
                        {
                            SetCustomRotatedSpatRef(mapC);
                            mapControl.Focus();
                        });
                }
            }
            // Renaming is offered only when more than one viewer can exist, the control is 2D and
            // AddData is enabled.
            if (!Main.IsSingleMapViewer)
            {
                if (mapControl is MapControl map2D)
                {
                    if (Main.AppConfig.IsExtensionEnabled("AddData"))
                    {
                        myContextMenu.Items.Add(new ToolStripSeparator());
                        myContextMenu.Items.Add(ResLibViewerStrings.Rename_MapViewer, null,
                            (s, e) =>
                            {
                                OnRenameMapViewer(map2D);
                            });
                    }
                }
            }
            myContextMenu.Items.Add(new ToolStripSeparator());
            myContextMenu.Items.Add(ResLibViewerStrings.Find_Layer, ResLibViewerImages.search,
                (s, e) =>
                {
                    OnFindLayer(mapControl);
                });

            myContextMenu.Items.Add(new ToolStripSeparator());
            myContextMenu.Items.Add(ResLibViewerStrings.Collapse_all, ResLibViewerImages.CollapseAll,
                (s, e) =>
                {
                    OnCollapseAll(mapControl);
                });

            myContextMenu.Items.Add(ResLibViewerStrings.Expand_all, ResLibViewerImages.ExpandAll,
                (s, e) =>
                {
                    OnExpandAll(mapControl);
                });

            // The project info item appears only when there is text to show; an empty string
            // counts as none.
            if (!string.IsNullOrEmpty(ProjectInfo))
            {
                myContextMenu.Items.Add(new ToolStripSeparator());
                myContextMenu.Items.Add(ResLibViewerStrings.Show_Project_Info, null, (object e, EventArgs args) =>
                {
                    ShowLayerInfo(ProjectInfo, ResLayerProperties.ProjectInfo_DisplayName, ResLayerProperties.ProjectInfo_DisplayName);
                });
            }

            if (SupportsPropBag)
            {
                myContextMenu.Items.Add(new ToolStripSeparator());

                // propBag is null until GetPropBag has run once, so this reset item only appears
                // after the properties have been built. It also needs at least one browsable
                // property.
                if (Main.Project != null && propBag != null)
                {
                    if (propBag.PropSpecs.Values.Any(p => p.Browsable))
                    {
                        // The two case-insensitive extensions here match the two branches of
                        // OnResetPropertiesToCmp, which maps .cmpaux to its project file.
                        if (Main.Project.FilePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase) || Main.Project.FilePath.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase))
                        {
                            myContextMenu.Items.Add(ResLibViewerStrings.Reset_Properties, ResLibViewerImages.Edit_undo, OnResetPropertiesToCmp);
                        }
                    }
                }


                myContextMenu.Items.Add(ResLibViewerStrings.Properties, ResLibViewerImages.layer_settings, OnShowProperties);
            }

            return myContextMenu;
        }
        /// <summary>
        /// The dialog asks for an angle counter-clockwise and starts at 0. The lock point is the
        /// centre of the current view extent, transformed to WGS84 when a transform exists. The
        /// angle is negated before it is passed on, so entering 30 hands -30 to SetRotationSpatRef.
        /// </summary>
        private void SetCustomRotatedSpatRef(MapControl mapControl)
        {
            var getNumberForm = new GetNumberForm(ResLibViewerStrings.RotationAngleCCW, 0);
            if (getNumberForm.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
            {
                double rotationAngle = getNumberForm.number;

                DVector2 newLockPointUI = Main.ToWgs84Transform != null ? Main.ToWgs84Transform.Transform(mapControl.MapInfo.Extent.Center) : mapControl.MapInfo.Extent.Center;
                Main.SetRotationSpatRef(newLockPointUI, -rotationAngle);
            }
        }
        #region PropGrid
        /// <summary>
        /// Always true, so the property bag branches in createContextMenu and
        /// ImportLayerPropertiesFromXml always run.
        /// </summary>
        public override bool SupportsPropBag
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Null until GetPropBag first builds it. ResetProject sets it back to null.
        /// </summary>
        PropBag? propBag { get; set; }
        /// <summary>
        /// Scene properties from the 3D extension are added under Symbology only when that
        /// extension exists. This layer's PropGrid properties follow under General. Localize runs
        /// last so every added property is covered.
        /// </summary>
        private void createPropBag()
        {
            propBag = new PropBag();
            if (Main.View3dExtension != null)
            {
                propBag.addProperties(Main.View3dExtension.SceneProps, this, "Symbology", new Attribute[] { new PropGridAttribute() });
                Main.View3dExtension.SceneProps.InitPropBag(propBag);
            }
            propBag.addProperties(this, "General", new Attribute[] { new PropGridAttribute() });
            propBag["OnScreenInfoLabeling"].SetAttribute(new SymbologyListsAttribute(Main.SymbolLists));
            QUARONEX.LibGo.PropertyBag.Localization.LocalizedList<StringAlignment> lineAlignmentValues = new QUARONEX.LibGo.PropertyBag.Localization.LocalizedList<StringAlignment>();
            lineAlignmentValues.Add(StringAlignment.Near, QUARONEX.LibGo.ResLibGoStrings.Top);
            lineAlignmentValues.Add(StringAlignment.Center, QUARONEX.LibGo.ResLibGoStrings.Center);
            lineAlignmentValues.Add(StringAlignment.Far, QUARONEX.LibGo.ResLibGoStrings.Bottom);
            // The list converter shows the Near, Center and Far line alignments as Top, Center and
            // Bottom.
            propBag["OnScreenInfoLineAlignment"].setListConverter(lineAlignmentValues);
            propBag.Localize(BaseLayer.LocalizedLayerProperties);
        }
        /// <summary>
        /// The first call builds the bag and applies the visibility rules without forcing a grid
        /// refresh. Later calls return the same instance.
        /// </summary>
        public override PropBag GetPropBag()
        {
            if (propBag == null)
            {
                createPropBag();
                UpdatePropertyVisibility(false);
            }
            return propBag;
        }
        /// <summary>
        /// Changes are batched between Suspend and Resume. The finally block resumes them even if a
        /// lookup throws, so the bag is never left suspended. Passing true also raises
        /// OnPropBagChanged so an open grid redraws.
        /// </summary>
        public override void UpdatePropertyVisibility(bool forcePropertyGridRefresh = false)
        {
            if (propBag != null)
            {
                propBag.SuspendPropBagChanges();
                try
                {
                    Main.View3dExtension?.SceneProps.UpdatePropertyVisibility(propBag);

                    // Daylight
                    propBag["LightDirectionDate"].Browsable = lightDirectionFromDateTime;
                    propBag["LightDirectionTime"].Browsable = lightDirectionFromDateTime;
                    propBag["LightDirectionAzimuth"].Browsable = !lightDirectionFromDateTime;
                    propBag["LightDirectionElevation"].Browsable = !lightDirectionFromDateTime;

                    // Project info can be edited only when the AddData extension is enabled.
                    propBag["ProjectInfo"].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");

                    // The on-screen info group needs both the OnScreenInfo extension and a proper
                    // map scale. The sub-properties below also require ShowOnScreenInfo to be
                    // true.
                    propBag[CategoryKeyOnScreenInfo].Browsable = Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;
                    propBag["OnScreenLogo"].Browsable = Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;
                    propBag["ShowOnScreenInfo"].Browsable = Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;
                    propBag["OnScreenInfoLabeling"].Browsable = ShowOnScreenInfo && Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;
                    propBag["OnScreenInfoHorizontalAlignment"].Browsable = ShowOnScreenInfo && Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;
                    propBag["OnScreenInfoLineAlignment"].Browsable = ShowOnScreenInfo && Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;
                    propBag["OnScreenInfoAddLayerName"].Browsable = ShowOnScreenInfo && Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;
                    propBag["OnScreenInfoSortAlphabetically"].Browsable = ShowOnScreenInfo && Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;
                    propBag["OnScreenInfoDisplayMode"].Browsable = ShowOnScreenInfo && Main.AppConfig.IsExtensionEnabled(CategoryKeyOnScreenInfo) && Main.HasProperMapScale;

                    // Without AddData, every on-screen info setting is visible but read-only.
                    propBag[CategoryKeyOnScreenInfo].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");
                    propBag["ShowOnScreenInfo"].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");
                    propBag["OnScreenInfoLabeling"].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");
                    propBag["OnScreenInfoHorizontalAlignment"].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");
                    propBag["OnScreenInfoLineAlignment"].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");
                    propBag["OnScreenInfoAddLayerName"].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");
                    propBag["OnScreenInfoSortAlphabetically"].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");
                    propBag["OnScreenInfoDisplayMode"].IsUserReadOnly = !Main.AppConfig.IsExtensionEnabled("AddData");

                    if (forcePropertyGridRefresh)
                    {
                        propBag.OnPropBagChanged();
                    }
                }
                finally
                {
                    propBag.ResumePropBagChanges();
                }
            }
        }
        /// <summary>
        /// Any edit first turns off the texture layer check on the 3D session's DEM mosaic, if a
        /// session exists. Then it reapplies the visibility rules and redraws the maps with the
        /// refresh flags listed.
        /// </summary>
        public override void PropValueEdited(PropBag.APropSpec? propSpec)
        {
            View3DSession? session = Main.View3dExtension?.Session;
            if (session != null)
            {
                session.DemMosaic.SetCheckTextureLayers(false);
            }
            // A grid refresh is forced only for an unknown edit (null spec) or for the time or
            // date-mode flags. Those change which lighting fields show or what the date field
            // displays.
            UpdatePropertyVisibility(propSpec == null || propSpec.Name == "LightDirectionTime" || propSpec.Name == "LightDirectionFromDateTime");
            Main.RefreshMaps(MapRefresh.Graphics | MapRefresh.PostProcessing | MapRefresh.Selection | MapRefresh.Labels | MapRefresh.Foreground | MapRefresh.Background | MapRefresh.HeightBuffer | MapRefresh.MapExtent | MapRefresh.MapComposition | MapRefresh.DelayedDrawing);
        }
        public override void ExtensionStatesChanged()
        {
            base.ExtensionStatesChanged();
            // Visibility depends on which extensions are enabled, so it is reapplied whenever
            // their state changes.
            UpdatePropertyVisibility(false);
        }

        #region Lighting Direction    
        [Category(CategoryKeyLightingDirection), PropGrid, DefaultValue(false)]
        public bool LightDirectionFromDateTime
        {
            get
            {
                return lightDirectionFromDateTime;
            }
            set
            {
                // The light direction is recomputed only when date mode is switched on. Switching
                // it off leaves the current direction as it is.
                lightDirectionFromDateTime = value;
                if (lightDirectionFromDateTime)
                {
                    Main.View3dExtension?.SceneProps.SetLightDir();
                }
            }
        }
        [Category(CategoryKeyLightingDirection), PropGrid, Browsable(false), DateTimeFormat("yyyy-MM-dd HH:mm:ss.FFF", DateTimeKind.Utc)]
        public DateTime LightDirectionDate
        {
            get
            {
                return lightDirectionDate;
            }
            set
            {
                // The value is always stored as UTC. The direction is recomputed only while date
                // mode is on.
                lightDirectionDate = value.ConvertKind(DateTimeKind.Utc);
                if (lightDirectionFromDateTime)
                {
                    Main.View3dExtension?.SceneProps.SetLightDir();
                }
            }
        }
        [Category(CategoryKeyLightingDirection), PropGrid, NotExportable, Browsable(false), TypeConverter(typeof(FormattedTimeSpanConverter))]
        [Editor(typeof(TimeSpanTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public TimeSpan LightDirectionTime
        {
            get
            {
                // The time of day is the stored date minus its own UTC midnight. For example,
                // 14:30 on any day gives 14:30:00.
                return lightDirectionDate - new DateTime(lightDirectionDate.Year, lightDirectionDate.Month, lightDirectionDate.Day, 0, 0, 0, DateTimeKind.Utc);
            }
            set
            {
                // Spans of 24 hours or more are ignored. Accepted values go through the
                // LightDirectionDate setter, which applies the UTC conversion and the light
                // update.
                if (value.TotalHours < 24)
                {
                    LightDirectionDate = new DateTime(lightDirectionDate.Year, lightDirectionDate.Month, lightDirectionDate.Day, 0, 0, 0, DateTimeKind.Utc) + value;
                }
            }
        }
        [Category(CategoryKeyLightingDirection), PropGrid, DefaultValue(315d)]
        [NumberEditorInfo(0d, 360d, 2)]
        public double LightDirectionAzimuth
        {
            get
            {
                return lightDirectionAzimuth;
            }
            set
            {
                // Unlike the date setters, this recomputes the light direction whatever the mode.
                lightDirectionAzimuth = GeometryHelpers.NormalizeAngle(value);
                Main.View3dExtension?.SceneProps.SetLightDir();
            }
        }
        [Category(CategoryKeyLightingDirection), PropGrid, DefaultValue(45d)]
        [NumberEditorInfo(-90d, 90d, 2)]
        public double LightDirectionElevation
        {
            get
            {
                return lightDirectionElevation;
            }
            set
            {
                // Out-of-range input is clamped rather than rejected, so 100 becomes 90 and -120
                // becomes -90.
                lightDirectionElevation = value.Clamp(-90, 90);
                Main.View3dExtension?.SceneProps.SetLightDir();
            }
        }
        /// <summary>
        /// These defaults match the DefaultValue attributes above, which the property bag uses to
        /// decide what counts as changed. The default date is noon UTC.
        /// </summary>
        private bool lightDirectionFromDateTime = false;
        private DateTime lightDirectionDate = new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc);
        private double lightDirectionAzimuth = 315;
        private double lightDirectionElevation = 45;
        #endregion

        /// <summary>
        /// These four lighting values are passed unchanged into GetLightSettings.
        /// </summary>
        [Category("Lighting"), PropGrid, DefaultValue(0.3)]
        public double LightAmbient { get; set; } = 0.3;

        [Category("Lighting"), PropGrid, DefaultValue(0.2)]
        public double LightSpecular { get; set; } = 0.2;

        [Category("Lighting"), PropGrid, DefaultValue(50d)]
        public double LightShininess { get; set; } = 50;

        [Category("Lighting"), PropGrid, DefaultValue(5d)]
        public double LightShadingContrast { get; set; } = 5;

        /// <summary>
        /// Read-only; null when no project is loaded.
        /// </summary>
        [Category(CategoryKeyProject), PropGrid, Editor(typeof(TextTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string? ProjectFilePath
        {
            get
            {
                return Main.Project?.FilePath;
            }
        }

        /// <summary>
        /// Read-only view of the manager's spatial reference; it is changed through the context
        /// menu actions.
        /// </summary>
        [Category(CategoryKeyProject), PropGrid, Editor(typeof(SpatRefTypeEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(SpatRefStringConverter)), NotCombineable]
        public ISpatRef? MapSpatialReferenceString => Main.SpatialReference;
        [Category(CategoryKeyProject), PropGrid, Editor(typeof(TextTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string? ProjectInfo { get; set; }

        /// <summary>
        /// When false, UpdatePropertyVisibility hides every on-screen info sub-property.
        /// </summary>
        [Category(CategoryKeyOnScreenInfo), PropGrid]
        public bool ShowOnScreenInfo { get; set; } = true;
        [Category(CategoryKeyOnScreenInfo), PropGrid]
        public string? OnScreenInfo { get; set; }
        /// <summary>
        /// The map info is not used here; the stored text is returned as is.
        /// </summary>
        public virtual string? GetOnScreenInfo(DrawMapInfo mapInfo)
        {
            return OnScreenInfo;
        }
        private ImageResource? onScreenLogo;
        [Category(CategoryKeyOnScreenInfo), PropGrid, Editor(typeof(ImageResourceSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue(null)]
        public ImageResource? OnScreenLogo
        {
            get
            {
                return onScreenLogo;
            }
            set
            {
                if (onScreenLogo != value)
                {
                    onScreenLogo = value;
                }
            }
        }
        public virtual ImageResource? GetOnScreenLogo()
        {
            return OnScreenLogo;
        }

        /// <summary>
        /// Called from the constructor and from ResetProject. It replaces the symbology and string
        /// format objects, so any earlier labeling or alignment edits are discarded. The defaults
        /// are a red 11.25 pt Arial label at the bottom right, no layer names, no sorting and
        /// display mode Used.
        /// </summary>
        private void InitOnScreenInfoProperties()
        {
            OnScreenInfoSymbology = new Symbology
            {
                PointSymbol = MultiPointSymbol.Empty,
                LinePen = MultiPen.Default,
                FillBrush = FillBrush.Hollow,
                Labeling = Labeling.Create(CategoryKeyOnScreenInfo, null, new Font("Arial", 11.25f), Color.Red, ContentAlignment.BottomRight,
                0, 0, TextAlignment.Left, false, Color.Transparent,
                Color.Transparent, false, true, Color.White, 2),
                ShowLabel = true
            };
            // Far on both axes places the text at the bottom right, so the alignment properties
            // first read Bottom and Right.
            OnScreenInfoStringFormat = new StringFormat
            {
                LineAlignment = StringAlignment.Far,
                Alignment = StringAlignment.Far
            };
            OnScreenInfoSortAlphabetically = OnScreenInfoAddLayerName = false;

            OnScreenInfoDisplayMode = OnScreenInfoDisplayMode.Used;
        }
        public Symbology OnScreenInfoSymbology { get; private set; }
        public StringFormat OnScreenInfoStringFormat { get; private set; }

        /// <summary>
        /// Stored directly in the shared StringFormat, so a change takes effect on the next draw
        /// without copying.
        /// </summary>
        [PropGrid, Category(CategoryKeyOnScreenInfo)]
        public StringAlignment OnScreenInfoLineAlignment
        {
            get
            {
                return OnScreenInfoStringFormat.LineAlignment;
            }
            set
            {
                OnScreenInfoStringFormat.LineAlignment = value;
            }
        }
        /// <summary>
        /// Near, Center and Far map to Left, Center and Right. The getter falls back to Left for
        /// Near and for any other value.
        /// </summary>
        [PropGrid, Category(CategoryKeyOnScreenInfo)]
        public HorizontalAlignment OnScreenInfoHorizontalAlignment
        {
            get
            {
                if (OnScreenInfoStringFormat.Alignment == StringAlignment.Center)
                {
                    return HorizontalAlignment.Center;
                }
                else if (OnScreenInfoStringFormat.Alignment == StringAlignment.Far)
                {
                    return HorizontalAlignment.Right;
                }
                return HorizontalAlignment.Left;
            }
            set
            {
                if (value == HorizontalAlignment.Left)
                {
                    OnScreenInfoStringFormat.Alignment = StringAlignment.Near;
                }
                if (value == HorizontalAlignment.Center)
                {
                    OnScreenInfoStringFormat.Alignment = StringAlignment.Center;
                }
                if (value == HorizontalAlignment.Right)
                {
                    OnScreenInfoStringFormat.Alignment = StringAlignment.Far;
                }
            }
        }

        /// <summary>
        /// Reads and writes the label inside OnScreenInfoSymbology, so a reset replaces it along
        /// with the symbology.
        /// </summary>
        [PropGrid, Editor(typeof(LabelingEditor), typeof(System.Drawing.Design.UITypeEditor)), Category(CategoryKeyOnScreenInfo)]
        public Labeling OnScreenInfoLabeling
        {
            get
            {
                return OnScreenInfoSymbology.Labeling;
            }
            set
            {
                OnScreenInfoSymbology.Labeling = value;
            }
        }

        [PropGrid, Category(CategoryKeyOnScreenInfo)]
        public bool OnScreenInfoAddLayerName { get; set; }
        [PropGrid, Category(CategoryKeyOnScreenInfo)]
        public bool OnScreenInfoSortAlphabetically { get; set; }
        [PropGrid, Category(CategoryKeyOnScreenInfo)]
        public OnScreenInfoDisplayMode OnScreenInfoDisplayMode { get; set; }

        #endregion

        #region private

        /// <summary>
        /// After the defaults are reinitialised, the bag is dropped so that the next GetPropBag
        /// rebuilds it against the new objects and reapplies visibility.
        /// </summary>
        public override void ResetProject()
        {
            base.ResetProject();
            InitOnScreenInfoProperties();
            propBag = null;
        }
        /// <summary>
        /// The settings file is found from the project path, and a .cmpaux path is mapped to its
        /// project file. The zip archive is disposed at once because only the XML document is
        /// needed. The first layer node whose Type matches this class is imported, then the grid is
        /// refreshed and all maps redrawn. The loop stops at that first match. Any exception is
        /// logged and not rethrown.
        /// </summary>
        private void OnResetPropertiesToCmp(object? sender, EventArgs e)
        {
            try
            {
                string projFile = null;
                if (Main.Project.FilePath.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
                {
                    projFile = Main.Project.FilePath;
                }
                else if (Main.Project.FilePath.EndsWith(".cmpaux", StringComparison.InvariantCultureIgnoreCase))
                {
                    projFile = BaseProject.GetProjectFilePath(Main.Project.FilePath);
                }
                if (projFile != null)
                {
                    XmlDocument doc = BaseProject.OpenXmlDocument(projFile, BaseProject.GetProjectFolder(projFile), out IDisposable? zipArchive, out bool zipped, out byte[]? fileDataFromXmlZip);
                    if (zipArchive != null)
                    {
                        zipArchive.Dispose();
                    }
                    XmlNode? nodeProject = doc.SelectSingleNode(CategoryKeyProject);
                    XmlNode? nodeLayers = nodeProject?.SelectSingleNode("Layers");

                    if (nodeLayers != null)
                    {
                        foreach (XmlNode node in nodeLayers.ChildNodes)
                        {
                            if (node.Attributes?["Type"]?.InnerText == XmlHelper.GetTypeString(GetType()))
                            {
                                var errorLogger = new ImportErrorLogger();
                                ImportLayerPropertiesFromXml(new LayerExportImportSettings(Main, BaseProject.GetProjectFolder(projFile), true, true, false), node, errorLogger);
                                errorLogger.GlobalLogErrorIfAny();
                                UpdatePropertyVisibility(true);
                                Main.RefreshMaps(MapRefresh.Everything);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
        public void OnShowProperties(object? sender, EventArgs? args)
        {
            Main.ShowLayerProperties(this);
        }

        /// <summary>
        /// A null or empty answer, as when the dialog is cancelled, leaves the name unchanged.
        /// </summary>
        private void OnRenameMapViewer(MapControl mapControl)
        {
            string? s = GuiHelpers.GetUserString(ResLibGoStrings.Change_Name_to, mapControl.MapViewerName);
            if (!string.IsNullOrEmpty(s))
            {
                mapControl.SetMapViewerName(s);
            }
        }

        public void OnSetSpatialReference(object? sender, EventArgs? e)
        {
            Main.SelectSpatialReference();
        }
        /// <summary>
        /// The spatial reference cannot be changed during feature editing, so the action stops with
        /// an error message.
        /// </summary>
        public void OnApplySpatialReferenceFromLayer(object? sender, EventArgs? e)
        {
            if (Main.IsCurrentlyFeatureEditing)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Cannot_change_SpatialReference_while_editing, null, icon: MessageBoxExIcon.Error);
                return;
            }
            // The tree lists only data layers that have a spatial reference. A selection that is
            // not a DataLayer is ignored.
            RootWrappedObjectNode rootNode = getWrappedLayersRoot(Main.LayerGroup, new PredicateLayerClassifier(l => (l as DataLayer)?.SpatialReference != null));
            var dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode);
            if (dlg.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
            {
                if (dlg.SelectedObject is DataLayer dataLayer)
                {
                    Main.SetSpatialReference(dataLayer.SpatialReference);
                }
            }
        }

        public void OnSetScale(MapControl mapControl)
        {
            // The current scale is rounded to show as an integer, so 2499.6 is shown as 2500.
            int scale = (int)Math.Round(mapControl.MapScale);
            string? sReturn = GuiHelpers.GetUserString(ResLibViewerStrings.MapScale, scale.ToString());
            // A null answer (cancel) does nothing. The text is parsed with the current culture,
            // and text that cannot be parsed produces an error message instead of a change.
            if (sReturn != null)
            {
                if (double.TryParse(sReturn, out double newScale))
                {
                    mapControl.MapScale = newScale;
                }
                else
                {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__is_not_a_valid_value_, sReturn), ResLibViewerStrings.Set_Map_Scale, icon: MessageBoxExIcon.Error);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns a new settings object each time, built from the current lighting property
        /// values.
        /// </summary>
        public override QUARONEX.LibGo.Drawing.LightSettings GetLightSettings()
        {
            return new QUARONEX.LibGo.Drawing.LightSettings()
            {
                fromDate = LightDirectionFromDateTime,
                date = LightDirectionDate,
                azimuth = LightDirectionAzimuth,
                elevation = LightDirectionElevation,
                ambient = LightAmbient,
                specular = LightSpecular,
                shininess = LightShininess,
                shadingContrast = LightShadingContrast,
            };
        }
        /// <summary>
        /// Always true for this layer.
        /// </summary>
        public override bool IsTimeLineParent
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// GetPropBag builds the bag if needed, so export also works before the property grid has
        /// ever been opened. The properties are written into the node the base class created.
        /// </summary>
        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int layerID)
        {
            XmlNode node = base.ExportLayerToXml(exportSettings, XmlDoc, layerID);

            GetPropBag().ExportPropertiesToXml(exportSettings, XmlDoc, node);

            return node;

        }
        public override void ImportLayerPropertiesFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            base.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

            // Set after the base import, so whatever the base class read is overridden. This
            // matches getSavedLayerAdjustable, which always saves Adjustable.
            LayerAdjustable = LayerAdjustable.Adjustable;

            if (SupportsPropBag)
            {
                GetPropBag().ImportPropertiesFromXml(importSettings, xmlNode, errorLogger);

                SceneProps? sceneProps = Main.View3dExtension?.SceneProps;

                // Once the material is built the style is set to Off. This conversion therefore
                // runs only when the imported properties carry a style other than Off.
                if (sceneProps != null && sceneProps.HorizontalPlaneStyle != HorizontalPlaneStyle.Off)
                {
                    if (sceneProps.HorizontalPlaneStyle == HorizontalPlaneStyle.Simple)
                    {
                        // The opacity argument is the colour's alpha scaled to 0–1, so an alpha of
                        // 128 gives about 0.502.
                        sceneProps.HorizontalPlaneMaterial3D = Material3D.Create("Simple", null, 30, 60, null, 2, null,
                            Material3D.DefaultAlbedoFactor, sceneProps.HorizontalPlaneColor, null, 0, 1,
                            sceneProps.HorizontalPlaneColor.A / 255f, TextureAlphaMode.Blend, 0.5f, null,
                            Material3D.DefaultEmissiveFactor, Material3D.DefaultEmissiveColor, false, true, null, 0, 1,
                            null, 0, 1,
                            0.35f, null, 0, 1, 0f, null, NormalMapConvention.OpenGL, 1,
                            TextureScaleUnit.Object, 10, 1,
                            default(TextureScaleUnit), 10, 1, 0f);
                    }
                    else if (sceneProps.HorizontalPlaneStyle == HorizontalPlaneStyle.Water)
                    {
                        // The normal map is loaded from the program folder under the View3D
                        // extension's materials.
                        string normalTextureImageFile = Path.Combine(QUARONEX.LibGo.Helpers.MiscHelpers.ProgramFolder, "Extensions", "View3D", "Materials", "Water01", "Water01_Normal.jpg");

                        // Uses the PBR colour instead of the simple one. One scale argument is
                        // -200 divided by the plane repeats, so 4 repeats give -50.
                        sceneProps.HorizontalPlaneMaterial3D = Material3D.Create("Water", null, 40, 84, null, 2, null,
                            Material3D.DefaultAlbedoFactor, sceneProps.HorizontalPlaneColorPbr, null, 0, 1,
                            sceneProps.HorizontalPlaneColorPbr.A / 255f, TextureAlphaMode.Blend, 0.5f, null,
                            Material3D.DefaultEmissiveFactor, Material3D.DefaultEmissiveColor, true, true, null, 0, 1,
                            null, 0, 1,
                            0f, null, 0, 1,
                            1, normalTextureImageFile, NormalMapConvention.DirectX, 0.05f,
                            TextureScaleUnit.Object, 10, 1,
                            default(TextureScaleUnit), -200f / sceneProps.HorizontalPlaneRepeats, 1,
                            0f);
                    }
                    sceneProps.HorizontalPlaneStyle = HorizontalPlaneStyle.Off;
                }

                // Applied without a forced refresh, since an import is not an edit in an open
                // grid.
                UpdatePropertyVisibility();
            }
        }

        /// <summary>
        /// Always saves Adjustable, whatever the current state.
        /// </summary>
        protected override LayerAdjustable getSavedLayerAdjustable(LayerExportImportSettings exportSettings)
        {
            return LayerAdjustable.Adjustable;
        }
        /// <summary>
        /// No new layer is constructed. The XML is applied to the manager's existing root layer,
        /// and that same instance is returned.
        /// </summary>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode? xmlNode, ImportErrorLogger errorLogger)
        {
            importSettings.Main.RootLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

            return importSettings.Main.RootLayer;
        }
    }
}
