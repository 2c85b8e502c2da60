/*
 * Validates a parsed options object by reflection and records what is wrong in the caller's
 * problems list. For each option or value property, it first checks required values and list item
 * counts when asked. Then, for properties that carry a PathPropAttribute with FileExistCheck set,
 * it normalizes each path, writes changed paths back into the object, and checks that the file
 * exists. After that it recurses into sub-option properties found by SubOptionsParser. The bool
 * result is false if any check failed, and any exception is logged, recorded and also gives false.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.AppRunner;

using CommandLine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public static class CheckInputHelper
{
    /// <summary>
    /// With checkRequired false, the required, Min and Max checks are skipped, but path
    /// normalization and file checks still run, and so does the recursion.
    /// </summary>
    public static bool CheckInput(object instance, IList<InvalidInputError> problems, bool checkRequired)
    {
        try
        {
            var ok = true;
            var props = ReflectionHelpers.GetOptionAndValueProperties(instance.GetType());
            foreach (var curProp in props)
            {
                var value = curProp.Item1.GetValue(instance);
                // When the attribute is not an OptionAttribute, the null-conditional chain
                // short-circuits and optionName is null.
                var optionName = (curProp.Item2 as OptionAttribute)?.LongName.WithDefault(curProp.Item1.Name);
                // IEnumerable<T> options count as lists: the command line parser fills them with arrays.
                var isList = curProp.Item1.PropertyType.IsGenericType
                    && (curProp.Item1.PropertyType.GetGenericTypeDefinition() == typeof(List<>) || curProp.Item1.PropertyType.GetGenericTypeDefinition() == typeof(IEnumerable<>));

                if (checkRequired)
                {
                    if (isList)
                    {
                        var min = curProp.Item2.Min;
                        var max = curProp.Item2.Max;

                        // A required list with Min below 1 is treated as Min 1, so Required with
                        // Min 0 and an empty list gives "requires a list with at least 1 item(s)".
                        if (min < 1 && curProp.Item2.Required)
                            min = 1;

                        // A null value, or one that is not an IList, counts as 0 items; arrays
                        // implement IList, so parser-filled IEnumerable options are counted.
                        var count = (value as IList)?.Count ?? 0;
                        if (min > 0 && count < min)
                        {
                            ok = false;
                            problems.Add(new InvalidInputError($"{optionName} requires a list with at least {min} item(s)."));
                        }
                        // A Max of 0 or less means no upper limit.
                        if (max > 0 && count > max)
                        {
                            ok = false;
                            problems.Add(new InvalidInputError($"{optionName} should not have more than {max} item(s)."));
                        }
                    }
                    else
                    {
                        // For non-list options only null counts as missing; an empty string passes
                        // here.
                        if (curProp.Item2.Required && value == null)
                        {
                            ok = false;
                            problems.Add(new InvalidInputError($"Missing input for {optionName}."));
                        }
                    }
                }
                var ta = curProp.Item1.GetCustomAttribute<PathPropAttribute>(inherit: true);
                if (ta != null)
                {
                    if (ta.FileExistCheck)
                    {
                        var pathTarget = ta.Target;
                        if (isList)
                        {
                            var valueList = (IList)value;
                            if (valueList != null)
                            {
                                for (var i = 0; i < valueList.Count; ++i)
                                {
                                    var item = valueList[i];
                                    ok &= CheckPath($"{optionName}[{i}]", item, pathTarget, problems, out var adjustedValue);
                                    if (adjustedValue != null)
                                    {
                                        // The normalized item replaces the old one in place, and
                                        // the old item is disposed if it is IDisposable.
                                        valueList[i] = adjustedValue;
                                        (item as IDisposable)?.Dispose();
                                    }
                                }
                            }
                        }
                        else
                        {
                            ok &= CheckPath(optionName, value, pathTarget, problems, out var adjustedValue);
                            if (adjustedValue != null)
                            {
                                // The normalized value is written back to the property before the
                                // old value is disposed.
                                curProp.Item1.SetValue(instance, adjustedValue);
                                (value as System.IDisposable)?.Dispose();
                            }
                        }
                    }
                    // ok accumulates over all properties, so a failure on an earlier property also
                    // triggers this early return at any later property whose attribute has
                    // ReturnIfInvalid.
                    if (!ok && ta.ReturnIfInvalid)
                        return false;
                }
            }

            // Sub-options are checked recursively with the same problems list and checkRequired
            // flag, so nested errors are collected into one list.
            var children = new SubOptionsParser(instance.GetType());
            foreach(var child in children.Properties)
            {
                var value = child.Property.GetValue(instance);

                if (child.IsList)
                {
                    var list = (IList)value;
                    var listCount = list?.Count ?? 0;

                    if (checkRequired && listCount == 0 && child.Attribute.Required)
                    {
                        ok = false;
                        // The message joins the child's tokens with " or ", e.g. "At least one of
                        // a or b is required." for tokens a and b.
                        problems.Add(new InvalidInputError($"At least one of {string.Join(" or ", child.Tokens.Select(t => t.Item1))} is required."));
                    }

                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            ok &= CheckInput(item, problems, checkRequired);
                        }
                    }
                }
                else
                {
                    if (value != null)
                    {
                        ok &= CheckInput(value, problems, checkRequired);
                    }
                    else
                    {
                        if (checkRequired && child.Attribute.Required)
                        {
                            ok = false;
                            problems.Add(new InvalidInputError($"At least one of {string.Join(" or ", child.Tokens.Select(t => t.Item1))} is required."));
                        }
                    }
                }
            }
            return ok;
        }
        catch (System.Exception e)
        {
            GlobalLog.LogError(e);
            // Adding the message string to a list of InvalidInputError relies on a conversion from
            // string.
            problems.Add(e.Message);
            return false;
        }
    }

    /// <summary>
    /// A null value or an empty string is accepted without checks. An IEventually with CheckPath
    /// false is also accepted. Otherwise the path comes from Path or ToString, is normalized, and
    /// is checked for existence only for FileOpen.
    /// </summary>
    private static bool CheckPath(string optionName, object value, PathType pathType, IList<InvalidInputError> problems, out object adjustedValue)
    {
        adjustedValue = null;
        if (value == null || (value is string str && str.Length == 0)) return true;
        string path;
        if (value is IEventually ipath)
        {
            if (!ipath.CheckPath) // IEventually with a null value should be allowed to be empty
                return true;
            path = ipath.Path;
        }
        else
        {
            path = value.ToString();
        }

        var npath = PathEx.NormalizeRooted(path);
        // adjustedValue stays null when normalization leaves the path unchanged, so callers write
        // nothing back.
        if (!string.Equals(path, npath))
        {
            if (value is string)
            {
                adjustedValue = npath;
            }
            else
            {
                var constructor = value.GetType().GetConstructor(new[] { typeof(string) });
                // If the value's type has no constructor taking a string, adjustedValue is null
                // and the original value is kept, though the existence check below still uses the
                // normalized path.
                adjustedValue = constructor?.Invoke([npath]);
            }
        }

        // An empty normalized path is not checked for existence.
        if (!string.IsNullOrEmpty(npath) && pathType == PathType.FileOpen && !FS.FileExistsEx(npath, 500))
        {
            problems.Add(InvalidInputError.FromFileCheck(npath, optionName));
            return false;
        }

        return true;
    }
}
