/*
 * Declares exporting an object through a BinaryWriter supplied by the caller.
 */
using System.IO;

namespace QUARONEX.LibGo.Helpers;

public interface IBinaryExportable
{
  void ExportTo(BinaryWriter bw);
}
