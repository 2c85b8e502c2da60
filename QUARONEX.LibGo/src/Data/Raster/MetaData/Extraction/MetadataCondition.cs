using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QUARONEX.LibGo.Helpers;
#nullable enable
namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    /// <summary>
    /// Serializable metadata condition that is used to find the correct metadata validation strategy.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(EqualsMetadataCondition))]
    [XmlInclude(typeof(ContainsMetadataCondition))]
    [XmlInclude(typeof(AndMetadataCondition))]
    [XmlInclude(typeof(OrMetadataCondition))]
    public abstract class MetadataCondition
    {
        /// <summary>
        /// Compares the value from a searched entry with a static value.
        /// </summary>
        /// <returns>true if the comparison was successful and false otherwise</returns>
        public abstract bool IsSatisfied();

        /// <summary>
        /// Gets or sets the search entry used to compare with the metadata.
        /// </summary>
        public MetadataSearchEntry? SearchEntry { get; set; }

        /// <summary>
        /// Sets the xml attribute, which describes the value used to compare with the searched entry value
        /// </summary>
        [XmlAttribute(AttributeName = "value")]
        public string? Value { get; set; }

        /// <summary>
        /// Evaluates the basic properties of the metadata condition (for file loading and decompression) used
        /// for checking the satisfaction of a condition.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="rasterLevels">The raster levels.</param>
        /// <param name="fileCollection">The file collection.</param>
        public virtual void SetBasicProperties(
            ExtractMetaDataConfiguration configuration,
            ManagedRasterLevels? rasterLevels,
            MetadataFileCollection fileCollection)
        {
            // A condition without a search entry has nothing to load; compound conditions override
            // this to reach their children.
            if (SearchEntry != null)
            {
                // Conditions always compare text, so the entry is forced to produce strings
                // regardless of its configured type.
                SearchEntry.TargetType = typeof(string);


                // An entry without a file ID reads from file 0.
                int fileID = SearchEntry.FileID ?? 0;

                MetadataReader.SetBasicProperties(configuration, SearchEntry, rasterLevels, fileCollection, fileID);
            }
        }
    }

    /// <summary>
    /// Serializable metadata condition that evaluates two values in the sense of an equality.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Equals")]
    public sealed class EqualsMetadataCondition : MetadataCondition
    {
        /// <summary>
        /// Compares the value from a searched entry with a static value.
        /// </summary>
        /// <returns>Returns true if the given static value is found.</returns>
        public override bool IsSatisfied()
        {
            // Only the first value is compared; GetValue must yield at least one element or First
            // throws.
            var searchedValue = SearchEntry?.GetValue().First()?.ToString();
            // A null searched value equals a null Value, so an absent entry matches a condition
            // with no value attribute.
            return String.Equals(searchedValue, Value, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Serializable metadata condition that evaluates two different values in the sense of a containment.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Contains")]
    public sealed class ContainsMetadataCondition : MetadataCondition
    {
        /// <summary>
        /// Compares the value from a searched entry with a static value.
        /// </summary>
        /// <returns>Returns true if the searched value contains the given static value.</returns>
        public override bool IsSatisfied()
        {
            // Only the first found value is tested, as in the Equals condition.
            var searchedValue = SearchEntry?.GetValue().First()?.ToString();
            
            // A missing searched value never satisfies the condition, whatever Value holds.
            return searchedValue != null && searchedValue.ContainsNoCase(Value);
        }
    }

    /// <summary>
    /// Serializable compound metadata condition created by matching a number of evaluated conditions with each
    /// other using the binary AND logic. I.e. the resulting expression has to be fulfilled by all conditions.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "And")]
    public sealed class AndMetadataCondition : MetadataCondition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AndMetadataCondition"/> class.
        /// </summary>
        public AndMetadataCondition()
        {
        }

        /// <summary>
        /// Compares the value from a searched entry with a static value.
        /// </summary>
        /// <returns>Returns true if all conditions related to the <see cref="Conditions"/> property are true.</returns>
        public override bool IsSatisfied()
        {
            // An empty condition list is satisfied, since All over no elements is true.
            return Conditions.All(c => c.IsSatisfied());
        }

        /// <summary>
        /// Evaluates the basic properties of the metadata condition (for file loading and decompression) used
        /// for checking the satisfaction of a condition.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="rasterLevels">The raster levels.</param>
        /// <param name="fileCollection">The file collection.</param>
        public override void SetBasicProperties(
            ExtractMetaDataConfiguration configuration,
            ManagedRasterLevels? rasterLevels,
            MetadataFileCollection fileCollection)
        {
            // Children are prepared one by one; the compound's own SearchEntry is ignored.
            Conditions.ForEach(c => c.SetBasicProperties(configuration, rasterLevels, fileCollection));
        }

        /// <summary>
        /// Sets all conditions that should be compared using the AND logic.
        /// </summary>
        [XmlElement("Condition")]
        public List<MetadataCondition> Conditions { get; set; } = new List<MetadataCondition>();
    }

    /// <summary>
    /// Serializable compound metadata condition created by combining a number of evaluated conditions with each
    /// other using the binary OR logic. I.e. the resulting expression is true if at least one of the conditions
    /// is true.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Or")]
    public sealed class OrMetadataCondition : MetadataCondition
    {
        /// <summary>
        /// Compares the value from a searched entry with a static value.
        /// </summary>
        /// <returns>Returns true if at least of the conditions related to the <see cref="Conditions"/> property is true.</returns>
        public override bool IsSatisfied()
        {
            // An empty condition list is never satisfied, since Any over no elements is false.
            return Conditions.Any(c => c.IsSatisfied());
        }

        /// <summary>
        /// Evaluates the basic properties of the metadata condition (for file loading and decompression) used
        /// for checking the satisfaction of a condition.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="rasterLevels">The raster levels.</param>
        /// <param name="fileCollection">The file collection.</param>
        public override void SetBasicProperties(
            ExtractMetaDataConfiguration configuration,
            ManagedRasterLevels? rasterLevels,
            MetadataFileCollection fileCollection)
        {
            // Every child is prepared, even those that a short-circuiting Any would never
            // evaluate.
            Conditions.ForEach(c => c.SetBasicProperties(configuration, rasterLevels, fileCollection));
        }

        /// <summary>
        /// Sets all conditions that should be compared using the OR logic.
        /// </summary>
        [XmlElement("Condition")]
        public List<MetadataCondition> Conditions { get; set; } = new List<MetadataCondition>();
    }
}
