namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// Which neighbours of a correlation point are taken: the 4 direct ones or all 8.
    /// </summary>
    public enum CorrelNeighborMode
    {
        Neighbour4,
        Neighbour8
    }
}
