/*
 * Holds one column name plus optional overrides for read-only, null-allowed and default value, and
 * reads and writes them as attributes on an XML node. A null flag or a null default means no value
 * was given, so export leaves that attribute out, and import keeps it null when the attribute is
 * absent.
 */
using System.Xml;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// Contains names of column to update and properties to be set.
/// </summary>
public sealed class OverrideColumnProperty : IXmlExportable
{
	public readonly string ColumnName;
	/// <summary>
	/// Null in either flag means no value was given; export then writes no attribute for it.
	/// </summary>
	public readonly bool? SetReadonly;
	public readonly bool? SetAllowNull;
	public readonly string DefaultValue;

	public OverrideColumnProperty(string columnName, bool? setReadonly, bool? setAllowNull, string defaultValue)
	{
		this.ColumnName = columnName;
		this.SetReadonly = setReadonly;
		this.SetAllowNull = setAllowNull;
		this.DefaultValue = defaultValue;
	}

	public static OverrideColumnProperty ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		// ColumnName is read as a required attribute, starting from an empty string.
		string column = string.Empty;
		XmlHelper.importAttribute(importSettings, xmlNode, "ColumnName", ref column, errorLogger);
		bool? setRo = null;
		bool setRoyesno = false;
		// The bool is copied into the nullable only when the call reports the optional attribute
		// as present, so a missing attribute stays null rather than becoming false.
		if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "SetReadonly", ref setRoyesno, errorLogger))
		{
			setRo = setRoyesno;
		}
		bool? setAn = null;
		bool setAnyesno = false;
		if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "SetAllowNull", ref setAnyesno, errorLogger))
		{
			setAn = setAnyesno;
		}

		string defVal = null;
		// The return value is not needed here: defVal starts as null, and null already means no
		// default.
		XmlHelper.importOptionalAttribute(importSettings, xmlNode, "DefaultValue", ref defVal, errorLogger);

		return new OverrideColumnProperty(column, setRo, setAn, defVal);
	}

	public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
	{
		// Attributes go onto the given node through its OwnerDocument, using the same names
		// ImportFromXml reads.
		XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "ColumnName", ColumnName);
		if (SetReadonly != null)
		{
			XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "SetReadonly", SetReadonly.Value);
		}
		if (SetAllowNull != null)
		{
			XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "SetAllowNull", SetAllowNull.Value);
		}
		if (DefaultValue != null)
		{
			XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "DefaultValue", DefaultValue);
		}
	}
}
