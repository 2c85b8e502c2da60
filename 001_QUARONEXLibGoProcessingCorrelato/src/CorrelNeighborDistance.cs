namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// The distance of the neighbours of a correlation point: one pixel or half a pixel.
    /// </summary>
    public enum CorrelNeighborDistance
    {
        Neighbour1,
        Neighbour05
    }
}
