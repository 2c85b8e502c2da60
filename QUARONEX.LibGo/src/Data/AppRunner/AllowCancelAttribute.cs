namespace QUARONEX.LibGo.Data.AppRunner;

/// <summary>
/// Marks an app whose run may be cancelled by the user.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class AllowCancelAttribute : Attribute { }
