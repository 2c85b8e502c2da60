using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// A settings object of type T read from the XML file at Path on first access, or given directly
/// (then Path may be null).
/// </summary>
public class EventualXml<T> : IEventually<T>
	where T : class
{
	private T? value;

	public EventualXml(string path)
	{
		Path = path;
	}

	public EventualXml(string? path, T value)
	{
		Path = path;
		this.value = value;
	}

	public string Path { get; }

	/// <summary>
	/// A value given without a file has no path to check.
	/// </summary>
	public bool CheckPath => Path != null;

	public bool IsLoaded => value != null;

	public T Get() => value ??= XmlHelper.LoadFromFile<T>(Path);

	object IEventually.Get() => Get();

	/// <summary>
	/// Writes the settings into the directory, under the file name of Path or, without one, the name of T.
	/// </summary>
	public void SaveTo(string directory)
	{
		var name = Path != null ? System.IO.Path.GetFileName(Path) : typeof(T).Name + ".xml";
		XmlHelper.SaveAsXML(Get(), System.IO.Path.Combine(directory, name));
	}

	public override string ToString() => Path;
}
