/*
 * Contracts for writing an object into an XML node and for giving a pack size that accounts for
 * already packed files.
 */
namespace QUARONEX.LibGo.Xml
{
	public interface IXmlExportable
	{
		void ExportToXml(ExportImportSettings exportSettings, System.Xml.XmlNode xmlNode);
	}

	public interface IXmlExportablePackSize : IXmlExportable
	{
		long GetPackSize(Collections.UniqueList<string> packedFiles);
	}
}
