/*
 * Attaches an IClassBreakSymbolsInfo object to a property; the object can be read back from the
 * attribute's Info field.
 */
using System;

namespace QUARONEX.LibGo.Drawing.Vector
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ClassBreakSymbolsInfoAttribute : Attribute
    {
        public readonly IClassBreakSymbolsInfo Info;

        public ClassBreakSymbolsInfoAttribute(IClassBreakSymbolsInfo info)
        {
            Info = info;
        }
    }
}
