/*
 * Draws a block of text inside a rectangular envelope on the map. Alignment is held in a
 * StringFormat owned by the layer, while font and color live in the symbology's labeling. The
 * constructor normalises that labeling to no halo, no rotation and labels shown, and the property
 * grid setters then edit either the StringFormat or rebuild the labeling. Drawing is skipped
 * outside the view or the scale range; otherwise the envelope is turned into a pixel rectangle and
 * passed with the text and StringFormat to the renderer. Two static importers rebuild a layer from
 * project XML or KML by reducing the stored geometry to its envelope and then applying the stored
 * layer properties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibViewer.Helpers;
using System.Xml;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Layer
{
    public class TextBlockLayer : RectangleLayer
    {
        /// <summary>
        /// Sort key among layer kinds, just above TextLayer's 2.0.
        /// </summary>
        public override decimal SortIndex => 2.1M;

        /// <summary>
        /// Read by the alignment properties and passed to every DrawTextBlock call, so alignment
        /// changes take effect on the next redraw; a new StringFormat starts with both alignments
        /// Near, which the HorizontalAlignment getter reports as Left.
        /// </summary>
        private readonly StringFormat stringFormat = new StringFormat();

        public TextBlockLayer(MapViewerManager main, string name, string text, DEnvelope envelope, Symbology symbology)
            : base(main, name, envelope)
        {
            // A null symbology becomes a transparent line default before the labeling is adjusted.
            symbology = symbology ?? Symbology.GetDefaultLineSymbology("Transparent", Color.Transparent);
            // A null labeling also takes this branch, so a labeling exists before ShowLabel is set
            // and before the Font and FontColor properties read symbology.Labeling.
            if (symbology.Labeling == null || symbology.Labeling.UseHalo || symbology.Labeling.Rotation != 0)
            {
                var l = LabelingSettings.Create(symbology.Labeling);
                l.UseHalo = false;
                l.Rotation = 0;
                symbology.Labeling = l.GetLabeling();
            }
            symbology.ShowLabel = true;
            this.symbology = symbology;
            this.Text = text;
            this.UpdateLayerIcon();
        }

        /// <summary>
        /// Always false, matching the zero rotation forced onto the labeling in the constructor.
        /// </summary>
        public override bool CanRotate
        {
            get { return false; }
        }
        
        /// <summary>
        /// Adds a separator and then an Edit Text entry that uses the current text label icon.
        /// </summary>
        protected override void CreateAdditionalContextMenuItems(LargeIconContextMenuStrip contextmenustrip, IMapControl mapControl)
        {
            contextmenustrip.Items.Add(new ToolStripSeparator());
            contextmenustrip.Items.Add(ResLibViewerStrings.Edit_Text, this.symbology.GetTextLabelIcon(SymbolCacheInstance.DefaultSymbolCacheInstance), EditText);
        }

        private void EditText(object sender, EventArgs e)
        {
            // The display name comes from the property bag, so the dialog title and prompt match
            // the name the property grid shows for Text.
            string propName = this.GetPropBag()["Text"].DisplayName;
            GetMultiLineStringForm form = new GetMultiLineStringForm(this.Name + " " + propName, propName + ":",
                Text, false, false, CharacterCasing.Normal, null);

            // Only an OK result changes the text; the maps are then redrawn for the phases this
            // layer uses, and the property bag, if one exists, is notified so the grid shows the
            // new value.
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                Text = form.TextString;
                Main.RefreshMaps(UsedDrawPhases);
                propBag?.OnPropBagChanged();
            }
        }

        public override void DrawFgGraphics(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo,
            Renderer renderer)
        {
            try
            {
                // Nothing is drawn without an envelope or when the layer node is unchecked.
                if (!(Envelope is null) && nodeStates.IsChecked(this))
                {
                    Extent e = Envelope.Extent;
                    // The envelope is tested against the view extent and the scale range before
                    // its rectangle is converted to pixels.
                    if ((Extent.Intersects(in e, in mapInfo.Extent)) && IsInScaleRange(mapInfo.MapScale))
                    {
                        renderer.DrawTextBlock(Text,
                            GeometryDrawing.GetRectangle(Envelope.Extent, mapInfo), mapInfo, symbology,
                            stringFormat);
                    }
                }
            }
            catch (Exception ex)
            {
                OnDrawException(ex);
            }
        }


        /// <summary>
        /// Shows LineAlignment values as localized Top, Center and Bottom, since for vertical
        /// alignment Near means top and Far means bottom.
        /// </summary>
        protected override PropBag createPropBag()
        {
            var result = base.createPropBag();
            if (result != null)
            {
                var lal = new LocalizedList<StringAlignment>();
                lal.Add(StringAlignment.Near, ResLibGoStrings.Top);
                lal.Add(StringAlignment.Center, ResLibGoStrings.Center);
                lal.Add(StringAlignment.Far, ResLibGoStrings.Bottom);
                result["LineAlignment"].setListConverter(lal);
            }
            return result;
        }

        /// <summary>
        /// Double-clicking the node icon opens the layer properties only when the layer supports a
        /// property bag.
        /// </summary>
        public override void OnNodeIconDoubleClick(IMapControl mapControl)
        {
            if (this.SupportsPropBag)
                Main.ShowLayerProperties(this);
        }

        public override SymbologyPropertyType SymbPropType => SymbologyPropertyType.Text;

        public override void UpdateLayerIcon()
        {
            Bitmap bmp = this.symbology.GetTextLabelIcon(SymbolCacheInstance.DefaultSymbolCacheInstance);
            this.AddOverlayIcon(bmp);
            this.NodeIcon = new ImageIconDrawer(bmp, Symbology.GetDefaultIconSize());
        }

        #region PropBagProperties

        [PropGrid]
        [System.ComponentModel.Category("Text")]
        public Font Font
        {
            get { return symbology.Labeling.Font; }
            // Setting the font rebuilds the labeling and keeps only the current font color;
            // placement is reset to BottomRight with zero offsets and automatic text alignment.
            set
            {
                symbology.Labeling = Labeling.Create("TextBlockFont", null, value, symbology.Labeling.FontColor,
                    ContentAlignment.BottomRight, 0f, 0f, TextAlignment.Auto);
            }
        }

        [PropGrid]
        [System.ComponentModel.Category("Text")]
        [System.ComponentModel.TypeConverter(typeof(LibGo.Drawing.Vector.UITypeEditors.ColorPickerConverter))]
        [System.ComponentModel.Editor(typeof(LibGo.Drawing.Vector.UITypeEditors.ColorPickerEditor),
            typeof(System.Drawing.Design.UITypeEditor))]
        public Color FontColor
        {
            get { return symbology.Labeling.FontColor; }
            // Mirrors the Font setter: it keeps the current font and resets the rest of the
            // labeling in the same way.
            set
            {
                symbology.Labeling = Labeling.Create("TextBlockFont", null, symbology.Labeling.Font, value,
                    ContentAlignment.BottomRight, 0f, 0f,
                    TextAlignment.Auto);
            }
        }

        [PropGrid]
        [System.ComponentModel.Category("Text")]
        public StringAlignment LineAlignment
        {
            // Vertical placement inside the envelope, stored directly in the shared StringFormat.
            get { return this.stringFormat.LineAlignment; }
            set { this.stringFormat.LineAlignment = value; }
        }
        
        [PropGrid]
        [System.ComponentModel.Category("Text")]
        public HorizontalAlignment HorizontalAlignment
        {
            // Maps the StringFormat alignment to the WinForms enum: Center to Center, Far to
            // Right, and Near or any other value to Left.
            get
            {
                if (this.stringFormat.Alignment == StringAlignment.Center)
                    return HorizontalAlignment.Center;
                else if (this.stringFormat.Alignment == StringAlignment.Far)
                    return HorizontalAlignment.Right;
                else 
                    return HorizontalAlignment.Left;
            }
            // A value other than Left, Center or Right leaves the current alignment unchanged.
            set
            {
                if (value == HorizontalAlignment.Left)
                    this.stringFormat.Alignment = StringAlignment.Near;
                if (value == HorizontalAlignment.Center)
                    this.stringFormat.Alignment = StringAlignment.Center;
                if (value == HorizontalAlignment.Right)
                    this.stringFormat.Alignment = StringAlignment.Far;
            }
        }

        /// <summary>
        /// Hidden from the grid and excluded from export; it only forwards to Text.
        /// </summary>
        [PropGrid(), NotExportable(), System.ComponentModel.Browsable(false), Obsolete("Workaround for projects saved between 1.8.0-alpha18 and 1.8.0-alpha30")]
        public string BlockText
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        /// <summary>
        /// Reads and writes the text and horizontal alignment as one object. A null value is
        /// ignored, and the alignment maps to the StringFormat the same way the HorizontalAlignment
        /// setter does.
        /// </summary>
        [PropGrid(), NotExportable(), System.ComponentModel.Browsable(false), Obsolete("Workaround for projects saved before 1.8.0-alpha18")]
        public TextBlock TextBlock
        {
            get { return new TextBlock(this.Text, HorizontalAlignment);}
            set
            {
                if (value != null)
                {
                    Text = value.Text;
                    if (value.HorizontalAlignment == HorizontalAlignment.Left)
                        this.stringFormat.Alignment = StringAlignment.Near;
                    if (value.HorizontalAlignment == HorizontalAlignment.Center)
                        this.stringFormat.Alignment = StringAlignment.Center;
                    if (value.HorizontalAlignment == HorizontalAlignment.Right)
                        this.stringFormat.Alignment = StringAlignment.Far;
                }
            }
        }

        #endregion

        /// <summary>
        /// The name falls back to the localized unnamed string. The imported geometry is reduced to
        /// its envelope, and the layer starts with no text and default symbology before the stored
        /// layer properties are applied.
        /// </summary>
        public static BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string name = ResLibGoStrings.unnamed;
            XmlHelper.importAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
            DGeometry geom = KmlImport.ImportGeometry(importSettings, xmlNode, errorLogger);
            
            var result = new TextBlockLayer(importSettings.Main, name, null, geom.GetEnvelope(), null);
            result.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return result;
        }

        /// <summary>
        /// Works like the XML importer, but the name comes from the KML node, and an optional
        /// description element, when present, sets Description.
        /// </summary>
        public static BaseGraphicsLayer ImportGraphicsFromKml(KmlImport kmlImport, XmlNode node, ImportErrorLogger errorLogger)
        {
            string name = kmlImport.GetNodeName(node, errorLogger);
            DGeometry geom = KmlImport.ImportGeometry(kmlImport.ImportSettings, node, errorLogger);
            var result = new TextBlockLayer(kmlImport.MapViewerManager, name, null, geom.GetEnvelope(), null);
            result.ImportLayerPropertiesFromXml(kmlImport.ImportSettings, node, errorLogger);
            string desc = null;
            if (XmlHelper.importOptionalValue(kmlImport.ImportSettings, node, "description", ref desc, errorLogger))
                result.Description = desc;
            return result;
        }
    }
}
