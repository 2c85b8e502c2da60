/*
 * Hosts an IdentifyForm control in a dockable window and keeps its splitter layout and map
 * highlight in step with docking and focus. The splitter position is stored as a fraction of the
 * container's length. That fraction is saved before an orientation change and reapplied after it,
 * and the same value round-trips through layout XML. Entering or activating the window copies the
 * viewer's highlight symbology and adds the control's shape element to the map graphics. Leaving,
 * deactivating or disposing removes the element, clears its geometry and redraws the map graphics.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using QUARONEX.LibGo;
using QUARONEX.LibGo.WinForms;
using static QUARONEX.LibGo.WinForms.Helpers.TabOrderManager;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using WeifenLuo.WinFormsUI.Docking;

namespace QUARONEX.LibViewer.Forms
{
	public class DockableIdentifyForm : DisposingDockableWindow
	{
		private readonly MapViewerManager main;

		public IdentifyForm UserControl
		{
			get;
			private set;
		}

		/// <summary>
		/// Fraction of the container length, not pixels; the default on a 600-pixel-high container
		/// gives 0.33 × 600 = 198.
		/// </summary>
		private float splitterDistance = 0.33F;

		public DockableIdentifyForm(MapViewerManager main)
			: base("IdentifyForm")
		{
			this.main = main;
			AutoScaleMode = AutoScaleMode.None;
			HideOnClose = true;
			Icon = GuiHelpers.DefaultFormIcon;
		}

		protected override void processDockStateChange()
		{
			base.processDockStateChange();

			if (UserControl != null)
			{
				// Side docking, including auto-hide, gets a horizontal splitter so the panels
				// stack top to bottom in a tall pane; every other state splits them side by side.
				Orientation ideal = DockState == DockState.DockLeft ||
					DockState == DockState.DockRight ||
					DockState == DockState.DockLeftAutoHide ||
					DockState == DockState.DockRightAutoHide ?
					Orientation.Horizontal : Orientation.Vertical;

				if (ideal != UserControl.SplitContainer.Orientation)
				{
					// The fraction is taken along the old axis before the swap and applied to the
					// new one, e.g. 0.33 of width 900 becomes 0.33 of height 400 = 132.
					saveLayoutState();
					UserControl.SplitContainer.Orientation = ideal;
					loadLayoutState();
				}
			}
		}

		private void loadLayoutState()
		{
			// Converts the fraction back to pixels along the axis the splitter moves on: height
			// when horizontal, width when vertical.
			UserControl.SplitContainer.SplitterDistance =
				(int)Math.Round(splitterDistance *
				(UserControl.SplitContainer.Orientation == Orientation.Horizontal ?
				UserControl.SplitContainer.Height : UserControl.SplitContainer.Width));
		}

		public override XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument)
		{
			// Refreshes the fraction from the live control first; with no control, the last
			// imported or default value is written.
			if (UserControl != null)
				saveLayoutState();

			XmlElement xnlLayoutState = xmlDocument.CreateElement("LayoutState");

			XmlHelper.exportValue(exportSettings, xnlLayoutState.OwnerDocument,
				xnlLayoutState, "SplitterDistance", splitterDistance);

			return xnlLayoutState;
		}

		private void saveLayoutState()
		{
			// Divides by Height for a horizontal splitter and Width otherwise; a zero-sized
			// container keeps the last stored fraction.
			int length = UserControl.SplitContainer.Orientation == Orientation.Horizontal ?
				UserControl.SplitContainer.Height : UserControl.SplitContainer.Width;
			if (length <= 0)
				return;
			splitterDistance = UserControl.SplitContainer.SplitterDistance / (float)length;
		}

		public override void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			XmlHelper.importValue(importSettings, xmlNode, "SplitterDistance", ref splitterDistance, errorLogger);

			// With no control yet, the imported fraction is only stored.
			if (UserControl != null)
				loadLayoutState();
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			AddShapeElement();
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			AddShapeElement();
		}

		private void AddShapeElement()
		{
			if (UserControl != null)
			{
				// The Contains check stops the repeated Enter and Activated calls from adding the
				// element twice.
				if (!main.GraphicElements.Contains(UserControl.ShapeElement))
				{
					main.ViewingSettings.HighlightSymbology.CopyValuesTo(UserControl.HighlightSymbology);
					main.GraphicElements.Add(UserControl.ShapeElement);
				}
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			RemoveShapeElement();
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			RemoveShapeElement();
		}

		private void RemoveShapeElement()
		{
			if (UserControl != null)
			{
				// Redraws when the element was in the list or still held geometry, so a leftover
				// highlight is cleared even if the element was already removed; otherwise no
				// refresh is made.
				if (main.GraphicElements.Remove(UserControl.ShapeElement) ||
					UserControl.ShapeElement.geometry != null)
				{
					UserControl.ShapeElement.geometry = null;
					UserControl.HighlightSymbology.DisposeResources();
					main.RefreshMaps(MapRefresh.Graphics);
				}
			}
		}

		protected override void createUserControl(bool setFormSize)
		{
			if (UserControl == null)
			{
				UserControl = new IdentifyForm(main);
				Text = ResLibViewerStrings.Identify;

				// Sizes the client area to the control plus two pixels in each direction.
				if (setFormSize)
					ClientSize = UserControl.Size + new Size(2, 2);

				UserControl.Dock = DockStyle.Fill;
				Controls.Add(UserControl);

				this.CheckTabOrder(TabScheme.AcrossFirst);
			}
		}

		protected override void disposeUserControl()
		{
			if (UserControl != null)
			{
				// Takes the highlight off the map before the control and its shape element are
				// disposed.
				RemoveShapeElement();
				Controls.Remove(UserControl);
				UserControl.Dispose();
				UserControl = null;
			}
		}

		public static DockableIdentifyForm? ImportFromXml(
			ExportImportSettings importSettings,
			XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			// Returns the identify form obtained from the settings' Main rather than building one
			// from the XML node; any other settings type yields null.
			if (importSettings is LayerExportImportSettings settings)
				return settings.Main.GetOrCreateIdentifyForm();

			return null;
		}
	}
}
