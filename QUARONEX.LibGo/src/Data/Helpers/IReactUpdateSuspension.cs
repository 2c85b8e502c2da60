namespace QUARONEX.LibGo.Data.Helpers
{
    /// <summary>
    /// Takes part in an <see cref="UpdateSuspension"/>: told when the suspended update starts and when it has finished.
    /// </summary>
    public interface IReactUpdateSuspension
    {
        void UpdateStarting();
        void UpdateFinished();
    }
}
