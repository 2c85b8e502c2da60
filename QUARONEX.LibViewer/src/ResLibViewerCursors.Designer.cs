using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibViewer;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResLibViewerCursors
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
				resourceMan = new ResourceManager("QUARONEX.LibViewer.ResLibViewerCursors", typeof(ResLibViewerCursors).Assembly);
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

	public static byte[] EditCursor => (byte[])ResourceManager.GetObject("EditCursor", resourceCulture);
	public static byte[] IdentifyCursor => (byte[])ResourceManager.GetObject("IdentifyCursor", resourceCulture);
	public static byte[] MeasureAngleCursor => (byte[])ResourceManager.GetObject("MeasureAngleCursor", resourceCulture);
	public static byte[] MeasureCursor => (byte[])ResourceManager.GetObject("MeasureCursor", resourceCulture);
	public static byte[] PanCursor => (byte[])ResourceManager.GetObject("PanCursor", resourceCulture);
	public static byte[] PixelInfoCursor => (byte[])ResourceManager.GetObject("PixelInfoCursor", resourceCulture);
	public static byte[] PixelInspectorCursor => (byte[])ResourceManager.GetObject("PixelInspectorCursor", resourceCulture);
	public static byte[] SelectCursor => (byte[])ResourceManager.GetObject("SelectCursor", resourceCulture);
	public static byte[] ZoomInCursor => (byte[])ResourceManager.GetObject("ZoomInCursor", resourceCulture);
	public static byte[] ZoomOutCursor => (byte[])ResourceManager.GetObject("ZoomOutCursor", resourceCulture);
}
