/*
 * Exposes the raster layer's property-grid settings for band mapping, symbology, resampling of the
 * reprojected raster, RPC geometry, WMS tile caching, band timestamps and use as a 3D DEM or
 * surface. Setters store a field and then push the change on: sub-layers are rebuilt for rendering
 * changes, and setProjectedLevels runs for RPC changes. Changes applied to ProjectedLevels run
 * between Main.EnterLock and Main.ExitLock, after which the cached surface's streamed resources
 * are disposed and, for a DEM layer, Main.DemsChanged is raised. RasterLevels, ProjectedLevels,
 * cachedSurface and the property bag are the state these members share.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Linq;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UITypeEditors;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.UITypeEditors;
using FileStream = System.IO.FileStream;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using Size = System.Drawing.Size;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.WinForms;
using System.ComponentModel.Design;

namespace QUARONEX.LibViewer.Layer
{
	public partial class RasterLayer : DataLayer, IUniqueValueColorsComputer, IManagedRasterLevelsItem, ICustomStretchableItem, IReloadData, IDXResourceContainer, ISnapInfo, ILayerWithSubLayers
	{
		#region Public Properties 

		[PropGrid, NotCombineable]
		[Category("BandMapping")]
		public string Band3
		{
			get
			{
				// BandMapping holds zero-based band indices and the grid shows them one-based, so
				// a stored 2 displays as "3".
				return (this.BandMapping[2] + 1).ToString();
			}
			set
			{
				// The one-based text is clamped into 1..BandCount and stored zero-based: with 4
				// bands, "7" becomes 4 and is stored as 3, and "0" becomes 1 and is stored as 0.
				// Non-numeric text makes int.Parse throw before anything is stored.
				this.BandMapping[2] = Math.Max(1, Math.Min(int.Parse(value), this.RasterLevels.FullRasterInfo.BandCount)) - 1;
				this.ReCreateSubLayers();
			}
		}


		[PropGrid, NotCombineable]
		[Category("BandMapping")]
		public string Band4
		{
			get
			{
				// -1 marks the fourth band as unmapped, which the grid shows as "-".
				if (this.BandMapping[3] == -1)
				{
					return "-";
				}
				return (this.BandMapping[3] + 1).ToString();
			}
			set
			{
				int bandNumber;
				// Unparsable text, including the "-" the getter returns, becomes -1 and so takes
				// the unmapped branch.
				if (!int.TryParse(value, out bandNumber))
				{
					bandNumber = -1;
				}
				// Unlike Band3, an out-of-range number is not clamped but clears the mapping: with
				// 4 bands, both "5" and "0" store -1.
				if (bandNumber > 0 && bandNumber <= this.RasterLevels.FullRasterInfo.BandCount)
				{
					this.BandMapping[3] = bandNumber - 1;
				}
				else
				{
					this.BandMapping[3] = -1;
				}
				this.ReCreateSubLayers();
			}
		}

		[PropGrid]
		[NumberEditorInfo(0, 100, 0)]
		[Category("Symbology")]
		public int Transparency
		{
			get
			{
				return this.transparency;
			}
			set
			{
				// Clamping keeps the value in the 0..100 range the number editor offers, so 150 is
				// stored as 100 and -5 as 0.
				this.transparency = value.Clamp(0, 100);
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public RendererType RendererType
		{
			get
			{
				return this.rendererType;
			}
			set
			{
				// Setting the current value again skips the ramp refresh, the resample switch and
				// the sub-layer rebuild.
				if (value != this.rendererType)
				{
					this.rendererType = value;
					// The ramp is refreshed first so that tfAttr matches the new renderer before
					// sub-layers are rebuilt. The resample type is also re-evaluated because it
					// depends on the renderer.
					refreshColorRamp();
					setCurrentProjectedResampleType();
					this.ReCreateSubLayers();
				}
			}
		}


		/// <summary>
		/// Pushes the dynamic level offset flag into ProjectedLevels under Main's lock. The cached
		/// surface and the DEM notification are handled after the lock is released. Nothing happens
		/// while ProjectedLevels is null.
		/// </summary>
		protected virtual void setUseDynamicPyramidLevelOffset()
		{
			if (ProjectedLevels != null)
			{
				this.Main.EnterLock();
				try
				{
					ProjectedLevels.SetDynamicProjectedLevelOffset(this.useDynamicLevelOffset);
				}
				finally
				{
					this.Main.ExitLock();
				}
				cachedSurface?.DisposeStreamedResourcesWrapped();
				if (this.useAsDem)
				{
					this.Main.DemsChanged(this);
				}
			}
		}


		/// <summary>
		/// Applies only when ProjectedLevels is a separate object from RasterLevels.
		/// currentProjectedResampleType records the type last applied, so a call with an unchanged
		/// target does nothing.
		/// </summary>
		protected virtual void setCurrentProjectedResampleType()
		{
			if (this.ProjectedLevels != null && this.ProjectedLevels != this.RasterLevels)
			{
				var targetResampleType = projectedResampleType;
				// A unique-value renderer forces nearest neighbour so that resampling never blends
				// two class codes into a value that belongs to neither class.
				if (this.rendererType == RendererType.UniqueValue)
				{
					targetResampleType = ResamplingTypes.NearestNeighbor;
				}
				if (this.currentProjectedResampleType != targetResampleType)
				{
					this.Main.EnterLock();
					try
					{
						ProjectedLevels.SetOnTheFlyResampleType(targetResampleType);
						// The recorded type is updated only after SetOnTheFlyResampleType returns,
						// so if that call throws, the next call tries again.
						this.currentProjectedResampleType = targetResampleType;
					}
					finally
					{
						this.Main.ExitLock();
					}
					cachedSurface?.DisposeStreamedResourcesWrapped();
					if (this.useAsDem)
					{
						this.Main.DemsChanged(this);
					}
				}
			}
		}


		/// <summary>
		/// Runs only for a separate projected raster whose source has no no-data value of its own.
		/// In that case the background value is offered to the projected levels as their no-data
		/// value.
		/// </summary>
		private void setProjectedBackgroundValue()
		{
			if (ProjectedLevels != null && ProjectedLevels != RasterLevels && !this.RasterLevels.FullRasterInfo.HasNoDataVal)
			{
				this.Main.EnterLock();
				try
				{
					// GetValidValue adapts backGroundValue to the projected pixel type. If the
					// adapted value differs from backGroundValue, the suggested projected no-data
					// value is used instead.
					var newVal = RasterInformation.GetValidValue(ProjectedLevels.FullRasterInfo.PixelType, backGroundValue);
					var newSuggestedVal = suggestedProjectedNoDataValue;
					if (newVal == backGroundValue)
					{
						newSuggestedVal = newVal;
					}
					// Caches are cleared only when SetNoDataVal reports a change, so tiles
					// rendered with the old no-data value are dropped.
					if (ProjectedLevels.SetNoDataVal(newSuggestedVal))
					{
						ProjectedLevels.ClearCache();
						RemoveLayerCache();
					}
				}
				finally
				{
					this.Main.ExitLock();
				}
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public StretchType StretchType
		{
			get
			{
				return this.stretchType;
			}
			set
			{
				if (value != this.stretchType)
				{
					this.stretchType = value;
					this.ReCreateSubLayers();
				}
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public double StandardDeviationFactor
		{
			get
			{
				return standardDeviationFactor;
			}
			set
			{
				standardDeviationFactor = value;
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public double Gamma
		{
			get
			{
				return gamma;
			}
			set
			{
				// Gamma is floored at 0.01, so 0 or a negative entry is stored as 0.01.
				gamma = Math.Max(0.01, value);
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public StretchStatsType StretchStatsType
		{
			get
			{
				return stretchStatsType;
			}
			set
			{
				stretchStatsType = value;
			}
		}


		[Category("Symbology")]
		[PropGrid, NotCombineable]
        [Editor(typeof(RasterLayerCustomTransferFunctionsEditor), typeof(UITypeEditor))]
		public RasterTransferFunctions StretchFunctions
		{
			get
			{
				return stretchFunctions;
			}
			set
			{
				// A value that IsSame reports as equivalent is ignored, which keeps the current
				// instance and leaves the histogram viewer untouched. While no functions are set,
				// any value is accepted.
				if (stretchFunctions == null || !stretchFunctions.IsSame(value))
				{
					if (value == null)
					{
						// Null resets the functions: one transfer function is built for each band
						// from whatever statistics the band already has (GetStatsMode.Any).
						var raster = this.RasterLevels.GetFullRaster();
						var functions = new BandTransferFunction[raster.BandCount];
						for (int i = 0; i < functions.Length; i++)
						{
							functions[i] = new BandTransferFunction(raster[i].TryGetStats(GetStatsMode.Any));
						}
						stretchFunctions = new RasterTransferFunctions(functions);
					}
					else if (value.Transfers.Length != this.RasterLevels.FullRasterInfo.BandCount)
					{
						// On a length mismatch, the result is rebuilt to match the band count.
						// Entries given are kept by index, missing or null ones are built from
						// statistics, and extra ones are dropped. For example, 2 functions on a
						// 4-band raster keep bands 0-1 and build 2-3.
						var raster = this.RasterLevels.GetFullRaster();
						var functions = new BandTransferFunction[raster.BandCount];
						for (int i = 0; i < functions.Length; i++)
						{
							if (i < value.Transfers.Length && value.Transfers[i] != null)
							{
								functions[i] = value.Transfers[i];
							}
							else
							{
								functions[i] = new BandTransferFunction(raster[i].TryGetStats(GetStatsMode.Any));
							}
						}
						stretchFunctions = new RasterTransferFunctions(functions);
					}
					else
					{
						stretchFunctions = value;
					}
					// An open histogram viewer is refreshed with the functions as stored, not with
					// the raw value passed in.
					this.form_HistogramViewer?.RefreshFunctions(this.StretchFunctions);
				}
			}
		}

		[Category("Symbology")]
		[PropGrid]
		[Editor(typeof(ColorRampGridEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(ColorRampStringConverter))]
		public string ColorRamp
		{
			get
			{
				return colorRamp;
			}
			set
			{
				if (value != colorRamp)
				{
					colorRamp = value;
					refreshColorRamp();
					this.ReCreateSubLayers();
				}
			}
		}


		void refreshColorRamp()
		{
			if (rendererType == RendererType.ColorRamp)
			{
				// Only the ColorRamp renderer carries a ramp; for every other renderer
				// tfAttr.ColorRamp is cleared to null.
				tfAttr.ColorRamp = ColorRampManager.Default.getColorRamp(colorRamp);
			}
			else
			{
				tfAttr.ColorRamp = null;
			}
		}
		

		[PropGrid, NotCombineable]
        [Category("Symbology")]
        [Editor(typeof(UniqueValueColorsTypeEditor), typeof(UITypeEditor))]
		public UniqueValueColors UniqueValueColors
		{
			get
			{
				// PrepareDrawing runs before the field is returned, so reading this property is
				// not free of side effects.
				PrepareDrawing();
				return uniqueValueColors;
			}
			set
			{
				uniqueValueColors = value;
                // Marks the colours as set by the user rather than taken from the source.
                uniqueValueColorsFromSource = false;
                // A rebuild happens only when the active renderer is the one that uses these
                // colours; otherwise they are just stored.
                if (rendererType == RendererType.UniqueValue)
				{
					this.ReCreateSubLayers();
				}
			}
		}


		[PropGrid, NotCombineable]
        [Category("Symbology")]
        [Editor(typeof(ClassBreakColorsTypeEditor), typeof(UITypeEditor))]
		public ClassBreakColors ClassBreakColors
		{
			get
			{
				PrepareDrawing();
				return classBreakColors;
			}
			set
			{
				classBreakColors = value;
				if (rendererType == RendererType.Classified)
				{
					this.ReCreateSubLayers();
				}
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public double BackGroundValue
		{
			get
			{
				return backGroundValue;
			}
			set
			{
                // The change goes through the virtual setBackGroundValue so that derived layers
                // can add to it.
                setBackGroundValue(value);
            }
        }

        protected virtual void setBackGroundValue(double newValue)
        {
			backGroundValue = newValue;
			// The field is assigned first because setProjectedBackgroundValue reads
			// backGroundValue.
			setProjectedBackgroundValue();
        }


		[PropGrid]
		[Category("Symbology")]
		public double BackGroundTolerance
		{
			get
			{
				return backGroundTolerance;
			}
			set
			{
				backGroundTolerance = value;
			}
		}


		[PropGrid]
		[Category("Symbology")]
		[Editor(typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.ColorPickerEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(QUARONEX.LibGo.Drawing.Vector.UITypeEditors.ColorPickerConverter))]
		public Color NoDataColor
		{
			get
			{
				return noDataColor;
			}
			set
			{
				// Any colour with zero alpha is normalised to Transparent with all channels zero.
				// noDataColorValue mirrors noDataColor channel by channel.
				if (value.A == 0)
				{
					noDataColor = Color.Transparent;
					noDataColorValue.Alpha = noDataColorValue.Red = noDataColorValue.Green = noDataColorValue.Blue = 0;
				}
				else
				{
					noDataColor = value;
					noDataColorValue.Alpha = noDataColor.A;
					noDataColorValue.Red = noDataColor.R;
					noDataColorValue.Green = noDataColor.G;
					noDataColorValue.Blue = noDataColor.B;
				}
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public ImageInterpolationMode InterpolationMode
		{
			get
			{
				return this.interpolationMode;
			}
			set
			{
				this.interpolationMode = value;
				// The display interpolation also drives projected resampling: NearestNeighbor maps
				// to NearestNeighbor, Bicubic to Cubic, and every other mode to Bilinear.
				this.ProjectedResamplingType = value;
			}
		}


        public ImageInterpolationMode ProjectedResamplingType
        {
            get
            {
                // The mapping back is lossy: any resample type other than nearest neighbour or
                // cubic reads as Bilinear.
                switch (projectedResampleType)
                {
                    case ResamplingTypes.NearestNeighbor:
                        return ImageInterpolationMode.NearestNeighbor;
                    case ResamplingTypes.Cubic:
                        return ImageInterpolationMode.Bicubic;
                    default:
                        return ImageInterpolationMode.Bilinear;
                }
            }
            set
            {
                ResamplingTypes newType;
                switch (value)
                {
                    case ImageInterpolationMode.NearestNeighbor:
                        newType = ResamplingTypes.NearestNeighbor;
                        break;
                    case ImageInterpolationMode.Bicubic:
                        newType = ResamplingTypes.Cubic;
                        break;
                    default:
                        newType = ResamplingTypes.Bilinear;
                        break;
                }
                // Only a real change calls setCurrentProjectedResampleType, and that method may
                // still apply NearestNeighbor while the unique-value renderer is active.
                if (this.projectedResampleType != newType)
                {
                    this.projectedResampleType = newType;
                    setCurrentProjectedResampleType();
                }
            }
        }


		[PropGrid]
		[Category("Symbology")]
		public bool UseDynamicPyramidLevelOffset
		{
			get
			{
				return useDynamicLevelOffset;
			}
			set
			{
				if (useDynamicLevelOffset != value)
				{
					useDynamicLevelOffset = value;
					setUseDynamicPyramidLevelOffset();
				}
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public PyramidLevelBias PyramidLevelBias
		{
			get
			{
				return this.pyramidLevelBias;
			}
			set
			{
				if (value != this.pyramidLevelBias)
				{
					// The bias enum maps to a factor: High 1.99, Normal 1.7, Low 1.01, VeryLow 0.6.
					// Any other enum value keeps the previous factor but is still stored.
					if (value == PyramidLevelBias.High)
					{
						pyramidLevelBiasValue = 1.99;
					}
					else if (value == PyramidLevelBias.Normal)
					{
						pyramidLevelBiasValue = 1.7;
					}
					else if (value == PyramidLevelBias.Low)
					{
						pyramidLevelBiasValue = 1.01;
					}
					else if (value == PyramidLevelBias.VeryLow)
					{
						pyramidLevelBiasValue = 0.6;
					}
					this.pyramidLevelBias = value;
				}
			}
		}


		[PropGrid]
		[Category("Symbology")]
		public int MinUsedLevel
		{
			get
			{
				return minUsedLevel;
			}
			set
			{
				minUsedLevel = value;
			}
		}

		[PropGrid]
		[Category("Symbology")]
		[Editor(typeof(MultiPenEditor), typeof(UITypeEditor))]
		public MultiPen SelectionLine
		{
			get
			{
				return this.SelectionSymbology.LinePen;
			}
			set
			{
				this.SelectionSymbology.LinePen = value;
			}
		}

		[PropGrid]
		[Category("3D Surface")]
		public bool UseAsDem
		{
			get
			{
				return useAsDem;
			}
			set
			{
				// Only single-band rasters can be a DEM or surface. On a multi-band raster the
				// assignment is ignored without error.
				if (value != useAsDem && this.BandCount == 1)
				{
					useAsDem = value;
					// The surface property group is swapped first, then the icon is updated.
					// DemsChanged is raised both when the flag is turned on and when it is turned
					// off.
					checkUseSurfaceChanged();
					setLayerIcon();
					this.Main.DemsChanged(this);
				}
			}
		}


		[PropGrid]
		[Category("3D Surface")]
		public bool UseAsSurface
		{
			get
			{
				return useAsSurface;
			}
			set
			{
				if (value != useAsSurface && this.BandCount == 1)
				{
					useAsSurface = value;
					checkUseSurfaceChanged();
					setLayerIcon();
				}
			}
		}


		[PropGrid]
		[Category("GCP")]
		public bool HasGCPs
		{
			get
			{
				return RasterLevels.FullRasterInfo.Gcps != null;
			}
		}

		
		[PropGrid]
		[Category("RPC")]
		public bool UseRpc
		{
			get
			{
				return useRpc;
			}
			set
			{
				if (value != useRpc)
				{
					useRpc = value;
					setProjectedLevels();
				}
			}
		}


		[PropGrid]
		[Category("RPC")]
		[Editor(typeof(QUARONEX.LibViewer.UITypeEditors.SingleLayerSelectTypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(LayerGuidStringConverter))]
		public LayerGuid RpcDem
		{
			get
			{
				return rpcDem;
			}
			set
			{
				// LayerGuid.Empty is normalised to null, so "no DEM" has a single representation
				// before the comparison.
				if (Equals(value, LayerGuid.Empty))
				{
					value = null;
				}
				if (rpcDem != value)
				{
					rpcDem = value;
					setProjectedLevels();
				}
			}
		}


		[PropGrid]
		[Category("RPC")]
		public bool RpcDemIsGeoidal
		{
			get
			{
				return rpcDemIsGeoidal;
			}
			set
			{
				if (value != rpcDemIsGeoidal)
				{
					rpcDemIsGeoidal = value;
					setProjectedLevels();
					// When the 3D viewer is open, the DEM mosaic is told to recheck its texture
					// layers after the projection changes.
					if (this.Main.Is3dViewerOpen)
					{
						this.Main.View3dExtension.Session.DemMosaic.SetCheckTextureLayers(true);
					}
				}
			}
		}


		[PropGrid]
		[Category("RPC")]
		[Browsable(false)]
		public bool IsTopRpc
		{
			get
			{
				return isTopRpc;
			}
			set
			{
				if (isTopRpc != value)
				{
					isTopRpc = value;
					// The session and its DEM mosaic and surface may be null and are checked, but
					// View3dExtension itself is used without a check.
					var session = this.Main.View3dExtension.Session;
					if (session != null)
					{
						session.DemMosaic?.DemSurface?.RpcSettingsChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Sets the flag directly, without the RpcSettingsChanged notification that the property
		/// setter sends.
		/// </summary>
		public void SetIsTopRpc(bool isTopRpc)
		{
			this.isTopRpc = isTopRpc;
		}



		[PropGrid]
		[Category("RPC")]
		[NumberEditorInfo(-1d, 1d, 2)]
		public float RpcTextureBias
		{
			get
			{
				return rpcTextureBias;
			}
			set
			{
				// The bias is clamped to -1..1, matching its number editor.
				rpcTextureBias = Math.Max(-1, Math.Min(1, value));
			}
		}


		[PropGrid]
		[Category("RPC")]
		public double LineShift
		{
			get
			{
				// Reads the RPC A0 term in place from the full raster info, and 0 when there are
				// no RPC parameters. The setter ignores changes when no RPC parameters exist and
				// rebuilds the projection otherwise.
				if (RasterLevels.FullRasterInfo.RpcParameters != null)
				{
					return RasterLevels.FullRasterInfo.RpcParameters.A0;
				}
				return 0;
			}
			set
			{
				if (RasterLevels.FullRasterInfo.RpcParameters != null && RasterLevels.FullRasterInfo.RpcParameters.A0 != value)
				{
					RasterLevels.FullRasterInfo.RpcParameters.A0 = value;
					setProjectedLevels();
				}
			}
		}


		[PropGrid]
		[Category("RPC")]
		public double SampleShift
		{
			get
			{
				// Reads the RPC B0 term the same way LineShift reads A0, with the same guard and
				// the same rebuild on change.
				if (RasterLevels.FullRasterInfo.RpcParameters != null)
				{
					return RasterLevels.FullRasterInfo.RpcParameters.B0;
				}
				return 0;
			}
			set
			{
				if (RasterLevels.FullRasterInfo.RpcParameters != null && RasterLevels.FullRasterInfo.RpcParameters.B0 != value)
				{
					RasterLevels.FullRasterInfo.RpcParameters.B0 = value;
					setProjectedLevels();
				}
			}
		}


		[PropGrid]
		[Category("TMS Caching")]
		public bool UseTmsCaching
		{
			get
			{
				return useTmsCaching;
			}
			set
			{
				useTmsCaching = value;
				// Offline mode takes effect only with caching on: offline true with caching off
				// passes false.
				SetCaching(useTmsCaching, useOfflineMode && useTmsCaching);
			}
		}


		[PropGrid]
		[Category("TMS Caching")]
		public bool UseOfflineMode
		{
			get
			{
				return useOfflineMode;
			}
			set
			{
				useOfflineMode = value;
				SetCaching(useTmsCaching, useOfflineMode && useTmsCaching);
			}
		}


		/// <summary>
		/// Acts only on WMS readers. When caching is on, it gets a shared tile cache, hands a share
		/// of it to the reader of each level 0..MaxLevel, and then clears the raster, projected and
		/// layer caches. With caching off, every level receives a null storage. The layer's own
		/// usage of the cache is disposed in the finally block.
		/// </summary>
		void SetCaching(bool caching, bool offlineMode)
		{
			if (RasterLevels.RasterReaderWriter is IWmsRasterReader wmsRasterReader)
			{
				SharedUsage<ITileCacheStorage> tileCache = null;
				if (caching)
				{
					string type = wmsRasterReader.WmsConfig?.Cache?.Type;
					string name = wmsRasterReader.WmsConfig?.Cache?.Name;

					var cacheDateDependent = !string.IsNullOrEmpty(wmsRasterReader.WmsConfig?.CopyrightHeader) || !string.IsNullOrEmpty(wmsRasterReader.WmsConfig?.DateRangeHeader);

					// The cache is named from the config's cache name, falling back to the
					// reader's name when that name is blank.
					tileCache = TileCacheStorageHelpers.GetTileCacheStorage(!string.IsNullOrWhiteSpace(name) ? name : wmsRasterReader.Name, type, cacheDateDependent);
				}
				try
				{
					for (int level = 0; level <= RasterLevels.MaxLevel; level++)
					{
						// The cast requires every level's reader to be an IWmsRasterReader; any
						// other reader throws InvalidCastException.
						var wmsRR = (IWmsRasterReader)RasterLevels.GetLevelRaster(level).RasterReaderWriter;
						wmsRR.SetTileCacheStorage(tileCache?.OfferShare());
						wmsRR.OfflineMode = offlineMode;
					}
					RasterLevels.ClearCache();
					// The projected levels can be the same object as the raster levels, in which
					// case they were already cleared just above.
					if (!ReferenceEquals(_projectedLevels, _rasterLevels))
					{
						_projectedLevels.ClearCache();
					}
					RemoveLayerCache();
				}
				finally
				{
					tileCache?.Dispose();
				}
			}
		}


		[PropGrid]
		[Category("TimeLine")]
		public bool UseForTimeLine
		{
			get
			{
				return this.useForTimeLine;
			}
			set
			{
				this.useForTimeLine = value;
				setBandTimes();
			}
		}


        [PropGrid]
		[Category("TimeLine")]
		public RasterTimeStampType TimeStampType
        {
			get
			{
				return timeStampType;
			}
			set
			{
				// Source clears the times and tries to read them from the source. On success the
				// type becomes Source. On failure the previous type is kept and setBandTimes
				// regenerates times for it.
				if (value == RasterTimeStampType.Source)
				{
					bandTimes.Clear();
					if (readTimeStamps())
					{
						timeStampType = value;
					}
					else
					{
						setBandTimes();
					}
				}
				else
				{ 
					timeStampType = value;
					setBandTimes();
				}
			}
        }


		[PropGrid]
		[Category("TimeLine")]
		[DateTimeFormat("yyyy-MM-dd HH:mm:ss.FFF", DateTimeKind.Utc)]
		public DateTime TimeStamp
		{
			get
			{
				return timeStamp;
			}
			set
			{
				// The timestamp is stored as UTC, matching the UTC format the grid uses to display
				// it.
				timeStamp = value.ConvertKind(DateTimeKind.Utc);
				setBandTimes();
			}
		}


		[PropGrid]
		[Browsable(false)]
		[NotExportable]
		[Obsolete]
		public double BandTimeInterval
		{
			get
			{
				return bandTimesInterval;
			}
			set
			{
				// Whole-hour values keep hours as the unit, while fractional hours are converted
				// to milliseconds: 2.0 stores 2 hours, and 1.5 stores 5,400,000 ms. The getter
				// returns the raw count without the unit, so after setting 1.5 it reads 5400000.
				if (value == Math.Round(value))
				{
					bandTimesInterval = (int)Math.Round(value);
					bandTimesIntervalUnit = TimeIntervalUnit.Hour;
					setBandTimes();
				}
				else
				{
					bandTimesInterval = (int)Math.Round(value * 3600000.0);
					bandTimesIntervalUnit = TimeIntervalUnit.MilliSecond;
					setBandTimes();
				}
			}
		}


		[PropGrid]
		[Category("TimeLine")]
		public int BandTimesInterval
		{
			get
			{
				return bandTimesInterval;
			}
			set
			{
				bandTimesInterval = value;
				setBandTimes();
			}
		}


		[PropGrid]
		[Category("TimeLine")]
		public TimeIntervalUnit BandTimesIntervalUnit
		{
			get
			{
				return bandTimesIntervalUnit;
			}
			set
			{
				bandTimesIntervalUnit = value;
				setBandTimes();
			}
		}

		[PropGrid]
		[Category("Symbology")]
		public bool UseDiagramLine
		{
			get
			{
				return useDiagramLine;
			}
			set
			{
				useDiagramLine = value;
			}
		}

		[PropGrid]
		[Category("Symbology")]
		[Editor(typeof(MultiPenEditor), typeof(UITypeEditor))]
		public MultiPen DiagramLine
		{
			get
			{
				return this.DiagramSymbology.LinePen;
			}
			set
			{
				this.DiagramSymbology.LinePen = value;
			}
		}
		#endregion

		public ValueAdjustments ValueAdjustments
        {
	        get
	        {
                return null;
            }
        }


        public RasterPixelType TargetPixelType
        {
	        get
	        {
                return PixelType;
	        }
        }


        public Extent ProjectedExtent
        {
	        get
	        {
		        return GetMapExtent();
	        }
        }


        public Dictionary<DateTime, int> GetBandTimes()
        {
	        // Returns a copy, so callers cannot alter the layer's band-time table.
	        return new Dictionary<DateTime, int>(bandTimes);
        }

        void setBandTimes()
        {
	        // Only Band mode generates times. Band i gets timeStamp plus i × interval, for example
	        // with an interval of 2 hours bands 0, 1 and 2 sit at +0 h, +2 h and +4 h. An interval
	        // of 0 gives every band the same key, and only the last band keeps it.
	        if (TimeStampType == RasterTimeStampType.Band)
	        {
		        bandTimes.Clear();
		        for (int i = 0; i < this.BandCount; i++)
		        {
			        bandTimes[timeStamp.AddInterval(i * bandTimesInterval, bandTimesIntervalUnit)] = i;
		        }
            }
        }


		/// <summary>
		/// Chooses the property group: the 3D extension's shared DemProps for a DEM, the layer's
		/// own lazily created surfaceProps for a surface, and none otherwise. DEM takes precedence
		/// when both flags are set. Property-bag notifications are suspended so that removing and
		/// adding the group land as one update, and they are resumed in finally. Nothing happens
		/// while the 3D extension is absent.
		/// </summary>
		void checkUseSurfaceChanged()
		{
			if (this.Main.View3dExtension != null)
			{
                this.propbag.SuspendPropBagChanges();
                try
                {
                    SurfaceProps newPropsType;
                    if (this.useAsDem)
                    {
                        newPropsType = this.Main.View3dExtension.DemProps;
                    }
                    else if (this.useAsSurface)
                    {
                        if (this.surfaceProps == null)
                        {
                            this.surfaceProps = new SurfaceProps(this.Main.View3dExtension.Config, true);
                            // The mesh-settings handler is attached only once, because
                            // surfaceProps is created once and then reused.
                            this.surfaceProps.MeshSettingsChanged += this.SurfaceProps_OnMeshSettingsChanged;
                        }
                        newPropsType = this.surfaceProps;
                    }
                    else
                    {
                        newPropsType = null;
                    }

                    if (this.usedSurfaceProps != newPropsType)
                    {
                        if (this.usedSurfaceProps != null)
                        {
							this.propbag.removeProperties(this.usedSurfaceProps);
                        }
                        this.usedSurfaceProps = newPropsType;

                        if (this.usedSurfaceProps != null)
                        {
							this.propbag.addProperties(this.usedSurfaceProps, this, this.useAsDem ? CategoryKeyCommonDEMSettings : CategoryKeySurfaceSettings, new Attribute[] { new PropGridAttribute() }, false, true);
							this.usedSurfaceProps.InitPropBag(this.propbag);
							this.UpdatePropertyVisibility();
                        }
                        // Resources are disposed after the swap so that nothing built with the
                        // previous settings is reused.
                        disposeResources();

						// With no group left, a render is requested so the 3D view redraws without
						// this layer's surface.
						if (usedSurfaceProps == null)
						{
							var session = this.Main.View3dExtension.Session;
							if (session != null)
							{
								session.Viewer.RequestRenderFromOtherThread();
							}
						}
                    }
                }
                finally
                {
				    this.propbag.ResumePropBagChanges();
                }
            }
		}

		public override DBoundingBox WorldBBox
		{
			get
			{
				// Returns Empty unless the layer lies in the 3D extent. A surface layer whose
				// surface is not yet built also reports Empty.
				if (this.isIn3DExtent)
				{
					if (this.useAsDem)
					{
						return getDemBBox();
					}
					if (this.useAsSurface)
					{
						// The field is read once into a local, so the null check and the use see
						// the same instance.
						var cs = this.cachedSurface;
						if (cs != null)
						{
							return cs.WorldBBox;
						}
					}
				}
				return DBoundingBox.Empty;
			}
		}


		public override void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
		{
			// Without a cached surface, the ref arguments are left unchanged.
			var cs = this.cachedSurface;
			if (cs != null)
			{
				cs.DetermineShadowMapBBox(ref bbox, ref preferredResolution, ref viewDependent);
			}
		}
	}
}
