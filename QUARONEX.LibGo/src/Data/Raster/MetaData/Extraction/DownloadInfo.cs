using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction;

[Serializable]
public class DownloadInfo
{
	/// <summary>
	/// These defaults match the DefaultValue attributes, so default values are left out of the XML.
	/// </summary>
	public DownloadInfo()
	{
		Compressed = false;
		WildcardTokens = new List<string>();
		DownloadAccounts = new List<DownloadAccount>();
		DownloadColumn = "Download";
		NameColumn = "ID";
		ResultUrlColumn = "download";
	}

	[XmlAttribute(AttributeName = "user")] [DefaultValue("")]
	public string Username { get; set; }

	[XmlAttribute(AttributeName = "password")] [DefaultValue("")]
	public string Password { get; set; }

	[XmlAttribute(AttributeName = "compressed")] [DefaultValue(false)]
	public bool Compressed { get; set; }

	/// <summary>
	/// Mehrere Accounts, zwischen den n Threads random gewechselt wird.
	/// </summary>
	[XmlArray(ElementName = "Accounts")]
	[XmlArrayItem(ElementName = "Account")]
	public List<DownloadAccount> DownloadAccounts { get; }

	/// <summary>
	/// Parallele Downloads. Sollte immer 2 sein, außer zwei Accounts und man will wirklich 2 pro Account haben
	/// </summary>
	[XmlAttribute(AttributeName = "connections")]
	public int ParallelConnections { get; set; } = 2;
	
	/// <summary>
	/// Listen-Liste mit Wildcard Tokens (z.B. CMEMS), durch die enumeriert wird, wenn URL mit "*" ersetzt wird.
	/// </summary>
	[XmlArray(ElementName = "Wildcard")]
	[XmlArrayItem(ElementName = "Token")]
	public List<string> WildcardTokens { get; }

	/// <summary>
	/// Leaves the Wildcard element out of the XML when there are no tokens.
	/// </summary>
	public bool ShouldSerializeWildcardTokens()
	{
		return WildcardTokens != null && WildcardTokens.Count > 0;
	}

	[XmlElement(ElementName = "ShortName")]
	public NamesShortener FolderNameShortener { get; set; }
	
	/// <summary>
	/// Welche Spalte enthält die URL zum Downloaden?
	/// </summary>
	[XmlElement] [DefaultValue("Download")]
	public string DownloadColumn { get; set; }
	
	/// <summary>
	/// Welche Spalte enthält den Namen und später den Ergebnispfad?
	/// </summary>
	[XmlElement] [DefaultValue("ID")]
	public string NameColumn { get; set; }

	/// <summary>
	/// Welche Attributspalte wird mit dem Pfad der gedownloadeten Datei gefüllt?
	/// </summary>
	[XmlElement(ElementName = "URL")] [DefaultValue("download")]
	public string ResultUrlColumn { get; set; }
}

[Serializable]
public class DownloadAccount
{
	[XmlAttribute(AttributeName = "user")] [DefaultValue("")]
	public string Username { get; set; }

	[XmlAttribute(AttributeName = "password")] [DefaultValue("")]
	public string Password { get; set; }
	
	[XmlAttribute(AttributeName = "connections")]
	public int ParallelConnections { get; set; }
}
