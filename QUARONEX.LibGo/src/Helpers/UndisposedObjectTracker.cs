using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace QUARONEX.LibGo.Helpers
{
    public static class UndisposedObjectTracker
    {
        /// <summary>
        /// Keyed by the object itself, so a type's Equals and GetHashCode decide identity. The
        /// dictionary holds strong references, which keeps tracked objects alive until
        /// StopTracking.
        /// </summary>
        private static readonly Dictionary<IDisposable, string?> undisposedObjects =
            new Dictionary<IDisposable, string?>();

        /// <summary>
        /// Conditional that is used when using the tracking methods.
        /// </summary>
        public const string TrackConditional = "ENABLE_DEBUG_CHECKS";

        /// <summary>
        /// Enables tracking of an object that needs to be disposed.
        /// The stack trace, at the point, where the object was created should passed as parameter,
        /// or null, if the stack trace can not be created.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="stackTrace"></param>
        public static void TrackObject(IDisposable obj, string? stackTrace)
        {
            lock (undisposedObjects)
            {
                // Dictionary.Add throws if the same object is tracked twice.
                undisposedObjects.Add(obj, stackTrace);
            }
        }

        /// <summary>
        /// Stops tracking a disposed object.
        /// Should be called for every object tracked via <see cref="TrackObject"/>, after the object was disposed.
        /// </summary>
        /// <param name="obj"></param>
        public static void StopTracking(IDisposable obj)
        {
            lock (undisposedObjects)
            {
                // An unknown or already removed object only logs a warning.
                if (!undisposedObjects.Remove(obj))
                {
                    GlobalLog.LogWarning(LoggingStackTrace.Create(), "Object was not in list of undisposed objects in the first place.");
                }
            }
        }

        /// <summary>
        /// Returns a string with information about all undisposed objects, or null, if no objects where not disposed.
        /// </summary>
        /// <returns></returns>
        public static string? GetInfoAboutUndisposed()
        {
            lock (undisposedObjects)
            {
                if (undisposedObjects.Count > 0)
                {
                    var n = new StringBuilder();
                    n.AppendLine($"The following {undisposedObjects.Count} objects were not disposed:");
                    foreach (var kv in undisposedObjects)
                    {
                        n.AppendLine();
                        n.AppendLine(kv.Key.ToString());
                        if (kv.Value != null)
                            n.AppendLine(kv.Value);
                    }

                    return n.ToString();
                }
            }

            return null;
        }
    }
}
