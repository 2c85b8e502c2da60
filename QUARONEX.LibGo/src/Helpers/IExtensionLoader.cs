/*
 * Declares an extension loader with a localized description and category and a status update.
 */
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers;
public interface IExtensionLoader
{
    string LocalizedDescription { get; }
    string LocalizedCategory { get; }

    void UpdateStatus();
}
