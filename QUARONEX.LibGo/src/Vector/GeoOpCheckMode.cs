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

	// The names callers of other versions use for the checks above (the forms that clean, check and snap geometries
	// pass them to GeometryCleaner.CleanGeometriesGroups, whose built caller uses ModOrganizePolygons | InputFilter,
	// then InputCheckMissingVertices | ModIncludeSelfIntersection for missing vertices, then ModSnapToFirst).
	/// <summary>No check, the fastest: <see cref="Nothing"/>.</summary>
	Fast = Nothing,
	/// <summary>No check: <see cref="Nothing"/>.</summary>
	FAST_GEOMETRY_OP_CHECK = Nothing,
	/// <summary>No check, the result is used as it comes: <see cref="Nothing"/>.</summary>
	Immediately = Nothing,
	/// <summary>Validation only, no conversion: <see cref="DefaultValidateOnly"/>.</summary>
	FastWithExact = DefaultValidateOnly,
	/// <summary>Validation only, no conversion: <see cref="DefaultValidateOnly"/>.</summary>
	Simple = DefaultValidateOnly,
	/// <summary>The configured default checks: <see cref="Default"/>.</summary>
	Checked = Default,
	/// <summary>The fullest check: <see cref="FullCheck"/>.</summary>
	Full = FullCheck,
	/// <summary>The fullest check: <see cref="FullCheck"/>.</summary>
	Detailed = FullCheck,
	/// <summary>The fullest check: <see cref="FullCheck"/>.</summary>
	HandleAll = FullCheck,
	/// <summary>Validates and filters, which makes the geometry valid: <see cref="ValidateAndFilter"/>.</summary>
	MAKE_GEOMETRY_VALID = ValidateAndFilter,
	/// <summary>Validates and filters, which makes the geometry valid: <see cref="ValidateAndFilter"/>.</summary>
	Repair = ValidateAndFilter,
	/// <summary>Input is filtered as if invalid: <see cref="InputFilter"/>.</summary>
	AssumeInvalid = InputFilter,
	/// <summary>The input pairs are validated and filtered: <see cref="InputFilter"/>.</summary>
	PrepareInputPairs = InputFilter,
	/// <summary>The outputs are validated: <see cref="OutputValidate"/>.</summary>
	PrepareOutputs = OutputValidate,
	/// <summary>The output is validated after the GEOS operation: <see cref="OutputValidate"/>.</summary>
	GeosCheckAfter = OutputValidate,
	/// <summary>The input is validated before the GEOS operation: <see cref="InputValidate"/>.</summary>
	GeosFailOnCollectionTypeMismatch = InputValidate,
	/// <summary><see cref="InputValidate"/>.</summary>
	IsSelfIntersecting = InputValidate,
	/// <summary><see cref="InputValidate"/>.</summary>
	CheckSelfIntersections = InputValidate,
	/// <summary><see cref="ModOrganizePolygons"/>.</summary>
	IntersectionMatrix = ModOrganizePolygons,
	/// <summary><see cref="ModOrganizePolygons"/>.</summary>
	FixRingOrientation = ModOrganizePolygons,
	/// <summary><see cref="ModOrganizePolygons"/>.</summary>
	AdjustDirection = ModOrganizePolygons,
	/// <summary><see cref="InputFilter"/>.</summary>
	ConsecutiveVertexFilter = InputFilter,
	/// <summary><see cref="InputFilter"/>.</summary>
	CheckForAreaZeroIsMax = InputFilter,
	/// <summary><see cref="InputFilter"/>.</summary>
	RejectIfEmptyAreaPathsExist = InputFilter,
	/// <summary><see cref="InputFilter"/>.</summary>
	ConvertInconsistentGeometries = InputFilter,
	/// <summary><see cref="InputFilter"/>.</summary>
	SimplifyInconsistentGeometry = InputFilter,
	/// <summary><see cref="InputFilter"/>.</summary>
	RemoveVerticesBelowThreshold = InputFilter,
	/// <summary><see cref="InputCheckMissingVertices"/>.</summary>
	MissingVertices = InputCheckMissingVertices,
	/// <summary><see cref="InputCheckMissingVertices"/>.</summary>
	NullGeometryLocation = InputCheckMissingVertices,
	/// <summary><see cref="InputCheckMissingVertices"/>.</summary>
	SnapVertexToGeometry = InputCheckMissingVertices,
	/// <summary><see cref="InputCheckMissingVertices"/>.</summary>
	FixMissingPointsInSelfTouches = InputCheckMissingVertices,
	/// <summary><see cref="InputCheckMissingVertices"/>.</summary>
	RejectIfMissingPointsCantBeFixed = InputCheckMissingVertices,
	/// <summary><see cref="InputCheckMissingVertices"/>.</summary>
	ValidityCheck = InputCheckMissingVertices,
	/// <summary><see cref="ModIncludeSelfIntersection"/>.</summary>
	CollapseGeometryAfterSnapping = ModIncludeSelfIntersection,
	/// <summary><see cref="ModIncludeSelfIntersection"/>.</summary>
	FixSinglePointLoops = ModIncludeSelfIntersection,
	/// <summary><see cref="ModIncludeSelfIntersection"/>.</summary>
	ApplyAreaPredicate = ModIncludeSelfIntersection,
	/// <summary><see cref="ModSnapToFirst"/>.</summary>
	IgnoreSnapPriorityForIdenticalTol = ModSnapToFirst,
	/// <summary><see cref="ModSnapToFirst"/>.</summary>
	CreateSnapRingsFirst = ModSnapToFirst,
	/// <summary><see cref="ModSnapToFirst"/>.</summary>
	StrictSnap = ModSnapToFirst,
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
