/*
 * Hands out reprojection transforms between two spatial references, reusing one transform object
 * per pair of EPSG codes while caching is on. GetCachedReprojectionTransform finds or creates the
 * pair's Entry under a lock on the dictionary. It then takes the stored transform out of that
 * entry, or builds a new one, and wraps it in a CachedReprojectionTransform. Disposing the wrapper
 * calls ReturnToCache, which puts the transform back into an empty entry or disposes it. The entry
 * also remembers whether a transform proved needed and possible, so later checked requests skip
 * the helper call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Indices;


namespace QUARONEX.LibGo.CoordinateSystems
{
    public static class CoordTransformCache
    {
        /// <summary>
        /// When false, or when either EPSG code is not positive, every call builds a fresh
        /// transform and the wrapper disposes it directly.
        /// </summary>
        public static bool EnabledTransformCaching = true; // only for debug purposes

        public class Entry
        {
            public IReprojectionTransform? CachedTransform;
            /// <summary>
            /// Null until a checked request has asked the helper; false makes later checked
            /// requests return null at once.
            /// </summary>
            public bool? isNeededAndPossible;
        }
        static readonly Dictionary<Index2, Entry> dict = new Dictionary<Index2, Entry>();

        public static CachedReprojectionTransform? GetCachedReprojectionTransform(ISpatRef fromSpatRef, ISpatRef toSpatRef, bool checkIfNeededAndPossible) {
            CachedReprojectionTransform? cachedTransform;
            if (EnabledTransformCaching) {
                int ipsgFrom = fromSpatRef.GetEPSG();
                int ipgsTo = toSpatRef.GetEPSG();
                // Codes of zero or below cannot form a key, so such pairs take the uncached path
                // below.
                if (ipsgFrom > 0 && ipgsTo > 0) {
                    lock (dict) {
                        Index2 dictIndex = new Index2(ipsgFrom, ipgsTo);
                        if (!dict.TryGetValue(dictIndex, out var entry)) {
                            entry = new Entry();
                            dict.Add(dictIndex, entry);
                        }

                        if (checkIfNeededAndPossible && // <-- this is needed only when called from FullTransforms, as when used in ProjectedPos, its already known that transform is required
                            entry.isNeededAndPossible != null && !entry.isNeededAndPossible.Value) {
                            return null; // No transformation required or possible
                        }

                        IReprojectionTransform? t = entry.CachedTransform;
                        if (t == null) {
                            if (checkIfNeededAndPossible && entry.isNeededAndPossible == null) {
                                t = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(fromSpatRef, toSpatRef);
                                entry.isNeededAndPossible = t != null;
                                if (t == null)
                                    return null; // No transformation required or possible
                            } else {
                                // Reached when no check is asked or the pair is already known to
                                // need a transform; the flag stays unchanged here.
                                t = SpatRefHelpers.GetReprojectionTransform(fromSpatRef, toSpatRef);
                            }
                        } else {
                            if (checkIfNeededAndPossible && entry.isNeededAndPossible == null) {
                                // A transform is already cached, so the helper's result only sets
                                // the flag and is disposed right away.
                                using (var t2 = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(fromSpatRef, toSpatRef)) {
                                    entry.isNeededAndPossible = t2 != null;
                                    if (t2 == null)
                                        return null; // No transformation required or possible
                                }
                            }

                            // Clearing the slot gives this caller sole use of the transform until
                            // Dispose returns it; a concurrent caller meanwhile finds the slot
                            // empty and builds its own.
                            entry.CachedTransform = null;
                        }

                        cachedTransform = new CachedReprojectionTransform(entry, t);
                    }

                    return cachedTransform;
                }
            }
            
            {
                IReprojectionTransform? transform;
                if (checkIfNeededAndPossible) {
                    transform = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(fromSpatRef, toSpatRef);
                    if (transform == null)
                        return null; // No transformation required or possible
                } else
                    transform = SpatRefHelpers.GetReprojectionTransform(fromSpatRef, toSpatRef);

                return new CachedReprojectionTransform(null, transform);
            }
        }

        /// <summary>
        /// Only called from Dispose of a wrapper that has an Entry. If another caller returned a
        /// transform first, this extra one is disposed so the entry keeps at most one.
        /// </summary>
        public static void ReturnToCache(CachedReprojectionTransform cachedTransform) {
            lock (dict) {
                var entry = cachedTransform.Entry!;
                if (entry.CachedTransform == null) {
                    entry.CachedTransform = cachedTransform.Transform;
                } else {
                    cachedTransform.Transform.Dispose();
                }
            }
        }
    }

    public class CachedReprojectionTransform : IDisposable
    {
        public readonly CoordTransformCache.Entry? Entry;
        public readonly IReprojectionTransform Transform;
        bool isDisposed;

        public CachedReprojectionTransform(CoordTransformCache.Entry? entry, IReprojectionTransform transform)
        {
            Entry = entry;
            Transform = transform;
        }

        /// <summary>
        /// A second call does nothing, so the same wrapper never returns or disposes its transform
        /// twice.
        /// </summary>
        public void Dispose() {
            if (isDisposed)
                return;
            isDisposed = true;

            if (Entry != null)
                CoordTransformCache.ReturnToCache(this);
            else
                Transform.Dispose();
        }
    }
}
