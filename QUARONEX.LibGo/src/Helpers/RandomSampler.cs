/*
 * Keeps a random sample of at most MaxSampleCount streamed items: the list fills first, then later
 * items replace entries with falling probability.
 */
namespace QUARONEX.LibGo.Helpers;

public class RandomSampler<T>
{
    public readonly int MaxSampleCount;
    public readonly List<T> Samples;
    public long TotalCount { get; private set; } = 0;

    readonly Random random = MiscHelpers.CreateNewRandom();

    public RandomSampler(int maxSampleCount, int initialCapacity = -1)
    {
        MaxSampleCount = maxSampleCount;
        if (initialCapacity < 0) initialCapacity = maxSampleCount;
        Samples = new List<T>(initialCapacity);
    }

    public void AddSample(T item)
    {
        TotalCount++;
        if (TotalCount <= MaxSampleCount)
        {
            var origIdx = Samples.Count;
            Samples.Add(item);
            // Swapping the new item into a random position keeps the list shuffled.
            var swapIdx = random.Next(origIdx + 1);
            (Samples[swapIdx], Samples[origIdx]) = (Samples[origIdx], Samples[swapIdx]);
        }
        else
        {
            // Item n is kept with chance MaxSampleCount/n: with a maximum of 10, item 40 gives
            // 0.25.
            if (random.NextDouble() < (double)MaxSampleCount / TotalCount)
                Samples[random.Next(MaxSampleCount)] = item;
        }
    }
}
