/*
 * Runs the peak search of determineBest across a work group. Each thread keeps the largest
 * positive value of its tile and stores it in its tmpData slot. The slots are then merged by a
 * halving tree with a barrier after each round. Thread 0 alone validates the winner and writes
 * result, using the same parabola fit and quality as determineBest. Unlike determineBest, there is
 * no early exit at the centre, and the border test runs before the exact-1 test, so a perfect
 * match on the border yields BestK 0. tmpData must hold one entry per thread of the group. Every
 * thread has to reach each syncWorkGroup call.
 */
using System.Runtime.InteropServices;
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Indices;


namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// This is the work-group form of determineBest. Each thread scans a perThreadX x perThreadY
    /// tile, then the tile maxima are reduced in tmpData. localId and localSize are the thread's
    /// place in its work group and the group's size (get_local_id and get_local_size on a device).
    /// </summary>
    public static class DetermineBestReduceKernel {


        /// <summary>
        /// Sequential, packed layout fixes the field order Y, X, K in the shared tmpData buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CorrPos {
            public int Y, X;
            public float K;
        }

        public static unsafe void determineBestReduce(Index2 localId, Index2 localSize, float* output, int searchSizeX, int searchSizeY, BestResult* result, int perThreadX, int perThreadY, CorrPos* tmpData) 
        {


            int threadX = localId.X;
            int threadY = localId.Y;

            int nThreadsX = localSize.X;
            int nThreadsY = localSize.Y;
            
            // Row-major thread number; it is the thread's slot in tmpData and decides its role in
            // the reduction.
            int i = threadX + threadY * nThreadsX;

            int nThreads = nThreadsX * nThreadsY;

            CorrPos corr;
            corr.X = 0;
            corr.Y = 0;
            corr.K = 0;


            for (int y = 0; y < perThreadY; y++)
            {
                // Thread (tx,ty) covers rows ty*perThreadY onward, e.g. perThreadY 4 and ty 2 give
                // rows 8 to 11. Cells beyond perThread times the thread count are never scanned.
                int yPos = y + threadY * perThreadY;
                if (yPos >= searchSizeY)
                    break;

                for (int x = 0; x < perThreadX; x++)
                {
                    int xPos = x + threadX * perThreadX;
                    if (xPos >= searchSizeX)
                        break;

                    float val = output[xPos + yPos * searchSizeX];
                    // Starting from K 0, a tile without positive values keeps (0,0,0), which loses
                    // every comparison and is rejected at the end.
                    if (val > corr.K)
                    {
                        corr.K = val;
                        corr.X = xPos;
                        corr.Y = yPos;
                    }
                }
            }

            tmpData[i] = corr;

            // Every tile maximum must be stored before any thread reads a partner slot.
            KernelHelpers.syncWorkGroup();


            int size = nThreads;
            while (size > 1)
            {
                // size becomes the rounded-up half. For 5 threads: threads 0 and 1 merge slots 3
                // and 4, slot 2 has no partner; then 0 merges 2; then 0 merges 1.
                size = (size + 1) / 2;


                // A partner slot is only written by its own thread when that index is below size,
                // which is false here, so reads do not overlap writes within a round.
                if (i < size && i + size < nThreads)
                {
                    CorrPos tmp = tmpData[i + size];

                    if (tmp.K > corr.K)
                    {
                        corr = tmp;
                        // Writing back only on improvement is enough, because tmpData[i] always
                        // equals corr.
                        tmpData[i] = corr;
                    }
                }



                // The loop count depends only on nThreads, so all threads meet this barrier the
                // same number of times.
                KernelHelpers.syncWorkGroup();
            }

            // After the last round, slot 0 and thread 0's corr hold the group maximum.
            if (i == 0)
            {
                // Rejects border cells, whose neighbour reads would leave the map, and groups
                // where nothing positive was found; only BestK is written.
                if (corr.X == 0 || corr.Y == 0 || corr.X == (searchSizeX - 1) || corr.Y == (searchSizeY - 1) || corr.K == 0.0f)
                {
                    result->BestK = 0.0f;
                    return;
                }

                if (corr.K == 1.0f)
                {
                    result->BestK = 1.0f;
                    result->BestShiftX = corr.X;
                    result->BestShiftY = corr.Y;
                    result->Quality = 9999.0f;
                    return;
                }


                // use the next to neighbour to adjust the best result position
                // fit polynom
                // fit in x
                float m = corr.K;
                float p = output[corr.X + (corr.Y - 1) * searchSizeX];
                float r = output[corr.X + (corr.Y + 1) * searchSizeX];
                float s = output[corr.X - 1 + corr.Y * searchSizeX];
                float x = output[corr.X + 1 + corr.Y * searchSizeX];
                float y = 2.0f * (2.0f * m - s - x);
                if (y != 0.0f)
                {
                    result->BestShiftX = corr.X + (x - s) / y;
                }
                else
                {
                    result->BestShiftX = corr.X;
                }


                // fit in y
                y = 2.0f * (2.0f * m - p - r);
                if (y != 0.0f)
                {
                    result->BestShiftY = corr.Y + (r - p) / y;
                }
                else
                {
                    result->BestShiftY = corr.Y;
                }


                result->BestK = corr.K;
                // Same curvature measure as in determineBest: larger values mean a sharper peak.
                result->Quality = 4.0f * m - p - s - x - r;
            }
        }
    }
}
