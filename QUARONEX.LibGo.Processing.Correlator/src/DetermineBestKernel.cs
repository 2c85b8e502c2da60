/*
 * Finds the peak of a correlation map of searchSizeX by searchSizeY values and writes it into
 * result. If the centre cell or any cell scanned in row-major order is exactly 1, that cell is
 * returned as the shift with Quality 9999. A peak on the map border, or a map with no positive
 * value, sets only BestK to 0. Otherwise a parabola is fitted through the peak and its four
 * neighbours to get sub-pixel shifts, and the curvature is returned as Quality.
 */
using QUARONEX.LibGo.ComputeDevice;


namespace QUARONEX.LibGo.Processing.Correlator
{
    public static class DetermineBestKernel
    {
        public static unsafe void determineBest(float* output, int searchSizeX, int searchSizeY, BestResult* result) {

	        // Integer division picks the centre cell, e.g. a size of 7 gives index 3.
	        int middleX = searchSizeX / 2;
	        int middleY = searchSizeY / 2;
	        // early detection of best is center
	        if (output[middleX + middleY * searchSizeX] == 1.0f) {
		        result->BestK = 1.0f;
                result->BestShiftX = middleX;
                result->BestShiftY = middleY;
                result->Quality = 9999.0f;
		        return;
	        }

	        float bestK = 0.0f;
	        int bestKIndexX = 0, bestKIndexY = 0;
	        // find best Value
	        for (int yy = 0; yy < searchSizeY; yy++) {
		        for (int xx = 0; xx < searchSizeX; xx++) {
			        float val = output[xx + yy * searchSizeX];
			        // The strict comparison keeps the first maximum in row-major order on ties.
			        // Values at or below 0 are never chosen.
			        if (val > bestK) {
				        bestK = val;
				        bestKIndexX = xx;
				        bestKIndexY = yy;
				        if (val == 1.0f) {
					        result->BestK = 1.0f;
                            result->BestShiftX = xx;
                            result->BestShiftY = yy;
                            result->Quality = 9999.0f;
					        return;
				        }
			        }
		        }
	        }

	        // only continue if we have a possible co-rel position on the middle of the xcorrmap
	        if (bestKIndexX == 0 || bestKIndexY == 0 || bestKIndexX == (searchSizeX - 1) || bestKIndexY == (searchSizeY - 1) || bestK == 0.0f) {
                // Border peaks lack a neighbour on one side for the fit. Only BestK is written
                // here, so the caller must test BestK before reading the shifts.
                result->BestK = 0.0f;
		        return;
	        }

	        // use the next to neighbour to adjust the best result position
	        // fit polynom
	        // fit in x
	        float m, p, r, s, x, y;
	        m = bestK;
	        p = output[bestKIndexX + (bestKIndexY - 1) * searchSizeX];
	        r = output[bestKIndexX + (bestKIndexY + 1) * searchSizeX];
	        s = output[bestKIndexX - 1 + bestKIndexY * searchSizeX];
	        x = output[bestKIndexX + 1 + bestKIndexY * searchSizeX];
	        // Parabola vertex offset. Example: s=0.6, m=0.9, x=0.8 gives y=2*(1.8-1.4)=0.8 and an
	        // offset of (0.8-0.6)/0.8=0.25.
	        y = 2.0f * (2.0f * m - s - x);
	        if (y != 0.0f)
	        {
                result->BestShiftX = bestKIndexX + (x - s) / y;
            }
	        else
	        {
                // A zero denominator means the three values lie on a line, so the integer position
                // is kept.
                result->BestShiftX = bestKIndexX;
            }


	        // fit in y
	        y = 2.0f * (2.0f * m - p - r);
	        if (y != 0.0f)
	        {
                result->BestShiftY = bestKIndexY + (r - p) / y;
            }
	        else
	        {
                result->BestShiftY = bestKIndexY;
            }


            result->BestK = bestK;
            // Sum of the peak's excess over its four neighbours; larger values mean a sharper
            // peak.
            result->Quality = 4.0f * m - p - s - x - r;
        
        }
    }
}
