/*
 * Builds workers that fill target raster blocks from a source raster, one worker per thread. The
 * factory methods give each worker its own read-only copy of the source raster and its own copy of
 * the coordinate transform, then build a worker typed to the source's runtime pixel and band-data
 * types. A worker's RunWorkItem sets the thread's lock object, writes pixels into the given block
 * either through the transform or by resampling alone, hands the block back to the target band,
 * and restores the lock object. Disposing a worker disposes the source copy and transform copy it
 * owns.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Threading;

namespace QUARONEX.LibGo.Data.Raster
{
    public static class InsertTransformedMultiThreaded<TPixelType, TBandData, TConverter>
        where TBandData : struct, IBandData<TPixelType>
        where TPixelType : unmanaged, System.IConvertible, System.IComparable<TPixelType>
        where TConverter : struct, IToPixelTypeConverter<TPixelType>
    {
        /// <summary>
        /// Target bands, converters, settings and the lock object are shared with the caller, while
        /// the source raster copy and transform copy made here belong to the returned worker, which
        /// disposes them.
        /// </summary>
        public static IDisposableItemWorker<BlockData<TPixelType>[]> CreateWorkerMultiBand(DataRaster<TPixelType, TBandData> target, TConverter[] converter, DataRaster source, int[] bandMapping, ICoordTransform coordTransform, InsertTransformedInfo insertTransformedInfo, LockObject lockObject)
        {
            var sourceThreadedReadonlyRaster = source.CreateThreadedReadonlyRaster(null, true);
            var coordTransformThreaded = coordTransform != null ? coordTransform.CreateVersionForOtherThread() : null;
            // The helper is called through Generics.Call with the copy's runtime pixel type and
            // band-data type, so a worker typed to the source can be built even though those types
            // are not known to this class.
            return (IDisposableItemWorker<BlockData<TPixelType>[]>)Generics.Call<DataRaster<TPixelType, TBandData>, TConverter[], DataRaster, int[], ICoordTransform, InsertTransformedInfo, LockObject, IDisposableItemWorker<BlockData<TPixelType>[]> >(createWorkerMultiBandGenHelper<DummyNumber, DummyBandData<DummyNumber> >, 
                target, converter, sourceThreadedReadonlyRaster, bandMapping, coordTransformThreaded, insertTransformedInfo, lockObject, 
                new System.Type[] { sourceThreadedReadonlyRaster.GetPixelType(), sourceThreadedReadonlyRaster.GetBandDataType() } );
        }
        private static IDisposableItemWorker<BlockData<TPixelType>[]> createWorkerMultiBandGenHelper<TSourcePixelType, TSourceBandData>(
            DataRaster<TPixelType, TBandData> target, TConverter[] converter, DataRaster source, int[] bandMapping, ICoordTransform coordTransform, InsertTransformedInfo insertTransformedInfo, LockObject lockObject)
            where TSourcePixelType : unmanaged, System.IConvertible, System.IComparable<TSourcePixelType>
            where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            // The cast throws InvalidCastException when the raster is not of exactly these source
            // types.
            var sourceTyped = (DataRaster<TSourcePixelType, TSourceBandData>)source;
            return new InsertTransformedWorkerMultiBand <TPixelType, TBandData, TConverter, TSourcePixelType, TSourceBandData >(target, converter, sourceTyped, bandMapping, coordTransform, insertTransformedInfo, lockObject);
        }

        public static IDisposableItemWorker<BlockData<TPixelType>> CreateWorkerSingleBand(Band<TPixelType, TBandData> target, TConverter converter, IBand source, ICoordTransform coordTransform, InsertTransformedInfo insertTransformedInfo, LockObject lockObject)
        {
            // Copies the whole raster the band belongs to, and passes the band's index so the
            // worker picks the same band out of the copy.
            var sourceThreadedReadonlyRaster = source.Raster.CreateThreadedReadonlyRaster(null, true);
            var coordTransformThreaded = coordTransform != null ? coordTransform.CreateVersionForOtherThread() : null;
            return (IDisposableItemWorker<BlockData<TPixelType>>)Generics.Call<Band<TPixelType, TBandData>, TConverter, DataRaster, int, ICoordTransform, InsertTransformedInfo, LockObject, IDisposableItemWorker<BlockData<TPixelType>> >
                (createWorkerSingleBandGenHelper<DummyNumber, DummyBandData<DummyNumber>>,
                target, converter, sourceThreadedReadonlyRaster, source.BandIndex, coordTransformThreaded, insertTransformedInfo, lockObject,
                new System.Type[] { sourceThreadedReadonlyRaster.GetPixelType(), sourceThreadedReadonlyRaster.GetBandDataType() });
        }
        private static IDisposableItemWorker<BlockData<TPixelType>> createWorkerSingleBandGenHelper<TSourcePixelType, TSourceBandData>(
            Band<TPixelType, TBandData> target, TConverter converter, DataRaster source, int sourceBandIndex, ICoordTransform coordTransform, InsertTransformedInfo insertTransformedInfo, LockObject lockObject)
                where TSourcePixelType : unmanaged, System.IConvertible, System.IComparable<TSourcePixelType>
                where TSourceBandData : struct, IBandData<TSourcePixelType>
        {
            var sourceTyped = (DataRaster<TSourcePixelType, TSourceBandData>)source;
            return new InsertTransformedWorkerSingleBand<TPixelType, TBandData, TConverter, TSourcePixelType, TSourceBandData>(target, converter, sourceTyped, sourceBandIndex, coordTransform, insertTransformedInfo, lockObject);
        }
    }
    /// <summary>
    /// Works on all target bands at once: index b of the entry, of Target, of Converter and of
    /// SourceBands refers to the same band.
    /// </summary>
    class InsertTransformedWorkerMultiBand<TPixelType, TBandData, TConverter, TSourcePixelType, TSourceBandData> : IDisposableItemWorker<BlockData<TPixelType>[]>
        where TBandData : struct, IBandData<TPixelType> where TPixelType : unmanaged, System.IConvertible, System.IComparable<TPixelType>
        where TConverter : struct, IToPixelTypeConverter<TPixelType>
        where TSourcePixelType : unmanaged, System.IConvertible, System.IComparable<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        public readonly DataRaster<TPixelType, TBandData> Target;
        public readonly TConverter[] Converter;
        public readonly DataRaster<TSourcePixelType, TSourceBandData> Source;
        public readonly Band<TSourcePixelType, TSourceBandData>[] SourceBands;
        public readonly ICoordTransform CoordTransform;
        public readonly InsertTransformedInfo InsertTransformedInfo;
        readonly LockObject lockObject;

        public InsertTransformedWorkerMultiBand(DataRaster<TPixelType, TBandData> target, TConverter[] converter, DataRaster<TSourcePixelType, TSourceBandData> source, int[] bandMapping, ICoordTransform coordTransform, InsertTransformedInfo insertTransformedInfo, LockObject lockObject)
        {
            Target = target;
            Converter = converter;
            Source = source;
            CoordTransform = coordTransform;
            InsertTransformedInfo = insertTransformedInfo;
     
            // A mapping reads target band b from source band bandMapping[b], so { 2, 0 } fills
            // target band 0 from source band 2 and target band 1 from source band 0; without a
            // mapping, source bands are taken in order, one per source band.
            if (bandMapping != null)
            {
                SourceBands = new Band<TSourcePixelType, TSourceBandData>[bandMapping.Length];
                for (int b = 0; b < SourceBands.Length; b++)
                {
                    SourceBands[b] = source[bandMapping[b]];
                }
            }
            else
            {
                SourceBands = new Band<TSourcePixelType, TSourceBandData>[source.BandCount];
                for (int b = 0; b < SourceBands.Length; b++)
                {
                    SourceBands[b] = source[b];
                }
            }
            this.lockObject = lockObject;
        }

        /// <summary>
        /// The loops run over entry.Length, so Target, Converter and SourceBands must each have at
        /// least as many bands as the entry has blocks.
        /// </summary>
        public void RunWorkItem(BlockData<TPixelType>[] entry)
        {
            // SetLockObject returns the thread's previous lock object, which the finally block
            // puts back even when an insert throws.
            var oldLockObject = CurrentThread.SetLockObject(this.lockObject);
            try
            {             
                // With a transform, one call fills every band's block and the blocks are accepted
                // afterwards; without one, each band is resampled and accepted in turn.
                if (CoordTransform != null)
                {
                    // for some reasons the multithreaded version is not faster, so we use the non-threaded one
                    BlockDataHelpers.InsertTransformedMultiBand<TPixelType, TConverter, TSourcePixelType, TSourceBandData>(
                       this.Target, this.Converter, entry, this.InsertTransformedInfo.ProjectionQuality, this.CoordTransform, this.InsertTransformedInfo.ResamplingType, this.InsertTransformedInfo.NoDataThresh, this.InsertTransformedInfo.InsertNoData, this.InsertTransformedInfo.CanCopyValuesSamePixelType, this.SourceBands);

                    // accept block changes
                    for (int b = 0; b < entry.Length; b++)
                    {
                        // Each block is accepted only after its pixels have been written into it.
                        this.Target[b].AcceptBlockChanges(entry[b]);
                    }
                }
                else
                {
                    for (int b = 0; b < entry.Length; b++)
                    {
                        // Converter[b] turns source values into band b's pixel type, and
                        // SourceBands[b] is the source band chosen by the mapping in the
                        // constructor.
                        BlockDataHelpers.InsertResampled(this.Target[b], this.Converter[b], entry[b], this.InsertTransformedInfo.ResamplingType, this.InsertTransformedInfo.NoDataThresh, this.InsertTransformedInfo.InsertNoData, this.InsertTransformedInfo.CanCopyValuesSamePixelType, this.SourceBands[b]);
                        // accept block changes
                        this.Target[b].AcceptBlockChanges(entry[b]);
                    }
                }
            }
            finally
            {
                CurrentThread.SetLockObject(oldLockObject);
            }
        }

        /// <summary>
        /// Only the copies this worker owns are disposed; the target raster stays open.
        /// </summary>
        public void Dispose()
        {
            this.Source.Dispose();
            this.CoordTransform?.Dispose();
        }
    }
    /// <summary>
    /// Same flow as the multi-band worker, for one target band and one source band with a single
    /// converter.
    /// </summary>
    class InsertTransformedWorkerSingleBand<TPixelType, TBandData, TConverter, TSourcePixelType, TSourceBandData> : IDisposableItemWorker<BlockData<TPixelType>>
        where TBandData : struct, IBandData<TPixelType> where TPixelType : unmanaged, System.IConvertible, System.IComparable<TPixelType>
        where TConverter : struct, IToPixelTypeConverter<TPixelType>
        where TSourcePixelType : unmanaged, System.IConvertible, System.IComparable<TSourcePixelType>
        where TSourceBandData : struct, IBandData<TSourcePixelType>
    {
        public readonly Band<TPixelType, TBandData> Target;
        public readonly TConverter Converter;
        public readonly DataRaster<TSourcePixelType, TSourceBandData> SourceRaster;
        public readonly Band<TSourcePixelType, TSourceBandData> Source;
        public readonly ICoordTransform CoordTransform;
        public readonly InsertTransformedInfo InsertTransformedInfo;
        readonly LockObject lockObject;

        public InsertTransformedWorkerSingleBand(
            Band<TPixelType, TBandData> target, TConverter converter,
            DataRaster<TSourcePixelType, TSourceBandData> sourceRaster, int sourceBandIndex,
            ICoordTransform coordTransform,
            InsertTransformedInfo insertTransformedInfo, LockObject lockObject)
        {
            Target = target;
            Converter = converter;
            SourceRaster = sourceRaster;
            // The band is looked up once in the worker's own raster copy, so every work item reads
            // from that copy.
            Source = SourceRaster[sourceBandIndex];
            CoordTransform = coordTransform;
            InsertTransformedInfo = insertTransformedInfo;
            this.lockObject = lockObject;
        }

        public void RunWorkItem(BlockData<TPixelType> entry)
        {
            var oldLockObject = CurrentThread.SetLockObject(this.lockObject);
            try
            {
                // Both branches write into the entry, which is then accepted once after the if,
                // whichever branch ran.
                if (CoordTransform != null)
                {
                    // for some reasons the multithreaded version is not faster, so we use the non-threaded one
                    BlockDataHelpers.InsertTransformed(
                       this.Target, this.Converter, entry, this.InsertTransformedInfo.ProjectionQuality, this.CoordTransform, this.InsertTransformedInfo.ResamplingType, this.InsertTransformedInfo.NoDataThresh, this.InsertTransformedInfo.InsertNoData, this.InsertTransformedInfo.CanCopyValuesSamePixelType, this.Source);
                }
                else
                {
                    BlockDataHelpers.InsertResampled(this.Target, this.Converter, entry, this.InsertTransformedInfo.ResamplingType, this.InsertTransformedInfo.NoDataThresh, this.InsertTransformedInfo.InsertNoData, this.InsertTransformedInfo.CanCopyValuesSamePixelType, this.Source);
                }
                // accept block changes
                this.Target.AcceptBlockChanges(entry);
            }
            finally
            {
                CurrentThread.SetLockObject(oldLockObject);
            }
        }

        public void Dispose()
        {
            // Disposes the whole raster copy rather than just the band, since the copy was made
            // for this worker.
            this.SourceRaster.Dispose();
            this.CoordTransform?.Dispose();
        }
    }

    /// <summary>
    /// Settings shared by every worker of one insert; all fields are readonly and set once in the
    /// constructor, so workers on different threads read the same values.
    /// </summary>
    public class InsertTransformedInfo
    {
        public readonly ProjectionQuality ProjectionQuality;
        public readonly ResamplingTypes ResamplingType;
        public readonly double NoDataThresh;
        public readonly bool InsertNoData;
        public readonly bool CanCopyValuesSamePixelType;
        public InsertTransformedInfo(ProjectionQuality projectionQuality, ResamplingTypes resamplingType, double noDataThresh, bool insertNoData, bool canCopyValuesSamePixelType)
        {
            ProjectionQuality = projectionQuality;
            ResamplingType = resamplingType;
            NoDataThresh = noDataThresh;
            InsertNoData = insertNoData;
            CanCopyValuesSamePixelType = canCopyValuesSamePixelType;
        }
    }    
}
