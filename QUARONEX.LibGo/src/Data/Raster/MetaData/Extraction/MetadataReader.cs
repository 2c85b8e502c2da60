/*
 * Reads metadata for one raster into a SimpleMetaData by running the search entries of a
 * MetadataLoadingInfo in order. For each entry, ConfigureSearchEntry first checks the optional
 * condition. It then gives the entry and any sub entries the raster, the configuration and the
 * stream of their metadata file, and resolves the target property by name; the entry's values are
 * then written by reflection. A failing entry is logged as a warning and the loop goes on, but
 * cancellation stops the run. Afterwards, sun angles, projection name and satellite name are
 * filled in only where they are still missing.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	public sealed class MetadataReader ( MetadataLoadingInfo loadingInfo )
	{
		private readonly MetadataLoadingInfo loadingInfo = loadingInfo;

		/// <summary>
		/// Read once for the type; GetMetadataProperty searches this array by name, ignoring case.
		/// </summary>
		public static PropertyInfo[] SimpleMetaDataProperties { get; } = typeof ( SimpleMetaData ).GetProperties ();

		/// <summary>
		/// Deserialises the loading info from the given XML file and hands it to the primary
		/// constructor.
		/// </summary>
		public MetadataReader ( string loadingInfoFile )
			: this ( XmlHelper.LoadFromFile<MetadataLoadingInfo> ( loadingInfoFile, false ) )
		{
		}

		public SimpleMetaData ReadMetaData ( ProcessInfo processInfo, ExtractMetaDataConfiguration configuration,
		                                     ManagedRasterLevels raster, string? path = null )
		{
			// An explicit path wins over the raster's own path. The overload below passes the
			// plain file name while the raster was opened with an open option appended, so file
			// names and metadata lookups use the real file.
			if ( string.IsNullOrEmpty ( path ) )
				path = raster.FilePath;

			SimpleMetaData metaData = new() { RasterFile = path, FileName = PathEx.GetFileName ( path ) };

			string parentPath = PathEx.GetParentPath ( path );
			string rasterNameWoExtension = PathEx.GetFileNameWithoutExtension ( path );

			// The file collection looks for metadata files next to the raster by its name without
			// extension, and is disposed once every entry has run.
			using ( var fileCollection = new MetadataFileCollection ( loadingInfo.MetadataFileEntries,
			                                                          parentPath, rasterNameWoExtension ) ) {
				metaData.Metadata = string.Join ( ";", fileCollection.Names );

				foreach ( MetadataSearchEntry metadataSearchEntry in loadingInfo ) {
					try {
						// A null result means the entry's condition was not met, so the entry is
						// skipped without a warning.
						PropertyInfo? pi = ConfigureSearchEntry ( configuration, metadataSearchEntry, raster, fileCollection );
						if ( pi != null ) {
							// GetValue is lazy; reading and conversion errors only surface when
							// SetPropertyValue enumerates it, where they are wrapped in a
							// MetadataException and logged below.
							IEnumerable<object> result = metadataSearchEntry.GetValue ();
							SetPropertyValue ( metaData, pi, result, metadataSearchEntry.ClearList );
						}
					}
					catch ( OperationCanceledException ) {
						// Cancellation is rethrown so a cancelled run stops instead of logging a
						// warning for every remaining entry.
						throw;
					}
					catch ( Exception e ) {
						processInfo.LogWarning ( e );
					}
				}
			}

			PostProcess ( metaData );
			return metaData;
		}

		public SimpleMetaData ReadMetaData ( ProcessInfo processInfo, ExtractMetaDataConfiguration configuration,
		                                     string rasterFile ) {
			string rasterpath = rasterFile;

			// The option is appended to the path as it stands before opening, while the plain
			// rasterFile is passed on as the metadata path.
			string? openOption = loadingInfo.RasterOpenOption;
			if ( !string.IsNullOrEmpty ( openOption ) )
				rasterpath += openOption;

			// Opened with nearest-neighbour resampling and without creating pyramids; the raster
			// is disposed as soon as the metadata has been read.
			using ( ManagedRasterLevels raster = RasterCreator.OpenRasterLevels ( rasterpath, ResamplingTypes.NearestNeighbor, null,
			                                                                      NeverCreatePyramid.Instance, false, null ) )
				return ReadMetaData ( processInfo, configuration, raster, rasterFile );
		}

		private void PostProcess ( SimpleMetaData metaData ) {
			UpdateSunPosition ( metaData );
			FillProjection ( metaData );
			FillSensorName ( metaData );
		}

		private static void UpdateSunPosition ( SimpleMetaData metaData ) {
			// Runs only when either angle is NaN. Both angles are then replaced from the extent's
			// centroid converted to WGS84, with Y passed as latitude and X as longitude. Without
			// an extent or a WGS84 point, both angles stay as they were.
			if ( double.IsNaN ( metaData.SunEl ) || double.IsNaN ( metaData.SunAz ) ) {
				DPoint? point = metaData.Extent?.ComputeCentroid ( GeoOpCheckMode.DefaultValidateOnly );
				DPoint? pointWgs84 = point?.ToWGS84 ();
				if ( pointWgs84 != null ) {
					SunPosition.CalculateSunPosition ( metaData.Date, pointWgs84.Y, pointWgs84.X, out double azimuth, out double elevation );
					metaData.SunAz = azimuth;
					metaData.SunEl = elevation;
				}
			}
		}

		private static void FillProjection ( SimpleMetaData metaData ) {
			// The projection name is derived only when none was read and the EPSG code is
			// positive; if no spatial reference is created, the name stays null.
			if ( string.IsNullOrEmpty ( metaData.Projection ) && metaData.EPSG > 0 ) {
				ISpatRef? sr = metaData.EPSG.CreateFromEpsg ( true );
				metaData.Projection = sr?.Name;
			}
		}

		private void FillSensorName ( SimpleMetaData metaData ) {
			if ( string.IsNullOrEmpty ( metaData.Satellite ) )
				metaData.Satellite = loadingInfo.SatelliteName;
		}

		private static void SetPropertyValue ( SimpleMetaData metaData, PropertyInfo propInfo,
		                                       IEnumerable<object> result, bool clearList ) {
			try {
				// List properties are appended to, after being cleared if the entry asks for it,
				// and their list instance must already exist. Other properties take only the first
				// value, so an empty result makes First throw, which is rethrown as a
				// MetadataException.
				if ( typeof ( System.Collections.IList ).IsAssignableFrom ( propInfo.PropertyType ) ) {
					var list = ( System.Collections.IList ) propInfo.GetValue ( metaData ) !;
					if ( clearList )
						list.Clear ();

					foreach ( var val in result )
						list.Add ( val );
				} else
					propInfo.SetValue ( metaData, result.First () );
			}
			catch ( Exception inner ) {
				throw new MetadataException ( "Can't set property value for " + propInfo.Name, metaData.RasterFile,
				                              ErrorType.EntryNotFound, inner );
			}
		}

		private static PropertyInfo GetMetadataProperty ( string property ) {
			try {
				// Matches ignoring case, so "sunel" finds SunEl. No match, including a null name,
				// throws and is reported as invalid loading info.
				return SimpleMetaDataProperties.First ( prop => string.Equals ( prop.Name, property,
				                                                                StringComparison.InvariantCultureIgnoreCase ) );
			}
			catch ( Exception inner ) {
				throw new MetadataException ( "Can't find Metadata property named " + property + ".",
				                              ErrorType.InvalidLoadingInfo, inner );
			}
		}

		private static PropertyInfo? ConfigureSearchEntry ( ExtractMetaDataConfiguration configuration,
		                                                    MetadataSearchEntry metadataSearchEntry,
		                                                    ManagedRasterLevels rasterLevels,
		                                                    MetadataFileCollection metadataFiles ) {
			// The condition gets the same context as the entries before it is evaluated.
			if ( metadataSearchEntry.Condition != null ) {
				metadataSearchEntry.Condition.SetBasicProperties ( configuration, rasterLevels, metadataFiles );
				if ( !metadataSearchEntry.Condition.IsSatisfied () )
					return null;
			}

			// Check if this entry is of multiple type... in this case it need other configuration
			if ( metadataSearchEntry is IMultipleMetadataSearchEntry ime ) {
				// Sub entries have no target property of their own; their type comes from the
				// parent's SubEntryType, so values are converted before the parent combines them.
				// File IDs fall back from the sub entry to the parent and then to 0, so a sub
				// entry without an ID inside a parent with fileID 2 reads file 2.
				foreach ( MetadataSearchEntry subEntry in ime.MetadataSearchEntries ) {
					subEntry.TargetProperty = null;
					subEntry.TargetType = ime.SubEntryType;
					int fileID = subEntry.FileID ?? ime.FileID ?? 0;
					SetBasicProperties ( configuration, subEntry, rasterLevels, metadataFiles, fileID );
				}
			}

			int id = metadataSearchEntry.FileID ?? 0;
			SetBasicProperties ( configuration, metadataSearchEntry, rasterLevels, metadataFiles, id );

			// Top-level entries need a target property; a missing one fails the lookup and the
			// entry is logged as a warning.
			PropertyInfo metadataProperty = GetMetadataProperty ( metadataSearchEntry.TargetProperty ! );
			var exprType = metadataProperty.PropertyType;

			// For a generic list property, the element type becomes the conversion target, so a
			// List<double> property converts each value to double.
			metadataSearchEntry.TargetType = exprType.IsGenericList ()
				                                 ? exprType.GetTypeInfo ().GenericTypeArguments.First ()
				                                 : exprType;

			return metadataProperty;
		}

		public static void SetBasicProperties ( ExtractMetaDataConfiguration configuration,
		                                        MetadataSearchEntry searchEntry, ManagedRasterLevels rasterLevels,
		                                        MetadataFileCollection fileCollection, int fileID ) {
			searchEntry.RasterLevels = rasterLevels;
			// Assigning MetadataFile rewinds the stream to position 0, so entries that share one
			// file each read it from the start.
			searchEntry.MetadataFile = fileCollection.GetStream ( fileID );
			searchEntry.Configuration = configuration;

			// XPath entries also get the namespaces declared for the same file ID.
			if ( searchEntry is XmlXPathMetadataSearchEntry xpe )
				xpe.Namespaces = fileCollection.GetNamespaces ( fileID );
		}
	}
}
