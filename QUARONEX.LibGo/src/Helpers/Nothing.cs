namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// The result type of work that returns nothing, for generic runners that need one
/// (e.g. Run&lt;Nothing&gt;(...) returning <see cref="Value"/>).
/// </summary>
public readonly struct Nothing
{
	public static readonly Nothing Value = default;
}
