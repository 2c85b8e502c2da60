/*
 * Marks a column as read-only. It is created from XML by its ColumnName attribute alone, adds
 * nothing beyond ColumnInfo, and passes false for fromSource on import.
 */
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnInfos
{
    public class ReadonlyColumnInfo : ColumnInfo
    {
        public ReadonlyColumnInfo(string column, bool fromSource) : base(column, fromSource)
        {
        }

        public static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string column = null;
            XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);
            return new ReadonlyColumnInfo(column, false);
        }
    }
}
