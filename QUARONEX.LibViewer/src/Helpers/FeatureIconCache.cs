using System.Collections.Generic;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;

namespace QUARONEX.LibViewer.Helpers
{
	/// <summary>
	/// Preview icons of feature symbologies for one tree fill: features drawn with equal
	/// symbologies of the same kind share one icon instead of each rendering its own.
	/// </summary>
	public class FeatureIconCache
	{
		private sealed class KeyComparer : IEqualityComparer<(SymbologyPropertyType Type, Symbology Symbology)>
		{
			public bool Equals((SymbologyPropertyType Type, Symbology Symbology) x, (SymbologyPropertyType Type, Symbology Symbology) y)
			{
				return x.Type == y.Type && x.Symbology.IsEqualSymbology(y.Symbology);
			}

			public int GetHashCode((SymbologyPropertyType Type, Symbology Symbology) key)
			{
				return ((int)key.Type * 397) ^ key.Symbology.GetSymbologyHashCode();
			}
		}

		private readonly Dictionary<(SymbologyPropertyType, Symbology), IIconDrawer> icons = new(new KeyComparer());

		public IIconDrawer GetIconDrawer(SymbologyPropertyType symbologyType, Symbology symbology)
		{
			if (!icons.TryGetValue((symbologyType, symbology), out var iconDrawer))
			{
				iconDrawer = new ImageIconDrawer(symbology.GetPreviewIcon(SymbolCacheInstance.DefaultSymbolCacheInstance, symbologyType, false, true));
				icons.Add((symbologyType, symbology), iconDrawer);
			}
			return iconDrawer;
		}
	}
}
