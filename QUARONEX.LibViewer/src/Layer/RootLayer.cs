/*
 * Abstract root node of a map viewer's layer tree. It blocks dragging, dropping, renaming and
 * removal on itself, and its context menu offers zoom to full extent and layer search. Find
 * prompts for a name pattern, selects every findable layer that matches, expands the tree
 * ancestors of those layers and scrolls to one of them. Expand-all and collapse-all walk the
 * graphics group and the layer group. Light settings are kept per root layer but are read from the
 * parent manager's root layer when one exists.
 */
using QUARONEX.LibViewer;
using System;
using System.Collections.Generic;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.Forms;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Layer
{
	public abstract class RootLayer : GroupLayer
	{
		public override int? SelectionCount { get { return null; } }

		protected RootLayer(MapViewerManager main, string name)
			: base(main, name)
		{
		}

		protected override bool allowMutualExclusive { get { return false; } }
		public override bool LayerIsFindable { get { return false; } }

		protected override QUARONEX.LibViewer.Helpers.LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
		{
			// The brace entries use the collection-initializer form, so each text, image and
			// handler triple goes to an Add overload of the strip's item collection. Zoom hands
			// focus back to the map control afterwards.
			return new QUARONEX.LibViewer.Helpers.LargeIconContextMenuStrip()
			{
				Items = 
				{
					{ ResLibViewerStrings.Zoom_to_Full_Extent	   , ResLibViewerImages.FullExtent  , (sender, e) => { Main.ZoomTo(this, mapControl); mapControl.Focus(); } },
					new System.Windows.Forms.ToolStripSeparator()	   ,
					{ ResLibViewerStrings.Find_Layer			   , ResLibViewerImages.search      , (sender, e) => { OnFindLayer(mapControl); } },
				}
			};
		}

		protected void OnCollapseAll(IMapControl mapControl)
		{
			if (mapControl == null)
				return;
            if (Main.GraphicsGroup != null)
            {
                foreach (BaseLayer n in Main.GraphicsGroup.NodeAndSubNodesRecursive)
                {
                    // The group node itself is skipped, so only its descendants change and the
                    // top-level group keeps its own expansion state.
                    if (n != Main.GraphicsGroup)
                        mapControl.SetExpanded(n, false);
                }
            }
            
            if (Main.LayerGroup != null)
            {
                foreach (BaseLayer n in Main.LayerGroup.NodeAndSubNodesRecursive)
                {
                    if (n != Main.LayerGroup)
                        mapControl.SetExpanded(n, false);
                }
            }
		}

		protected void OnExpandAll(IMapControl mapControl)
		{
			if (mapControl == null)
				return;
            if (Main.GraphicsGroup != null)
            {
                foreach (BaseLayer n in Main.GraphicsGroup.NodeAndSubNodesRecursive)
                {
                    if (n != Main.GraphicsGroup)
                        mapControl.SetExpanded(n, true);
                }
            }

            if (Main.LayerGroup != null)
            {
                foreach (BaseLayer n in Main.LayerGroup.NodeAndSubNodesRecursive)
                {
                    if (n != Main.LayerGroup)
                        mapControl.SetExpanded(n, true);
                }
            }
        }

        public void OnFindLayer(IMapControl mapControl)
		{
			try
			{
				var f = new GetStringForm(ResLibViewerStrings.Layer_Name, "");
				if (GuiHelpers.ShowDialogEx(f) != System.Windows.Forms.DialogResult.OK)
					return;

				// '*' splits the input into pieces that must all appear in order; empty pieces are
				// dropped, so "road**main" gives ["road","main"]. Empty input gives no pieces, so
				// every findable layer matches.
				var itemsNames = f.TextString.Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries);

                Helpers.LayerCollection items = new QUARONEX.LibViewer.Helpers.LayerCollection();
				foreach (BaseLayer layer in Main.AllLayers)
				{
					if (layer.LayerIsFindable == false)
						continue;

					int pos = 0;
					bool isFound = true;
					foreach (string itemName in itemsNames)
					{
						// Each search starts where the previous piece matched, not after it, so
						// pieces may overlap: for "ab*b" on "ab", "ab" is found at 0 and then "b"
						// at 1, so the layer matches.
						pos = layer.Name.IndexOf(itemName, pos, StringComparison.InvariantCultureIgnoreCase);
						if (pos < 0)
						{
							isFound = false;
							break;
						}
					}
					if (isFound)
					{
						items.Add(layer);
					}
				}

				TreeNodeAdv foundNode = null;
				// With no map control the search still runs, but nothing is selected and no
				// "nothing found" warning appears.
				if (mapControl == null)
					return;

				if (mapControl.TreeViewAdv != null)
				{
					// Updates are suspended so that the many expansions repaint once; finally
					// makes sure EndUpdate runs even if selection or expansion throws.
					mapControl.TreeViewAdv.BeginUpdate();
					try
					{
						Main.LayerSelection.AddToSelection(items, false, false);
						foreach (BaseLayer layer in items)
						{
							foundNode = mapControl.TreeViewAdv.FindNodeByTag(layer);
							if (foundNode != null)
							{
								// Every ancestor up to the root is expanded so the matched node
								// becomes visible.
								for (var parentNode = foundNode.Parent; parentNode != null; parentNode = parentNode.Parent)
								{
									parentNode.Expand();
								}
							}
						}
					}
					finally
					{ mapControl.TreeViewAdv.EndUpdate(); }
					// foundNode holds the lookup for the last matched layer only, so if that layer
					// has no tree node, nothing is scrolled.
					if (foundNode != null)
						mapControl.TreeViewAdv.ScrollTo(foundNode);
				}

				// This warning does not depend on the tree view, so it still appears when
				// TreeViewAdv is null.
				if (items.Count == 0)
					MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, ResLibViewerStrings.Find_Layer, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			}
			catch (Exception ex)
			{
				// Any failure, including in the dialog, is logged and not rethrown.
				QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
			}
		}

		public override bool IsNodeValidDropTarget(int dropPosIndex, IEnumerable<INode> draggedNodes)
		{
			return false;
		}

		public override bool IsNodeDragDropAllowed
		{
			get { return false; }
		}

		public override bool IsNodeLabelEditAllowed
		{
			get { return false; }
		}

		public override bool IsNodeRemoveAllowed
		{
			get { return false; }
		}

        /// <summary>
        /// Empty virtual hooks that subclasses can override.
        /// </summary>
        public virtual void ResetProject() { }

        public virtual void UpdatePropertyVisibility(bool forcePropertyGridRefresh = false) { }

		/// <summary>
		/// 获取光照设定，子级会获取父管理器的光照
		/// </summary>
		/// <returns>光照设定</returns>
		public virtual QUARONEX.LibGo.Drawing.LightSettings GetLightSettings()
		{
			var parentManager = Main.ParentManager;
			// The check against Main stops a manager that is its own parent from recursing into
			// itself. Otherwise the call climbs the manager chain until it reaches a manager with
			// no parent.
			if (parentManager != null && parentManager != Main)
			{
				return parentManager.RootLayer.GetLightSettings();
			}
			return lightSettings;
		}

		/// <summary>
		/// The properties below always read and write this local instance, even when
		/// GetLightSettings returns a parent's settings.
		/// </summary>
		private QUARONEX.LibGo.Drawing.LightSettings lightSettings = QUARONEX.LibGo.Drawing.LightSettings.CreateDefaults();

		/// <summary>
		/// The sun angles are computed from <see cref="LightDirectionDate" /> instead of taken from
		/// azimuth and elevation.
		/// </summary>
		public bool LightDirectionFromDateTime
		{
			get => lightSettings.fromDate;
			set => lightSettings.fromDate = value;
		}

		public DateTime LightDirectionDate
		{
			get => lightSettings.date;
			set => lightSettings.date = value;
		}

		public double LightDirectionAzimuth
		{
			get => lightSettings.azimuth;
			set => lightSettings.azimuth = value;
		}

		public double LightDirectionElevation
		{
			get => lightSettings.elevation;
			set => lightSettings.elevation = value;
		}

	}
}
