using System.Globalization;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Tests;

// Values read from text: property values with units, and arrays written with a culture.
public class ValueTextConversionTests
{
    [Fact]
    public void ChangeTypeEx_StripsUnitForFloatsAndKeepsWideIntegers()
    {
        Assert.Equal(12.5, "12.5 m".ChangeTypeEx(typeof(double)));
        Assert.Equal(5_000_000_000L, "5000000000".ChangeTypeEx(typeof(long)));
    }

    // A culture whose decimal separator is the element separator ','.
    [Fact]
    public void ArrayFormatter_RoundTripsDoublesWithCommaDecimalSeparator()
    {
        var commaCulture = new NumberFormatInfo { NumberDecimalSeparator = "," };
        double[] values = [1.5, 2.25];

        string text = values.ToFormattedString(commaCulture);
        var parsed = text.ParseArrayFromString(typeof(double), commaCulture);

        Assert.Equal(values, (double[])parsed);
    }
}
