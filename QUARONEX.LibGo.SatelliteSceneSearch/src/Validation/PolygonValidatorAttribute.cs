/*
 * Validation attribute that accepts a value only if its string form parses as WKT into a WGS84
 * multipolygon for which GetValid returns non-null. Any exception while parsing is logged at debug
 * level and ends in the same error result.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using System.ComponentModel.DataAnnotations;
using QUARONEX.LibGo.Helpers;


namespace QUARONEX.LibGo.SatelliteSceneSearch.Validation
{
    /// <summary>
    /// A polygon validator, that does some checks about the structure of a valid polygon (e.g. code points and aleady enclosed) 
    /// </summary>
    public class PolygonValidatorAttribute : ValidationAttribute
    {
        public string GetErrorMessage() => $"The searchPoly string has to be a valid WKT Polygon or Multipolygon: https://en.wikipedia.org/wiki/Well-known_text_representation_of_geometry";

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                // A null value makes ToString throw, which the catch below turns into a failed
                // validation.
                if (GeometryConverter.WktConverter.FromSource(value.ToString(), SpatRefHelpers.GcsWgs84,
                    SpatRefHelpers.GcsWgs84, GeometryType.MultiPolygon, null) is DMultiPolygon multipolygon && multipolygon.GetValid() != null)
                    return ValidationResult.Success;

            }
            catch (Exception ex)
            {
                GlobalLog.LogDebug(ex, $"Error while validation WKT search polygon: {value}");
            }
            // Reached both when parsing throws and when the result is not a valid multipolygon.
            return new ValidationResult(GetErrorMessage());
        }
    }
}
