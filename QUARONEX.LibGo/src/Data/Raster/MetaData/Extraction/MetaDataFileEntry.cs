using System;
using System.Globalization;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    /// <summary>
    /// Serializable generic file entry containing the identifier, a relative file path and search token.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(XmlMetadataFileEntry))]
    [XmlInclude(typeof(GdalMetadataFileEntry))]
    public class MetadataFileEntry
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        [XmlIgnore]
        public int? ID { get; set; }

        /// <summary>
        /// Gets or sets the ID as string.
        /// </summary>
        [XmlAttribute(AttributeName="fileID")]
        public string? FileEntryID
        {
            // The string form exists only for XML; a null ID writes no attribute.
            get => ID?.ToString();
            set
            {
                // Any text that is not an integer leaves the ID null, which later readers treat as
                // file 0.
                if (Int32.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out int t))
                    ID = t;
                else
                    ID = null;
            }
        }

        /// <summary>
        /// Gets or sets the relative path.
        /// </summary>
        public string? RelativePath { get; set; }
    
        /// <summary>
        /// Gets or sets the search token.
        /// </summary>
        public string? SearchToken { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string? ToString()
        {
            // A missing ID is shown as 0, matching how it is used when files are opened.
            return $"{ID ?? 0} ({SearchToken})";
        }
    }

    /// <summary>
    /// Additional namespace information that can be added to a metadata file entry if it is a XML file.
    /// </summary>
    [Serializable]
    [XmlType(TypeName="Namespace")]
    public class NamespaceInfo
    {
        /// <summary>
        /// Gets or sets the prefix.
        /// </summary>
        /// <value>The prefix.</value>
        [XmlAttribute(AttributeName="prefix")]
        public string? Prefix { get; set; }

        /// <summary>
        /// Gets or sets the uri.
        /// </summary>
        /// <value>The uri.</value>
        [XmlAttribute(AttributeName="uri")]
        public string? Uri { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return $"xmlns:{Prefix}=\"{Uri}\"";
        }
    }
}
