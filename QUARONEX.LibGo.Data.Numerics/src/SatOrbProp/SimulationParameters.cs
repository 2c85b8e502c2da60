using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp;

public record SimulationParameters
{
    public SimulationParameters(TimeJulian timeJulianStart, long stepCount, double stepInSec)
    {
        this.timeJulianStart = timeJulianStart;
        this.stepCount = stepCount;
        this.stepInSec = stepInSec;
    }

    public TimeJulian timeJulianStart { get; init; }

    public long stepCount { get; init; }

    public double stepInSec { get; init; }
    
    /// <summary>
    /// Step count is the truncated whole number of steps between start and end, plus one so the
    /// start itself is counted. Example: end 10 s after start, step 3 s gives (long)3.33 + 1 = 4
    /// steps at 0, 3, 6 and 9 s.
    /// </summary>
    public SimulationParameters(TimeJulian timeJulianStart, TimeJulian timeJulianEnd, double stepInSec)
        :this(timeJulianStart, 
            (long)((timeJulianEnd.GetJulianDateInSecond() - timeJulianStart.GetJulianDateInSecond())/ stepInSec) +1, 
            stepInSec)
    {
    }

    /// <summary>
    /// Lazily enumerates simulation time steps from <see cref="timeJulianStart"/> for
    /// <see cref="stepCount"/> iterations, advancing by <see cref="stepInSec"/> on each step.
    /// No intermediate <see cref="TimeJulian"/> objects are stored in a list.
    /// </summary>
    public IEnumerable<TimeJulian> EnumerateTimeJulianSteps()
    {
        // Each time is computed from the start plus i steps rather than added to the previous one,
        // so rounding error does not build up.
        double jtStartSec = timeJulianStart.GetJulianDateInSecond();
        // Zero or negative stepCount yields nothing.
        for (long i = 0; i < stepCount; i++)
            yield return TimeJulian.FromJulianSecond(jtStartSec + i * stepInSec);
    }

    public void Deconstruct(out TimeJulian timeJulianStart, out long stepCount, out double stepInSec)
    {
        timeJulianStart = this.timeJulianStart;
        stepCount = this.stepCount;
        stepInSec = this.stepInSec;
    }
}
