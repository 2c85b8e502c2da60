/*
 * Holds the point and label settings of an older project format and turns them into the current 3D
 * symbology of a feature layer. LoadProperties first fills the PropGrid-marked properties from an
 * XML node through a PropBag. As values arrive, setters of the obsolete properties rewrite them
 * into newer ones, for example attribute names into bracketed expressions and label scales into
 * pixel and scene factors. When the node has no Properties/ScaleToSizeUnit entry, the stored
 * values build the layer's point symbol and label placement, which are then also applied to
 * unique-value or class-break symbols. The ten expression strings are copied to the layer on every
 * load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables
{
	public class BasePointPropsBak
	{
		/// <summary>
		/// Defaults of the obsolete fields apply whenever the XML omits them and feed the
		/// conversion in LoadProperties; for an extruded point in Scene units, the default
		/// sizeScene of 5 becomes a footprint of 50.
		/// </summary>
		[Obsolete("Old Property")]
		protected PointType pointType = PointType.Cylinder;

		[Obsolete("Old Property")]
		public SizeUnit sizeUnit = SizeUnit.Scene;

		[Obsolete("Old Property")]
		protected float sizeMeter = 20f;

		[Obsolete("Old Property")]
		protected float sizePixel = 10f;

		[Obsolete("Old Property")]
		protected float sizeScene = 5f;

		[Obsolete("Old Property")]
		protected bool shading = true;

		[Obsolete("Old Property")]
		private Color labelBorderColor = Color.Black;

		/// <summary>
		/// Expression fields stay null until XML import or one of the legacy attribute setters
		/// fills them, and are handed to the feature layer unchanged at the end of LoadProperties.
		/// </summary>
		protected string heightExpression;

		protected string sizeXExpression;

		protected string sizeYExpression;

		protected string sizeZExpression;

		protected string scaleXExpression;

		protected string scaleYExpression;

		protected string scaleZExpression;

		protected string rotateXExpression;

		protected string rotateYExpression;

		protected string rotateZExpression;

		/// <summary>
		/// Shown in the grid under Symbology3D with an editor for attributes and expressions; the
		/// other size, scale and rotate expression properties below follow the same plain get and
		/// set pattern.
		/// </summary>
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
		public string SizeXExpression
		{
			get
			{
				return sizeXExpression;
			}
			set
			{
				sizeXExpression = value;
			}
		}

		[PropGrid]
		[Category("Symbology3D")]
		[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
		public string SizeYExpression
		{
			get
			{
				return sizeYExpression;
			}
			set
			{
				sizeYExpression = value;
			}
		}

		[PropGrid]
		[Category("Symbology3D")]
		[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
		public string SizeZExpression
		{
			get
			{
				return sizeZExpression;
			}
			set
			{
				sizeZExpression = value;
			}
		}

		[PropGrid]
		[Category("Symbology3D")]
		[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
		public string ScaleXExpression
		{
			get
			{
				return scaleXExpression;
			}
			set
			{
				scaleXExpression = value;
			}
		}

		[PropGrid]
		[Category("Symbology3D")]
		[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
		public string ScaleYExpression
		{
			get
			{
				return scaleYExpression;
			}
			set
			{
				scaleYExpression = value;
			}
		}

		[PropGrid]
		[Category("Symbology3D")]
		[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
		public string ScaleZExpression
		{
			get
			{
				return scaleZExpression;
			}
			set
			{
				scaleZExpression = value;
			}
		}

		[PropGrid]
		[Category("Symbology3D")]
		[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
		public string RotateXExpression
		{
			get
			{
				return rotateXExpression;
			}
			set
			{
				rotateXExpression = value;
			}
		}

		[PropGrid]
		[Category("Symbology3D")]
		[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
		public string RotateYExpression
		{
			get
			{
				return rotateYExpression;
			}
			set
			{
				rotateYExpression = value;
			}
		}

		[PropGrid]
		[Category("Symbology3D")]
		[Editor(typeof(AttributeListAndExpressionTypeEditor), typeof(UITypeEditor))]
		public string RotateZExpression
		{
			get
			{
				return rotateZExpression;
			}
			set
			{
				rotateZExpression = value;
			}
		}

		/// <summary>
		/// Old properties carry PropGrid so LoadProperties can import them from XML, while
		/// Browsable(false) keeps them out of the grid.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public PointType PointType
		{
			get
			{
				return pointType;
			}
			set
			{
				pointType = value;
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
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
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public float SizeMeter
		{
			get
			{
				return sizeMeter;
			}
			set
			{
				sizeMeter = value;
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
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
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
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
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public bool Shading
		{
			get
			{
				return shading;
			}
			set
			{
				shading = value;
			}
		}

		/// <summary>
		/// Metallic and Roughness are passed as the last two material values to
		/// SimplePointSymbol3D.Create in both symbol branches; Roughness is 0.35 when the XML omits
		/// it.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public float Metallic { get; set; }

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public float Roughness { get; set; } = 0.35f;

		/// <summary>
		/// Reads as false. Writing has an effect only while the unit is not Pixel: true switches to
		/// Pixel and false to Scene. A Meter unit with AutoSize true becomes Pixel, while a Pixel
		/// unit stays Pixel even when false is written.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public bool AutoSize
		{
			get
			{
				return false;
			}
			set
			{
				if (sizeUnit != SizeUnit.Pixel)
				{
					SizeUnit = (value ? SizeUnit.Pixel : SizeUnit.Scene);
				}
			}
		}

		/// <summary>
		/// Writes one value into both the pixel and scene sizes, so 8 gives SizePixel 8 and
		/// SizeScene 8; reading returns the pixel size.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public float SizeScale
		{
			get
			{
				return sizePixel;
			}
			set
			{
				sizePixel = value;
				sizeScene = value;
			}
		}

		/// <summary>
		/// Turns an old attribute name into an expression by wrapping it in brackets, so Height
		/// becomes [Height]; null, empty or whitespace input leaves the expression as it was. Reads
		/// as null. The other attribute properties below do the same for their own expressions.
		/// </summary>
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
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					HeightExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string SizeXAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					SizeXExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string SizeYAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					SizeYExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string SizeZAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					SizeZExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string ScaleXAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					ScaleXExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string ScaleYAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					ScaleYExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string ScaleZAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					ScaleZExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string RotateXAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					RotateXExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string RotateYAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					RotateYExpression = "[" + value + "]";
				}
			}
		}

		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public string RotateZAttribute
		{
			get
			{
				return null;
			}
			set
			{
				if (!string.IsNullOrWhiteSpace(value))
				{
					RotateZExpression = "[" + value + "]";
				}
			}
		}

		/// <summary>
		/// Selects the extruded pyramid branch in LoadProperties, which then does not look at
		/// PointType.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public bool DrawExtruded { get; set; }

		/// <summary>
		/// Forwards to SizeZAttribute, so writing a name fills SizeZExpression with the bracketed
		/// name and reading gives null.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public string ExtrusionHeightAttribute
		{
			get
			{
				return SizeZAttribute;
			}
			set
			{
				SizeZAttribute = value;
			}
		}

		/// <summary>
		/// With AttributeValues, the extruded symbol uses the footprint as its scale-to-size value
		/// and the layer's ScalingMode becomes ScaleToSize; any other mode uses
		/// DefaultExtrusionHeight as a fixed Z scale.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public ZValueModeEnum ZValueModeExtrusion { get; set; } = ZValueModeEnum.Defaults;


		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public double DefaultExtrusionHeight { get; set; } = 10.0;

		/// <summary>
		/// Derived from LabelType. Writing true sets Above and also sets LabelMonitorAligned to
		/// True; writing false sets None and leaves the alignment unchanged.
		/// </summary>
		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete("Old Property")]
		public bool ShowLabel
		{
			get
			{
				return LabelType != LabelType.None;
			}
			set
			{
				LabelType = (value ? LabelType.Above : LabelType.None);
				if (value)
				{
					LabelMonitorAligned = LabelMonitorAlignment.True;
				}
			}
		}

		/// <summary>
		/// Reads as false; writing picks the label size unit, Pixel for true and Scene for false.
		/// </summary>
		[PropGrid]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public bool LabelAutoSize
		{
			get
			{
				return false;
			}
			set
			{
				LabelSizeUnit = (value ? SizeUnit.Pixel : SizeUnit.Scene);
			}
		}

		/// <summary>
		/// Writes the value as pixel factor and a quarter of it as scene factor, so 2 gives 2 and
		/// 0.5. Reads as 1 whatever was written.
		/// </summary>
		[PropGrid]
		[NumberEditorInfo(0.0, 10.0, 3)]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public float LabelScale
		{
			get
			{
				return 1f;
			}
			set
			{
				LabelSizePixelFactor = value;
				LabelSizeSceneFactor = 0.25f * value;
			}
		}

		/// <summary>
		/// Writes 20 times the value as pixel offset and 10 times as scene offset; the 0.2 used in
		/// LoadProperties gives 4 pixels and 2 scene units. The meter offset is not touched.
		/// </summary>
		[PropGrid]
		[NumberEditorInfo(-50.0, 50.0, 3)]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public float LabelVerticalOffset
		{
			get
			{
				return 1f;
			}
			set
			{
				LabelOffsetPixel = 20f * value;
				LabelOffsetScene = 10f * value;
			}
		}

		/// <summary>
		/// None here switches the 3D label off in LoadProperties, where it is then replaced by
		/// Center before the placement is built.
		/// </summary>
		[PropGrid]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public LabelType LabelType { get; set; } = LabelType.None;


		[PropGrid]
		[NumberEditorInfo(0.0, 1000.0, 2)]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public float LabelOffsetMeter { get; set; } = 40f;


		[PropGrid]
		[NumberEditorInfo(0.0, 200.0, 0)]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public float LabelOffsetPixel { get; set; } = 20f;


		[PropGrid]
		[NumberEditorInfo(0.0, 100.0, 2)]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public float LabelOffsetScene { get; set; } = 10f;


		[PropGrid]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public HorizontalAlignment LabelAlignment { get; set; } = HorizontalAlignment.Right;


		[PropGrid]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public LabelMonitorAlignment LabelMonitorAligned { get; set; }


		[PropGrid]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public SizeUnit LabelSizeUnit { get; set; } = SizeUnit.Pixel;


		[PropGrid]
		[NumberEditorInfo(0.0, 100.0, 2)]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public float LabelSizeMeterFactor { get; set; } = 2f;


		[PropGrid]
		[NumberEditorInfo(0.0, 2.0, 2)]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public float LabelSizePixelFactor { get; set; } = 1f;


		[PropGrid]
		[NumberEditorInfo(0.0, 20.0, 2)]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public float LabelSizeSceneFactor { get; set; } = 0.5f;


		[PropGrid]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public bool LabelBoard { get; set; } = true;


		/// <summary>
		/// Backed by the private labelBorderColor field, which LoadProperties reads directly when
		/// it builds the label placement.
		/// </summary>
		[PropGrid]
		[Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(ColorPickerConverter))]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public Color LabelBorderColor
		{
			get
			{
				return labelBorderColor;
			}
			set
			{
				labelBorderColor = value;
			}
		}

		[PropGrid]
		[Editor(typeof(ColorPickerEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(ColorPickerConverter))]
		[NotExportable]
		[Browsable(false)]
		[Obsolete("Old Property")]
		public Color LabelBgColor { get; set; } = Color.White;


		/// <summary>
		/// Expects featureLayer to have Symbology with a PointSymbol, because both symbol-building
		/// branches read its main colour; saved values are looked up under the node's Properties
		/// child.
		/// </summary>
		public void LoadProperties(FeatureLayer featureLayer, ExportImportSettings importSettings, XmlNode node, ImportErrorLogger errorLogger)
		{
			PropBag propBag = new PropBag();
			// Only properties carrying PropGridAttribute enter the bag, so the backing fields are
			// filled solely through their properties.
			Attribute[] list = new Attribute[] { new PropGridAttribute() };
			propBag.addProperties(this, null, null, list);
			// The import runs before any conversion so that the legacy setters have already
			// redirected old values into the newer properties read below.
			propBag.ImportPropertiesFromXml(importSettings, node, errorLogger);
			// Factor applied to scene and pixel sizes when they become the footprint of an
			// extruded point; meter sizes are used as they are.
			float size2SizeUnitScale = 10f;
			// A missing ScaleToSizeUnit entry marks the old format; when the entry exists, the
			// symbology is left alone and only the expressions at the end are copied.
			if (node.SelectSingleNode("Properties/ScaleToSizeUnit") == null)
			{
				XmlNode xmlNode = node.SelectSingleNode("Properties/LabelScale");
				XmlNode xmlNode2 = node.SelectSingleNode("Properties/LabelType");
				// When neither label entry was saved, labels get pixel sizing, offsets of 4 pixels
				// and 2 scene units through LabelVerticalOffset, and right alignment.
				if (xmlNode == null && xmlNode2 == null)
				{
					LabelAutoSize = true;
					LabelVerticalOffset = 0.2f;
					LabelAlignment = HorizontalAlignment.Right;
				}
				SimplePointSymbol3D simplePointSymbol3D;
				if (DrawExtruded)
				{
					// Example: Scene unit with SizeScene 5 gives 50, Pixel unit with SizePixel 10
					// gives 100, and any other unit uses SizeMeter, 20 by default, unscaled.
					float sizeScene2;
					if (SizeUnit == SizeUnit.Scene)
					{
						sizeScene2 = SizeScene * size2SizeUnitScale;
					}
					else if (SizeUnit == SizeUnit.Pixel)
					{
						sizeScene2 = SizePixel * size2SizeUnitScale;
					}
					else
					{
						sizeScene2 = SizeMeter;
					}
					float scaleToSize;
					Vector3 scave;
					// AttributeValues keeps a unit scale and puts the footprint into the
					// scale-to-size value. Otherwise the footprint becomes the X and Y scale,
					// DefaultExtrusionHeight (10 by default) becomes the Z scale, and the
					// scale-to-size value is 1.
					if (ZValueModeExtrusion == ZValueModeEnum.AttributeValues)
					{
						scaleToSize = sizeScene2;
						scave = Vector3.One;
						featureLayer.ScalingMode = AdditionalScalingMode.ScaleToSize;
					}
					else
					{
						scaleToSize = 1f;
						scave = new Vector3(sizeScene2, sizeScene2, (float)DefaultExtrusionHeight);
					}
					// The extruded symbol is always a shadow-casting pyramid in meters, offset by
					// (0,0,1). The computed scale-to-size value sits in the slot the plain branch
					// fills with SizeMeter.
					simplePointSymbol3D = SimplePointSymbol3D.Create(new Vector3(0f, 0f, 1f), scave, Vector3.Zero, SizeUnit.Meter, scaleToSize, 10f, 10f, 0f, 0f, Shading, castShadow: true, PointType.Pyramid, featureLayer.Symbology.PointSymbol.GetMainColor(), Roughness, Metallic);
				}
				else if (PointType == PointType.None)
				{
					simplePointSymbol3D = null;
				}
				else
				{
					// The plain branch passes the saved unit and all three sizes unchanged, with
					// zero offset and unit scale.
					simplePointSymbol3D = SimplePointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, SizeUnit, SizeMeter, SizeScene, SizePixel, 0f, 0f, Shading, castShadow: true, PointType, featureLayer.Symbology.PointSymbol.GetMainColor(), Roughness, Metallic);
				}
				// A null symbol, which comes only from PointType None, leaves the layer with the
				// empty multi-point symbol.
				if (simplePointSymbol3D == null)
				{
					featureLayer.Symbology.PointSymbol3D = MultiPointSymbol3D.Empty;
				}
				else
				{
					featureLayer.Symbology.PointSymbol3D = MultiPointSymbol3D.Create("OldProject", null, 30, 30, simplePointSymbol3D);
				}
				// After labels are switched off, the type is changed to Center, so the placement
				// built below never carries None.
				if (LabelType == LabelType.None)
				{
					featureLayer.Symbology.ShowLabel3D = false;
					LabelType = LabelType.Center;
				}
				else
				{
					featureLayer.Symbology.ShowLabel3D = true;
				}
				// The point sizeUnit is passed as the offset unit, so label offsets follow the old
				// point size unit rather than LabelSizeUnit. The label's handle is drawn only when
				// the border colour is not fully transparent, and the label is depth-tested.
				featureLayer.Symbology.LabelPlacement3D = LabelPlacement3D.Create("OldProject", null, LabelType, sizeUnit, LabelOffsetMeter, LabelOffsetPixel, LabelOffsetScene, LabelAlignment, LabelMonitorAligned, LabelSizeUnit, LabelSizeMeterFactor, LabelSizePixelFactor, LabelSizeSceneFactor, RestrictLabelSizeFlags.None, 0.1f, 2f, 0f, 0f, LabelBoard, labelBorderColor, LabelBgColor, showHandle: labelBorderColor.A > 0, depthTest: true);
				// Each unique-value or class-break entry gets the new layer symbol adjusted to its
				// own 2D point main colour and is assigned the layer's label placement; a null
				// symbol collection skips this step.
				if (featureLayer.RendererType == FeatureRendererType.UniqueValue)
				{
					UniqueValueSymbols uniqueValueSymbols = featureLayer.UniqueValueSymbols;
					if (uniqueValueSymbols != null)
					{
						foreach (KeyValuePair<string, SymbologyWithName> symbol in uniqueValueSymbols.Symbols)
						{
							SymbologyWithName value = symbol.Value;
							value.Symbology.PointSymbol3D = MultiPointSymbol3D.GetWithAdjustedColor(featureLayer.Symbology.PointSymbol3D, value.Name, value.Symbology.PointSymbol.GetMainColor(), colorUpside: true);
							value.Symbology.LabelPlacement3D = featureLayer.Symbology.LabelPlacement3D;
						}
					}
				}
				else if (featureLayer.RendererType == FeatureRendererType.ClassBreaks)
				{
					ClassBreakSymbols classBreakSymbols = featureLayer.ClassBreakSymbols;
					if (classBreakSymbols != null)
					{
						foreach (ClassBreakSymbol symbol2 in classBreakSymbols.symbols)
						{
							symbol2.Symbology.PointSymbol3D = MultiPointSymbol3D.GetWithAdjustedColor(featureLayer.Symbology.PointSymbol3D, symbol2.Name, symbol2.Symbology.PointSymbol.GetMainColor(), colorUpside: true);
							symbol2.Symbology.LabelPlacement3D = featureLayer.Symbology.LabelPlacement3D;
						}
					}
				}
			}
			// These assignments run on every load, whatever the format, and null expressions are
			// passed on as null.
			featureLayer.HeightExpression = HeightExpression;
			featureLayer.SizeXExpression = SizeXExpression;
			featureLayer.SizeYExpression = SizeYExpression;
			featureLayer.SizeZExpression = SizeZExpression;
			featureLayer.ScaleXExpression = ScaleXExpression;
			featureLayer.ScaleYExpression = ScaleYExpression;
			featureLayer.ScaleZExpression = ScaleZExpression;
			featureLayer.RotateXExpression = RotateXExpression;
			featureLayer.RotateYExpression = RotateYExpression;
			featureLayer.RotateZExpression = RotateZExpression;
		}
	}
}
