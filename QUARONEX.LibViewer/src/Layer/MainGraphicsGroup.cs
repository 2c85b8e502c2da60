/*
 * The graphics group layer in the map viewer's layer tree. Users cannot drag, rename, remove or
 * find it, and it holds three snapping switches. Snapping is the master switch: turning it off
 * clears snap-lines and tracing, and turning either of those on sets snapping again. The switches
 * are saved as XML attributes on the base layer node and read back onto the viewer's existing
 * group rather than onto a new layer.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using System.Xml;

namespace QUARONEX.LibViewer.Layer
{
    public class MainGraphicsGroup : GraphicsGroupLayer, ISnappingLayer
    {
        /// <summary>
        /// All three start on. The setters below keep snapLines and tracing from staying true while
        /// snapping is false.
        /// </summary>
        bool snapping = true;
        bool snapLines = true;
        bool tracing = true;

        public MainGraphicsGroup(MapViewerManager main) : base(main, ResLibViewerStrings.Graphics)
        {
            NodeIcon = new ImageIconDrawer(ResLibViewerImages.MainGraphicsLayer, Symbology.GetDefaultIconSize());
        }

        protected override bool allowMutualExclusive
        {
            get
            {
                return false;
            }
        }

        public override bool LayerIsFindable
        {
            get
            {
                return false;
            }
        }

        public override bool IsNodeDragDropAllowed
        {
            get
            {
                return false;
            }
        }

        public override bool IsNodeLabelEditAllowed
        {
            get
            {
                return false;
            }
        }

        public override bool IsNodeRemoveAllowed
        {
            get
            {
                return false;
            }
        }

        public bool Snapping
        {
            get
            {
                return snapping;
            }
            set
            {
                snapping = value;
                // Only a false value clears the two dependent switches; setting true leaves them
                // as they were.
                if (!snapping)
                {
                    snapLines = false;
                    tracing = false;
                }
            }
        }

        public bool SnapLines
        {
            get
            {
                return snapLines;
            }
            set
            {
                snapLines = value;
                // Turning this on needs snapping, so snapping is raised. Turning it off leaves
                // snapping unchanged.
                if (snapLines)
                {
                    snapping = true;
                }
            }
        }

        public bool Tracing
        {
            get
            {
                return tracing;
            }
            set
            {
                tracing = value;
                if (tracing)
                {
                    snapping = true;
                }
            }
        }

        public string GetSnapLabelText(Snapped snapped)
        {
            return SimpleSnapInfo.GetSimpleSnapLabelText(this.Name, snapped);
        }

        public override XmlNode ExportLayerToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, int layerID)
        {
            // The base call builds the layer node, and the three switches are added to it as
            // attributes.
            var xmlLayerNode = base.ExportLayerToXml(exportSettings, XmlDoc, layerID);

            XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlLayerNode, "Snapping", Snapping);

            XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlLayerNode, "SnapLines", SnapLines);

            XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlLayerNode, "Tracing", Tracing);

            return xmlLayerNode;
        }

        /// <summary>
        /// Applies the imported values to importSettings.Main.GraphicsGroup and returns that same
        /// object instead of building a layer.
        /// </summary>
        public static new BaseLayer ImportLayerFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            importSettings.Main.GraphicsGroup.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);

            bool snapping = true;
            // If the call returns false, the property keeps its current value.
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Snapping", ref snapping, errorLogger))
            {
                importSettings.Main.GraphicsGroup.Snapping = snapping;
            }

            bool snapLines = true;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "SnapLines", ref snapLines, errorLogger))
            {
                // The local snapping value is used as a mask because the SnapLines and Tracing
                // setters would otherwise turn snapping back on. For example, Snapping=false with
                // SnapLines=true leaves snapping and snap-lines both off.
                importSettings.Main.GraphicsGroup.SnapLines = snapping && snapLines;
            }

            bool tracing = true;
            if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Tracing", ref tracing, errorLogger))
            {
                importSettings.Main.GraphicsGroup.Tracing = snapping && tracing;
            }

            return importSettings.Main.GraphicsGroup;
        }
    }
}
