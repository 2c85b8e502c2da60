using System;

namespace OSGeo.GDAL
{
    /// <summary>
    /// Specifies what information will be retrieved by a file status call.
    /// </summary>
    [Flags]
    internal enum VsiStatFlag
    {
        /// <summary>
        /// Requests all capabilities provided by the system by passing in a value of 0.
        /// </summary>
        Everything = 0,
        /// <summary>
        /// Requests that the information on whether or not the specified file exists is stored in st_mode by passing in the flag VSI_STAT_EXISTS_FLAG.
        /// </summary>
        VSI_STAT_EXISTS_FLAG = 1 << 0,  // 0x01
        /// <summary>
        /// Requests that the information about whether the entity is a file, directory, symbolic link is stored in st_mode by passing in the flag VSI_STAT_NATURE_FLAG.
        /// </summary>
        VSI_STAT_NATURE_FLAG = 1 << 1, // 0x02
        /// <summary>
        /// Requests that the size of the entry is stored in st_size by passing in the flag VSI_STAT_SIZE_FLAG.
        /// </summary>
        VSI_STAT_SIZE_FLAG = 1 << 2,  // 0x04
    }
}
