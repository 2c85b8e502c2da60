/*
 * Applies a symbol chosen in an editor to the matching property of a layer's Symbology. Each
 * assignment is wrapped in the layer's PropValueEditing and PropValueEdited calls, using the
 * PropBag entry named after that property. SymbolChanged tests the symbol's runtime type branch by
 * branch, and only the first matching branch runs; unmatched types change nothing. A property is
 * written only when the new symbol differs from the current one by the != operator, so choosing
 * the current symbol again raises no edit calls.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.PropertyBag;

using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerEditSymbologyHelper
    {
        private readonly BaseLayer layer;
        private readonly Symbology symbology;
        private readonly PropBag propBag;

        public LayerEditSymbologyHelper(BaseLayer layer, Symbology symbology, PropBag propBag)
        {
            this.layer = layer;
            this.symbology = symbology;
            this.propBag = propBag;
        }

        public void SymbolChanged(SymbologyPart part, BaseSymbol newSymbol)
        {
            // The 3D point symbol and 3D label placement are tested before MultiPointSymbol and
            // Labeling. A symbol that matches both a 3D pattern and a plain one is therefore
            // stored in the 3D property.
            if (newSymbol is MultiPointSymbol3D mps3d)
            {
                if (mps3d != symbology.PointSymbol3D)
                {
                    // The spec is looked up by the property's name, so this relies on the PropBag
                    // having an entry with exactly that name. The same pattern repeats in every
                    // branch.
                    PropBag.APropSpec ps = propBag[nameof(symbology.PointSymbol3D)];
                    layer.PropValueEditing(ps);
                    symbology.PointSymbol3D = mps3d;
                    layer.PropValueEdited(ps);
                }
            }
            else if (newSymbol is LabelPlacement3D lp3d)
            {
                if (lp3d != symbology.LabelPlacement3D)
                {
                    PropBag.APropSpec ps = propBag[nameof(symbology.LabelPlacement3D)];
                    layer.PropValueEditing(ps);
                    symbology.LabelPlacement3D = lp3d;
                    layer.PropValueEdited(ps);
                }
            }
            else if (newSymbol is MultiPointSymbol mp)
            {
                if (mp != symbology.PointSymbol)
                {
                    PropBag.APropSpec ps = propBag[nameof(symbology.PointSymbol)];
                    layer.PropValueEditing(ps);
                    symbology.PointSymbol = mp;
                    layer.PropValueEdited(ps);
                }
            }
            else if (newSymbol is Labeling lp)
            {
                if (lp != symbology.Labeling)
                {
                    PropBag.APropSpec ps = propBag[nameof(symbology.Labeling)];
                    layer.PropValueEditing(ps);
                    symbology.Labeling = lp;
                    layer.PropValueEdited(ps);
                }
            }

            else if (newSymbol is MultiPen mpen)
            {
                if (mpen != symbology.LinePen)
                {
                    PropBag.APropSpec ps = propBag[nameof(symbology.LinePen)];
                    layer.PropValueEditing(ps);
                    symbology.LinePen = mpen;
                    layer.PropValueEdited(ps);
                }
            }
            else if (newSymbol is FillBrush fb)
            {
                if (fb != symbology.FillBrush)
                {
                    PropBag.APropSpec ps = propBag[nameof(symbology.FillBrush)];
                    layer.PropValueEditing(ps);
                    symbology.FillBrush = fb;
                    layer.PropValueEdited(ps);
                }
            }
            else if (newSymbol is Material3D mat3D)
            {
                // Material3D is the only type where part matters. SideMaterial3D goes to the side
                // material, and any other part value goes to the top material.
                if (part == SymbologyPart.SideMaterial3D)
                {
                    if (mat3D != symbology.SideMaterial3D)
                    {
                        PropBag.APropSpec ps = propBag[nameof(symbology.SideMaterial3D)];
                        layer.PropValueEditing(ps);
                        symbology.SideMaterial3D = mat3D;
                        layer.PropValueEdited(ps);
                    }
                }
                else
                {
                    if (mat3D != symbology.TopMaterial3D)
                    {
                        PropBag.APropSpec ps = propBag[nameof(symbology.TopMaterial3D)];
                        layer.PropValueEditing(ps);
                        symbology.TopMaterial3D = mat3D;
                        layer.PropValueEdited(ps);
                    }
                }
            }
            else if (newSymbol is LineSymbol3D ls3d)
            {
                if (ls3d != symbology.LineSymbol3D)
                {
                    PropBag.APropSpec ps = propBag[nameof(symbology.LineSymbol3D)];
                    layer.PropValueEditing(ps);
                    symbology.LineSymbol3D = ls3d;
                    layer.PropValueEdited(ps);
                }
            }
        }
    }
}
