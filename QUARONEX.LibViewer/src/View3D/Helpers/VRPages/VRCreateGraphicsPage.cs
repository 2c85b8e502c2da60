/*
 * A VR page that hosts a graphics-creation control and forwards its events. Clicks on the
 * control's symbol, icon, labeling and placement buttons each return a new VRSelectSymbolPage as
 * the next dialog. That page writes the chosen item back through one of the control's setters.
 * Pressing the right-hand pointer casts a ray into the scene and moves the graphic's position to
 * the hit point. Clicks on any other control go to the base page. Activation and deactivation show
 * or hide the control's element.
 */
namespace QUARONEX.LibViewer.View3D.Helpers.VRPages
{
    public class VRCreateGraphicsPage : VRPage<QUARONEX.LibViewer.View3D.Controls.GraphicsCreationUserControl>
    {
        private readonly View3DSession session;

        public VRCreateGraphicsPage(View3DSession session)
        {
            this.session = session;

            // InvalidateTexture is passed as a callback, so the control can ask this page to
            // redraw itself after it changes.
            userControl.Initialize(session, InvalidateTexture, false);
        }

        protected override void PerformClick(System.Windows.Forms.Control control, System.Drawing.Point loc, System.Windows.Forms.MouseEventArgs eventArgs, bool isDoubleClick,
            System.Windows.Forms.Keys modifierKeys, out bool redraw, out bool closeDialog, out VRPage newDialog)
        {
            // Each button branch below sets redraw and closeDialog to false, which keeps this page
            // open, and returns the picker as newDialog.
            if (control == userControl.btnSelectSymbol)
            {
                redraw = false;
                closeDialog = false;

                // The current Symbol3D is preselected in the picker, and SetSymbol3D already has
                // the (part, symbol) signature the picker calls back with.
                newDialog = new VRSelectSymbolPage<QUARONEX.LibGo.Drawing.Vector.MultiPointSymbol3D>(QUARONEX.LibGo.Drawing.Vector.UI.SymbologyPart.PointSymbol3D,
                    session.Main.SymbolLists.MultiPointSymbols3D, QUARONEX.LibGo.WinForms.GuiHelpers.GetDpiScaledSize(32, 32), userControl.Symbol3D,
                                                userControl.SetSymbol3D);
            }
            else if (control == userControl.btnSelectIcon)
            {
                redraw = false;
                closeDialog = false;

                newDialog = new VRSelectSymbolPage<QUARONEX.LibGo.Drawing.Vector.MultiPointSymbol>(QUARONEX.LibGo.Drawing.Vector.UI.SymbologyPart.PointSymbol,
                    session.Main.SymbolLists.MultiPointSymbols, QUARONEX.LibGo.WinForms.GuiHelpers.GetDpiScaledSize(32, 32), userControl.CustomSymbol,
                    (part, symbol) =>
                    {
                        // SetCustomSymbol does not fit the picker's two-argument callback, so this
                        // lambda adapts it, drops the part argument and passes true.
                        userControl.SetCustomSymbol(symbol, true);
                    });
            }
            else if (control == userControl.btnSelectLabeling)
            {
                redraw = false;
                closeDialog = false;

                newDialog = new VRSelectSymbolPage<QUARONEX.LibGo.Drawing.Vector.Labeling>(QUARONEX.LibGo.Drawing.Vector.UI.SymbologyPart.Labeling, session.Main.SymbolLists.Labelings,
                    QUARONEX.LibGo.WinForms.GuiHelpers.GetDpiScaledSize(32, 32), userControl.Labeling, userControl.SetLabeling);
            }
            else if (control == userControl.btnSelectPlacement)
            {
                redraw = false;
                closeDialog = false;

                // Placement previews use a larger 64x48 DPI-scaled cell instead of the 32x32 cells
                // used by the other pickers.
                VRSelectSymbolPage<QUARONEX.LibGo.Drawing.Vector.LabelPlacement3D> p = new VRSelectSymbolPage<QUARONEX.LibGo.Drawing.Vector.LabelPlacement3D>(QUARONEX.LibGo.Drawing.Vector.UI.SymbologyPart.LabelPlacement3D,
                    session.Main.SymbolLists.LabelPlacements3D, QUARONEX.LibGo.WinForms.GuiHelpers.GetDpiScaledSize(64, 48), userControl.LabelPlacement, userControl.SetLabelPlacement);

                // The symbol and labeling are read once, when the picker opens. Previews use these
                // captured values, so later changes on the control do not show in an open picker.
                QUARONEX.LibGo.Drawing.Vector.MultiPointSymbol symbol = userControl.CurrentSymbol;
                QUARONEX.LibGo.Drawing.Vector.Labeling labeling = userControl.Labeling;
                // Replaces the list's preview drawing so that each LabelPlacement3D item is drawn
                // with the current symbol and labeling.
                p.ImagedListBox.DrawPreviewAction = (obj, graphics, rect) =>
                {
                    ((QUARONEX.LibGo.Drawing.Vector.LabelPlacement3D)obj).DrawPreview(QUARONEX.LibGo.Drawing.Vector.SymbolCacheInstance.DefaultSymbolCacheInstance, graphics, rect,
                        QUARONEX.LibGo.Drawing.Vector.Symbology.DisplayDpi, 0, true, symbol, labeling);
                };

                newDialog = p;
            }
            else
            {
                // Controls other than the four picker buttons are left to the base page's click
                // handling.
                base.PerformClick(control, loc, eventArgs, isDoubleClick, modifierKeys, out redraw, out closeDialog, out newDialog);
            }
        }

        public override bool HandleUserInput(QUARONEX.LibViewer.View3D.Helpers.Rendering.ViewSettings viewOrig, VRFrameInfo currentFrameInfo)
        {
            // Scene picking happens only while the pointer button is in the Pressed state; other
            // states return without any change.
            if (currentFrameInfo.PointerButton == VRPointerButtonMode.Pressed)
            {
                QUARONEX.LibViewer.View3D.Helpers.CoordTransformation.GlobalCoordTransform t = session.Transform;

                // The ray starts at the right hand's tracked local position. Its direction is
                // scaled by zFar, so the ray reaches as far as the far clipping distance.
                Vortice.Mathematics.Ray localRay = new Vortice.Mathematics.Ray(currentFrameInfo.LocalTracking.RightHandPosition, viewOrig.zFar * currentFrameInfo.GetRightHandDirection());
                // The local tracking ray is converted to world coordinates relative to the view
                // origin before intersection.
                DRay worldRay = t.getWorldFromLocal(viewOrig.vOrigin, localRay);

                // A miss leaves the position unchanged. Only a hit moves the graphic and asks for
                // the texture to be redrawn.
                if (session.UserInput.getObjectAt(QUARONEX.LibViewer.View3D.Enums.IntersectMode.Normal, worldRay, out IntersectInformation intersection) != null)
                {
                    userControl.SetPosition(intersection.isec);
                    InvalidateTexture();
                }
            }

            return true;
        }

        public override void OnActivated()
        {
            userControl.ShowElement();
        }

        public override void OnDeactivated()
        {
            userControl.HideElement();
        }
    }
}
