/*
 * Defines the polymorphic search entries of a metadata loading info; XmlInclude lets the
 * serializer choose the concrete type from the XML. Each entry yields raw values through
 * GetRawValue. GetValue applies the optional correction, flattens list results and converts each
 * value to TargetType, or yields only the raw count when CountOnly is set. Composite entries read
 * their sub entries and combine the values element by element or feed them into satellite angle
 * formulas. The reader configures these sub entries before the parent is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using Newtonsoft.Json.Linq;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	#region MetadataSearchEntry

	/// <summary>
	///   Base for  Entries used to read/extract Metadata.
	/// </summary>
	[Serializable]
	[XmlInclude ( typeof ( FixedValueMetadataSearchEntry ) )]
	[XmlInclude ( typeof ( FixedMultiValueMetadataSearchEntry ) )]
	[XmlInclude ( typeof ( XmlTagMetadataSearchEntry ) )]
	[XmlInclude ( typeof ( XmlXPathMetadataSearchEntry ) )]
	[XmlInclude ( typeof ( JsonMetadataSearchEntry ) )]
	[XmlInclude ( typeof ( RasterInfoMetadataSearchEntry ) )]
	[XmlInclude ( typeof ( TextFileMetadataSearchEntry ) )]
	[XmlInclude ( typeof ( MultipleMetadataSearchEntry ) )]
	[XmlInclude ( typeof ( OperationChainSearchEntry ) )]
	[XmlInclude ( typeof ( SatAzFromIncidenceSearchEntry ) )]
	[XmlInclude ( typeof ( SatElFromOffNadirSearchEntry ) )]
	[XmlInclude ( typeof ( SatAzFromOffNadirSignSearchEntry ) )]
	[XmlInclude ( typeof ( RootOfSquareSumSearchEntry ) )]
	public abstract class MetadataSearchEntry
	{
		/// <summary>
		/// Backing field, so the setter can rewind each stream it is given.
		/// </summary>
		private Stream? metadataFile;

		#region Properties

		/// <summary>
		/// Runtime file index; it is serialized only through the FileEntryID string attribute.
		/// </summary>
		[XmlIgnore]
		public int? FileID { get; set; }

		/// <summary>
		/// Runtime context set by MetadataReader before GetValue is called; never serialized.
		/// </summary>
		[XmlIgnore]
		public virtual ManagedRasterLevels? RasterLevels { get; set; }

		[XmlIgnore]
		public ExtractMetaDataConfiguration? Configuration { get; set; }

		[XmlIgnore]
		public virtual Stream? MetadataFile {
			get => metadataFile;
			set {
				metadataFile = value;
				// Rewinding on assignment makes an entry read a shared stream from its start,
				// whatever earlier entries consumed.
				if ( metadataFile != null )
					metadataFile.Position = 0;
			}
		}

		/// <summary>
		/// Conversion target for every yielded value. The reader sets it from the target property's
		/// type, or from the parent's SubEntryType for sub entries.
		/// </summary>
		[XmlIgnore]
		public Type? TargetType { get; set; }

		#endregion
		// ------------------------------------------------

		#region Xml Properties

		[XmlAttribute ( AttributeName = "fileID" )]
		public string? FileEntryID {
			get => FileID?.ToString ();
			set {
				// Parsed with the invariant culture; a missing or unparsable attribute leaves
				// FileID null, so the reader falls back to the parent's ID or to 0.
				if ( int.TryParse ( value, NumberStyles.Any, CultureInfo.InvariantCulture, out int result ) )
					FileID = result;
				else
					FileID = null;
			}
		}

		[XmlAttribute ( AttributeName = "target" )]
		public string? TargetProperty { get; set; }

		public MetadataCorrection? Correction { get; set; }

		public MetadataCondition? Condition { get; set; }
		#endregion
		// ------------------------------------------------

		#region Value Getter

		protected abstract IEnumerable<object> GetRawValue ();

		/// <summary>
		/// A lazy iterator: nothing is read until the caller enumerates the result.
		/// </summary>
		public IEnumerable<object> GetValue () {

			// With CountOnly, the raw values are only counted and that count is the single result,
			// with no correction or conversion; three matches yield 3.
			if ( !CountOnly ) {
				foreach ( object result in GetRawValue () ) {
					object? value = result;
					// The correction works on the raw value, before type conversion.
					if ( Correction != null )
						value = Correction.Apply ( result );

					// Check if it is a list an handle it additional
					if ( value is System.Collections.IList list ) {
						// A list value is flattened, and each element is converted and yielded on
						// its own, so one raw value [1, 2] gives two results.
						foreach ( object subVal in list )
							yield return subVal.ChangeTypeEx ( TargetType );

						continue;
					}

					value = value.ChangeTypeEx ( TargetType );
					yield return value;
				}
			}
			else
				yield return GetRawValue ().Count ();
		}
		#endregion
		// ------------------------------------------------

		#region Xml Handling

		[XmlAttribute ( AttributeName = "countOnly" )]
		public bool CountOnly { get; set; }

		/// <summary>
		/// When set, the reader clears a list target property before appending this entry's values.
		/// </summary>
		[XmlAttribute ( AttributeName = "clearList" )]
		public bool ClearList { get; set; }
		#endregion

		#region ToString Overrides

		/// <summary>
		///   Returns a <see cref="string" /> containing the TargetProperty.
		/// </summary>
		public override string ToString ( ) {
			// Without a target property, the type name from object.ToString is returned.
			return TargetProperty ?? base.ToString () !;
		}

		/// <summary>
		///   If the CountOnly shouldSerialize.
		/// </summary>
		public bool ShouldSerializeCountOnly ( ) => CountOnly;
		#endregion
	}

	#endregion


	[Serializable]
	[XmlType ( TypeName = "FixedValue" )]
	public class FixedValueMetadataSearchEntry : MetadataSearchEntry
	{
		/// <summary>
		/// Yielded unchanged as the single raw value; conversion happens in GetValue.
		/// </summary>
		public object Value { get; set; }

		protected override IEnumerable<object> GetRawValue () {
			yield return Value;
		}
	}

	[Serializable]
	[XmlType ( TypeName = "FixedValues" )]
	public class FixedMultiValueMetadataSearchEntry : MetadataSearchEntry
	{
		/// <summary>
		/// Each stored value is yielded raw, in list order.
		/// </summary>
		public List<object> Values { get; set; } = [];

		protected override IEnumerable<object> GetRawValue () {
			foreach ( object val in Values )
				yield return val;
		}
	}

	#region MultipleComplex

	[Serializable]
	[XmlType ( TypeName = "Multiple" )]
	public class MultipleMetadataSearchEntry : MetadataSearchEntry, IMultipleMetadataSearchEntry
	{
		public MultipleMetadataSearchEntry ( ) {
			MetadataSearchEntries = [];
		}

		#region Properties       

		/// <summary>
		/// Sub entries are converted to strings so their values can be joined.
		/// </summary>
		[XmlIgnore]
		public Type SubEntryType => typeof ( string );

		[XmlArray ( ElementName = "SearchEntries" )]
		[XmlArrayItem ( ElementName = "SearchEntry" )]
		public List<MetadataSearchEntry> MetadataSearchEntries { get; }

		[XmlAttribute ( AttributeName = "token" )]
		public string? Connector { get; set; }
		#endregion

		/// <summary>
		///   Joins the values of the sub entries element by element, separated by the connector.
		/// </summary>
		/// <returns>List of result Entries</returns>
		protected override IEnumerable<object> GetRawValue ( ) {
			// The first sub entry's values are taken as they are, and each later one is joined
			// position by position, cut to the shorter length. With connector "_", [a, b] followed
			// by [x] gives [a_x]. An empty intermediate result makes the next entry's values start
			// over.
			string connector = Connector ?? string.Empty;

			return MetadataSearchEntries.Aggregate ( new List<object> (),
			                                    ( list, entry ) => {
				                                    List<object> result = entry.GetValue ().ToList ();
				                                    if ( list.Count == 0 )
					                                    return result;

				                                    var concatList = new List<object> ( result.Count );
				                                    for ( int i = 0; i < Math.Min ( list.Count, result.Count ); i++ )
					                                    concatList.Add ( list[i]?.ToString () + connector + result[i] );

				                                    return concatList;
			                                    } );
		}
	}
	#endregion


	[Serializable]
	[XmlType ( TypeName = "OperationChain" )]
	public class OperationChainSearchEntry : MetadataSearchEntry, IMultipleMetadataSearchEntry
	{
		public OperationChainSearchEntry ( ) {
			MetadataSearchEntries = [];
		}

		#region Properties
		/// <summary>
		/// Sub entry values become doubles, which the casts in GetRawValue depend on.
		/// </summary>
		[XmlIgnore]
		public Type SubEntryType => typeof ( double );

		[XmlArray ( ElementName = "SearchEntries" )]
		[XmlArrayItem ( ElementName = "SearchEntry" )]
		public List<MetadataSearchEntry> MetadataSearchEntries { get; }

		[XmlAttribute ( AttributeName = "multiply" )]
		public bool Multiply { get; set; }
		#endregion

		protected override IEnumerable<object> GetRawValue () {
			// Combines the sub entries like the Multiple entry, but adds or, with Multiply,
			// multiplies position by position. [1, 2] then [10, 20, 30] gives [11, 22] when
			// adding.
			return MetadataSearchEntries.Aggregate ( new List<object> (),
			                                    ( list, entry ) => {
				                                    List<object> result = entry.GetValue ().ToList ();
				                                    if ( list.Count == 0 )
					                                    return result;

				                                    var concatList = new List<object> ( result.Count );
				                                    for ( int i = 0; i < Math.Min ( list.Count, result.Count ); i++ ) {
					                                    if ( Multiply )
						                                    concatList.Add ( ( double ) list[i] * ( double ) result[i] );
					                                    else
						                                    concatList.Add ( ( double ) list[i] + ( double ) result[i] );
				                                    }

				                                    return concatList;
			                                    } );
		}
	}

	[Serializable]
	[XmlType ( TypeName = "SatAzFromIncidence" )]
	public class SatAzFromIncidenceSearchEntry : MetadataSearchEntry, IMultipleMetadataSearchEntry
	{
		public SatAzFromIncidenceSearchEntry ( ) {
			MetadataSearchEntries = [];
		}

		#region Properties

		[XmlIgnore]
		public Type SubEntryType => typeof ( double );

		[XmlArray ( ElementName = "SearchEntries" )]
		[XmlArrayItem ( ElementName = "SearchEntry" )]
		public List<MetadataSearchEntry> MetadataSearchEntries { get; }
		#endregion

		protected override IEnumerable<object> GetRawValue () {
			// Needs exactly three sub entries and passes the first value of each, in order. Any
			// other count yields nothing, which makes a scalar target fail when it is set.
			if ( MetadataSearchEntries.Count == 3 )
				return
				[
					SatAngleHelpers.SatAzFromIncidence ( ( double ) MetadataSearchEntries[0].GetValue ().First (), ( double ) MetadataSearchEntries[1].GetValue ().First (), ( double ) MetadataSearchEntries[2].GetValue ().First () )
				];
			return [];
		}
	}

	[Serializable]
	[XmlType ( TypeName = "SatElFromOffNadir" )]
	public class SatElFromOffNadirSearchEntry : MetadataSearchEntry, IMultipleMetadataSearchEntry
	{
		public SatElFromOffNadirSearchEntry ( ) {
			MetadataSearchEntries = [];
		}

		#region Properties

		[XmlIgnore]
		public Type SubEntryType => typeof ( double );

		[XmlArray ( ElementName = "SearchEntries" )]
		[XmlArrayItem ( ElementName = "SearchEntry" )]
		public List<MetadataSearchEntry> MetadataSearchEntries { get; }

		#endregion

		protected override IEnumerable<object> GetRawValue () {
			// Needs exactly two sub entries and uses the first value of each; otherwise it yields
			// nothing.
			if ( MetadataSearchEntries.Count == 2 )
				return
				[
					SatAngleHelpers.SatElFromOffNadir ( ( double ) MetadataSearchEntries[0].GetValue ().First (), ( double ) MetadataSearchEntries[1].GetValue ().First () )
				];

			return [];
		}
	}

	[Serializable]
	[XmlType ( TypeName = "SatAzFromOffNadirSign" )]
	public class SatAzFromOffNadirSignSearchEntry : MetadataSearchEntry, IMultipleMetadataSearchEntry
	{
		public SatAzFromOffNadirSignSearchEntry ( ) {
			MetadataSearchEntries = [];
		}

		#region Properties

		[XmlIgnore]
		public Type SubEntryType => typeof ( double );

		[XmlArray ( ElementName = "SearchEntries" )]
		[XmlArrayItem ( ElementName = "SearchEntry" )]
		public List<MetadataSearchEntry> MetadataSearchEntries { get; }
		#endregion

		protected override IEnumerable<object> GetRawValue () {
			// Needs exactly one sub entry and uses its first value; otherwise it yields nothing.
			if ( MetadataSearchEntries.Count == 1 )
				return [SatAngleHelpers.SatAzFromOffNadirSign ( ( double ) MetadataSearchEntries[0].GetValue ().First () )];

			return [];
		}
	}


	[Serializable]
	[XmlType ( TypeName = "RootOfSquareSum" )]
	public class RootOfSquareSumSearchEntry : MetadataSearchEntry, IMultipleMetadataSearchEntry
	{
		public RootOfSquareSumSearchEntry ( ) {
			MetadataSearchEntries = [];
		}

		#region Properties
		[XmlIgnore]
		public Type SubEntryType => typeof ( double );

		[XmlArray ( ElementName = "SearchEntries" )]
		[XmlArrayItem ( ElementName = "SearchEntry" )]
		public List<MetadataSearchEntry> MetadataSearchEntries { get; }
		#endregion

		protected override IEnumerable<object> GetRawValue () {
			// Applies Square to the first value of each sub entry, sums the results and returns
			// the square root of the sum; with no sub entries it yields nothing.
			if ( MetadataSearchEntries.Count > 0 ) {
				double sum = MetadataSearchEntries.Aggregate ( 0.0d,
				                                             ( current, entry ) =>
					                                             current + ( ( double ) entry.GetValue ().First () ).Square () );
				return [Math.Sqrt ( sum )];
			}

			return [];
		}
	}
}
