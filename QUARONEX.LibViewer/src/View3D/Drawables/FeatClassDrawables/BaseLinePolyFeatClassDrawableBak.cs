/*
 * Reads 3D line and polygon symbology settings from XML and copies them onto a FeatureLayer.
 * LoadProperties registers this object's PropGrid-tagged properties in a PropBag, fills them from
 * the XML node, then copies seven values onto the layer. Hidden, non-exportable properties take
 * older keys and route them into the current fields. Several of these keys write the same field,
 * so the value that survives depends on the order the setters run.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D.Enums;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using TypeConverter = System.ComponentModel.TypeConverter;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables;

public class BaseLinePolyFeatClassDrawableBak
{
	/// <summary>
	/// Starts as Pixel. UseSimpleLines and AutoSize can switch it to Meter during import.
	/// </summary>
	private SizeUnit sizeUnit = SizeUnit.Pixel;

	protected float sizePixel = 3f;

	protected float sizeScene = 2.5f;

	protected string heightExpression = null;

	protected string extrusionHeightExpression = null;

	protected ZValueModeEnum zValueMode;

	protected double defaultHeight = 0;

	[PropGrid]
	[Category("Symbology3D")]
	public SizeUnit SizeUnit
	{
		get
		{
			return sizeUnit;
		}
		set
		{
			sizeUnit = value;
		}
	}

	[PropGrid]
	[Category("Symbology3D")]
	[NumberEditorInfo(0.0, 200.0, 0)]
	public float SizePixel
	{
		get
		{
			return sizePixel;
		}
		set
		{
			sizePixel = value;
		}
	}

	[PropGrid]
	[Category("Symbology3D")]
	[NumberEditorInfo(0.0, 100.0, 2)]
	public float SizeScene
	{
		get
		{
			return sizeScene;
		}
		set
		{
			sizeScene = value;
		}
	}

	[PropGrid]
	[Category("Symbology3D")]
	[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
	public string HeightExpression
	{
		get
		{
			return heightExpression;
		}
		set
		{
			heightExpression = value;
		}
	}

	[PropGrid]
	[Category("Symbology3D")]
	[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
	public string ExtrusionHeightExpression
	{
		get
		{
			return extrusionHeightExpression;
		}
		set
		{
			extrusionHeightExpression = value;
		}
	}

	[PropGrid]
	[Category("Symbology3D")]
	public ZValueModeEnum ZValueMode
	{
		get
		{
			return zValueMode;
		}
		set
		{
			zValueMode = value;
		}
	}

	[PropGrid]
	[Category("Symbology3D")]
	public double DefaultHeight
	{
		get
		{
			return defaultHeight;
		}
		set
		{
			defaultHeight = value;
		}
	}

	[PropGrid]
	[NotExportable]
	[Browsable(false)]
	public bool UseSimpleLines
	{
		// The getter always returns false, so only the setter has an effect. True forces Meter,
		// and false leaves the unit as it is.
		get
		{
			return false;
		}
		set
		{
			if (value)
			{
				SizeUnit = SizeUnit.Meter;
			}
		}
	}

	[PropGrid]
	[Browsable(false)]
	[NotExportable]
	[Obsolete]
	public string HeightAttribute
	{
		get
		{
			return null;
		}
		// Wraps the attribute name in brackets to make an expression, so "Height" becomes
		// "[Height]". A null or blank value is ignored, which keeps any expression already set.
		set
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				HeightExpression = $"[{value}]";
			}
		}
	}

	[PropGrid]
	[Browsable(false)]
	[NotExportable]
	[Obsolete]
	public string ExtrusionHeightAttribute
	{
		get
		{
			return null;
		}
		set
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				ExtrusionHeightExpression = $"[{value}]";
			}
		}
	}

	/// <summary>
	/// ZValueModeBase, DefaultBaseHeight and BaseHeightExpression are aliases for ZValueMode,
	/// DefaultHeight and HeightExpression under a second set of keys.
	/// </summary>
	[PropGrid]
	[Browsable(false)]
	[NotExportable]
	public ZValueModeEnum ZValueModeBase
	{
		get
		{
			return ZValueMode;
		}
		set
		{
			ZValueMode = value;
		}
	}

	[PropGrid]
	[Browsable(false)]
	[NotExportable]
	public double DefaultBaseHeight
	{
		get
		{
			return DefaultHeight;
		}
		set
		{
			DefaultHeight = value;
		}
	}

	[PropGrid]
	[Browsable(false)]
	[NotExportable]
	public string BaseHeightExpression
	{
		get
		{
			return HeightExpression;
		}
		set
		{
			HeightExpression = value;
		}
	}

	[PropGrid]
	[Browsable(false)]
	[NotExportable]
	[Obsolete]
	public string BaseHeightAttribute
	{
		get
		{
			return null;
		}
		// Writes HeightExpression, the same target as HeightAttribute and BaseHeightExpression.
		set
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				HeightExpression = $"[{value}]";
			}
		}
	}

	[PropGrid]
	[Browsable(false)]
	[NotExportable]
	public bool AutoSize
	{
		get
		{
			return false;
		}
		// Once the unit is Meter, this setter leaves it alone. Otherwise true picks Meter and
		// false picks Pixel.
		set
		{
			if (sizeUnit != SizeUnit.Meter)
			{
				sizeUnit = ((!value) ? SizeUnit.Pixel : SizeUnit.Meter);
			}
		}
	}

	[PropGrid]
	[Browsable(false)]
	[NotExportable]
	[NumberEditorInfo(1.0, 51.0, 3)]
	public float SizeScale
	{
		get
		{
			return sizePixel;
		}
		// Halves the value into both sizes, so 6 sets SizePixel and SizeScene to 3. The getter
		// returns sizePixel, so it reads back 3, not 6.
		set
		{
			sizePixel = 0.5f * value;
			sizeScene = 0.5f * value;
		}
	}

	public void LoadProperties(FeatureLayer featureLayer, ExportImportSettings importSettings, XmlNode node, ImportErrorLogger errorLogger)
	{
		PropBag propBag = new PropBag();
		// Registers every PropGrid-tagged property, including the hidden legacy ones, so the
		// import can set them by name.
		propBag.addProperties(this, null, null, new PropGridAttribute());
		propBag.ImportPropertiesFromXml(importSettings, node, errorLogger);
		// Runs after the import so the layer receives the values left after all alias and legacy
		// setters have run.
		featureLayer.SizeUnit = SizeUnit;
		featureLayer.SizePixel = SizePixel;
		featureLayer.SizeScene = SizeScene;
		featureLayer.HeightExpression = HeightExpression;
		featureLayer.ExtrusionHeightExpression = ExtrusionHeightExpression;
		featureLayer.ZValueMode = ZValueMode;
		featureLayer.DefaultHeight = DefaultHeight;
	}
}
