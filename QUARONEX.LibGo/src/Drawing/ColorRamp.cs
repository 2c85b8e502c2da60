/*
 * Maps a position s to a colour by linear interpolation over a byte ramp packed as four-byte
 * entries in blue, green, red, alpha order. The double overloads clamp s to [0, 1], scale it to
 * entry space, and blend the two neighbouring entries by the fractional part. getColor(double)
 * clamps and then calls getColorUnsafe, while GetColorAt and GetRawValueAt clamp the caller's
 * variable in place before sampling. After Dispose, Data is null and any accessor throws a
 * NullReferenceException.
 */
using System;

namespace QUARONEX.LibGo.Drawing {
  public class ColorRamp : IDisposable {
    /// <summary>
    /// Number of whole entries, fixed at construction; any trailing bytes past a multiple of four
    /// are ignored.
    /// </summary>
    public readonly int ColorCount;

    public byte[] Data { get; private set; }

    /// <summary>
    /// Byte offsets within an entry; storage is blue first, so red sits at offset 2.
    /// </summary>
    public const int blueChan = 0;
    public const int greenChan = 1;
    public const int redChan = 2;
    public const int alphaChan = 3;

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        Data = null;
      }
    }

    public ColorRamp(byte[] _data) {
      ColorCount = _data.Length / 4;
      this.Data = _data;
    }

    public byte getColor(int i, int chan) {
      return Data[4*i + chan];
    }

    public double getColor(double s, int chan) {
      // Get a color from the ramp.
      if (s < 0) s = 0;
      else if (s > 1) s = 1;
      // With 5 entries and s = 0.3, s becomes 1.2, so a = 1, b = 2, and the result is 0.8 of entry
      // 1 plus 0.2 of entry 2.
      s *= ColorCount - 1;
      int a = (int) s;
      int b = a + 1;
      // At s = 1, a is already the last entry, so b is pulled back to it and remain is 0.
      if (b >= ColorCount) {
        b = a;
      }
      var remain = s - a;
      var result = (1 - remain) * Data[4 * a + chan] + remain * Data[4 * b + chan];
      return result;
    }

    public void getColor(double s, in Span<double> outColor) {
      if (s < 0) s = 0;
      else if (s > 1) s = 1;
      s *= ColorCount - 1;
      int a = (int) s;
      int b = a + 1;
      if (b >= ColorCount) {
        b = a;
      }
      var remain = s - a;
      var iremain = 1 - remain;
      a *= 4;
      b *= 4;
      // Writes red, green, blue, alpha, reversing the stored order of the first three; outColor
      // needs at least four elements.
      outColor[0] = iremain * Data[a + 2] + remain * Data[b + 2];
      outColor[1] = iremain * Data[a + 1] + remain * Data[b + 1];
      outColor[2] = iremain * Data[a + 0] + remain * Data[b + 0];
      outColor[3] = iremain * Data[a + 3] + remain * Data[b + 3];
    }

    public ColorValue getColor(double s) {
      // Get a color from the ramp.
      if (s < 0) s = 0;
      else if (s > 1) s = 1;
      return getColorUnsafe(s);
    }

    /// <summary>
    /// Does no clamping, so callers must pass s already in [0, 1].
    /// </summary>
    public ColorValue getColorUnsafe(double s) {
      // Get a color from the ramp.
      s *= ColorCount - 1;
      ColorValue cv;
      int a = (int) s;
      int b = a + 1;
      if (b >= ColorCount) {
        b = a;
      }
      var remain = s - a;
      var iremain = 1 - remain;
      a *= 4;
      b *= 4;
      cv.Red   = iremain * Data[a + 2] + remain * Data[b + 2];
      cv.Green = iremain * Data[a + 1] + remain * Data[b + 1];
      cv.Blue  = iremain * Data[a + 0] + remain * Data[b + 0];
      cv.Alpha = iremain * Data[a + 3] + remain * Data[b + 3];

      return cv;
    }

    public byte getRed(int i) {
      return Data[4 * i + redChan];
    }

    public byte getGreen(int i) {
      return Data[4 * i + greenChan];
    }

    public byte getBlue(int i) {
      return Data[4 * i + blueChan];
    }

    public byte getAlpha(int i) {
      return Data[4 * i + alphaChan];
    }

    /// <summary>
    /// Grey value of the ramp at s, for a ramp used on one channel: s is clamped to [0, 1] in
    /// place and the red channel at s returned.
    /// </summary>
    public double GetRawValueAt(ref double s) {
      // The result is on the byte scale 0 to 255, not normalised.
      s = Math.Clamp(s, 0, 1);
      return getColor(s, redChan);
    }

    /// <summary>
    /// Colour of the ramp at s; s is clamped to [0, 1] in place.
    /// </summary>
    public void GetColorAt(ref double s, out double red, out double green, out double blue, out double alpha) {
      s = Math.Clamp(s, 0, 1);
      var cv = getColorUnsafe(s);
      red = cv.Red;
      green = cv.Green;
      blue = cv.Blue;
      alpha = cv.Alpha;
    }

  }

}
