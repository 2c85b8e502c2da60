/*
 * Marker attribute for properties; it has no data, so only its presence counts.
 */
using System;

namespace QUARONEX.LibGo.PropertyBag.Helpers;

[AttributeUsage(AttributeTargets.Property)]
public sealed class NotCombineableAttribute : Attribute { }
