/*
 * Gathers scalar property values for many items into one flat array, one slot per property per
 * call. With properties x, y and z, two AccumulateCurrent calls leave x0 y0 z0 x1 y1 z1 and Count
 * at 6, so calls must not exceed maxElementCount.
 */
using System;

namespace QUARONEX.LibGo.Data.Helpers;

public sealed class PlyAccumulateProperties<T>
{
    public readonly T[] Array;

    private readonly PlyProperty<T>[] properties;

    public int Count { get; private set; }

    public int PropertyCount => properties.Length;

    public PlyAccumulateProperties(long maxElementCount, params PlyProperty<T>[] properties)
    {
        if (maxElementCount * properties.Length > int.MaxValue)
        {
            throw new Exception("Contains too many values to be collected.");
        }

        Array = new T[(int)maxElementCount * properties.Length];
        this.properties = properties;
    }

    public void AccumulateCurrent()
    {
        foreach (var property in properties)
        {
            Array[Count++] = property.Current;
        }
    }
}
