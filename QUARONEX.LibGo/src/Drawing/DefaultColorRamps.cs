/*
 * Holds the string keys of the built-in color ramps as compile-time constants, so that callers
 * name a ramp by a fixed lowercase, hyphen-separated key. Because the values are const, they are
 * copied into calling assemblies at build time, so changing a string here requires those
 * assemblies to be rebuilt. Several keys come in mirrored pairs whose strings list the same colors
 * in reverse order, such as GREENYELLOWRED and REDYELLOWGREEN.
 */
using System.Xml.Serialization;
using QUARONEX.LibGo.Helpers;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.Drawing;

public static class DefaultColorRamps
{
    public const string GRAY = "gray";
    public const string GRAY_INVERTED = "gray-inverted";
    public const string GREENYELLOWRED = "green-yellow-red";
    public const string REDYELLOWGREEN = "red-yellow-green";
    public const string TRANSPARENTWHITE = "transparent-white";
    public const string WHITETRANSPARENT = "white-transparent";
    public const string TRANSPARENTWHITEGRAY = "transparent-white-gray";
    public const string RAINBOW = "rainbow";
    public const string RED_WHITE_GREEN = "red-white-green";
    public const string HEIGHTS1 = "heights1";
    public const string HEIGHTS2 = "heights2";
    /** heights without red and green which is reserved for nodata values */
    public const string HEIGHTS3 = "heights3";
    public const string BLUE_GREEN_YELLOW = "blue-green-yellow";
    public const string RED_YELLOW_GREEN_BLUE = "red-yellow-green-blue";
    public const string GREEN_RED = "green-red";
    public const string RED_GREEN = "red-green";
}
