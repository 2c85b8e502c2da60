using System.Data;

namespace QUARONEX.LibGo.Helpers;

public static class DataColumnExtensions
{
	/// <summary>
	/// The column's data type, as Nullable&lt;T&gt; when it is a value type and the column allows
	/// DBNull.
	/// </summary>
	public static Type GetNullableType(this DataColumn column)
	{
		var type = column.DataType;
		if (column.AllowDBNull && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
			return typeof(Nullable<>).MakeGenericType(type);
		return type;
	}
}
