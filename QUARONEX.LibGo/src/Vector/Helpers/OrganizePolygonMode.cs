namespace QUARONEX.LibGo.Vector.Helpers;

/// <summary>
/// How much polygon rings are checked before being sorted into exterior and interior.
/// </summary>
public enum OrganizePolygonMode
{
///<summary>do nothing</summary>
	Skip,

	///<summary>Assumes correct orientation and ordering</summary>
	AssumeCorrectOrientationAndOrder,

	///<summary>Assumes correct orientation</summary>
	AssumeCorrectOrientation,

	///<summary>Assumes correct orientation and dove-tail 
	///   If exterior or interior rings crosses, this method will not detect it. 
	///   Thus this method may behave worse than AssumeNothing, however way faster.
	///   Except corner cases, ESRI polygons just consists exterior rings
	///   Hence I am curious why other applications have to use the slow method
	///   AssumeNothing
	/// </summary>
	AssumeNoSelfIntersection,
	/// <summary>
	///   Assumes nothing, for extra short method, use DEveryPolygon.OrganizePolygons
	/// </summary>
	AssumeNothing
}
