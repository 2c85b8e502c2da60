/*
 * Maps FeatureFieldType values to CLR types and back. The nine listed kinds map to each other in
 * both directions. Every other enum member maps to object, and object maps back to Other.
 */
namespace QUARONEX.LibGo.Data.Feature
{
	public static class FeatureFieldTypeHelpers
	{
		public static Type GetDataType(this FeatureFieldType fieldType)
		{
			switch (fieldType)
			{
				case FeatureFieldType.Boolean:
					return typeof(bool);
				case FeatureFieldType.DateTime:
					return typeof(DateTime);
				case FeatureFieldType.Double:
					return typeof(double);
				case FeatureFieldType.Float:
					return typeof(float);
				case FeatureFieldType.Integer:
					return typeof(int);
				case FeatureFieldType.ShortInteger:
					return typeof(short);
				case FeatureFieldType.LongInteger:
					return typeof(long);
				case FeatureFieldType.String:
					return typeof(string);
				case FeatureFieldType.Binary:
					return typeof(byte[]);
				// Any other enum member, Other included, gives typeof(object).
				default:
					return typeof(object);
			}
		}

		/// <summary>
		/// Matches exact types only, so nullable types, decimal, byte and any unlisted type give
		/// Other.
		/// </summary>
		public static FeatureFieldType GetFieldType(this Type dataType)
		{
			if (dataType == typeof(bool))
				return FeatureFieldType.Boolean;
			if (dataType == typeof(short))
				return FeatureFieldType.ShortInteger;
			if (dataType == typeof(int))
				return FeatureFieldType.Integer;
			if (dataType == typeof(long))
				return FeatureFieldType.LongInteger;
			if (dataType == typeof(float))
				return FeatureFieldType.Float;
			if (dataType == typeof(double))
				return FeatureFieldType.Double;
			if (dataType == typeof(string))
				return FeatureFieldType.String;
			if (dataType == typeof(DateTime))
				return FeatureFieldType.DateTime;
			if (dataType == typeof(byte[]))
				return FeatureFieldType.Binary;
			return FeatureFieldType.Other;
		}
	}
}
