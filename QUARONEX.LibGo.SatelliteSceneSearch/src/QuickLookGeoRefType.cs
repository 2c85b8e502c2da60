namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    /// <summary>
    /// Values follow declaration order, from None = 0 to CreateSquareCellWorldfile = 6. Inserting
    /// or reordering members changes any stored numbers.
    /// </summary>
    public enum QuickLookGeoRefType
    {
        /// <summary>
        /// No creation of WarpedQuickLooks
        /// </summary>
        None,
        /// <summary>
        /// Download if possible
        /// </summary>
        Download,
        /// <summary>
        /// Calculate Coordinates
        /// </summary>
        Calculate,
        /// <summary>
        /// Warp QuickLooks
        /// </summary>
        Warp,

        /// <summary>
        /// Calculate and Warp
        /// </summary>
        CalculateAndWarp,

        /// <summary>
        /// Calculus worldfiles for a cell-free layout
        /// </summary>
        CreateWorldFile,

        /// <summary>
        /// Calculus worldfiles for a cell layout, 256x256px-Cells
        /// </summary>
        CreateSquareCellWorldfile,
    }
}
