
namespace QUARONEX.LibGo.Helpers
{
	//Known Issues, needed by unit test:
	//	IsValidPath(@"/\/\/\/\///\//\") = true; this was not fixed, due lack of time and no big importance

	public enum PathPartType : byte
	{
		/// <summary>
		/// root of linux path, drive letter, UNC-path host
		/// </summary>
		Root,

		/// <summary>
		/// Typical folder
		/// </summary>
		Normal,

		/// <summary>
		/// Folder containing superclass path symbols (e.g. '..')
		/// </summary>
		SuperFolderKeyword, // '..'
	}

	/// <summary>
	///   Each entry represents another Path style
	/// </summary>
	public enum PathStyle : byte
	{
		/// <summary>
		/// Both rooted and drive-relative forms count as drive-letter paths.
		/// </summary>
		DriveLetterPath, // example:  C:\foo   or C:foo
		SmbPath, // '\\' network mounts on windows, with host
		LinuxFilePath, //   /home/foo
		/// <summary>
		/// VsiPath and ProtocollPath cover virtual file system prefixes and scheme-based paths.
		/// </summary>
		VsiPath,
		ProtocollPath,
		UnknownAbsolutePath,
		RelativePath,
		InvalidPath
	}

	/// <summary>
	/// FileOpenOrCreate is FileOpen plus FileCreate, and Any adds Directory to that, so test with
	/// HasFlag.
	/// </summary>
	[Flags]
	public enum PathType
	{
		Directory = 1,
		FileOpen = 2,
		FileCreate = 4,
		FileOpenOrCreate = 6,
		Any = 7,
		Input = FileOpen,
		Output = FileCreate,
		// names the correlator apps use
		File = FileOpen,
		OutputFile = FileCreate,
		Folder = Directory,
		Table = FileOpen
	}
}
