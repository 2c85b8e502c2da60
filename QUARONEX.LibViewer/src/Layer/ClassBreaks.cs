/*
 * Lets a user edit the symbol of a single class break of a feature layer from the layer tree.
 * ClassBreakSymbologyNode shows one class break under its FeatureLayer parent and passes checkbox
 * changes to the layer's UpdateClassBreakState by class index. Double-clicking its icon opens an
 * EditSymbologyHelper on a copy of the symbology, with a ClassBreakSymbologyChangeWaiter attached.
 * When the helper reports the edited symbol, the waiter rebuilds the layer's ClassBreakSymbols
 * with only that class replaced and wraps the assignment in PropValueEditing and PropValueEdited
 * on the "ClassBreakSymbols" spec.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Layer
{
	/// <summary>
	/// Keeps the target layer and class index from the moment an edit starts until the symbology
	/// editor reports its result.
	/// </summary>
	public class ClassBreakSymbologyChangeWaiter : IWaitingForSymbologyChange
	{
		private readonly int classIdx;
		private readonly FeatureLayer layer;

		public ClassBreakSymbologyChangeWaiter(FeatureLayer layer, int classIdx)
		{
			this.layer = layer;
			this.classIdx = classIdx;
		}

		/// <summary>
		/// Builds an editable set from the current class breaks, replaces only the entry at
		/// classIdx, then assigns a newly created set rather than changing the old one. The editing
		/// and edited calls are placed before and after the assignment so the layer is notified on
		/// both sides of the change.
		/// </summary>
		public void SymbolsChanged(EditSymbologyHelper helper)
		{
			var classBreakSet = new ClassBreakSymbolsSettings(layer.ClassBreakSymbols);
			classBreakSet[classIdx].Symbology = helper.editedSymbol;
			classBreakSet.SettingsChanged();

			var specSymbol = layer.GetPropBag()["ClassBreakSymbols"];
			layer.PropValueEditing(specSymbol);
			layer.ClassBreakSymbols = classBreakSet.Create();
			layer.PropValueEdited(specSymbol);
		}
	}

	/// <summary>
	/// ClassBreakSymbologyNode extends SymbologyNode and represents a class break symbol with an icon.
	/// In contrast with the SymbologyNode this nodes uses FeatureLayer.UpdateClassBreakState
	/// for checkbox updating.
	/// </summary>
	public class ClassBreakSymbologyNode : SymbologyNode
	{
		#region Variables

		protected readonly int ClassIdx;

		#endregion

		#region Construction

		public ClassBreakSymbologyNode(MapViewerManager main, int classIdx, double value, Symbology symbology,
			string label, SymbologyPropertyType symbologyType, bool enabled) :
			base(main, label,
				symbology, symbologyType)
		{
			ClassIdx = classIdx;
			// The initial check state comes straight from the enabled flag the caller passes in.
			centralCheckState = enabled ? CheckState.Checked : CheckState.Unchecked;
		}

		#endregion
		#region Properties
		public override bool UseCheckBox
		{
			get
			{
				// The checkbox only appears when the node sits directly under a FeatureLayer.
				return ParentNode is FeatureLayer;
			}
		}

		public override bool UseCentralCheckState
		{
			get
			{
				return true;
			}
		}

		private CheckState centralCheckState;
		public sealed override CheckState CentralCheckState
		{
			get
			{
				return centralCheckState;
			}
			set
			{
				if (centralCheckState != value)
				{
					// Without a FeatureLayer parent the new value is dropped and the stored state
					// stays as it was.
					if (ParentNode is FeatureLayer layer)
					{
						centralCheckState = value;
						layer.UpdateClassBreakState(ClassIdx, centralCheckState == CheckState.Checked);
					}
				}
			}
		}

		#endregion
		#region Methods

		public override void OnNodeIconDoubleClick(IMapControl mapControl)
		{
			// Nothing opens unless the "AddData" extension is enabled.
			if (!Main.AppConfig.IsExtensionEnabled("AddData"))
				return;

			if (ParentNode is FeatureLayer fLayer)
			{
				// The editor works on the result of CreateCopy, so the node's own Symbology is not
				// handed to it.
				var symbology = Symbology.CreateCopy();

				SymbologyPart symbologyPart;
				// The 3D part is chosen only in the 3D viewer control, with the layer inside the
				// 3D extent, UseSymbology3D set and the layer's texture state not checked.
				bool use3DSymbology = mapControl is View3D.Controls.ViewerControl && fLayer.IsIn3DExtent
					&& fLayer.UseSymbology3D && !Main.View3dExtension.LayerTextureStates.IsChecked(fLayer);
				// For class break layers, holding Alt picks the texture part in 3D or the outline
				// line in 2D instead of the primary part.
				if (fLayer.symbPropType == SymbologyPropertyType.ClassBreak && CurrentKeyState.IsAltPressed())
					symbologyPart = use3DSymbology ? SymbologyPart.Texture : SymbologyPart.OutlineLine;
				else
					symbologyPart = Symbology.GetPrimarySymbologyPart(fLayer.symbPropType, use3DSymbology);

				// The helper is not stored. Edited results come back only through the waiter.
				new EditSymbologyHelper(null, symbology, symbologyPart, Main.SymbolLists,
					new ClassBreakSymbologyChangeWaiter(fLayer, ClassIdx));
			}
		}

		#endregion
	}
}
