/*
 * Declares returning an editor attribute and a type converter attribute for DateTime values.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace QUARONEX.LibGo.Helpers;

public interface IGetEditorAttributes
{
    EditorAttribute GetDateTimeEditorAttribute();
    
    TypeConverterAttribute GetDateTimeTypeConverterAttribute();
}
