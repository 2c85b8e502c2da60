namespace QUARONEX.LibGo.Raster
{
    using System.IO;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Vector;
    /// <summary>
    /// Definition of a raster skew
    /// </summary>
    public class RasterSkew : IBinaryExportable
    {
        /// <summary>
        /// The corner of the raster in map coordinate system before skew
        /// </summary>
        public readonly DVector2 Corner;
        /// <summary>
        /// The coordinate change with column change in map coordinates after skew
        /// </summary>
        public readonly DVector2 ColumnStep;
        /// <summary>
        /// The coordinate change with row change in map coordinates after skew
        /// </summary>
        public readonly DVector2 RowStep;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:QUARONEX.LibGo.Raster.RasterSkew" /> class.
        /// </summary>
        /// <param name="corner">The corner of the raster in map coordinate system before skew</param>
        /// <param name="columnStep">The coordinate change with column change in map coordinates after skew</param>
        /// <param name="rowStep">The coordinate change with row change in map coordinates after skew</param>
        public RasterSkew(DVector2 corner, DVector2 columnStep, DVector2 rowStep)
        {
            // The three vectors are stored as given. Nothing here checks that the column and row
            // steps are non-zero or non-parallel.
            Corner = corner;
            ColumnStep = columnStep;
            RowStep = rowStep;
        }

        /// <inheritdoc />
        public RasterSkew(BinaryReader br)
        {
            // Fields are read in the same order ExportTo writes them: corner X and Y, column step
            // X and Y, row step X and Y. Both sides must change together or older streams load
            // into the wrong fields.
            Corner.X = br.ReadDouble();
            Corner.Y = br.ReadDouble();
            ColumnStep.X = br.ReadDouble();
            ColumnStep.Y = br.ReadDouble();
            RowStep.X = br.ReadDouble();
            RowStep.Y = br.ReadDouble();
        }

        /// <summary>
        /// Skew of the part of the raster that starts at pixel indexExtent.Start: the corner moves
        /// by that many column and row steps, the steps stay.
        /// </summary>
        public RasterSkew GetAdjustedSkew(Indices.IndexExtent indexExtent)
        {
            return new RasterSkew(Corner + indexExtent.Start.X * ColumnStep + indexExtent.Start.Y * RowStep, ColumnStep, RowStep);
        }

        /// <inheritdoc />
        public void ExportTo(BinaryWriter bw)
        {
            // Six doubles, 48 bytes in all, with no header or version marker, so the layout itself
            // is the only format contract with the reading constructor.
            bw.Write(Corner.X);
            bw.Write(Corner.Y);
            bw.Write(ColumnStep.X);
            bw.Write(ColumnStep.Y);
            bw.Write(RowStep.X);
            bw.Write(RowStep.Y);
        }
    }
}
