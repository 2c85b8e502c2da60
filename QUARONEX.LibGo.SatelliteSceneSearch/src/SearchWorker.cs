/*
 * Runs each Search work item by calling its DoSearch with the ProcessInfo this worker was
 * constructed with.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;

namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    public class SearchWorker : IItemWorker<Search>
    {
        /// <summary>
        /// Set once in the constructor and passed unchanged to every item this worker runs.
        /// </summary>
        private readonly ProcessInfo processInfo;
        public SearchWorker(ProcessInfo processInfo)
        {
            this.processInfo = processInfo;
        }

        public void RunWorkItem(Search entry)
        {
            entry.DoSearch(processInfo);
        }
    }
}
