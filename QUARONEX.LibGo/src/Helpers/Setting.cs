namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// An optional override: a setting made with a value is set, even when that value is the type's
/// default (false, 0, null); a setting made without one leaves the decision to the receiver,
/// which then detects or keeps its own value. <c>default</c> and <c>new()</c> are not set.
/// </summary>
public readonly struct Setting<T>
{
	public Setting(T value)
	{
		Value = value;
		IsSet = true;
	}

	public bool IsSet { get; }

	/// <summary>
	/// The given value, or default when not set.
	/// </summary>
	public T Value { get; }

	/// <summary>
	/// A value assigned where a setting is expected is a set setting.
	/// </summary>
	public static implicit operator Setting<T>(T value) => new Setting<T>(value);
}
