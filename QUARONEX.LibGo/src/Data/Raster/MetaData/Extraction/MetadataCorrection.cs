using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    /// <summary>
    /// Metadata correction base class for serializing/deserializing
    /// these extraction steps in XML documents.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(LinearTransformationCorrection))]
    [XmlInclude(typeof(PowerFunctionCorrection))]
    [XmlInclude(typeof(GeoTransformationCorrection))]
    [XmlInclude(typeof(SatelliteNameCorrection))]
    [XmlInclude(typeof(ProcessingLevelCorrection))]
    [XmlInclude(typeof(AutoDetectSpatialReferenceCorrection))]
    [XmlInclude(typeof(RemoveMillisecondsCorrection))]
    [XmlInclude(typeof(GridReferenceToOrbitCorrection))]
    [XmlInclude(typeof(GenericSubstringCorrection))]
    [XmlInclude(typeof(SplitStringCorrection))]
    [XmlInclude(typeof(SplitArryCorrection))]
    [XmlInclude(typeof(ToAbsoluteCorrection))]
    public abstract class MetadataCorrection
    {
        /// <summary>
        /// Applies the correction to a given raw value.
        /// </summary>
        /// <param name="rawValue">The raw value.</param>
        /// <returns>Processed metadata value.</returns>
        public abstract object Apply(object rawValue);
    }

    /// <summary>
    /// Metadata correction according the function a*x+b.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "LinearTransformation")]
    public sealed class LinearTransformationCorrection : MetadataCorrection
    {
        /// <summary>
        /// Gets or sets the multiplicative factor.
        /// </summary>
        /// <value>The factor.</value>
        [XmlAttribute(AttributeName = "factor")]
        public double Factor { get; set; } = 1;

        /// <summary>
        /// Gets or sets the additive offset.
        /// </summary>
        /// <value>The offset.</value>
        [XmlAttribute(AttributeName = "offset")]
        public double Offset { get; set; }

        /// <inheritdoc />
        public override object? Apply(object rawValue)
        {
            // A null value passes through untouched instead of becoming the offset.
            if (rawValue == null)
                return null;

            // Invariant culture keeps "1.5" parsed as one and a half whatever the machine locale;
            // non-numeric strings throw.
            var value = Convert.ToDouble(rawValue, CultureInfo.InvariantCulture);
            // For example factor 0.1 and offset -40 turn 500 into 10.
            return Factor * value + Offset;
        }
    }

    /// <summary>
    /// Metadata correction according the function a*x^b.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "PowerFunction")]
    public sealed class PowerFunctionCorrection : MetadataCorrection
    {
        /// <summary>
        /// Gets or sets the factor.
        /// </summary>
        /// <value>The factor.</value>
        [XmlAttribute(AttributeName = "factor")]
        public double Factor { get; set; } = 1;

        /// <summary>
        /// Gets or sets the exponent.
        /// </summary>
        /// <value>The exponent.</value>
        [XmlAttribute(AttributeName = "exponent")]
        public double Exponent { get; set; } = 1;

        /// <inheritdoc />
        public override object? Apply(object rawValue)
        {
            // A null value passes through untouched instead of failing in the conversion.
            if (rawValue == null)
                return null;

            var value = Convert.ToDouble(rawValue, CultureInfo.InvariantCulture);
            // For example factor 2 and exponent 0.5 turn 16 into 8; a negative base with a
            // fractional exponent gives NaN.
            return Factor*Math.Pow(value, Exponent);
        }
    }


    /// <summary>
    /// Metadata correction to transform a geometry to a given target EPSG spatial reference.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "GeoTransformation")]
    public sealed class GeoTransformationCorrection : MetadataCorrection
    {
        /// <summary>
        /// Gets or sets the target EPSG.
        /// </summary>
        /// <value>The target EPSG.</value>
        [XmlAttribute(AttributeName = "epsg")]
        public int TargetEPSG { get; set; } = SpatRefHelpers.GcsWgs84.GetEPSG();

        /// <inheritdoc />
        public override object Apply(object rawValue)
        {
            // The spatial reference is created on every call from the configured EPSG code.
            var sref = SpatRefHelpers.CreateFromEpsg(TargetEPSG, true);
            // The raw value must be a DGeometry; anything else throws an invalid cast.
            return ((DGeometry) rawValue).Reproject(sref);
        }
    }

    /// <summary>
    /// Metadata correction change tokens that are representing search tokens and the correspnoding replacement token.
    /// </summary>
    [Serializable]
    [XmlType(TypeName="ReplaceInfo")]
    public sealed class ReplacementInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReplacementInfo"/> class for XML serialization.
        /// </summary>
        public ReplacementInfo()
        {
            // Empty tokens are set so the XML serializer can create an instance with non-null
            // tokens.
            SearchToken = String.Empty;
            ReplaceToken = String.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplacementInfo"/> class.
        /// </summary>
        /// <param name="searchToken">The search token.</param>
        /// <param name="replaceToken">The replace token.</param>
        public ReplacementInfo(string searchToken, string replaceToken)
        {
            SearchToken = searchToken;
            ReplaceToken = replaceToken;
        }

        /// <summary>
        /// Gets or sets the search token.
        /// </summary>
        /// <value>The search token.</value>
        [XmlAttribute(AttributeName="search")]
        public string SearchToken { get; set; }

        /// <summary>
        /// Gets or sets the replace token.
        /// </summary>
        /// <value>The replace token.</value>
        [XmlAttribute(AttributeName="replace")]
        public string ReplaceToken { get; set; }
    }

    /// <summary>
    /// Metadata correction that replaces a given list of toker by a predefined name. With the replace the lower case
    ///  token is optional.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "NameChange")]
    public class SatelliteNameCorrection : MetadataCorrection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SatelliteNameCorrection"/> class for XML serialization.
        /// </summary>
        public SatelliteNameCorrection()
        {
            // The list is created here because the property has no setter; the serializer fills it
            // in place.
            ToLower = false;
            Replacements = new List<ReplacementInfo>();
        }

        /// <summary>
        /// Gets the replacements.
        /// </summary>
        /// <value>The replacements.</value>
        [XmlElement(ElementName="Replace")]
        public List<ReplacementInfo> Replacements { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the first letter of the result should be written in lower case.
        /// </summary>
        /// <value><c>true</c> if the starting letters is lower case; <c>false</c> otherwise.</value>
        [XmlAttribute(AttributeName="toLower")]
        public bool ToLower { get; set; }

        /// <inheritdoc />
        public override object Apply(object rawValue)
        {
            // The raw value must be a string; a null value throws when lower-casing or searching.
            var retVal = (string)rawValue;
            if (ToLower)
            {
                // transform the metadata file to lower case first
                retVal = string.Concat(retVal.Take(1).Concat(retVal.Skip(1).Select(Char.ToLowerInvariant)));
            }

            // look if a certain token is found that should be replaced
            foreach (var rep in Replacements)
            {
                // Only the first listed token found is replaced, so list order decides which
                // replacement wins; the search is case-sensitive and runs after lower-casing.
                if (retVal.Contains(rep.SearchToken))
                {
                    retVal = retVal.Replace(rep.SearchToken, rep.ReplaceToken);
                    break;
                }
            }

            return retVal;
        }
    }

    /// <summary>
    /// Metadata correction to fix the level string of a value.
    /// </summary>
    [Serializable]
    [XmlType(TypeName="FixLevel")]
    public sealed class ProcessingLevelCorrection : MetadataCorrection
    {
        /// <inheritdoc />
        public override object Apply(object rawValue)
        {
            // Lower-casing first lets "Level" and "LEVEL" both be removed by the next step.
            var strOne = ((string) rawValue).ToLower();
            strOne = strOne.Replace("level", String.Empty);
            // For example "Level-1C" becomes "-1c" here and "1c" after dropping non-alphanumerics.
            strOne = new string(strOne.ToCharArray().Where(Char.IsLetterOrDigit).ToArray()); // we are only interested in letters and digits.
            // A leading "l" is added only when missing, so "1c" becomes "l1c" and "l1c" stays.
            if (!strOne.StartsWith('l'))
                strOne = "l" + strOne;
            return strOne;
        }
    }

    /// <summary>
    /// Contains information about the EPSG ID and the tokens that have appear in its name.
    /// </summary>
    public sealed class AutoDetectEPSGInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoDetectEPSGInfo"/> class for XML serialization.
        /// </summary>
        public AutoDetectEPSGInfo()
        {
            // The list is created here because the property has no setter.
            Tokens = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoDetectEPSGInfo"/> class.
        /// </summary>
        /// <param name="epsg">The epsg.</param>
        /// <param name="tokens">The tokens.</param>
        public AutoDetectEPSGInfo(int epsg, params string[] tokens)
            : this()
        {
            Tokens.AddRange(tokens);
            EPSG = epsg;
        }

        public List<string> Tokens { get; }

        public int EPSG { get; }
    }
    
    /// <summary>
    /// Metadata correction to detect well-known projection by using string token search.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "AutoEPSG")]
    public sealed class AutoDetectSpatialReferenceCorrection : MetadataCorrection
    {
        /// <summary>
        /// Infos that can be used to detect an EPSG by comparing the tokens with a given spatial reference name.
        /// </summary>
        private static readonly List<AutoDetectEPSGInfo> autoDetectInfos = new List<AutoDetectEPSGInfo>
        {
            // ETRS89 Europe
            new AutoDetectEPSGInfo(3035, // ETRS89 / ETRS-LAEA
                                   "ETRS", "LAEA"
                                   )

            // no other detectable projections found yet.
        };

        /// <inheritdoc />
        public override object Apply(object rawValue)
        {
            // The raw value must be a WKT string.
            var wkt = (string) rawValue;
            var sref = SpatRefHelpers.CreateFromWkt(wkt, true);

            // Zero means the reference could not be created or carries no EPSG code.
            var retVal = sref?.GetEPSG() ?? 0;
            if (retVal == 0)
            {
                // Without a parsed reference, the raw WKT text itself is searched for tokens.
                var name = sref?.Name ?? wkt;
                // Zero is returned when no token set matches as well.
                retVal = CheckName(name);
            }

            return retVal;
        }

        /// <summary>
        /// Check the given projection name.
        /// </summary>
        /// <param name="projectionName">Name of the spatial reference.</param>
        /// <returns>EPSG ID if the given name matches a well-known token array; 0 otherwise</returns>
        private static int CheckName(String projectionName)
        {
            foreach (var autoDetect in autoDetectInfos)
            {
                var allFound = true;
                foreach (var token in autoDetect.Tokens)
                {
                    // Every token of an entry must occur, case-insensitively, for that entry to
                    // match.
                    allFound &= (projectionName.IndexOf(token, StringComparison.InvariantCultureIgnoreCase) >= 0);
                }

                // The first matching entry in list order wins.
                if (allFound)
                    return autoDetect.EPSG;
            }

            return 0;
        }
    }

    /// <summary>
    /// Parses a date time string and removes all milliseconds within the timestamp string.
    /// </summary>
    [Serializable]
    [XmlType(TypeName="RemoveMilliseconds")]
    public sealed class RemoveMillisecondsCorrection : MetadataCorrection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveMillisecondsCorrection"/> class for XML serialization.
        /// </summary>
        public RemoveMillisecondsCorrection()
        {
            // Default separators split "12:30:45.123" into hour, minute, second and milliseconds.
            Separator = ":.";
        }

        /// <summary>
        /// Gets or sets a string that describes the date/time format used for the original time.
        /// </summary>
        /// <value>The date time format.</value>
        [XmlAttribute(AttributeName="format")]
        public string? DateTimeFormat { get; set; }

        /// <summary>
        /// Gets or sets the separator that is used as split character for removing the milliseconds.
        /// </summary>
        /// <value>The separator.</value>
        [XmlAttribute(AttributeName = "separators")]
        public string Separator { get; set; }

        /// <summary>
        /// Gets or sets the the name of the time zone to which the timestamp should be transformed to or null if no change has to be done.
        /// </summary>
        [XmlAttribute(AttributeName = "timezone")]
        public string? TimeZone { get; set; }

        /// <inheritdoc />
        public override object? Apply(object rawValue)
        {
            if (rawValue is string str && !string.IsNullOrWhiteSpace(DateTimeFormat))
            {
                // Only the leading part of the string with the length of the format is parsed, so
                // a format of "yyyy-MM-ddTHH:mm:ss" ignores trailing fractions; a shorter input
                // throws.
                rawValue = DateTime.ParseExact(str.Substring(0, DateTimeFormat.Length),
                                               DateTimeFormat, CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrWhiteSpace(TimeZone))
            {
                // A string that was not parsed above is converted to a DateTime before the zone
                // conversion.
                if (rawValue is string)
                {
                    rawValue = rawValue.ChangeTypeEx(typeof(DateTime));
                }

                // The timestamp is treated as local to the named zone and converted to UTC; an
                // unknown zone id throws.
                rawValue = TimeZoneInfo.ConvertTimeToUtc((DateTime) rawValue!,
                                                         TimeZoneInfo.FindSystemTimeZoneById(TimeZone));
            }

            if (rawValue is DateTime time) // nothing else to do since milliseconds for DateTime are already rounded
            {
                // Rebuilding from components drops the fractional second while keeping the kind.
                return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Kind);
            }

            // Only strings reach this point; a null or other type throws.
            var strOne = (string) rawValue!;
            var strList = new List<string>();
            strList.AddRange(strOne.Split(Separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
            // Only hour, minute and second are kept, so "12:30:45.123" becomes "12:30:45".
            if (strList.Count > 3)
                strList = strList.Take(3).ToList();

            return string.Join(":", strList);
        }
    }

    /// <summary>
    /// Converts a grid reference into an orbit ID by the following formula<br />
    /// orbitID = int(gridReference / 10000)
    /// </summary>
    [XmlType(TypeName="ReadGridReference")]
    public sealed class GridReferenceToOrbitCorrection : MetadataCorrection
    {
        /// <summary>
        /// Gets or sets a value of <see cref="OrbitInfoType"/> enumeration describing the corrected value.
        /// </summary>
        /// <value>a value of <see cref="OrbitInfoType"/>.</value>
        [XmlAttribute(AttributeName = "targetInfo")]
        public OrbitInfoType TargetInfo { get; set; }

        /// <inheritdoc />
        public override object Apply(object rawValue)
        {
            // Non-digits are removed first, so for example "P123 R045" becomes "123045".
            var strOne = new string(((string) rawValue).ToCharArray().Where(Char.IsDigit).ToArray());
            switch (TargetInfo)
            {
                case OrbitInfoType.PathID:
                    // The path is the first three digits, "123"; fewer than three digits throw.
                    return strOne.Substring(0, 3);
                case OrbitInfoType.RowID:
                    // The row is everything after the first three digits, "045".
                    return strOne.Substring(3);
                default:
                    return strOne;
            }
        }
    }
    
    /// <summary>
    /// Metadata correction to get a substring of a given metadata value.
    /// </summary>
    [XmlType(TypeName="Substring")]
    public sealed class GenericSubstringCorrection : MetadataCorrection
    {
        /// <summary>
        /// Gets or sets the absolute (!) starting position.
        /// </summary>
        /// <value>The start position.</value>
        [XmlAttribute(AttributeName = "start")]
        public int StartPos { get; set; }

        /// <summary>
        /// Gets or sets the maximum length.
        /// </summary>
        /// <value>The length.</value>
        [XmlAttribute(AttributeName = "take")]
        public int Length { get; set; }

        /// <summary>
        /// Gets or sets the end token where the rest of the string should not be copied.
        /// </summary>
        /// <value>The first occurring token where the string is cut.</value>
        [XmlAttribute(AttributeName = "endWith")]
        public string? EndToken { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the last occurrence of the <see cref="EndToken"/> should be used.
        /// </summary>
        /// <value>The last occurrence of the token is used if this property is set to true, the first one otherwise.</value>
        [XmlAttribute(AttributeName = "endWithLast")]
        public bool EndTokenLast { get; set; }

        /// <summary>
        /// Gets or sets a static token after which the rest of the string is copied.
        /// </summary>
        /// <value>The first occurring token where the cutting starts.</value>
        [XmlAttribute(AttributeName = "startWith")]
        public string? StartToken { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the last occurrence of the <see cref="StartToken"/> should be used.
        /// </summary>
        /// <value>The last occurrence of the token is used if this property is set to true, the first one otherwise.</value>
        [XmlAttribute(AttributeName = "startWithLast")]
        public bool StartTokenLast { get; set; }


        /// <inheritdoc />
        public override object Apply(object rawValue)
        {
            // A non-string raw value throws an invalid cast.
            var str = (string) rawValue; // this correction can only be applied to string types.

            // A negative start is clamped to zero.
            var specificStartPos = Math.Max(0, StartPos);
            if (!string.IsNullOrEmpty(StartToken))
            {
                var tokenStart = (StartTokenLast) ?
                    str.LastIndexOf(StartToken, StringComparison.InvariantCultureIgnoreCase) :
                    str.IndexOf(StartToken, StringComparison.InvariantCultureIgnoreCase);

                // A token that is not found adds nothing; otherwise the start is just after the
                // token, so the token is not part of the result.
                if (tokenStart >= 0)
                    specificStartPos += tokenStart + StartToken.Length;
            }

            // A start beyond the string length throws.
            str = str.Substring(specificStartPos);

            // A length of zero or less keeps the rest of the string.
            if (Length > 0)
                str = str.Substring(0, Math.Min(str.Length, Length));

            if (!string.IsNullOrEmpty(EndToken))
            {
                var tokenEnd = (EndTokenLast) ?
                    str.LastIndexOf(EndToken, StringComparison.InvariantCultureIgnoreCase) :
                    str.IndexOf(EndToken, StringComparison.InvariantCultureIgnoreCase);

                // A token at position zero is ignored, so the result is never cut to an empty
                // string.
                if (tokenEnd > 0)
                    str = str.Substring(0, tokenEnd);
            }

            return str;
        }
    }

    /// <summary>
    /// Splits a metadata string into pieces using a certain split token.<br />
    /// This class only offers the possibility to return the spilt pieces as a basestring.
    /// </summary>
    [XmlType(TypeName="Splitstring")]
    public sealed class SplitStringCorrection : MetadataCorrection
    {
        /// <inheritdoc />
        public override object Apply(object rawValue)
        {
            // Empty pieces are kept so piece indices stay aligned with the separators.
            var splitted = ((string) rawValue).Split(Splitter.ToCharArray(), StringSplitOptions.None);
            // The pieces fill the placeholders of the base string; a placeholder index past the
            // last piece throws.
            return string.Format(BaseString, splitted);
        }

        /// <summary>
        /// Gets or sets the splitting char list.
        /// </summary>
        /// <value>The splitting char list.</value>
        [XmlAttribute(AttributeName="splitter")]
        public string Splitter { get; set; }

        /// <summary>
        /// Gets or sets the base string.
        /// </summary>
        /// <value>The base string.</value>
        [XmlAttribute(AttributeName="string")]
        public string BaseString { get; set; } = "{0}";
    }

    /// <summary>
    /// Splits a metadata string into pieces using a certain split token.<br />
    /// In contrast to the <see cref="SplitStringCorrection"/> with this class metadata correction, the split
    /// correction is returned as a string array, whose elements can be searched in the sense of indices,
    /// using the <see cref="MetadataSearchEntry.FixedStringIndex"/>.
    /// </summary>
    [XmlType(TypeName = "Splitarray")]
    public sealed class SplitArryCorrection : MetadataCorrection
    {
        /// <inheritdoc />
        public override object Apply(object rawValue)
        {
            // Empty pieces are kept so indices used by FixedStringIndex match the separator
            // positions.
            return ((string) rawValue).Split(Splitter.ToCharArray(), StringSplitOptions.None);
        }

        /// <summary>
        /// Gets or sets the splitting char list.
        /// </summary>
        /// <value>The splitting char list.</value>
        [XmlAttribute(AttributeName="splitter")]
        public string Splitter { get; set; } = ",;";
    }

    /// <summary>
    /// Absolute value of a metadata element.
    /// </summary>
    [XmlType(TypeName="Absolute")]
    public sealed class ToAbsoluteCorrection : MetadataCorrection
    {
        /// <inheritdoc />
        public override object? Apply(object rawValue)
        {
            if (rawValue == null)
                return null;

            // Invariant culture keeps decimal points parsed the same on every locale.
            var value = Convert.ToDouble(rawValue, CultureInfo.InvariantCulture);
            return Math.Abs(value);
        }
    }
}
