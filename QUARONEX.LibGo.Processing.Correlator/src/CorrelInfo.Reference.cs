namespace QUARONEX.LibGo.Processing.Correlator
{
    public partial class CorrelInfo
    {
        /// <summary>
        /// Links this match to the reference match of the same multi-point: the reference's slave
        /// (the raster being registered) takes the master role, and the shift is measured from its
        /// matched position.
        /// </summary>
        public void setReference(CorrelInfo reference)
        {
            master = reference.slave;
            m_uniqueN = reference.s_uniqueN;
            m_band = reference.s_band;
            masterMapCoord = reference.slaveMapCoord.Vec2;
            masterFileCoord = reference.slaveFileCoord;
            xshift = slaveMapCoord.Vec2.X - masterMapCoord.X;
            yshift = slaveMapCoord.Vec2.Y - masterMapCoord.Y;
        }
    }
}
