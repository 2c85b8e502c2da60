/*
 * Queries a configured scene catalogue and copies the matching scenes into a result feature table.
 * The URL, where clause, result filter and base64 URL part are templates with bracketed
 * placeholders; each property setter pre-parses its placeholders into a tag table.
 * GetFeatureTables splits a search polygon into non-overlapping extents and fills those templates
 * with the extent corners, dates and search-setting properties through Replace. It then opens one
 * feature table per resolved source. FillResult drops scenes that miss the polygon or coverage
 * thresholds and fills result columns through getters built from the Fields mapping strings. It
 * adds coverage, sun position, quicklook and AOI values, then deletes duplicate Ids and rows
 * failing the result filter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace QUARONEX.LibGo.SatelliteSceneSearch {
	/// <summary>
	/// One search source's configuration, mostly deserialized from JSON, together with the logic
	/// that turns it into loaded feature tables and filled result rows.
	/// </summary>
	public class SearchProvider {

		/// <summary>
		/// Backing fields for the four templated strings. Each is written only through its property
		/// setter, which also rebuilds the matching placeholder table. Writing these fields
		/// directly would leave that table out of step with the text.
		/// </summary>
		private string url;

		private string whereclause;

		private string resultFilter;

		private string base64EncodedUrlPart;

		public string Name { get; set; }

		/// <summary>
		/// Private, write-only JSON target. It lets the "Properties" JSON key populate Properties,
		/// while Properties itself is JsonIgnore'd and so is never written back out.
		/// </summary>
		[JsonProperty("Properties")]
		private Dictionary<string, string> PropertiesAlternateSetter {
			set => Properties = value;
		}

		/// <summary>
		/// Recomputed on every read with the current thread culture. Ignored by JSON so that
		/// serialization does not store a culture-dependent snapshot.
		/// </summary>
		[JsonIgnore]
		public Dictionary<string, string> Descriptions => GetDescriptions();

		/// <summary>
		/// When greater than zero, GetFeatureTables logs a warning for any table whose feature
		/// count reaches this value. It does not cap the number of rows.
		/// </summary>
		[JsonProperty]
		public int ResultLimitInfo { get; set; }

		/// <summary>
		/// Fallback height returned by GetSatelliteHeight when SatelliteHeights is null or has no
		/// entry for the row's value.
		/// </summary>
		public double SatelliteHeight { get; set; }

		public SatelliteProperties SatelliteHeights { get; set; }

		/// <summary>
		/// Picks a per-row height. The value of the configured field is looked up in
		/// SatelliteHeights.Values, and a miss falls back to SatelliteHeight. The angle and
		/// resolution getters in GetFieldValueFunc call this for every row.
		/// </summary>
		public double GetSatelliteHeight(FeatureRow rawFeature) {
			if (SatelliteHeights != null) {
				// Formatting with the invariant culture keeps numeric field values comparable to
				// the dictionary keys whatever the thread culture is.
				var property = Convert.ToString(rawFeature[SatelliteHeights.Field], CultureInfo.InvariantCulture);
				if (SatelliteHeights.Values.TryGetValue(property, out double val)) {
					return val;
				}
			}

			return SatelliteHeight;
		}

		/// <summary>
		/// Fallback instantaneous field of view used when IFOVs has no match. The resolution
		/// mappings read it alongside the satellite height.
		/// </summary>
		public double IFOV { get; set; }

		public SatelliteProperties IFOVs { get; set; }

		/// <summary>
		/// Same lookup scheme as GetSatelliteHeight, applied to the IFOVs table with IFOV as the
		/// fallback.
		/// </summary>
		public double GetSatelliteIFOV(FeatureRow rawFeature) {
			if (IFOVs != null) {
				var property = Convert.ToString(rawFeature[IFOVs.Field], CultureInfo.InvariantCulture);
				if (IFOVs.Values.TryGetValue(property, out double val)) {
					return val;
				}
			}

			return IFOV;
		}


		/// <summary>
		/// When true and FillResult receives a polygon, every result row gets the WKT of that
		/// polygon's bounding rectangle in an "Aoi" column.
		/// </summary>
		public bool FillAoiField { get; set; }

		/// <summary>
		/// Setting the URL rescans it for "[...]" placeholders. GetUrl later substitutes them
		/// through Replace.
		/// </summary>
		public string Url {
			get => url;
			set {
				url = value;

				// Cleared first so that tags from a previously assigned URL do not survive.
				UrlReplaceStringEntries.Clear();
				int startIndex = url.IndexOf('[');
				while (startIndex > -1) {
					int endIndex = url.IndexOf(']', startIndex);
					// A '[' without a later ']' ends the scan; the remaining text is left as
					// literal.
					if (endIndex == -1) break;
					// The entry keeps the whole bracketed text as ReplaceString and splits it into
					// Tag and Format. For example, "[StartDate|yyyy-MM-dd]" gives Tag "StartDate"
					// and Format "yyyy-MM-dd".
					var entry = new ReplaceStringEntry(url.Substring(startIndex, endIndex - startIndex + 1));
					// TryAdd keeps only the first entry per tag. A later placeholder with the same
					// tag but a different format keeps its own text and is not substituted.
					UrlReplaceStringEntries.TryAdd(entry.Tag, entry);
					startIndex = url.IndexOf('[', endIndex);
				}
			}
		}

		/// <summary>
		/// Same placeholder scan as Url. A null value skips the scan and leaves the old tag table
		/// in place, which has no effect because Replace returns null for a null template.
		/// </summary>
		public string Whereclause {
			get => whereclause;
			set {
				whereclause = value;
				if (whereclause != null) {
					WhereclauseReplaceStringEntries.Clear();
					int startIndex = whereclause.IndexOf('[');
					while (startIndex > -1) {
						int endIndex = whereclause.IndexOf(']', startIndex);
						if (endIndex == -1) break;
						var entry = new ReplaceStringEntry(whereclause.Substring(startIndex, endIndex - startIndex + 1));
						WhereclauseReplaceStringEntries.TryAdd(entry.Tag, entry);
						startIndex = whereclause.IndexOf('[', endIndex);
					}
				}
			}
		}

		/// <summary>
		/// Where clause applied to the result table after filling. Its placeholders are parsed and
		/// substituted exactly like the URL's.
		/// </summary>
		public string ResultFilter {
			get => resultFilter;
			set {
				resultFilter = value;
				if (resultFilter != null) {
					ResultFilterReplaceStringEntries.Clear();
					int startIndex = resultFilter.IndexOf('[');
					while (startIndex > -1) {
						int endIndex = resultFilter.IndexOf(']', startIndex);
						if (endIndex == -1) break;
						var entry = new ReplaceStringEntry(resultFilter.Substring(startIndex, endIndex - startIndex + 1));
						ResultFilterReplaceStringEntries.TryAdd(entry.Tag, entry);
						startIndex = resultFilter.IndexOf('[', endIndex);
					}
				}
			}
		}

		/// <summary>
		/// When set, or when the URL is a shapefile, GetFeatureTables passes this table name to the
		/// loader, and the where clause moves to the loader's other filter slot.
		/// </summary>
		public string TableName { get; set; }

		/// <summary>
		/// Comma-separated column names, paired by position with the SpecialColumn names in
		/// GeometryColumnFormat.
		/// </summary>
		public string GeometryColumnName { get; set; }

		/// <summary>
		/// Comma-separated SpecialColumn enum names. Element i says which role the i-th name in
		/// GeometryColumnName plays. Both lists must have at least as many entries as this one.
		/// </summary>
		public string GeometryColumnFormat { get; set; }

		/// <summary>
		/// Template text whose placeholders are substituted, then UTF-8 encoded and base64 encoded
		/// by GetUrl. The result replaces "[Base64EncodedUrlPart]" in the URL.
		/// </summary>
		public string Base64EncodedUrlPart {
			get => base64EncodedUrlPart;
			set {
				base64EncodedUrlPart = value;
				if (base64EncodedUrlPart != null) {
					Base64ReplaceStringEntries.Clear();
					int startIndex = base64EncodedUrlPart.IndexOf('[');
					while (startIndex > -1) {
						int endIndex = base64EncodedUrlPart.IndexOf(']', startIndex);
						if (endIndex == -1) break;
						var entry = new ReplaceStringEntry(base64EncodedUrlPart.Substring(startIndex, endIndex - startIndex + 1));
						Base64ReplaceStringEntries.TryAdd(entry.Tag, entry);
						startIndex = base64EncodedUrlPart.IndexOf('[', endIndex);
					}
				}
			}
		}

		/// <summary>
		/// Plain description properties. They are the last non-empty fallback of GetDescriptions
		/// when no translation exists.
		/// </summary>
		[JsonIgnore]
		public Dictionary<string, string> Properties { get; private set; } = new Dictionary<string, string>();

		/// <summary>
		/// Outer key is a two-letter ISO language name; each inner dictionary is a complete
		/// description set for that language.
		/// </summary>
		public Dictionary<string, Dictionary<string, string>> DescriptionTranslations { get; private set; } = new Dictionary<string, Dictionary<string, string>>();

		/// <summary>
		/// Maps a search-setting property name to a dictionary that translates its ToString() value
		/// into the text Replace inserts. An entry named OnlyWithStereoMate is also required before
		/// a stereo-mate search is run.
		/// </summary>
		[JsonProperty]
		public List<ValueTranslation> SearchTranslations { get; set; } = new List<ValueTranslation>();

		/// <summary>
		/// Template copied into each row's QL_wf column when the input table supplies no quicklook
		/// info of its own.
		/// </summary>
		[JsonProperty]
		public QuicklookInfo QuicklookInfo { get; set; } = new QuicklookInfo();

		[JsonProperty]
		public bool EncryptQuicklookUrl { get; set; } = true;

		/// <summary>
		/// Keys are result column names; values are mapping strings interpreted by
		/// GetFieldValueFunc. An entry for a column that the result table lacks is only logged at
		/// debug level.
		/// </summary>
		[JsonProperty]
		internal Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();

		/// <summary>
		/// Placeholder tables rebuilt by the matching string setters. Each is keyed by tag and read
		/// only by Replace.
		/// </summary>
		private Dictionary<string, ReplaceStringEntry> ResultFilterReplaceStringEntries { get; } = new Dictionary<string, ReplaceStringEntry>();

		private Dictionary<string, ReplaceStringEntry> UrlReplaceStringEntries { get; } = new Dictionary<string, ReplaceStringEntry>();

		private Dictionary<string, ReplaceStringEntry> WhereclauseReplaceStringEntries { get; } = new Dictionary<string, ReplaceStringEntry>();

		private Dictionary<string, ReplaceStringEntry> Base64ReplaceStringEntries { get; } = new Dictionary<string, ReplaceStringEntry>();

		public override string ToString() {
			return Name ?? "unnamed";
		}

		/// <summary>
		/// Falls back in this order: the requested language (default: the thread culture's
		/// two-letter name), then "en", then whichever translation the dictionary enumerates first,
		/// then Properties, then a new empty dictionary. For example, with a "de" culture and
		/// translations for "en" and "fr", the "en" set is returned.
		/// </summary>
		public Dictionary<string, string> GetDescriptions(string langIsoName = null) {
			var iso = langIsoName ?? Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
			if (DescriptionTranslations.TryGetValue(iso, out var result)) {
				return result;
			}

			if (DescriptionTranslations.TryGetValue("en", out result)) {
				return result;
			}

			result = DescriptionTranslations.Values.FirstOrDefault();
			if (result != null) {
				return result;
			}

			result = Properties;
			if (result != null) {
				return result;
			}

			return new Dictionary<string, string>();
		}

		#region Fields
		/// <summary>
		/// Inserts or overwrites each pair. If the same key appears twice in one call, the later
		/// value wins.
		/// </summary>
		public void AddMappingFields(params KeyValuePair<string, string>[] fieldKeyValues) {
			foreach (var fieldKeyValue in fieldKeyValues) {
				if (!Fields.ContainsKey(fieldKeyValue.Key)) {
					Fields.Add(fieldKeyValue.Key, fieldKeyValue.Value);
				} else {
					Fields[fieldKeyValue.Key] = fieldKeyValue.Value;
				}
			}
		}

		#endregion

		/// <summary>
		/// Copies the scenes of featureTable into resultFeatureTable and returns how many input
		/// scenes were rejected. Rejections come from missing or non-overlapping geometry, coverage
		/// thresholds, missing or duplicate Id, and the result filter. Rows already in the result
		/// table are never deleted, but their Ids block duplicates. Input geometries are treated as
		/// WGS84 and reprojected into the result table's spatial reference.
		/// </summary>
		public int FillResult(ProcessInfo processInfo, FeatureTable featureTable, FeatureTable resultFeatureTable, BaseSearchSettings searchSettings, DMultiPolygon polygon, Func<string, string> encryptQlUrlFunc = null) {
			// Null when the settings are not timed. In that case coverage is neither computed nor
			// checked, and only ResultFilter applies at the end.
			var searchSetting = searchSettings as TimedSearchSettings;

			// Ids already in the result table are seeded so that a scene returned by an earlier
			// call, or by another table from GetFeatureTables, is removed as a duplicate.
			var featuresAlreadyInResult = new UniqueList<string>();
			featuresAlreadyInResult.AddUnsafe(resultFeatureTable.ValidFeatures.Where(p => p["Id"] is string).Select(p => (string)p["Id"]));


			// Without a polygon, the extent placeholders are filled from Extent.Empty.
			var resultFilter = GetResultFilter(searchSettings, polygon?.Extent ?? Extent.Empty);
			processInfo.LogTrace("ResultFilter: " + resultFilter);

			int removedFeatures = 0;
			// Returns 0 when there is nothing to copy, after the filter has already been built and
			// logged.
			if (!featureTable.ValidFeatures.Any()) {
				return removedFeatures;
			}

			using (var coordTransform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(SpatRefHelpers.GcsWgs84, resultFeatureTable.DestSpatRef)) {
				// Shared by every getter built below, so several Content mappings on one row can
				// reuse one parsed content value.
				var featureRowCache = new FeatureRowCache();

				// Fill Direct Fields
				var resultFieldAndMapping = new Dictionary<DataColumn, string>();
				// Resolves mapping keys to result columns once, before the row loop.
				foreach (var fieldAndMapping in this.Fields) {
					DataColumn resultColumn = resultFeatureTable.FindColumn(fieldAndMapping.Key);
					if (resultColumn != null) {
						resultFieldAndMapping.Add(resultColumn, fieldAndMapping.Value);
					} else {
						processInfo.LogDebug($"Column '{fieldAndMapping.Key}' does not exists in resultFeatureTable.");
					}
				}

				// Builds one value getter per editable result column. QL_wf is excluded because it
				// is assembled separately below from quicklook info.
				var resultColumnAndValueGetter = new Dictionary<DataColumn, Func<FeatureRow, object>>();
				foreach (DataColumn resultColumn in resultFeatureTable.Columns) {
					if (resultFeatureTable.AllowManualEditing(resultColumn.Ordinal) && !resultColumn.ColumnName.Equals("QL_wf", StringComparison.OrdinalIgnoreCase)) {
						Func<FeatureRow, object> valueGetter = null;

						if (resultFieldAndMapping.TryGetValue(resultColumn, out string mappingValue)) {
							try {
								// A failure to build a getter only drops that column, and the rest
								// of the mapping still runs.
								valueGetter = GetFieldValueFunc(processInfo, resultColumn, mappingValue, featureTable, featureRowCache);
							} catch (Exception ex) {
								processInfo.LogWarning(ex, $"Error occured while filling {resultColumn.ColumnName}");
							}
						} else {
							// Unmapped columns are copied from an input column of the same name
							// when one exists; otherwise they stay unset.
							var inputColumn = featureTable.FindColumn(resultColumn.ColumnName);
							if (inputColumn != null) {
								valueGetter = row => row[inputColumn];
							}
						}


						if (valueGetter != null) {
							resultColumnAndValueGetter.Add(resultColumn, valueGetter);
						}
					}
				}

				// Optional derived columns are looked up once. A null column simply disables that
				// step for every row.
				var resultCoverageColumn = resultFeatureTable.FindColumn("Coverage");
				var resultAoiCoverageColumn = resultFeatureTable.FindColumn("AoiCoverage");
				var resultSceneCoverageColumn = resultFeatureTable.FindColumn("SceneCoverage");

				var resultDateColumn = resultFeatureTable.FindColumn("Date");
				var resultSunAzColumn = resultFeatureTable.FindColumn("SunAz");
				var resultSunElColumn = resultFeatureTable.FindColumn("SunEl");
				// Sun position is filled only when all three columns exist.
				bool needsSunPosFill = resultDateColumn != null && resultSunAzColumn != null && resultSunElColumn != null;

				var resultQlColumn = resultFeatureTable.FindColumn("QL_wf");
				var featureTableQlInfoColumn = featureTable.FindColumn("QL_wf");
				// QL_Image is looked up only when an encryption function is given. Its plain URL
				// is then moved into the encrypted quicklook info.
				var resultQlUrlColumn = encryptQlUrlFunc != null ? resultFeatureTable.FindColumn("QL_Image") : null;
				var resultOrbitDirectionUrlColumn = this.QuicklookInfo.UseOrbitDirection ? resultFeatureTable.FindColumn("OrbitDirection") : null;

				var resultAoiColumn = FillAoiField && polygon != null ? resultFeatureTable.FindColumn("Aoi") : null;
				string aoi = null;
				if (resultAoiColumn != null) {
					// The AOI text is the polygon's bounding rectangle, not its exact outline. It
					// is converted to WGS84 WKT once and reused for every row.
					aoi = GeometryConverter.WktConverter.ToSource(new DSinglePolygon(polygon.Extent, polygon.SpatRef).To(SpatRefHelpers.GcsWgs84), SpatRefHelpers.GcsWgs84);
				}

				var resultFeatures = new UniqueList<FeatureRow>();
				foreach (FeatureRow feature in featureTable.ValidFeatures) {
					// A null geometry, or one with no valid polygon part, leaves gwc null, and the
					// scene is rejected below.
					DMultiPolygon gwc = feature.Geometry?.GetPolygonComponents()?.GetValidMultiPolygon(null);
					// The polygon filter from the query may be coarser than the polygon itself, so
					// the exact overlap is re-checked here. With no polygon, only the
					// null-geometry check applies.
					if (gwc == null || polygon != null && !gwc.Overlaps(polygon)) {
						processInfo.LogTrace(feature.GetFeatureKey() + " deleted because geometry did not really overlap search polygon.");
						removedFeatures++;
						continue;
					}



					double aoiCoverage = 0;
					double sceneCoverage = 0;
					if (polygon != null && searchSetting != null) {
						// Coverage is computed only when a threshold or the CalculateCoverage flag
						// needs it. Otherwise both stay 0 and the coverage columns receive 0.
						if (searchSetting.MinAOICover > 0 || searchSetting.MinSceneCover > 0 || searchSetting.CalculateCoverage) {
							GetCoverage(polygon, gwc, out aoiCoverage, out sceneCoverage);
						}

						// The percent threshold is divided by 100.1, not 100. For example,
						// MinAOICover 50 gives 0.4995, so a scene covering 0.4995 or less of the
						// AOI is dropped and one covering 0.5 is kept.
						if (searchSetting.MinAOICover > 0 && aoiCoverage <= searchSetting.MinAOICover / 100.1) {
							processInfo.LogTrace(feature.GetFeatureKey() + " deleted because it did not pass MinAOICover");
							removedFeatures++;
							continue;
						}

						if (searchSetting.MinSceneCover > 0 && sceneCoverage <= searchSetting.MinSceneCover / 100.1) {
							processInfo.LogTrace(feature.GetFeatureKey() + " deleted because it did not pass MinSceneCover");
							removedFeatures++;
							continue;
						}

					}

					// The row is added to resultFeatures before its values are set. That way, the
					// duplicate and filter pass later also sees rows whose EndEdit failed.
					FeatureRow resultFeature = resultFeatureTable.CreateAndAttachNewFeature();
					resultFeature.BeginEdit();
					resultFeatures.Add(resultFeature);
					// Reprojected with the transform created above; the original WGS84 gwc is kept
					// for the coverage, sun and extension steps.
					resultFeature.Geometry = gwc.CreateTransformedMultiPolygon(coordTransform);

					// A getter or conversion that throws only leaves that one column unset and is
					// logged at trace level.
					foreach (KeyValuePair<DataColumn, Func<FeatureRow, object>> column in resultColumnAndValueGetter) {
						try {
							SetFieldValue(resultFeatureTable, column.Key, column.Value.Invoke(feature), resultFeature);
						} catch (Exception ex) {
							processInfo.LogTrace(ex, $"Could not set field value for column {column.Key.ColumnName}");
						}
					}

					if (resultCoverageColumn != null) {
						// "Coverage" holds the same AOI coverage as "AoiCoverage". Fractions
						// become percent, so 0.25 is stored as 25.
						resultFeature[resultCoverageColumn] = aoiCoverage * 100;
					}

					if (resultAoiCoverageColumn != null) {
						resultFeature[resultAoiCoverageColumn] = aoiCoverage * 100;
					}

					if (resultSceneCoverageColumn != null) {
						resultFeature[resultSceneCoverageColumn] = sceneCoverage * 100;
					}

					// Runs after the column getters, so it uses the Date the mapping produced and
					// fills only azimuth or elevation left null by the mapping.
					if (needsSunPosFill) {
						var val = resultFeature[resultDateColumn];
						if (val is DateTime date) {
							bool needsAz = resultFeature.IsNull(resultSunAzColumn);
							bool needsEl = resultFeature.IsNull(resultSunElColumn);

							if (needsAz || needsEl) {
								// The scene extent's centre is passed as latitude (Y) and
								// longitude (X), which relies on gwc being in WGS84 degrees.
								SunPosition.CalculateSunPosition(date, gwc.Extent.Center.Y, gwc.Extent.Center.X, out var az, out var el);

								if (needsAz) {
									// Rounded to whole degrees, then converted to the column's own
									// type, for example int or double.
									resultFeature[resultSunAzColumn] = Convert.ChangeType(Math.Round(az), resultSunAzColumn.DataType);
								}

								if (needsEl) {
									resultFeature[resultSunElColumn] = Convert.ChangeType(Math.Round(el), resultSunElColumn.DataType);
								}
							}
						}
					}

					// Quicklook info from the input row's QL_wf wins, whether it arrives as a
					// parsed JObject or as a JSON string. The provider template is used only when
					// that column is missing or holds something else.
					if (resultQlColumn != null) {
						QuicklookInfo quicklookInfo = null;
						if (featureTableQlInfoColumn != null) {
							var quicklook = feature[featureTableQlInfoColumn];
							if (quicklook is JObject jObject) {
								quicklookInfo = jObject.ToObject<QuicklookInfo>();
							} else if (quicklook is string qlInfo) {
								quicklookInfo = JsonConvert.DeserializeObject<QuicklookInfo>(qlInfo);
							}
						}

						if (quicklookInfo == null) {
							quicklookInfo = this.QuicklookInfo.CreateCopy();

							// Depends on the getters above having already copied the plain
							// quicklook URL into QL_Image. The URL is moved into the encrypted
							// info and the column is cleared.
							if (resultQlUrlColumn != null) {
								string qlUrl = resultFeature[resultQlUrlColumn] as string;
								resultFeature[resultQlUrlColumn] = DBNull.Value;

								quicklookInfo.EncryptedUrl = encryptQlUrlFunc(qlUrl);
							}

							if (resultOrbitDirectionUrlColumn != null) {
								quicklookInfo.OrbitDirection = resultFeature[resultOrbitDirectionUrlColumn] as string;
							}
						}

						// Enums are written as camel-cased strings, and the converter's second
						// argument allows integer values when they are read back.
						resultFeature[resultQlColumn] = JsonConvert.SerializeObject(quicklookInfo, new StringEnumConverter(new CamelCaseNamingStrategy(), true));
					}

					if (aoi != null) {
						resultFeature[resultAoiColumn] = aoi;
					}

					// Extension point for subclasses. It runs while the row is still in edit mode,
					// so its values are committed by the EndEdit below.
					SetAdditionalFieldValues(resultFeatureTable, feature, resultFeature, gwc);



					// A failing EndEdit is logged and the row stays in the table and in
					// resultFeatures.
					try {
						resultFeature.EndEdit();
					} catch (Exception ex) {
						processInfo.LogError(ex);
					}
				}

				// Stays null when no filter applies or when applying it fails. A null set disables
				// the filter check below, so every new row passes it.
				UniqueList<FeatureRow> resultForceFeaturesAre = null;
				try {
					var filterWhereClauseParts = new List<string>();
					if (!string.IsNullOrWhiteSpace(resultFilter)) {
						filterWhereClauseParts.Add(resultFilter);
					}

					if (!string.IsNullOrWhiteSpace(searchSetting?.AdditionalResultWhereClause)) {
						filterWhereClauseParts.Add(searchSetting?.AdditionalResultWhereClause);
					}

					if (filterWhereClauseParts.Any()) {
						// Each part is wrapped in parentheses before joining. For example, "a > 1"
						// and "b = 2" become "(a > 1) AND (b = 2)".
						var finalFilterWhereClause = string.Join(" AND ", filterWhereClauseParts.Select(p => $"({p})"));

						// The query runs over the whole result table, but only the rows created in
						// this call are checked against it below.
						IEnumerable<FeatureRow> features = resultFeatureTable.GetFeatures(finalFilterWhereClause);

						// AdditionalResultFilter is applied only when a where clause exists. Each
						// key must be non-null and contain at least one of its values,
						// case-insensitively, and all keys must match.
						if (searchSetting?.AdditionalResultFilter.Count > 0) {
							foreach (var filter in searchSetting.AdditionalResultFilter) {
								features = features.Where(f => !f.IsNull(filter.Key) && filter.Value.Any(v => Convert.ToString(f[filter.Key], CultureInfo.InvariantCulture)?.Contains(v, StringComparison.OrdinalIgnoreCase) ?? false));
							}
						}

						resultForceFeaturesAre = new UniqueList<FeatureRow>();
						resultForceFeaturesAre.AddUnsafe(features);
					}
				} catch (Exception ex) {
					processInfo.LogTrace(ex, "Error applying result filter.");
				}


				// Duplicates are checked before the filter. A duplicate is counted once and skips
				// the filter check, so no row is counted twice.
				var featuresToDelete = new List<FeatureRow>();
				var idColumn = resultFeatureTable.FindColumn("Id");
				foreach (FeatureRow feature in resultFeatures) {
					string id = null;
					// A null Id leaves id empty, and the row is rejected as a duplicate.
					if (!feature.IsNull(idColumn)) {
						id = (string)feature[idColumn];
					}

					// The first row with a given Id is kept. Any later row with the same Id, from
					// this call or already in the table, is deleted.
					if (!string.IsNullOrEmpty(id) && !featuresAlreadyInResult.Contains(id)) {
						featuresAlreadyInResult.AddUnsafe(id);
					} else {
						removedFeatures++;
						featuresToDelete.Add(feature);
						processInfo.LogTrace(id + " deleted because duplicate.");
						continue;
					}

					// A row that fails the filter has already registered its Id, so a later row
					// with the same Id is still treated as a duplicate.
					if (resultForceFeaturesAre != null && !resultForceFeaturesAre.Contains(feature)) {
						removedFeatures++;
						featuresToDelete.Add(feature);
						processInfo.LogTrace(id + " deleted because not matching result filter");
					}
				}

				// Rows are deleted in one batch after the loop, so the enumeration above never
				// sees the table change.
				resultFeatureTable.DeleteFeatures(featuresToDelete.ToArray());

				processInfo.LogTrace(new string('=', 100));

				// The count covers rejected input scenes: geometry, coverage, duplicate and filter
				// rejections together.
				return removedFeatures;
			}
		}

		/// <summary>
		/// Runs one query per non-overlapping piece of the search polygon and returns every table
		/// opened. On any exception, the tables opened so far are disposed and the exception is
		/// rethrown.
		/// </summary>
		public IEnumerable<FeatureTable> GetFeatureTables(ProcessInfo processInfo, BaseSearchSettings searchSettings, DMultiPolygon searchPolygon) {
			var featureTables = new List<FeatureTable>();
			try {
				if (searchPolygon == null) {
					// Without a polygon, a single query runs with an empty extent and no spatial
					// filter.
					featureTables.AddRange(GetFeatureTables(processInfo, searchSettings, Extent.Empty, SpatRefHelpers.GcsWgs84));
				} else {
					var processedPolygons = new List<DSinglePolygon>();

					// We need Seach for largest polygon first, because polygon without mate are not replaced by IW mate and MA would be lost.
					foreach (var singlePolygon in searchPolygon.Polygons.OrderByDescending(p => p.Extent.Area)) {
						// Each polygon is reduced by the extent rectangles of pieces already
						// queried. For example, if a small polygon lies partly inside a large
						// one's extent, only its part outside that rectangle is searched.
						var currentSearchPolygon = new DMultiPolygon(singlePolygon);
						foreach (var processedPart in processedPolygons) {
							// A null difference means the polygon is fully covered by earlier
							// pieces, so it is skipped without a query.
							currentSearchPolygon = currentSearchPolygon.ComputeDifference(processedPart)?.GetPolygonComponents();
							if (currentSearchPolygon == null) {
								break;
							}
						}

						if (currentSearchPolygon != null) {
							foreach (var currentStandardSearchPolygonPolygon in currentSearchPolygon.Polygons) {
								featureTables.AddRange(GetFeatureTables(processInfo, searchSettings, currentStandardSearchPolygonPolygon.Extent, SpatRefHelpers.GcsWgs84));
								// Only the piece's bounding rectangle is recorded, because the
								// query itself runs on that rectangle.
								processedPolygons.Add(new DSinglePolygon(currentStandardSearchPolygonPolygon.Extent, currentStandardSearchPolygonPolygon.SpatRef));
							}
						}
					}
				}
			} catch {
				// The caller receives no tables on failure, so they are disposed here before
				// rethrowing.
				featureTables.ForEach(p => p.Dispose());
				throw;
			}

			return featureTables;
		}

		/// <summary>
		/// Resolves the templates for one extent, expands a shapefile wildcard into files, and
		/// opens one table per source. Each source is filtered by the where clause and the extent,
		/// and loaded in targetSpatRef.
		/// </summary>
		public IEnumerable<FeatureTable> GetFeatureTables(ProcessInfo processInfo, BaseSearchSettings searchSettings, Extent extent, ISpatRef targetSpatRef) {
			var featureTables = new List<FeatureTable>();
			try {
				var searchSetting = searchSettings as OpticalSearchSettings;
				// A stereo-mate search without a matching SearchTranslations entry returns an
				// empty list with a warning instead of querying.
				if (searchSetting != null && searchSetting.OnlyWithStereoMate) {
					if (!SearchTranslations.Any(v => string.Equals(v.Name, nameof(searchSetting.OnlyWithStereoMate)))) {
						processInfo.LogWarning($"{nameof(searchSetting.OnlyWithStereoMate)} not defined.");
						return featureTables;
					}
				}

				// The URL is built before the where clause. Both use the same settings and extent,
				// so a tag resolves to the same value in each.
				var url = GetUrl(searchSettings, extent);
				processInfo.LogTrace("Url: " + url);
				var whereClause = GetWhereClause(searchSettings, extent);
				if (!string.IsNullOrEmpty(whereClause)) {
					processInfo.LogTrace("WhereClause: " + whereClause);
				}

				DGeometry filterPolygon = null;
				// An empty extent adds no spatial filter.
				if (!extent.isEmpty) {
					filterPolygon = new DMultiPolygon(extent, SpatRefHelpers.GcsWgs84);
					processInfo.LogTrace("Extent: " + string.Join("; ", extent.getCorners().Select(c => c.ToString())));
				}

				SpecialColumnNames specialColumnNames = null;
				// Builds a special column name set only when a format list is configured.
				// Otherwise the loader receives null.
				if (!string.IsNullOrEmpty(GeometryColumnFormat)) {
					var geometryColumnFormat = new SpecialColumnNamesCreator(SpecialColumnNamesDefaultsType.SceneSearch);
					var columnsWithGeometry = GeometryColumnFormat.Split(',', StringSplitOptions.RemoveEmptyEntries);
					var geometryColumnNames = GeometryColumnName.Split(',', StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < columnsWithGeometry.Length; i++) {
						// Enum.Parse throws on an unknown name. The catch below then disposes any
						// tables and rethrows.
						var specialColumn = (SpecialColumn)Enum.Parse(typeof(SpecialColumn), columnsWithGeometry[i]);
						geometryColumnFormat[specialColumn] = geometryColumnNames[i];
					}

					specialColumnNames = geometryColumnFormat.Create();
				}


				var list = new List<string>();
				// A shapefile path containing '*' is treated as a file pattern in its directory,
				// and each matching file becomes its own source.
				if (url.Contains('*') && url.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase)) {
					var directoryUrl = Path.GetDirectoryName(url);
					var filter = Path.GetFileName(url);
					foreach (string file in FileHelpers.GetFiles(directoryUrl, filter)) {
						list.Add(file);
					}
				} else {
					list.Add(url);
				}

				// The loaders get a filtered log for their own output, which also applies to the
				// result-limit warning below.
				processInfo = processInfo.FilteredLog(LogLevel.Information, LogLevel.Trace, LogLevel.Trace);
				foreach (var tmpUrl in list) {
					FeatureTable featureTable;
					// The .shp test uses the resolved URL rather than each expanded file, which
					// gives the same answer because the files match a ".shp" pattern.
					if (string.IsNullOrWhiteSpace(TableName) && !url.EndsWith(".shp", StringComparison.InvariantCultureIgnoreCase)) {
						featureTable = FeatureTableLoader.CreateLoader(tmpUrl, null, whereClause, specialColumnNames, null, filterPolygon).OpenExisting(processInfo, targetSpatRef);
					} else {
						featureTable = FeatureTableLoader.CreateLoader(tmpUrl, TableName, null, specialColumnNames, whereClause, filterPolygon).OpenExisting(processInfo, targetSpatRef);
					}

					// Reaching the limit means results may be truncated.
					if (ResultLimitInfo > 0 && featureTable.FeatureCount >= ResultLimitInfo) {
						processInfo.LogWarning("Result limit reached");
					}

					featureTables.Add(featureTable);
				}
			} catch {
				featureTables.ForEach(p => p.Dispose());
				throw;
			}

			return featureTables;
		}

		/// <summary>
		/// Computes both ratios from one intersection. For example, an AOI of area 100, a scene of
		/// area 50 and an overlap of 25 give 0.25 and 0.5. Returns false with both at 0 when the
		/// shapes do not intersect.
		/// </summary>
		protected bool GetCoverage(DMultiPolygon polygon, DMultiPolygon scenePolygon, out double aoiCoverage, out double sceneCoverage) {
			aoiCoverage = sceneCoverage = 0;
			var overlap = DMultiPolygon.GetPolygonComponents(scenePolygon.ComputeIntersection(polygon));
			if (overlap != null) {
				aoiCoverage = overlap.Area / polygon.Area;
				sceneCoverage = overlap.Area / scenePolygon.Area;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Turns a mapping string into a per-row value getter, or returns null after logging when
		/// the mapping cannot be resolved. Forms are: "Expression:..." (case-insensitive);
		/// "Value|text" (constant); "Keyword|args" for the transforms below (case-sensitive);
		/// "Landsat_8_AWS_Download"; or a plain input column name. Multi-part mappings with an
		/// unknown keyword fall through to using their first part as a column name.
		/// </summary>
		protected virtual Func<FeatureRow, object> GetFieldValueFunc(ProcessInfo processInfo, DataColumn resultColumn, string fieldMapping, FeatureTable featureTable, FeatureRowCache featureRowCache) {
			// Check for Expression
			const string expressionPrefix = "Expression:";
			if (fieldMapping.StartsWith(expressionPrefix, StringComparison.OrdinalIgnoreCase)) {
				var expression = fieldMapping.Substring(expressionPrefix.Length);
				// The expression is parsed once here, and each row then only evaluates it, with
				// this provider and the shared row cache as context.
				var expr = FieldExpressionHelper.GetExpression(processInfo, expression);
				if (expr == null) {
					processInfo.LogWarning($"Expression '{expression}' is not valid.");
					return null;
				}

				return row => expr.GetValue(this, featureRowCache, row);
			}

			// Check for const
			const string constPrefix = "Value|";
			if (fieldMapping.StartsWith(constPrefix, StringComparison.OrdinalIgnoreCase)) {
				var constStr = fieldMapping.Substring(constPrefix.Length);
				// The text after the prefix is returned as a string for every row. SetFieldValue
				// converts it to the column type.
				return featureRow => constStr;
			}

			// Empty segments are dropped, so "a||b" splits into two parts and a mapping made only
			// of '|' gives none.
			var mappingParts = fieldMapping.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			// Check for field
			if (mappingParts.Length == 0) {
				processInfo.LogWarning($"Empty field mapping for {resultColumn.ColumnName}");
				return null;
			}

			if (mappingParts.Length > 1) {
				// "Json|column|path" parses a string cell as JSON for each row and returns the
				// token selected by the path. A cell that already holds a JToken is used as is.
				if (mappingParts[0] == "Json") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var jsonColumn)) {
						return null;
					}

					var tokenPath = mappingParts[2];
					return featureRow => {
						var jsonVal = featureRow[jsonColumn];
						if (jsonVal is string strVal) {
							jsonVal = JsonConvert.DeserializeObject(strVal);
						}

						return ((JToken)jsonVal).SelectToken(tokenPath);
					};
				}

				// "Content|key" always reads the input column named "Content". The row cache
				// parses each row's content once, however many keys are read from it.
				if (mappingParts[0] == "Content") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, "Content", out var contentColumn)) {
						return null;
					}

					var contentKey = mappingParts[1];
					return featureRow => featureRowCache.GetContentValue(featureRow, contentColumn, contentKey);
				}

				// The single '&' evaluates every TryGetColumn, so each missing column is logged
				// before returning null. The same pattern appears in every multi-column check
				// below.
				if (mappingParts[0] == "ContentDate") {
					if (!(TryGetColumn(processInfo, fieldMapping, featureTable, "Content", out var contentColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, "updated", out var updatedColumn))) {
						return null;
					}

					var contentKey = mappingParts[1];
					return featureRow => {
						// The year comes from the first four characters of the "updated" value.
						// The content value supplies day-of-year and time as fixed-width digits
						// DDDHHMMSSmmm.
						var contentDate = new DateTime(int.Parse(((string)featureRow[updatedColumn]).Substring(0, 4)), 1, 1);
						var contentValue = featureRowCache.GetContentValue(featureRow, contentColumn, contentKey);
						// Day-of-year is 1-based, hence the -1. For example, "045123015250" gives
						// day 45 of that year at 12:30:15.250.
						contentDate = contentDate.AddDays(int.Parse(contentValue.Substring(0, 3)) - 1);
						contentDate = contentDate.AddHours(int.Parse(contentValue.Substring(3, 2)));
						contentDate = contentDate.AddMinutes(int.Parse(contentValue.Substring(5, 2)));
						contentDate = contentDate.AddSeconds(int.Parse(contentValue.Substring(7, 2)));
						contentDate = contentDate.AddMilliseconds(int.Parse(contentValue.Substring(9, 3)));
						return contentDate;
					};
				}

				// "Remove|column|s1|s2..." deletes every occurrence of each listed string from the
				// column's text. For example, "Remove|Name|_A|_B" turns "X_A_B" into "X".
				if (mappingParts[0] == "Remove") {
					if (mappingParts.Length == 1) {
						return null;
					}

					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var sourceColumn)) {
						return null;
					}

					return featureRow => {
						var value = featureRow[sourceColumn];
						if (value == DBNull.Value) return null;
						var valueStr = value.ToString();
						if (!string.IsNullOrEmpty(valueStr)) {
							for (int i = 2; i < mappingParts.Length; i++) {
								valueStr = valueStr.Replace(mappingParts[i], "");
							}
						}

						return valueStr;
					};
				}

				if (mappingParts[0] == "DateTimeToString") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var sourceColumn)) {
						return null;
					}

					// The default format gives 24-hour output without time zone. An optional third
					// part overrides it.
					var format = mappingParts.Length > 2 ? mappingParts[2] : "yyyy-MM-dd HH:mm:ss";

					return featureRow => {
						var value = featureRow[sourceColumn];
						if (value == DBNull.Value) return null;
						return FieldExpression.DateTimeToString(value, format);
					};
				}

				// Converts a millisecond count to a DateTime through the shared FieldExpression
				// helper; DBNull becomes null.
				if (mappingParts[0] == "MilliSecondsToDateTime") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var sourceColumn)) {
						return null;
					}

					return featureRow => {
						var value = featureRow[sourceColumn];
						if (value == DBNull.Value) return null;
						return FieldExpression.MilliSecondsToDateTime(value);
					};
				}

				if (mappingParts[0] == "MilliSecondsToDateTimeToString") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var sourceColumn)) {
						return null;
					}

					var format = mappingParts.Length > 2 ? mappingParts[2] : "yyyy-MM-dd HH:mm:ss";

					return featureRow => {
						var value = featureRow[sourceColumn];
						if (value == DBNull.Value) return null;
						return FieldExpression.DateTimeToString(FieldExpression.MilliSecondsToDateTime(value), format);
					};
				}

				// The angle transforms below read their input column(s), return null if any input
				// is DBNull, and otherwise pass the values to SatAngleHelpers and round the
				// result. Rounding is to one decimal where a Math.Round wrapper is present; the
				// "Sign" variants are returned unrounded.
				if (mappingParts[0] == "SatElFromOffNadir") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var sourceColumn)) {
						return null;
					}

					return featureRow => {
						// The height is resolved per row, because SatelliteHeights can map a row
						// field to different heights.
						var h = GetSatelliteHeight(featureRow);
						var value = featureRow[sourceColumn];
						if (value == DBNull.Value) return null;
						return Math.Round(SatAngleHelpers.SatElFromOffNadir(Convert.ToDouble(value, CultureInfo.InvariantCulture), h), 1);
					};
				}

				if (mappingParts[0] == "SatElFromIncidence") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var sourceColumn)) {
						return null;
					}

					return featureRow => {
						var value = featureRow[sourceColumn];
						if (value == DBNull.Value) return null;
						return Math.Round(SatAngleHelpers.SatElFromIncidence(Convert.ToDouble(value, CultureInfo.InvariantCulture)), 1);
					};
				}

				// Needs parts 1 to 3 as average, minimum and maximum target azimuth columns, in
				// that order.
				if (mappingParts[0] == "AverageSatAzFromTarAz") {
					if (!(TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var avTarAzColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[2], out var minTarAzColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[3], out var maxTarAzColumn))) {
						return null;
					}

					return featureRow => {
						var avTarAz = featureRow[avTarAzColumn];
						var minTarAz = featureRow[minTarAzColumn];
						var maxTarAz = featureRow[maxTarAzColumn];

						if (avTarAz == DBNull.Value || minTarAz == DBNull.Value || maxTarAz == DBNull.Value) return null;

						return Math.Round(SatAngleHelpers.AverageSatAzFromTarAz(
							Convert.ToDouble(avTarAz, CultureInfo.InvariantCulture),
							Convert.ToDouble(minTarAz, CultureInfo.InvariantCulture),
							Convert.ToDouble(maxTarAz, CultureInfo.InvariantCulture)), 1);
					};
				}

				// Parts 1 to 3 name the along-track incidence, across-track incidence and scanline
				// azimuth columns, in that order.
				if (mappingParts[0] == "SatAzFromIncidence") {
					if (!(TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var incAlongTrackColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[2], out var incAcrossTrackColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[3], out var azScanlineColumn))) {
						return null;
					}

					return featureRow => {
						var incAlongTrack = featureRow[incAlongTrackColumn];
						var incAcrossTrack = featureRow[incAcrossTrackColumn];
						var azScanline = featureRow[azScanlineColumn];

						if (incAlongTrack == DBNull.Value || incAcrossTrack == DBNull.Value || azScanline == DBNull.Value) return null;

						return Math.Round(SatAngleHelpers.SatAzFromIncidence(
							Convert.ToDouble(incAlongTrack, CultureInfo.InvariantCulture),
							Convert.ToDouble(incAcrossTrack, CultureInfo.InvariantCulture),
							Convert.ToDouble(azScanline, CultureInfo.InvariantCulture)), 1);
					};
				}

				// Returns the helper's value unrounded.
				if (mappingParts[0] == "SatAzFromIncidenceSign") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var incColumn)) {
						return null;
					}

					return featureRow => {
						var inc = featureRow[incColumn];
						if (inc == DBNull.Value) return null;
						return SatAngleHelpers.SatAzFromIncidenceSign(Convert.ToDouble(inc, CultureInfo.InvariantCulture));
					};
				}

				if (mappingParts[0] == "SatAzFromOffNadirSign") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var onaColumn)) {
						return null;
					}

					return featureRow => {
						var ona = featureRow[onaColumn];
						if (ona == DBNull.Value) return null;
						return SatAngleHelpers.SatAzFromOffNadirSign(Convert.ToDouble(ona, CultureInfo.InvariantCulture));
					};
				}

				// Uses the per-row satellite height like the other off-nadir mappings.
				if (mappingParts[0] == "OffNadirFromTarEl") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var tarElColumn)) {
						return null;
					}

					return featureRow => {
						double h = GetSatelliteHeight(featureRow);
						var tarEl = featureRow[tarElColumn];
						if (tarEl == DBNull.Value) return null;
						return Math.Round(SatAngleHelpers.OffNadirFromTarEl(Convert.ToDouble(tarEl, CultureInfo.InvariantCulture), h), 1);
					};
				}

				if (mappingParts[0] == "OffNadirFromIncidence") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var incColumn)) {
						return null;
					}

					return featureRow => {
						double h = GetSatelliteHeight(featureRow);
						var inc = featureRow[incColumn];
						if (inc == DBNull.Value) return null;
						return Math.Round(SatAngleHelpers.OffNadirFromIncidence(Convert.ToDouble(inc, CultureInfo.InvariantCulture), h), 1);
					};
				}

				// Same three-column layout as AverageSatAzFromTarAz, passed to the target-azimuth
				// helper instead.
				if (mappingParts[0] == "AverageTarAz") {
					if (!(TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var avTarAzColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[2], out var minTarAzColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[3], out var maxTarAzColumn))) {
						return null;
					}

					return featureRow => {
						var avTarAz = featureRow[avTarAzColumn];
						var minTarAz = featureRow[minTarAzColumn];
						var maxTarAz = featureRow[maxTarAzColumn];

						if (avTarAz == DBNull.Value || minTarAz == DBNull.Value || maxTarAz == DBNull.Value) return null;

						return Math.Round(SatAngleHelpers.AverageTarAz(
							Convert.ToDouble(avTarAz, CultureInfo.InvariantCulture),
							Convert.ToDouble(minTarAz, CultureInfo.InvariantCulture),
							Convert.ToDouble(maxTarAz, CultureInfo.InvariantCulture)), 1);
					};
				}

				if (mappingParts[0] == "TarAzFromIncidence") {
					if (!(TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var incAlongTrackColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[2], out var incAcrossTrackColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[3], out var azScanlineColumn))) {
						return null;
					}

					return featureRow => {
						var incAlongTrack = featureRow[incAlongTrackColumn];
						var incAcrossTrack = featureRow[incAcrossTrackColumn];
						var azScanline = featureRow[azScanlineColumn];

						if (incAlongTrack == DBNull.Value || incAcrossTrack == DBNull.Value || azScanline == DBNull.Value) return null;

						return Math.Round(SatAngleHelpers.TarAzFromIncidence(
							Convert.ToDouble(incAlongTrack, CultureInfo.InvariantCulture),
							Convert.ToDouble(incAcrossTrack, CultureInfo.InvariantCulture),
							Convert.ToDouble(azScanline, CultureInfo.InvariantCulture)), 1);
					};
				}

				// "FlipAz|column" passes one azimuth through SatAngleHelpers.FlipAz and rounds to
				// one decimal.
				if (mappingParts[0] == "FlipAz") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var azColumn)) {
						return null;
					}

					return featureRow => {
						var az = featureRow[azColumn];
						if (az == DBNull.Value) return null;
						return Math.Round(SatAngleHelpers.FlipAz(Convert.ToDouble(az, CultureInfo.InvariantCulture)), 1);
					};
				}

				if (mappingParts[0] == "TarAzFromIncidenceSign") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var incColumn)) {
						return null;
					}

					return featureRow => {
						var inc = featureRow[incColumn];
						if (inc == DBNull.Value) return null;
						return SatAngleHelpers.TarAzFromIncidenceSign(Convert.ToDouble(inc, CultureInfo.InvariantCulture));
					};
				}

				if (mappingParts[0] == "TarAzFromOffNadirSign") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var onaColumn)) {
						return null;
					}

					return featureRow => {
						var ona = featureRow[onaColumn];
						if (ona == DBNull.Value) return null;
						return SatAngleHelpers.TarAzFromOffNadirSign(Convert.ToDouble(ona, CultureInfo.InvariantCulture));
					};
				}

				// Parts 1 and 2 name the minimum and maximum incidence columns.
				if (mappingParts[0] == "MeanSatElFromIncidence") {
					if (!(TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var minIncColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[2], out var maxIncColumn))) {
						return null;
					}

					return featureRow => {
						var minInc = featureRow[minIncColumn];
						var maxInc = featureRow[maxIncColumn];

						if (minInc == DBNull.Value || maxInc == DBNull.Value) return null;

						return Math.Round(SatAngleHelpers.MeanSatElFromIncidence(
							Convert.ToDouble(minInc, CultureInfo.InvariantCulture),
							Convert.ToDouble(maxInc, CultureInfo.InvariantCulture)), 1);
					};
				}

				if (mappingParts[0] == "MeanOffNadirFromIncidence") {
					if (!(TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var minIncColumn) &
						TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[2], out var maxIncColumn))) {
						return null;
					}

					return featureRow => {
						double h = GetSatelliteHeight(featureRow);

						var minInc = featureRow[minIncColumn];
						var maxInc = featureRow[maxIncColumn];

						if (minInc == DBNull.Value || maxInc == DBNull.Value) return null;

						return Math.Round(SatAngleHelpers.MeanOffNadirFromIncidence(
							Convert.ToDouble(minInc, CultureInfo.InvariantCulture),
							Convert.ToDouble(maxInc, CultureInfo.InvariantCulture), h), 1);
					};
				}

				// Resolution uses both the per-row height and the per-row IFOV.
				if (mappingParts[0] == "ResolutionFromOffNadir") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var onaColumn)) {
						return null;
					}

					return featureRow => {
						double h = GetSatelliteHeight(featureRow);
						double f = GetSatelliteIFOV(featureRow);

						var ona = featureRow[onaColumn];

						if (ona == DBNull.Value) return null;

						// The off-nadir value is converted from degrees to radians before the
						// call, for example 30 → 0.5236. The result is rounded to two decimals.
						return Math.Round(SatAngleHelpers.ResolutionFromOffNadir(Convert.ToDouble(ona, CultureInfo.InvariantCulture) / 180 * Math.PI, f, h), 2);
					};
				}

				if (mappingParts[0] == "ResolutionFromIncidence") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var incColumn)) {
						return null;
					}

					return featureRow => {
						double h = GetSatelliteHeight(featureRow);
						double f = GetSatelliteIFOV(featureRow);

						var inc = featureRow[incColumn];

						if (inc == DBNull.Value) return null;

						// Incidence is first turned into an off-nadir angle using the row's
						// height. That angle is in degrees, as the conversion to radians that
						// follows shows.
						return Math.Round(SatAngleHelpers.ResolutionFromOffNadir(SatAngleHelpers.OffNadirFromIncidence(Convert.ToDouble(inc, CultureInfo.InvariantCulture), h) / 180 * Math.PI, f, h), 2);
					};
				}

				if (mappingParts[0] == "Round") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var column)) {
						return null;
					}

					// One decimal by default. A third part sets the digits only when the mapping
					// has exactly three parts.
					int digits = 1;
					if (mappingParts.Length == 3) {
						digits = int.Parse(mappingParts[2]);
					}

					return featureRow => {
						var col = featureRow[column];
						if (col == DBNull.Value) return null;
						return Math.Round(Convert.ToDouble(col, CultureInfo.InvariantCulture), digits);
					};
				}

				if (mappingParts[0] == "Abs") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var column)) {
						return null;
					}

					return featureRow => {
						var col = featureRow[column];
						if (col == DBNull.Value) return null;
						// Rounds before taking the absolute value, so -12.34 becomes 12.3.
						return Math.Abs(Math.Round(Convert.ToDouble(col, CultureInfo.InvariantCulture), 1));
					};
				}

				// "Avg|digits|col1|col2..." averages the listed columns and rounds to the given
				// digits. For example, "Avg|2|a|b" with 1.234 and 2.0 gives 1.62.
				if (mappingParts[0] == "Avg") {
					var success = true;
					var columns = new DataColumn[mappingParts.Length - 2];
					for (int i = 0; i < columns.Length; i++) {
						success &= TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[i + 2], out columns[i]);
					}

					if (!success) {
						return null;
					}

					int digits = int.Parse(mappingParts[1]);

					return featureRow => {
						double avg = 0;
						foreach (var column in columns) {
							// DBNull is not screened here. A conversion exception propagates to
							// FillResult's per-column handler, which logs it and leaves the column
							// unset.
							avg += Convert.ToDouble(featureRow[column], CultureInfo.InvariantCulture);
						}

						return Math.Round(avg / columns.Length, digits);
					};
				}

				if (mappingParts[0] == "Multiply") {
					if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[1], out var column)) {
						return null;
					}

					// The factor is parsed once with the invariant culture, so "0.5" works in any
					// locale. For example, 10 × 0.5 gives 5.0.
					var factor = double.Parse(mappingParts[2], CultureInfo.InvariantCulture);

					return featureRow => {
						var col = featureRow[column];
						if (col == DBNull.Value) return null;
						return Math.Round(Convert.ToDouble(col, CultureInfo.InvariantCulture) * factor, 1);
					};
				}
			}

			// This check sits outside the multi-part block, so the single-word mapping reaches it.
			// It needs four fixed input columns and builds a download URL pattern per row.
			if (mappingParts[0] == "Landsat_8_AWS_Download") {
				if (!(TryGetColumn(processInfo, fieldMapping, featureTable, "sceneStartTime", out var startTimeColumn) &
					TryGetColumn(processInfo, fieldMapping, featureTable, "path", out var pathColumn) &
					TryGetColumn(processInfo, fieldMapping, featureTable, "row", out var rowColumn) &
					TryGetColumn(processInfo, fieldMapping, featureTable, "sceneID", out var sceneIdColumn))) {
					return null;
				}

				return featureRow => {
					// Path and row are formatted as three-digit numbers, so 7 becomes "007".
					string path = Convert.ToDouble(featureRow[pathColumn]).ToString("000", CultureInfo.InvariantCulture);
					string row = Convert.ToDouble(featureRow[rowColumn]).ToString("000", CultureInfo.InvariantCulture);
					object sceneId = featureRow[sceneIdColumn];
					// The scene start time, converted from milliseconds, is compared with a fixed
					// cutoff to choose which of the two URL templates is built. Both end in a "_*"
					// file pattern.
					if (FieldExpression.MilliSecondsToDateTime(featureRow[startTimeColumn]) < new DateTime(2017, 5, 1)) {
						// previous Collection0
						return $"http://landsat-pds.s3.amazonaws.com/L8/{path}/{row}/{sceneId}/{sceneId}_*";
					} else {
						// Collection1
						return $"https://landsat-pds.s3.amazonaws.com/c1/L8/{path}/{row}/{sceneId}/{sceneId}_*";
					}
				};
			}

			// Final fallback: the first part is taken as an input column name, and its value is
			// copied unchanged.
			if (!TryGetColumn(processInfo, fieldMapping, featureTable, mappingParts[0], out var inputColumn)) {
				return null;
			}

			return featureRow => featureRow[inputColumn];
		}

		/// <summary>
		/// Looks up a column by name and logs a warning naming both the column and the whole
		/// mapping when it is absent. This lets the caller simply return null.
		/// </summary>
		protected static bool TryGetColumn(ProcessInfo processInfo, string fieldMapping, FeatureTable featureTable, string columnName, out DataColumn column) {
			column = featureTable.FindColumn(columnName);
			bool success = column != null;
			if (!success) {
				processInfo.LogWarning($"Column '{columnName}' needed for '{fieldMapping}' is not present in input table.");
			}

			return success;
		}

		/// <summary>
		/// Writes one getter result into the result row, converted to the column's type. Null or
		/// DBNull leaves the column untouched, and conversion errors propagate to FillResult's
		/// per-column handler.
		/// </summary>
		protected virtual void SetFieldValue(FeatureTable resultFeatureTable, DataColumn resultColumn, object val, FeatureRow resultFeature) {
			if (val != DBNull.Value && val != null) {
				var colType = resultColumn.DataType;
				// DateTime columns accept a DateTime directly. Any other value is turned into an
				// invariant string and parsed.
				if (colType == typeof(DateTime)) {
					var valDateTime = val as DateTime?;
					if (valDateTime != null) {
						resultFeature[resultColumn] = valDateTime.Value;
						return;
					}

					var valStr = Convert.ChangeType(val, TypeCode.String, CultureInfo.InvariantCulture) as string;
					if (valStr != null) {
						DateTime valDateTimeParsed;
						// Exactly four colons mark the "year:dayOfYear:hour:minute:seconds" form,
						// read as UTC. For example, "YYYY:032:01:02:03.5" gives day 32 of that
						// year at 01:02:03.5.
						if (valStr.Count(c => c == ':') == 4) {
							var parts = valStr.Split(':');
							valDateTimeParsed = new DateTime(int.Parse(parts[0]), 1, 1, 0, 0, 0, DateTimeKind.Utc);
							valDateTimeParsed = valDateTimeParsed.AddDays(int.Parse(parts[1]) - 1);
							valDateTimeParsed = valDateTimeParsed.AddHours(int.Parse(parts[2]));
							valDateTimeParsed = valDateTimeParsed.AddMinutes(int.Parse(parts[3]));
							valDateTimeParsed = valDateTimeParsed.AddSeconds(double.Parse(parts[4], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture));
						} else {
							// Other strings are parsed with AssumeUniversal. If parsing fails, the
							// default DateTime is stored.
							DateTime.TryParse(val.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out valDateTimeParsed);
						}

						// Normalizes to UTC, so every value stored from a string is written as
						// UTC.
						valDateTimeParsed = valDateTimeParsed.ToUniversalTime();
						resultFeature[resultColumn] = valDateTimeParsed;
						return;
					}
				} else {
					// Non-date columns use invariant-culture conversion, so "1.5" becomes 1.5
					// regardless of locale.
					resultFeature[resultColumn] = Convert.ChangeType(val, colType, CultureInfo.InvariantCulture);
				}
			}
		}

		/// <summary>
		/// Empty hook that subclasses override to set extra columns from the original row and its
		/// WGS84 scene polygon before the row's edit is committed.
		/// </summary>
		protected virtual void SetAdditionalFieldValues(FeatureTable resultFeatureTable, FeatureRow originalFeature, FeatureRow resultFeature, DMultiPolygon scenePolygonWgs84) {
		}

		/// <summary>
		/// Returns false when no mapping existed for the key.
		/// </summary>
		public bool RemoveResultField(string key) {
			return Fields.Remove(key);
		}

		#region Url Replacement
		private string GetResultFilter(BaseSearchSettings searchSettings, Extent extent) {
			return Replace(ResultFilter, ResultFilterReplaceStringEntries, searchSettings, extent);
		}

		/// <summary>
		/// The base64 part is resolved with its own tag table first. It then replaces the literal
		/// "[Base64EncodedUrlPart]" after all other URL tags are substituted.
		/// </summary>
		private string GetUrl(BaseSearchSettings searchSettings, Extent extent) {
			string encryptedUrlPart = string.Empty;
			if (!string.IsNullOrEmpty(base64EncodedUrlPart)) {
				encryptedUrlPart = Convert.ToBase64String(Encoding.UTF8.GetBytes(Replace(base64EncodedUrlPart, Base64ReplaceStringEntries, searchSettings, extent)));
			}

			// The URL's own scan also registers "Base64EncodedUrlPart" as a tag. If the settings
			// type has no property of that name, Replace leaves the placeholder for this final
			// replacement.
			return Replace(url, UrlReplaceStringEntries, searchSettings, extent).Replace("[Base64EncodedUrlPart]", encryptedUrlPart);
		}

		private string GetWhereClause(BaseSearchSettings searchSettings, Extent extent) {
			return Replace(Whereclause, WhereclauseReplaceStringEntries, searchSettings, extent);
		}

		/// <summary>
		/// Substitutes every tag of the table into the template and returns null for a null or
		/// empty template. Corner tags take extent values, date tags take the timed settings'
		/// dates, and any other tag is read by reflection from a same-named settings property. A
		/// tag with no such property stays in the text.
		/// </summary>
		private string Replace(string s, Dictionary<string, ReplaceStringEntry> replaceStringEntries, BaseSearchSettings searchSettings, Extent extent) {
			if (string.IsNullOrEmpty(s)) {
				return null;
			}

			foreach (var keyValuePair in replaceStringEntries) {
				// Upper-left means minimum longitude and maximum latitude; lower-right means
				// maximum longitude and minimum latitude.
				if (keyValuePair.Key == "ULLon") {
					s = s.Replace(keyValuePair.Value.ReplaceString, extent.Min.X.ToString(CultureInfo.InvariantCulture));
				} else if (keyValuePair.Key == "ULLat") {
					s = s.Replace(keyValuePair.Value.ReplaceString, extent.Max.Y.ToString(CultureInfo.InvariantCulture));
				} else if (keyValuePair.Key == "LRLon") {
					s = s.Replace(keyValuePair.Value.ReplaceString, extent.Max.X.ToString(CultureInfo.InvariantCulture));
				} else if (keyValuePair.Key == "LRLat") {
					s = s.Replace(keyValuePair.Value.ReplaceString, extent.Min.Y.ToString(CultureInfo.InvariantCulture));
				}

				// The two if-chains are separate. The four corner tags also reach the reflection
				// branch below, but their placeholder has already been replaced, so nothing more
				// changes.
				if (keyValuePair.Key == "ULLon_0_360") {
					// Shifts negative longitudes into the 0–360 range, so -10 becomes 350 and 20
					// stays 20.
					s = s.Replace(keyValuePair.Value.ReplaceString, (extent.Min.X + (extent.Min.X < 0 ? 360 : 0)).ToString(CultureInfo.InvariantCulture));
				} else if (keyValuePair.Key == "LRLon_0_360") {
					s = s.Replace(keyValuePair.Value.ReplaceString, (extent.Max.X + (extent.Max.X < 0 ? 360 : 0)).ToString(CultureInfo.InvariantCulture));
				} else if (keyValuePair.Key == "StartDate") {
					if (searchSettings is TimedSearchSettings DateSearch) {
						// With format "DaysSince1900", the date becomes the whole number of days
						// since the UTC start of 1900, for example "10" for ten days after it.
						// Otherwise the tag's format string is passed to DateTime.ToString.
						// Non-timed settings leave the tag untouched.
						s = s.Replace(keyValuePair.Value.ReplaceString, keyValuePair.Value.Format == "DaysSince1900" ? Math.Round((DateSearch.StartDateTime - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays).ToString() : DateSearch.StartDateTime.ToString(keyValuePair.Value.Format));
					}
				} else if (keyValuePair.Key == "EndDate") {
					if (searchSettings is TimedSearchSettings DateSearch) {
						s = s.Replace(keyValuePair.Value.ReplaceString, keyValuePair.Value.Format == "DaysSince1900" ? Math.Round((DateSearch.EndDateTime - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays).ToString() : DateSearch.EndDateTime.ToString(keyValuePair.Value.Format));
					}
				} else {
					PropertyInfo prop = searchSettings.GetType().GetProperty(keyValuePair.Key);
					if (prop != null) {
						object result = prop.GetValue(searchSettings);
						// A null property value removes the placeholder.
						if (result == null) {
							s = s.Replace(keyValuePair.Value.ReplaceString, "");
						} else if (result is double d) {
							s = s.Replace(keyValuePair.Value.ReplaceString, d.ToString(CultureInfo.InvariantCulture));
						} else {
							var translation = SearchTranslations.FirstOrDefault(v => string.Equals(v.Name, keyValuePair.Key));

							if (translation != null) {
								// With a translation defined, only listed values are inserted, and
								// any other value removes the placeholder. Without a translation,
								// the value's ToString() is inserted as is.
								if (translation.Dictionary.TryGetValue(result.ToString(), out var translatedValue)) {
									s = s.Replace(keyValuePair.Value.ReplaceString, translatedValue);
								} else {
									s = s.Replace(keyValuePair.Value.ReplaceString, "");
								}
							} else {
								s = s.Replace(keyValuePair.Value.ReplaceString, result.ToString());
							}
						}
					}
				}
			}

			return s;
		}

		/// <summary>
		/// Describes one placeholder: the exact text to replace, its tag, and an optional format
		/// after '|'.
		/// </summary>
		internal class ReplaceStringEntry {
			public string Tag;

			public string ReplaceString;

			public string Format;

			public ReplaceStringEntry(string replaceString) {
				// Starts from the last '[' so that text such as "[[A]" yields the innermost
				// placeholder "[A]".
				replaceString = replaceString.Substring(replaceString.LastIndexOf('['));
				string tag = replaceString.Replace("[", "").Replace("]", "");
				ReplaceString = "[" + tag + "]";
				// For example, "[EndDate|yyyyMMdd]" gives Tag "EndDate" and Format "yyyyMMdd". A
				// tag with no '|' leaves Format null.
				var formatSplit = tag.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				Tag = formatSplit[0];
				if (formatSplit.Length == 2) {
					Format = formatSplit[1];
				}
			}
		}
		#endregion
	}
}
