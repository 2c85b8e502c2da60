using System;

namespace QUARONEX.LibGo.Vector;

/// <summary>
/// Composite values include their parts, so test with HasFlag, not equality.
/// </summary>
[Flags]
public enum GeoOpCheckMode
{
	/// <summary>
	///   There is no error check
	/// </summary>
	Nothing = 0, // No check

	// Does not trigger adjustments nor filtering
	Default = 1,
	/// <summary>
	/// The Default values are single bits that do not overlap the Input and Output bits.
	/// </summary>
	DefaultValidateOnly = 2,
	DefaultValidateOutputOnly = 4,
	/// <summary>
	/// The name callers of another version use for <see cref="Default"/>: the configured default checks, which
	/// validate and also convert (filter) the input.
	/// </summary>
	DefaultValidateAndConvert = Default,
	/// <summary>
	/// The geometries are only used for their boundary lines (UnionPolygonHelpers); no check of this version
	/// depends on it, so it adds none.
	/// </summary>
	LinesOnly = 16,

	/// <summary>
	///   Validates the input geometry
	/// </summary>
	InputValidate = 32,
	/// <summary>
	/// This bit takes part in no combination below.
	/// </summary>
	ModOrganizePolygons = 64, // not used. design artifact
	/// <summary>
	/// InputFilter always includes InputValidate, and InputCheckMissingVertices includes both.
	/// </summary>
	InputFilter = InputValidate | 128,
	InputCheckMissingVertices = InputFilter | 256, // Vertex

	/// <summary>
	///   Includes path points e.g. polyline points into the intersection test (or any other computation)
	///   This is useful for simplified areas like simplified parcels
	///   Conversely, it prevents the problem that not snapped lines, intersecting some area, are detected to not intersects
	///   (For example in DinPlanFeld rel. 4.1.3.11)  However, the problem of not having its own points in the area geometry,
	///   still occurs
	/// </summary>
	ModIncludePathPoints = 512,

	/// <summary>
	///   This option never causes an removing of vertices from the output polygon, as this would cause alterations <see cref="MissingVertex" />
	///   Nonetheless, the missing vertices can be added in a second run <see cref="AddMissingVertices" />
	///   Furthermore, if a <see cref="MissingVertex" /> is detected, the run aborts and throws
	///   <see cref="GeometryProblemException" />, hence alterations may be retrieved by the error catcher for many expected
	///   geometries
	///   By testing the use the input filter e.g. self-intersection, as well as
	///   convert polygons to output with proper orientation and order
	/// </summary>
	ModSnapToFirst = 1024,
	/// <summary>
	/// Adds self-intersection to the missing-vertex checks, as used by
	/// CheckMissingVerticesIncludingSelf.
	/// </summary>
	ModIncludeSelfIntersection = 2048,

	/// <summary>
	///   Validates the output geometry.
	/// </summary>
	OutputValidate = 4096,
	/// <summary>
	/// Marks input as already cleaned, so repeat filtering can be skipped.
	/// </summary>
	InputWasCleaned = 8192,

	/// <summary>
	/// Validate is 32 plus 4096, which is 4128.
	/// </summary>
	Validate = InputValidate | OutputValidate,
	ValidateAndFilter = Validate | InputFilter,
	/// <summary>
	/// Includes input and output validation, filtering and the missing-vertex check.
	/// </summary>
	CheckMissingVertices = ValidateAndFilter | InputCheckMissingVertices,

	/// <summary>
	/// The broadest combined check of those defined.
	/// </summary>
	CheckMissingVerticesIncludingSelf =
		CheckMissingVertices | ModIncludeSelfIntersection,
	/// <summary>
	/// The name callers of another version use for the fullest check, <see cref="CheckMissingVerticesIncludingSelf"/>.
	/// </summary>
	FullCheck = CheckMissingVerticesIncludingSelf,
	/// <summary>
	/// The name callers of another version use for the fullest check where invalid geometry must not pass; the checks
	/// of this version make the geometry valid (GetValid) rather than throw, so it is <see cref="FullCheck"/>.
	/// </summary>
	FullCheckExceptionOnInvalid = FullCheck,
}

/// <summary>
/// Subset for operator calls; values match GeoOpCheckMode so a cast between them keeps their
/// meaning.
/// </summary>
[Flags]
public enum GeoOpCheckModeBase
{
	/// <summary>
	///   There is no error check
	/// </summary>
	Nothing = 0, // No check
	/// <summary>
	/// The SQL Server operator's name for Nothing.
	/// </summary>
	Disabled = Nothing,

	/// <summary>
	///   Validates the input geometry
	/// </summary>
	InputValidate = GeoOpCheckMode.InputValidate, // Validates the geometry object

	/// <summary>
	///   Validates the output geometry.
	/// </summary>
	OutputValidate = GeoOpCheckMode.OutputValidate, // checks the geometry object

	/// <summary>
	/// SQL Server operator only (bits GeoOpCheckMode leaves free): makes each geometry valid
	/// (MakeValid) as it is handed to SQL Server.
	/// </summary>
	MSSQL_ValidateOutputs = 16384,
	/// <summary>
	/// SQL Server operator only: makes each SQL Server result valid and checks its winding order.
	/// </summary>
	ForceValidator = 32768
}
