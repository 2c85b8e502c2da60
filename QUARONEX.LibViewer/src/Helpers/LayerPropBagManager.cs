/*
 * Property grid manager for layers that runs each edit inside a tree update and a manager
 * suspension. It disposes the suspension first and ends the tree update even when the edit throws.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Helpers
{
    public class LayerPropBagManager : PropBagManager
    {
        private readonly MapViewerManager manager;

        public LayerPropBagManager(MapViewerManager manager, PropertyGrid propertyGrid, bool multiControlManager = false)
            : base(propertyGrid, manager.UndoRedoManager, true, multiControlManager)
        {
            this.manager = manager;
        }

        public override void PropValueEdited(PropBag.APropSpec propSpec)
        {
            manager.BeginTreeUpdate();
            try
            {
                using (manager.Suspension())
                {
                    base.PropValueEdited(propSpec);
                }
            }
            finally
            {
                manager.EndTreeUpdate();
            }
        }
    }
}
