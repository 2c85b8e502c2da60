/*
 * Reads SEG-Y files as a single-band raster in which each column is a trace and each row a sample.
 * The helpers read the 3200-byte text header and the 400-byte binary header. From these they take
 * the sample interval, the samples per trace and the format code, and they derive the trace count
 * from the file length. They can also collect each trace header's X/Y as a shot point. The pixel
 * type chosen from the format code becomes the generic argument of the reader. The reader keeps
 * the file open, hands block reads to a format-specific band reader under a lock, and rejects
 * writes.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System.Numerics;
using DummyNumber = QUARONEX.LibGo.Helpers.NumericConverters.DummyNumber;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Read-only SEG-Y raster. TPixelType must be the type that CreateBandReader expects for
/// dataFormat.
/// </summary>
public sealed class SegyRasterReaderWriter<TPixelType> : RasterReaderWriter<TPixelType>, ISegyRasterReaderWriter where TPixelType :unmanaged, IBinaryNumber<TPixelType>
{
    int dataFormat;
    FileStream? ds;
    readonly PinnedAllocatorMode allocatorMode;
    
    readonly SegyBandReaderWriter.BaseBandReader<TPixelType> bandReader;
    readonly object lockObject = new object();

    public override RasterReaderType ReaderType => RasterReaderType.SEGY;

    /// <summary>
    /// The constructor overwrites the default of 1 with the header's interval.
    /// </summary>
    public double SampleInterval { get; } = 1;
    public int TraceCount => this.info.Width;
    public int SamplesPerTrace => this.info.Height;
    public double BaseHeight { get; }

    /// <summary>
    /// For example, an interval of 4 with 1000 samples gives 4000, in the interval's unit.
    /// </summary>
    public double Depth => this.SampleInterval * this.SamplesPerTrace;

    public ShotPoint[] ShotPoints { get; }    

    /// <summary>
    /// The file stream opened here stays open for the reader's lifetime and is closed in Dispose.
    /// The name is the file name only when the path is a valid file path.
    /// </summary>
    public SegyRasterReaderWriter(string fileName, RasterInformation info, int dataFormat, double baseHeight, double sampleInterval, ShotPoint[] shotPoints)
    {
        this.editMode = false;
        this.isTempRaster = false;
        this.filePath = fileName;
        this.isRealRawFile = RasterHelpers.IsValidFilePath(this.filePath);
        this.isSecretFilePath = false;
        if (this.isRealRawFile)
            this.name = Path.GetFileName(this.filePath);
        else
            this.name = this.filePath;
        this.info = info;
        this.dataFormat = dataFormat;
        this.BaseHeight = baseHeight;
        this.SampleInterval = sampleInterval;
        this.ShotPoints = shotPoints;
        this.ds = File.OpenRead(fileName);

        this.bandReader = CreateBandReader();
    }

    /// <summary>
    /// The format code picks the band reader. Casting self to a concrete SegyRasterReaderWriter
    /// throws unless TPixelType is that case's type, so this switch has to agree with getPixelType.
    /// Codes outside the cases throw.
    /// </summary>
    SegyBandReaderWriter.BaseBandReader<TPixelType> CreateBandReader()
    {
        var ds = this.ds!;
        object self = this;
        object bandReader = dataFormat switch
        {
            1 => new SegyBandReaderWriter.IBMFloatBandReader(ds, (SegyRasterReaderWriter<float>)self),
            2 => new SegyBandReaderWriter.RevIntBandReader(ds, (SegyRasterReaderWriter<int>)self),
            3 => new SegyBandReaderWriter.RevShortBandReader(ds, (SegyRasterReaderWriter<short>)self),
            4 => new SegyBandReaderWriter.FloatBandReader(ds, (SegyRasterReaderWriter<float>)self),
            5 => new SegyBandReaderWriter.RevFloatBandReader(ds, (SegyRasterReaderWriter<float>)self),
            6 or 8 => new SegyBandReaderWriter.SByteBandReader(ds, (SegyRasterReaderWriter<sbyte>)self),
            _ => throw new Exception("Unsupported PixelType")
        };
        return (SegyBandReaderWriter.BaseBandReader<TPixelType>)bandReader;
    }

    /// <summary>
    /// Setting ds to null makes a second Dispose do nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.ds != null)
            {
                this.ds.Close();
                this.ds.Dispose();
                if (this.isTempRaster)
                    FileHelpers.DeleteRasterFiles(this.filePath);
            }
            this.ds = null;
        }
    }

    public override void FlushCache()
    {
        this.ds?.Flush();
    }

    public override void ClearCachedStats() { }
    /// <summary>
    /// No statistics are provided for SEG-Y data; the method returns null.
    /// </summary>
    public override BandStats TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
    {
        return null;
    }

    /// <summary>
    /// A native block is one whole trace: 1 column wide and SamplesPerTrace rows high.
    /// </summary>
    public override void GetNativeBlockSize(out int w, out int h)
    {
        w = 1;
        h = this.SamplesPerTrace;
    }
    public override RasterBlockSetup? NativeBlockSetup => null;

    /// <summary>
    /// Fills the block's samples from the traces it covers; reads are serialized because the band
    /// reader shares one file stream and one trace buffer.
    /// </summary>
    public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
    {
        InitBlock(blockSetup, block, false, initValue, this.allocatorMode);
        // Converts the block index into the block's pixel origin. For example, block (5,0) with
        // block size 1×1000 starts at trace 5, sample 0.
        var start = new Index2(block.BlockIndex.X * blockSetup.BlockSize.X, block.BlockIndex.Y * blockSetup.BlockSize.Y);
        lock (this.lockObject)
        {
            // When combined channels are set, the same data is read into each channel's span.
            if (blockSetup.CombinedChannelIndices.IsNotDefault())
            {
                foreach (var chancom in blockSetup.CombinedChannelIndices)
                    this.bandReader.readBlock(start, block.GetBlockSpan(chancom.DataIndex));
            }
            else
                this.bandReader.readBlock(start, block.GetBlockSpan(0));
        }
    }

    public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
    {
        throw new NotSupportedException();
    }

}



public static class SegyRasterReaderHelpers
{
    /// <summary>
    /// Opens the file without reading shot points.
    /// </summary>
    public static ISegyRasterReaderWriter openReaderFromFile(string fileName, bool edit)
    {
        bool readShotPnts = false;
        return CreateReader(fileName, readShotPnts);
    }


    /// <summary>
    /// The raster gets a unit extent from (0,0) to (1,1), one band and no top-left value. Positions
    /// along the line come from the shot points, not from this extent.
    /// </summary>
    public static ISegyRasterReaderWriter CreateReader(string filePath, bool tryToReadShotPoints)
    {
        double? tlf = null;
        var (width, height, dataFormat, baseHeight, sampleInterval, shotpoints) = readSGYInfo(filePath, tryToReadShotPoints);
        var ul = new DVector2(0, 0);
        var lr = new DVector2(1, 1);
        var pixelType = getPixelType(dataFormat);
        var info = new RasterInformation(width, height, pixelType, tlf, 1, ul, lr, null);
        // Generics.Call replaces DummyNumber with the pixel type mapped from the format code.
        return (ISegyRasterReaderWriter)Generics.Call(CreateReader<DummyNumber>, filePath, info, dataFormat, 
        baseHeight, sampleInterval, shotpoints,
        RasterInformation.GetPixelType(info.PixelType));
    }

    static SegyRasterReaderWriter<TPixelType> CreateReader<TPixelType>(string fileName, RasterInformation info, int dataFormat, double baseHeight, double sampleInterval, ShotPoint[] shotPoints) where TPixelType:unmanaged, IBinaryNumber<TPixelType>
    {
        return new SegyRasterReaderWriter<TPixelType>(fileName, info, dataFormat, baseHeight, sampleInterval, shotPoints);
    }
    
    /// <summary>
    /// Only headers are read here; the stream is opened and closed within this call.
    /// </summary>
    static (int tracesCnt, int nSamplesPerTrace, int dataFormat, double baseHeight, double sampleInterval, ShotPoint[]? shotPoints) readSGYInfo(string filePath, bool readShotPnts)
    {
        int tracesCnt, nSamplesPerTrace, dataFormat;
        double baseHeight, sampleInterval;
        ShotPoint[]? shotPoints;

        var buf = new byte[3200];
        var buf2 = new byte[400];
        var ds = File.OpenRead(filePath);
        ds.ForceRead(buf, 0, 3200);
        ds.ForceRead(buf2, 0, 400);
        long fileLen = ds.Length;
        
        baseHeight = 0;
        // The binary header stores the interval as a big-endian short in microseconds. Dividing by
        // 1000 gives milliseconds; for example, 4000 gives 4.0.
        sampleInterval = (readShort(buf2, 17)) / 1000.0; // Sample rat. in milisec
        if (sampleInterval > 100.0) // has to be 0-99 millisec not in microsec
            sampleInterval = sampleInterval / 1000.0;

        nSamplesPerTrace = readShort(buf2, 21);  //Number of samples/trace
        dataFormat = readShort(buf2, 25);	 //Sample format code
        // Bytes per sample: 2 for format 3, 1 for formats 6 and 8, and 4 otherwise. Together with
        // the 240-byte trace header this gives the trace length.
        int nSampByt;
        if(dataFormat == 3) nSampByt = 2;
        else if(dataFormat == 6 || dataFormat == 8) nSampByt = 1;
        else nSampByt = 4;

        int traceLen = 240 + nSamplesPerTrace * nSampByt;
        // A non-positive interval or sample count, or a format code outside 1 to 8 or equal to 7,
        // makes the file unreadable.
        if(sampleInterval <= 0 || nSamplesPerTrace <= 0 || dataFormat < 1 || dataFormat > 8 || dataFormat == 7 || traceLen <= 240)
        {
            ds.Close();
            throw new Exception(filePath + ": bad SEGY file");
        }
        // Traces that do not fit completely are dropped. For example, 46000 bytes with 4240-byte
        // traces gives (46000-3600)/4240 = 10.
        tracesCnt = (int) ((fileLen-3600)/traceLen);

        shotPoints = null;
        if (readShotPnts)
        {
            var buf3 = new byte[traceLen];

            try
            {
                // The first trace header supplies the coordinate scalar and a sample X value,
                // which are used to pick the divisor.
                ds.Seek(3600, SeekOrigin.Begin);
                ds.ForceRead(buf3, 0, 240);
                double scalex = readInt(buf3, 73);
                double scaley = readInt(buf3, 77);
                double scalCo = readShort(buf3, 71);
                // A positive scalar s multiplies the coordinates, because they are divided by 1/s.
                // A negative scalar divides by its magnitude; for example, -100 divides by 100.
                if (scalCo > 0) scalCo = 1.0 / scalCo;
                else if (scalCo < 0) scalCo = -scalCo;
                else if (scalCo == 0)
                {
                    // With no scalar, the divisor grows by tens until the first X is at most
                    // 10000000 in magnitude. For example, X = 123456789 gives a divisor of 100 and
                    // 1234567.89.
                    scalCo = 1.0;
                    while (Math.Abs(scalex / scalCo) > 10000000) scalCo *= 10;
                }
                shotPoints = new ShotPoint[tracesCnt];
                for (var i = 0; i < tracesCnt; i++)
                {
                    // The long cast keeps the offset from overflowing int in files above 2 GB.
                    ds.Seek(3600 + (long)i * traceLen, SeekOrigin.Begin);
                    ds.ForceRead(buf3, 0, 240);
                    scalex = readInt(buf3, 73) / scalCo;
                    scaley = readInt(buf3, 77) / scalCo;
                    // A trace at (0,0) throws, and the catch below then drops all shot points, as
                    // it does on any read error.
                    if (scalex == 0 && scaley == 0) throw new Exception("Invalid Position");
                    shotPoints[i] = new ShotPoint(i, scalex, scaley);
                }
            }
            catch (Exception)
            {
                shotPoints = null;
            }
            buf3 = null;
        }
        buf = null; buf2 = null;
        ds.Close(); ds = null;
        return (tracesCnt, nSamplesPerTrace, dataFormat, baseHeight, sampleInterval, shotPoints);
    }

    /// <summary>
    /// Reads the big-endian 16-bit value whose first byte is at the 1-based position nbyte, so 17
    /// reads buf[16] and buf[17]. Writing the low byte to the first memory byte gives the right
    /// value on little-endian hosts.
    /// </summary>
    static unsafe short readShort(byte[] buf, int nbyte)
    {
        short ret;
        byte* pRet = (byte*)&ret;
        *pRet = buf[nbyte];
        pRet[1] = buf[nbyte - 1];
        return ret;
    }

    /// <summary>
    /// Same as readShort for 32 bits: the four bytes at the 1-based positions nbyte to nbyte+3 are
    /// reversed into memory.
    /// </summary>
    static unsafe int readInt(byte[] buf, int nbyte)
    {
        int ret;
        byte* pRet = (byte*)&ret;
        *pRet = buf[nbyte + 2];
        pRet[1] = buf[nbyte + 1];
        pRet[2] = buf[nbyte];
        pRet[3] = buf[nbyte - 1];
        return ret;
    }

    /// <summary>
    /// This must map each code to the pixel type whose generic type CreateBandReader casts to.
    /// </summary>
    static RasterPixelType getPixelType(int dataFormat)
    {
        return dataFormat switch
        {
            1 => RasterPixelType.PT_FLOAT,
            2 => RasterPixelType.PT_LONG,
            3 => RasterPixelType.PT_SHORT,
            4 => RasterPixelType.PT_FLOAT,
            5 => RasterPixelType.PT_FLOAT,
            6 or 8 => RasterPixelType.PT_CHAR,
            _ => RasterPixelType.PT_UNKNOWN,
        };
    }
}
