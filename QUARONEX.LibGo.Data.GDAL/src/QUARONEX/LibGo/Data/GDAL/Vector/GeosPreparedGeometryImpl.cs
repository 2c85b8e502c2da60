/*
 * Wraps one geometry for repeated spatial predicates and overlay operations through the native
 * GEOS library, holding it as a managed DGeometry, a GeosGeometry handle, or both. Whichever form
 * is missing is converted lazily from the other, and the GEOS prepared form is built lazily from
 * the GeosGeometry; each lazy getter uses double-checked locking on the instance's lock. Binary
 * operations lock both operands through DualLock, in ascending instance ID order, so two threads
 * comparing the same pair in opposite directions cannot deadlock. Dispose releases the native
 * handles and makes later lazy builds throw ObjectDisposedException.
 */
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics;
using System.Runtime.Intrinsics.X86;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using OSGeo.OGR;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.Vector
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1816:Dispose methods should call SuppressFinalize", Justification = "<Pending>")]
    public sealed class GeosPreparedGeometryImpl : IPreparedGeometry
    {
        /// <summary>
        /// Shared by all instances; Interlocked.Increment in the constructor gives each instance a
        /// distinct ID, which DualLock uses to order its locks.
        /// </summary>
        private static long instanceCounter = 0;
        private long instanceID;

        /// <summary>
        /// True when there is no geometry: set by the spatial-reference-only constructor, by a null
        /// DGeometry, or when converting from GEOS yields null.
        /// </summary>
        public bool isEmpty;

        private bool disposed = false;
        private readonly object lockObject = new object();

        private GeosPreparedGeometryImpl()
        {
            instanceID = Interlocked.Increment(ref instanceCounter);
        }

        /// <summary>
        /// Binary operations accept only this implementation. A null argument also ends here,
        /// because the "as" cast yields null and the ArgumentException is thrown.
        /// </summary>
        public static GeosPreparedGeometryImpl GetGeosPrepared(IPreparedGeometry preparedGeometry)
        {
            GeosPreparedGeometryImpl _impl = preparedGeometry as GeosPreparedGeometryImpl;
            if (_impl != null) { return _impl; }
            throw new ArgumentException("The provided prepared geometry is not a GeosPreparedGeometryImpl.", nameof(preparedGeometry));
        }

        /// <summary>
        /// Starts from a GEOS handle, which this instance then holds and disposes. The managed
        /// geometry is built only on first read of Geometry.
        /// </summary>
        public GeosPreparedGeometryImpl(GeosGeometry geosGeometry, GeoOpCheckModeBase geoOpCheckMode, ISpatRef spatRef) : this()
        {
            this.geoOpCheckMode = geoOpCheckMode;
            this.geosGeometry = geosGeometry;
            SpatRef = spatRef;
            isEmpty = false;
        }


        public GeosPreparedGeometryImpl(ISpatRef spatRef) : this()
        {
            SpatRef = spatRef;
            isEmpty = true;
        }

        /// <summary>
        /// Starts from a managed geometry; the GEOS handle is created on first use. The spatial
        /// reference is taken from the geometry, or null when the geometry is null.
        /// </summary>
        public GeosPreparedGeometryImpl(DGeometry geometry, GeoOpCheckModeBase geoOpCheckMode) : this()
        {
            this.geoOpCheckMode = geoOpCheckMode;
            this.geometry = geometry;
            SpatRef = geometry?.SpatRef;
            isEmpty = (geometry == null);
        }

        /// <summary>
        /// Runs only if Dispose was never called, so the native GEOS handles are still released.
        /// </summary>
        ~GeosPreparedGeometryImpl()
        {
            Dispose(false);
        }

        public void ClearCache()
        {

        }

        [DoesNotReturn]
        private void throwObjectDisposedException()
        {
            throw new ObjectDisposedException(nameof(GeosPreparedGeometryImpl), "This instance has been disposed and cannot be used.");
        }

        /// <summary>
        /// Returns null for an empty instance without checking disposal. Otherwise converts the
        /// GEOS handle on first read and keeps the result.
        /// </summary>
        public DGeometry Geometry
        {
            get
            {
                if (isEmpty) { return null; }

                // Ensure geometry is ready
                if (geometry == null)
                {
                    // The unlocked null check above is only a fast path. Testing again inside the
                    // lock stops two threads from converting at once. After Dispose the field is
                    // null, so execution reaches the disposed check and throws.
                    lock (lockObject)
                    {
                        if (disposed) { throwObjectDisposedException(); }

                        if (geometry == null)
                        {
                            geometry = GeosGeometryConverter.FromGeos(geosGeometry, geoOpCheckMode, SpatRef);

                            // The conversion mode is recorded at construction. When it asks for
                            // output validation, the converted geometry is repaired once here
                            // rather than on every read.
                            if (geometry != null && ((geoOpCheckMode & GeoOpCheckModeBase.OutputValidate) != 0))
                            {
                                geometry = geometry.GetValid();
                            }

                            // A conversion that yields null turns the instance into an empty one,
                            // so later reads return null at the first check.
                            isEmpty = (geometry == null);
                        }
                    }
                }
                return geometry;

            }
        }

        /// <summary>
        /// The reverse of Geometry: builds the GEOS handle from the managed geometry. Reading
        /// Geometry here takes lockObject again on the same thread, which Monitor allows because it
        /// is reentrant.
        /// </summary>
        private GeosGeometry GeosGeometry
        {
            get
            {
                if (geosGeometry == null)
                {
                    lock (lockObject)
                    {
                        if (disposed) { throwObjectDisposedException(); }

                        if (geosGeometry == null)
                        {
                            geosGeometry = GeosGeometryConverter.GetGeos(Geometry, geoOpCheckMode);
                        }
                    }

                }
                return geosGeometry;
            }
        }

        /// <summary>
        /// Holds the lock across both the lazy build and Clone, so Dispose on another thread cannot
        /// free the handle in the middle of the call.
        /// </summary>
        public GeosGeometry GetGeosGeometryClone()
        {
            lock(lockObject)
            {
                return GeosGeometry.Clone();
            }
        }

        private GeosGeometry geosGeometry;
        private GeoOpCheckModeBase geoOpCheckMode;

        /// <summary>
        /// The prepared form is built from GeosGeometry, so a first use can trigger up to two lazy
        /// steps: managed to GEOS, then GEOS to prepared.
        /// </summary>
        private GeosPreparedGeometry GeosPreparedGeometry
        {
            get
            {
                if (geosPreparedGeometry == null)
                {
                    lock (lockObject)
                    {
                        if (disposed) { throwObjectDisposedException(); }

                        if (geosPreparedGeometry == null)
                        {
                            geosPreparedGeometry = GeosGeometry.Prepare();
                        }
                    }
                }
                return geosPreparedGeometry;
            }
        }


        public ISpatRef SpatRef { get; }


        private GeosPreparedGeometry geosPreparedGeometry;
        private DGeometry geometry;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both Dispose and the finalizer release the same handles. Setting disposed inside the
        /// lock makes any lazy getter waiting on the lock throw instead of rebuilding a freed
        /// handle.
        /// </summary>
        private void Dispose(bool disposing)
        {
            lock (lockObject)
            {
                disposed = true;

                // The prepared geometry is released before the GeosGeometry it was built from,
                // because GEOS prepared geometries refer to their base geometry.
                if (geosPreparedGeometry != null)
                {
                    geosPreparedGeometry.Dispose();
                    geosPreparedGeometry = null;
                }

                if (geosGeometry != null)
                {
                    geosGeometry.Dispose();
                    geosGeometry = null;
                }

                geometry = null;
            }
        }

        /// <summary>
        /// Locks two instances in ascending instanceID order and releases them in reverse when
        /// disposed; being a ref struct, it can live only on the stack inside a using block.
        /// Example: with IDs 7 and 3, lock 3 is always taken before lock 7, whichever operand comes
        /// first.
        /// </summary>
        private readonly ref struct DualLock
        {
            private readonly GeosPreparedGeometryImpl g1;
            private readonly GeosPreparedGeometryImpl g2;

            public DualLock(GeosPreparedGeometryImpl ga, GeosPreparedGeometryImpl gb)
            {
                this.g1 = null;
                this.g2 = null;
                // If one argument is null, the other is locked alone by treating it as both
                // operands. If both are null, no lock is taken and Dispose does nothing.
                if (ga == null)
                {
                    if (gb == null) { return; }
                    ga = gb;
                }
                else if (gb == null)
                {
                    gb = ga;
                }

                if (ga.instanceID == gb.instanceID)
                {
                    // This is so that G1 & G2 are equal and we don't get a deadlock or an error if
                    // recursive locking is off.
                    g1 = ga;
                    g2 = ga;
                }
                else
                {
                    if (ga.instanceID < gb.instanceID)
                    {
                        g1 = ga;
                        g2 = gb;
                    }
                    else
                    {
                        g1 = gb;
                        g2 = ga;
                    }
                }

                // When g1 and g2 are the same instance, its monitor is entered twice; Dispose
                // exits twice, which keeps the count balanced.
                Monitor.Enter(g1.lockObject);
                Monitor.Enter(g2.lockObject);
            }

            public void Dispose()
            {
                if (g2 != null) { Monitor.Exit(g2.lockObject); }
                if (g1 != null) { Monitor.Exit(g1.lockObject); }
            }
        }

        /// <summary>
        /// This operand is queried through its prepared geometry and the other through its plain
        /// GEOS handle. Both lazy getters run while both locks are held, so neither operand can be
        /// disposed or converted concurrently. The predicates below all follow this pattern.
        /// </summary>
        public bool Intersects(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Intersects(_otherImpl.GeosGeometry);
            }
        }

        public bool Contains(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Contains(_otherImpl.GeosGeometry);
            }
        }

        public bool Crosses(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Crosses(_otherImpl.GeosGeometry);
            }

        }

        public bool Disjoint(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Disjoint(_otherImpl.GeosGeometry);
            }
        }

        public bool Overlaps(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Overlaps(_otherImpl.GeosGeometry);
            }
        }

        public bool Touches(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Touches(_otherImpl.GeosGeometry);
            }
        }
            
        public bool Within(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Within(_otherImpl.GeosGeometry);
            }
        }

        public bool EqualsTopologically(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                // This DE-9IM mask requires the interiors to intersect and neither geometry to
                // have interior or boundary points in the other's exterior; that is topological
                // equality.
                return GeosPreparedGeometry.RelatePattern(_otherImpl.GeosGeometry, "T*F**FFF*"); // GDAL Does not expose GEOSPreparedEqualsTopologically
            }
        }

        /// <summary>
        /// Tests whether a point lies inside or on the boundary of a
        /// prepared geometry.
        /// </summary>
        public bool ContainsXY(double x, double y)
        {           /* locking for thread safety */
            // Involves only this instance, so its single lock suffices.
            lock(lockObject)
            {
                return GeosPreparedGeometry.ContainsXY(x, y);
            }
        }

        public string Relate(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Relate(_otherImpl.GeosGeometry);
            }
        }

        public bool RelatePattern(IPreparedGeometry _other, string pattern)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.RelatePattern(_otherImpl.GeosGeometry, pattern);
            }
        }

        public double Distance(IPreparedGeometry _other)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.Distance(_otherImpl.GeosGeometry);
            }
        }

        /// <summary>
        /// Tests whether the distance between two prepared geometries is less than or equal to a specified tolerance.
        /// </summary>
        public bool DistanceWithin(IPreparedGeometry _other, double dist)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                return GeosPreparedGeometry.DistanceWithin(_otherImpl.GeosGeometry, dist);
            }
        }

        public void NearestPoints(IPreparedGeometry _other, out DVector2 nearestA, out DVector2 nearestB)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                GeosPreparedGeometry.NearestPoints(_otherImpl.GeosGeometry, out nearestA, out nearestB);
            }

        }

        /// <summary>
        /// Reduces the caller's check mode to its base flags, runs GEOS output validation with
        /// them, and returns the base mode so the result instance records it. Geometry later uses
        /// that mode to decide whether to apply GetValid.
        /// </summary>
        private static GeosGeometry validateOutput(
            GeosGeometry geo, GeoOpCheckMode geoCheck,
            out GeoOpCheckModeBase geoCheckBase)
        {
            geoCheckBase = GeometryOperator.GetRelevantBaseGeoOpCheckModeBase(geoCheck);
            return GeosGeometryOperator.validateOutput(geo, geoCheckBase);
        }

        public IPreparedGeometry Intersection(IPreparedGeometry _other, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                // Overlays use the plain GEOS handle, not the prepared form. The result is wrapped
                // in a new instance that holds and disposes the new handle and takes this
                // operand's spatial reference.
                GeosGeometry _resultGeos = GeosGeometry.Intersection(_otherImpl.GeosGeometry);
                _resultGeos = validateOutput(_resultGeos, geoCheck, out GeoOpCheckModeBase geoOpCheckModeBase);
                return new GeosPreparedGeometryImpl(_resultGeos, geoOpCheckModeBase, SpatRef);
            }
        }

        public IPreparedGeometry Difference(IPreparedGeometry _other, GeoOpCheckMode geoCheck = GeoOpCheckMode.Default)
        {
            GeosPreparedGeometryImpl _otherImpl = GetGeosPrepared(_other);
            using (DualLock _lock = new DualLock(this, _otherImpl))
            {
                // Same flow as Intersection, using the difference of this geometry minus the
                // other.
                GeosGeometry _resultGeos = GeosGeometry.Difference(_otherImpl.GeosGeometry);
                _resultGeos = validateOutput(_resultGeos, geoCheck, out GeoOpCheckModeBase geoOpCheckModeBase);
                return new GeosPreparedGeometryImpl(_resultGeos, geoOpCheckModeBase, SpatRef);
            }
        }
    }
}
