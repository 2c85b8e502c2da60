namespace QUARONEX.LibGo.Xml
{
	/// <summary>
	/// Exportable object that may be shared by several nodes: with embedded ids on, it is written
	/// once per document and referenced by id elsewhere.
	/// </summary>
	public interface IXmlExportableResource : IXmlExportable
	{
	}
}
