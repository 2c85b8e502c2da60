/*
 * Reports each directory path at most once, recursing into parents first so callbacks run
 * ancestor-first, with a set shared across calls remembering reported paths.
 */
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Helpers;

public class CollectDirectoriesHelper(int searchPathLength)
{
    private readonly UniqueList<string> _directories = [];

    public void Collect(string dirPath, Action<string> dirAction)
    {
        // A null parent or a path no longer than searchPathLength ends the recursion.
        if (dirPath is not null && !_directories.Contains(dirPath) && dirPath.Length > searchPathLength)
        {
            // Add any missing parents.
            Collect(PathEx.GetParentPath(dirPath), dirAction);

            // Process this item.
            _directories.Add(dirPath);
            dirAction(dirPath);
        }
    }
}
