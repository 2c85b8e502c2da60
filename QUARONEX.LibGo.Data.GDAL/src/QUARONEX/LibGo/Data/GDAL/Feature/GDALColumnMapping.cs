/*
 * Passes the column and field index to the base mapping and adds the OGR field's name, type,
 * subtype and domain name. All of these are fixed at construction and read through public fields.
 */
using System.Data;
using QUARONEX.LibGo.Data.Feature;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
	public class GDALColumnMapping : ExternalColumnMapping
	{
		public readonly string FieldName;
		public readonly OGRFieldType FieldType;
		public readonly OGRFieldSubType FieldSubType;
		public readonly string DomainName;

		public GDALColumnMapping(DataColumn column, int fieldIndex, string fieldName,
			OGRFieldType fieldType, OGRFieldSubType fieldSubType, string domainName) : base(column, fieldIndex)
		{
			FieldName = fieldName;
			FieldType = fieldType;
			FieldSubType = fieldSubType;
			DomainName = domainName;
		}
	}
}
