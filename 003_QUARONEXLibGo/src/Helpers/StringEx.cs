namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Base of the script classes (GeometryEx, FeatureExpression); the field calculator offers its
    /// public static methods as code fragments.
    /// </summary>
    public class StringEx
    {
    }
}
