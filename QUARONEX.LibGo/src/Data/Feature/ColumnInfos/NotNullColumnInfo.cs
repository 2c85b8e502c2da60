/*
 * Describes a column that must hold a value. It is imported from XML by its ColumnName attribute
 * alone and reports a not-null check through HasNotNullCheck.
 */
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnInfos
{
    public class NotNullColumnInfo : ColumnInfo
    {
		public NotNullColumnInfo(string column, bool fromSource) : base(column, fromSource)
		{
		}

        public static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string column = null;
            XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);
            // An instance built from XML always gets false for fromSource.
            return new NotNullColumnInfo(column, false);
        }

        public override bool HasNotNullCheck=> true;
    }
}
