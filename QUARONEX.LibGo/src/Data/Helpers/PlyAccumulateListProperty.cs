/*
 * Joins the lists of one PlyListProperty across items: each AccumulateCurrent call appends the
 * property's current values behind those gathered so far. Only the first Count entries of Buffer
 * are valid.
 */
using System;

namespace QUARONEX.LibGo.Data.Helpers;

public sealed class PlyAccumulateListProperty<T>
    where T : unmanaged
{
    private readonly PlyListProperty<T> property;
    public T[] Buffer { get; private set; }
    public int Count { get; private set; }

    public PlyAccumulateListProperty(PlyListProperty<T> property, int startCapacity)
    {
        Buffer = new T[startCapacity];
        this.property = property;
    }

    private void resizeArray(int newSize)
    {
        var newArray = new T[newSize];

        Array.Copy(Buffer, newArray, this.Count);

        this.Buffer = newArray;
    }

    public void AccumulateCurrent()
    {
        var curListCount = this.property.Count;
        if (curListCount > 0)
        {
            if (this.Count + curListCount > this.Buffer.Length)
            {
                // Grows to at least double the capacity. For example, capacity 4 holding 3 plus a
                // list of 3 becomes max(6, 8) = 8, and a start capacity of 0 grows to exactly the
                // needed size.
                resizeArray(Math.Max((this.Count + curListCount), 2 * this.Buffer.Length));
            }

            Array.Copy(this.property.Buffer, 0, this.Buffer, this.Count, curListCount);

            this.Count += curListCount;
        }
    }
}
