using System;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    /// <summary>
    /// One level of the seismic tile hierarchy: cntX by cntY nodes, stored column by column
    /// (index = x * cntY + y), as SeismicDrawable fills its tiles.
    /// </summary>
    public class SeicmicBBoxLevel
    {
        public readonly SeismicTileBase[] bboxs;
        public readonly int cntX;
        public readonly int cntY;

        public SeicmicBBoxLevel(SeismicTileBase[] bboxs, int cntX, int cntY)
        {
            this.bboxs = bboxs;
            this.cntX = cntX;
            this.cntY = cntY;
        }

        /// <summary>
        /// The next coarser level: each group joins up to two by two neighbouring nodes of level,
        /// so the counts halve (rounded up) until one root is left.
        /// </summary>
        public static SeicmicBBoxLevel Create(View3DSession session, SeicmicBBoxLevel level)
        {
            int cntX = (level.cntX + 1) / 2;
            int cntY = (level.cntY + 1) / 2;
            var groups = new SeismicTileBase[cntX * cntY];
            for (int gx = 0; gx < cntX; gx++)
            {
                for (int gy = 0; gy < cntY; gy++)
                {
                    int nx = Math.Min(2, level.cntX - 2 * gx);
                    int ny = Math.Min(2, level.cntY - 2 * gy);
                    var subTiles = new SeismicTileBase[nx * ny];
                    int i = 0;
                    for (int x = 0; x < nx; x++)
                        for (int y = 0; y < ny; y++)
                            subTiles[i++] = level.bboxs[(2 * gx + x) * level.cntY + 2 * gy + y];

                    int posX = int.MaxValue, posY = int.MaxValue, endX = int.MinValue, endY = int.MinValue;
                    DBoundingBox wbbox = subTiles[0].WorldBBox;
                    foreach (var t in subTiles)
                    {
                        posX = Math.Min(posX, t.posX);
                        posY = Math.Min(posY, t.posY);
                        endX = Math.Max(endX, t.endX);
                        endY = Math.Max(endY, t.endY);
                        wbbox.Include(t.WorldBBox);
                    }

                    groups[gx * cntY + gy] = new SeismicTileGroup(session, subTiles, posX, posY, endX - posX + 1, endY - posY + 1, wbbox);
                }
            }
            return new SeicmicBBoxLevel(groups, cntX, cntY);
        }
    }
}
