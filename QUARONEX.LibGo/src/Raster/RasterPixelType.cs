namespace QUARONEX.LibGo.Raster
{
	/// <summary>
	///   supported by FileGDB, seems not to be supported by Esri
	/// </summary>
	public enum RasterPixelType   //Description
	{
		/// <summary>
		/// PT_UNKNOWN is negative so that every valid type is zero or greater.
		/// </summary>
		PT_UNKNOWN = -1,              //Unknown or unspecified type
		PT_U1      = 0,               // not supported by Esri
		PT_U2      = 1,               //  not supported by Esri
		PT_U4      = 2,                 // not supported by Esri
		/// <summary>
		/// Values up to PT_DOUBLE follow the FileGDB order; the types after it are appended and
		/// must not be renumbered.
		/// </summary>
		PT_UCHAR   = 3,                  // "Byte"
		PT_CHAR    = 4,                     // not supported by Esri
		PT_USHORT  = 5,        // Sixteen bit unsigned integer
		PT_SHORT   = 6,        // Sixteen bit signed integer
		PT_ULONG   = 7,	     // Thirty two bit unsigned integer
		PT_LONG    = 8,	     // Thirty two bit signed integer
		PT_FLOAT   = 9,	     // Thirty two bit floating point [32bit], approx. 7.0 digits decimal precision
		PT_DOUBLE  = 10,      // Sixty four bit floating point[64bit], approx.15-17 digits decimal precision
		PT_Int64   = 11,      // Sixty four bit signed integer
		PT_UInt64  = 12,      // Sixty four bit unsigned integer
		/// <summary>
		/// PT_HALF is sixteen bit float, the smallest float type, yet it is numbered last.
		/// </summary>
		PT_HALF    = 13	    // Sixteen bit floating point
	}
}
