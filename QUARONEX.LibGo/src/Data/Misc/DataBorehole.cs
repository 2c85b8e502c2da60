/*
 * Loads a borehole log from a text file whose data section starts with a line "~A DEPTH ...",
 * parsing each column into floats with its min and max, converting depth from feet when flagged,
 * and resampling every column to at most 4096 samples. The constructor then builds a vertical line
 * below the borehole point from the depth column and registers the column names with
 * BoreholeColumns, which Dispose undoes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Misc;

public sealed class DataBorehole : IDisposable
{
    /// <summary>
    /// Marks missing samples; these are kept in the data but excluded from min and max.
    /// </summary>
    public const float DEFAULT_NO_DATA_VAL = -32768f;
    public const float FOOT2METER = 0.3048f;
    /// <summary>
    /// Upper limit on samples per column after resampling.
    /// </summary>
    public const int MaxSize = 4096;

    public bool IsInFeet { get; } = true;

    public string Name { get; }

    public string FilePath { get; }

    public string Status { get; }

    public float Depth { get; private set; }

    public int SampleCnt { get; private set; }

    /// <summary>
    /// Number of rows read from the file before capping at MaxSize.
    /// </summary>
    public int SampleCntOrig { get; private set; }

    public DPoint Borepoint { get; }

    public DLine Boreline { get; }

    public ISpatRef SpatialReference => this.Borepoint.SpatRef;

    /// <summary>
    /// Keyed by upper-cased column name; the first column is always DEPTH.
    /// </summary>
    public Dictionary<string, DataBorehole.FloatArray> Data { get; private set; }

    public DataBorehole(
      string _fileName,
      string _status,
      bool _isInFeet,
      DVector3 _wpos,
      ISpatRef spatRef)
    {
      this.Name = Path.GetFileName(_fileName);
      this.FilePath = _fileName;
      this.Status = _status;
      this.IsInFeet = _isInFeet;
      this.Borepoint = new DPoint(_wpos, spatRef);
      // Order matters: computeBoreline reads Data["DEPTH"] and SampleCnt, and addCols registers
      // Data, so both need the file read first.
      this.readDataFromFile();
      this.Boreline = this.computeBoreline();
      BoreholeColumns.addCols(this.Data);
    }

    /// <summary>
    /// Must run once per instance; a second call decrements the shared counts again and throws once
    /// a name is already gone.
    /// </summary>
    public void Dispose() => BoreholeColumns.removeCols(this.Data);

    private void readDataFromFile()
    {
      if (this.Data != null)
        return;
      string[] columnNames = null;
      char[] separators = new char[1]{ ' ' };
      // Default no-data token, replaced by the value after a "NULL." header line; tokens are
      // compared as exact strings, so "-999.25" would not match "-999.2500".
      string nullValue = "-999.2500";
      bool headerFound = false;
      List<float>[] values = null;
      using (IStreamHandler streamHandler = FS.OpenFile(this.FilePath))
      {
        using (StreamReader streamReader = new StreamReader(streamHandler.Stream))
        {
          // Header lines are scanned only up to the "~A" line, so a "NULL." line after it is not
          // seen.
          while (!streamReader.EndOfStream && !headerFound)
          {
            string[] tokens = streamReader.ReadLine().Split(separators, StringSplitOptions.RemoveEmptyEntries);
            // Needs "~A", "DEPTH" and at least one more token; the column names are the tokens
            // after "~A".
            if (tokens.Length > 2 && tokens[0].ToUpper() == "~A" && tokens[1].ToUpper() == "DEPTH")
            {
              // One fewer than the token count because "~A" itself is not a column.
              columnNames = new string[tokens.Length - 1];
              values = new List<float>[columnNames.Length];
              for (int index = 0; index < columnNames.Length; ++index)
              {
                values[index] = new List<float>();
                columnNames[index] = tokens[1 + index].ToUpper();
              }
              headerFound = true;
            }
            else if (tokens.Length >= 2 && tokens[0].ToUpper() == "NULL.")
              nullValue = tokens[1].Trim(':', ';');
          }
          if (!headerFound)
          {
            streamReader.Close();
            throw new Exception("Could not find Headerline in " + this.FilePath);
          }
          // Reused for every data line.
          float[] row = new float[values.Length];
          float[] mins = new float[values.Length];
          float[] maxs = new float[values.Length];
          for (int index = 0; index < columnNames.Length; ++index)
          {
            // Extreme start values let the first valid sample set both; a column with only no-data
            // samples keeps float.MaxValue and float.MinValue.
            mins[index] = float.MaxValue;
            maxs[index] = float.MinValue;
          }
          while (!streamReader.EndOfStream)
          {
            string[] tokens = streamReader.ReadLine().Split(separators, StringSplitOptions.RemoveEmptyEntries);
            // Lines with a different token count than the header are skipped without a message.
            if (tokens.Length == values.Length)
            {
              try
              {
                // All tokens are parsed before anything is added, so a FormatException drops the
                // whole row and the columns stay equal in length.
                for (int index = 0; index < tokens.Length; ++index)
                {
                  if (tokens[index] == nullValue)
                    row[index] = DEFAULT_NO_DATA_VAL;
                  else
                    row[index] = float.Parse(tokens[index], CultureInfo.InvariantCulture);
                }
                for (int index = 0; index < tokens.Length; ++index)
                {
                  if (row[index] != DEFAULT_NO_DATA_VAL)
                  {
                    // Only column 0, DEPTH, is converted, e.g. 100 ft becomes 30.48 m; its min and
                    // max are therefore in meters.
                    if (this.IsInFeet && index == 0)
                      row[index] *= FOOT2METER;
                    if (row[index] < mins[index])
                      mins[index] = row[index];
                    if (row[index] > maxs[index])
                      maxs[index] = row[index];
                  }
                  values[index].Add(row[index]);
                }
              }
              catch (FormatException ex)
              {
                GlobalLog.LogError(ex, "Could not read borehole data");
              }
            }
          }
          // Every column holds the same count, so column 0 stands for all.
          this.SampleCntOrig = values[0].Count;
          // E.g. 10000 rows are cut to 4096 samples, while 500 stay 500.
          int sampleCount = Math.Min(values[0].Count, MaxSize);
          this.SampleCnt = sampleCount;
          int colStride = 1;
          this.Data = new Dictionary<string, DataBorehole.FloatArray>(values.Length);
          // Each column is resampled from its read length to sampleCount; min and max stay those
          // of the values as read.
          for (int index = 0; index < columnNames.Length; ++index)
            this.Data[columnNames[index]] = new DataBorehole.FloatArray(Resample.resample(values[index].ToArray(), values[index].Count, 1, sampleCount, colStride, true, DEFAULT_NO_DATA_VAL), mins[index], maxs[index]);
        }
      }
    }

    private DLine computeBoreline()
    {
      DataBorehole.FloatArray floatArray = this.Data["DEPTH"];
      float[] data = floatArray.data;
      // Depth is the span of the depth column, e.g. 10 m to 310 m gives 300.
      this.Depth = floatArray.max - floatArray.min;
      DVector2 vec2 = this.Borepoint.Vec2;
      double z = this.Borepoint.Z;
      ImmutableArrayFixedSizeBuilder<DVector2> positionsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(this.SampleCnt);
      ImmutableArrayFixedSizeBuilder<double> heightsBuilder = new ImmutableArrayFixedSizeBuilder<double>(this.SampleCnt);
      // Every vertex shares the borehole's 2D position; height is the borehole Z minus the sample
      // depth, e.g. Z 250 and depth 30.48 give 219.52.
      for (int index = 0; index < this.SampleCnt; ++index)
      {
        positionsBuilder[index] = vec2;
        heightsBuilder[index] = z - data[index];
      }
      return new DLine(positionsBuilder.MoveToImmutable(), heightsBuilder.MoveToImmutable(), this.Borepoint.SpatRef);
    }

    /// <summary>
    /// One column's samples plus the min and max of its valid values before resampling.
    /// </summary>
    public class FloatArray
    {
      public readonly float min;
      public readonly float max;
      public readonly float[] data;

      public FloatArray(float[] _data, float _min, float _max)
      {
        this.min = _min;
        this.max = _max;
        this.data = _data;
      }
    }
}
