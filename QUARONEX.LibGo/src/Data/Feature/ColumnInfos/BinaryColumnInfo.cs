/*
 * Marks a column with a column-info subtype that adds nothing to the base class. Its static import
 * reads only the ColumnName attribute and builds an instance with fromSource false.
 */
using QUARONEX.LibGo.Xml;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature.ColumnInfos
{
    public class BinaryColumnInfo : ColumnInfo
    {
        public BinaryColumnInfo(string column, bool fromSource) : base(column, fromSource)
        {
        }

        public new static ColumnInfo ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string column = null;

            XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);

            return new BinaryColumnInfo(column, false);
        }
    }
}
