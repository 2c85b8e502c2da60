namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// The distance of the neighbours of a correlation point: one filter window or half of one.
    /// </summary>
    public enum CorrelNeighborDistance
    {
        Neighbour1,
        Neighbour05
    }
}
