using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibGo.Drawing.Vector;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResLibGoDrawingVectorImages
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static ResourceManager ResourceManager
	{
		get
		{
			if (resourceMan == null)
			{
				resourceMan = new ResourceManager("QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages", typeof(ResLibGoDrawingVectorImages).Assembly);
			}
			return resourceMan;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static CultureInfo Culture
	{
		get
		{
			return resourceCulture;
		}
		set
		{
			resourceCulture = value;
		}
	}

	public static Bitmap Down => (Bitmap)ResourceManager.GetObject("Down", resourceCulture);
	public static Bitmap Minus => (Bitmap)ResourceManager.GetObject("Minus", resourceCulture);
	public static Bitmap Plus => (Bitmap)ResourceManager.GetObject("Plus", resourceCulture);
	public static Bitmap Up => (Bitmap)ResourceManager.GetObject("Up", resourceCulture);
	public static Bitmap help_unselected => (Bitmap)ResourceManager.GetObject("help_unselected", resourceCulture);
}
