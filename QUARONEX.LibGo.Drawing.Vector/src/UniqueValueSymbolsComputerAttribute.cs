using System;

namespace QUARONEX.LibGo.Drawing.Vector
{
    /// <summary>
    /// Attaches the computer of unique-value symbols to a property so that code reading the
    /// attribute (the unique-value editor) can find it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UniqueValueSymbolsComputerAttribute : Attribute
    {
        public readonly IUniqueValueSymbolsComputer Computer;

        public UniqueValueSymbolsComputerAttribute(IUniqueValueSymbolsComputer computer)
        {
            Computer = computer;
        }
    }
}
