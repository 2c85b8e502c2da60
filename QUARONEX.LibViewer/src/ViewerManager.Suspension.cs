/*
 * Calls BeginUpdate when created and EndUpdate once when disposed.
 */
using System.Threading;

namespace QUARONEX.LibViewer;

public ref struct MapViewerManagerSuspension{
    private MapViewerManager main;

    public MapViewerManagerSuspension(MapViewerManager main){
        this.main = main;
        this.main.BeginUpdate();
    }

    public void Dispose(){
        // Nulling the field makes repeat Dispose calls skip EndUpdate.
        Interlocked.Exchange(ref main, null)?.EndUpdate();
    }
}
