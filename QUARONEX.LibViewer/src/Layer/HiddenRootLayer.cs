/*
 * Forms the invisible top of the layer tree: a group named HiddenRoot that owns its own
 * TreeModelEvents instance, which GetTreeModelEvents returns. It is not findable, cannot be
 * mutually exclusive, and refuses drops, dragging, renaming and removal.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.Layer
{
    public class HiddenRootLayer : GroupLayer
    {

        public HiddenRootLayer(MapViewerManager main) : base(main, "HiddenRoot")
        {
            treeModel = new TreeModelEvents();
        }

        public override bool LayerIsFindable => false;

        #region TreeView

        private readonly TreeModelEvents treeModel;

        public override TreeModelEvents GetTreeModelEvents()
        {
            return treeModel;
        }

        /// <summary>
        /// With this false, calling SetMutualExclusive on the hidden root throws
        /// NotSupportedException.
        /// </summary>
        protected override bool allowMutualExclusive => false;
        
        public override bool IsNodeValidDropTarget(int dropPosIndex, IEnumerable<INode> draggedNodes)
        { 
          return false;
        }

        public override bool IsNodeDragDropAllowed => false;

        public override bool IsNodeLabelEditAllowed =>false;

        public override bool IsNodeRemoveAllowed => false;

        #endregion

    }
}
