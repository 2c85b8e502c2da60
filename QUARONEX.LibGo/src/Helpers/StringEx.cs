namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Base of the script classes (GeometryEx, FeatureExpression); the field calculator offers its
    /// public static methods as code fragments.
    /// </summary>
    public class StringEx
    {
        /// <summary>
        /// Whether a field value is missing: null, DBNull or an empty string. The compiled field expressions call it
        /// on each raw value before converting it.
        /// </summary>
        public static bool IsNullOrEmpty(object value)
        {
            return value == null || value is System.DBNull || (value is string text && text.Length == 0);
        }
    }
}
