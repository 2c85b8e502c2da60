/*
 * Combines several surfaces into one height source. The constructor asks each surface for its own
 * height reader, and a world-position query asks every reader in turn and keeps the highest height
 * any of them reports. With no surfaces, HasHeights is false and every query fails. Disposing
 * releases the per-surface readers but not the surfaces themselves.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System;
using System.Data.Common;

namespace QUARONEX.LibViewer.View3D.Helpers.HeightReading
{
    public class DemHeightReader : IHeightReader, IDisposable
    {
        IBaseSurface[] dems;
        IHeightReader[] hrs;
        /// <summary>
        /// This is the CompareTo result a new height must produce to replace the current one; 1
        /// keeps larger values, so the query yields the maximum.
        /// </summary>
        int comp;
        public readonly bool HasHeights;

        public DemHeightReader(IBaseSurface[] _dems)
        {
            this.comp = 1;
            this.dems = _dems;
            this.HasHeights = this.dems.Length != 0;
            this.hrs = new IHeightReader[this.dems.Length];
            for (int i = 0; i < this.dems.Length; i++)
            {
                this.hrs[i] = this.dems[i].getHeightReader();
            }
        }

        public bool getWorldHeight(double worldX, double worldY, out float height)
        {
            float localHeight;
            var found = false;
            // Starting at float.MinValue lets the first valid height win; if no reader succeeds,
            // this value comes back together with false.
            height = float.MinValue;
            foreach (var hr in this.hrs)
            {
                // here can be set the part to be compared - < or >
                if (hr.getWorldHeight(worldX, worldY, out localHeight) &&
                    localHeight.CompareTo(height) == this.comp)
                {
                    found = true;
                    height = localHeight;
                }
            }

            return found;
        }

        public void Dispose()
        {
            for (int i = 0; i < this.hrs.Length; i++)
            {
                this.hrs[i].Dispose();
            }
        }
    }
}
