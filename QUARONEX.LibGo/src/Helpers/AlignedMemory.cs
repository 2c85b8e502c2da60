namespace QUARONEX.LibGo.Helpers
{
    public sealed partial class AlignedMemory
    {
        /// <summary>
        /// Frees the memory once; later calls (Dispose after the finalizer's run, or twice) do nothing.
        /// </summary>
        private void FreeMemory()
        {
            var data = Data;
            Data = 0;
            if (data != 0)
                MemUtils.FreeMemory(data);
        }
    }
}
