namespace QUARONEX.LibGo.Data.AppRunner;

using System;
using System.Collections.Generic;
using QUARONEX.LibGo.AppRunner;

/// <summary> A list of <see cref="Type">types<see/>. </summary>
public class AppTypesList : List<Type>
{
    /// <summary> Adds an application type. </summary>
    /// <typeparam name="T">    Generic type parameter. </typeparam>
    public void AddAppType<T>()
        where T : LibGoApp
    {
        // Unlike the default list in AppParser, duplicates are not filtered here.
        this.Add(typeof(T));
    }

    /// <summary> Attempts to add application type. </summary>
    /// <param name="appTypeName"> Name of the application type. </param>
    /// <returns> True if it succeeds, false if it fails. </returns>
    public bool TryAddAppType(string appTypeName)
    {
        try
        {
            // An unresolved name returns false instead of throwing; any exception is swallowed.
            var type = Type.GetType(appTypeName);
            if (type != null)
            {
                this.Add(type);
                return true;
            }
        }
        catch
        {
        }

        return false;
    }
}
