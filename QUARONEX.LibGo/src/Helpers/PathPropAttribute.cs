namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Indicates that the value of the property is a path and thus
/// can be automatically checked by the parsing library
/// for existance of the respective file or folder.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class PathPropAttribute(
	PathType pathType = PathType.Any,
	string? fileFilter = null,
	string? restoreKey = null,
	bool fileExistCheck = true,
	bool required = false,
	bool returnIfInvalid = false) : Attribute
{
	public PathType Target { get; } = pathType;
	public string? FileFilter { get; } = fileFilter;
	public string? RestoreKey { get; } = restoreKey;
	/// <summary>
	/// False leaves the existence check off for this property.
	/// </summary>
	public bool FileExistCheck { get; } = fileExistCheck;
	/// <summary>
	/// Marks a path the app needs, also where its option is not marked Required.
	/// </summary>
	public bool Required { get; } = required;
	/// <summary>
	/// True stops the input check at this property when its input is found invalid.
	/// </summary>
	public bool ReturnIfInvalid { get; } = returnIfInvalid;
}
