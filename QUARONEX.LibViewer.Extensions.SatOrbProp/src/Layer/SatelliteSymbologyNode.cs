/*
 * A layer-tree node for one satellite under a SOP target layer, drawn with that satellite's point
 * symbology. Its check box keeps no state of its own: CentralCheckState reads and writes the
 * satellite's on/off flag in the owning layer. Double-clicking the node's icon or label opens the
 * satellite's information form through the parent layer.
 */
using System.Windows.Forms;

using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Layer
{
    public class SatelliteSymbologyNode : QUARONEX.LibViewer.Layer.SymbologyNode
    {
        private readonly SopTargetLayer sopTargetLayer;
        public readonly SopLayerSatelliteInformation SatelliteInformation;
        
        public SatelliteSymbologyNode(SopTargetLayer sopTargetLayer,  string name, 
            SopLayerSatelliteInformation satelliteInformation, bool isChecked = true) :
            base(sopTargetLayer.Main, name, satelliteInformation.PointSymbology, SymbologyPropertyType.Point)
        {
            this.sopTargetLayer = sopTargetLayer;
            this.SatelliteInformation = satelliteInformation;
        }

        public override bool UseCheckBox => true;

        public override bool UseCentralCheckState => true;

        public sealed override CheckState CentralCheckState
        {
            get
            {
                if (sopTargetLayer.GetSatelliteState(this.SatelliteInformation))
                    return CheckState.Checked;
                else
                    return CheckState.Unchecked;
            }
            set
            {
                // Any state other than Unchecked, including Indeterminate, switches the satellite
                // on.
                sopTargetLayer.SetSatelliteState(this.SatelliteInformation, value != CheckState.Unchecked);
            }
        }

        public override void OnNodeIconDoubleClick(IMapControl mapControl)
        {
            // Uses the current parent node rather than the layer given to the constructor, and
            // does nothing when the parent is not a SopTargetLayer.
            if (this.ParentNode is SopTargetLayer sopLayer)
            {
                sopLayer.ShowSatelliteInfoForm(this.SatelliteInformation);
            }
        }

        public override void OnNodeLabelDoubleClick(IMapControl mapControl)
        {
            if (this.ParentNode is SopTargetLayer sopLayer)
            {
                sopLayer.ShowSatelliteInfoForm(this.SatelliteInformation);
            }
        }
    }
}
