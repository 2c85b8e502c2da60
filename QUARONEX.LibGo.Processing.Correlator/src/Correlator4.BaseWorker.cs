using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;

namespace QUARONEX.LibGo.Processing.Correlator;

public partial class Correlator4
{
  public abstract partial class BaseWorker<T>
  {
    /// <summary>
    /// Runs one entry on the calling worker thread, which locks on the workers' shared lock object meanwhile.
    /// </summary>
    public void RunWorkItem(T entry)
    {
      var oldLockObject = CurrentThread.SetLockObject(this.lockObject);
      try
      {
        this.runWorkInternal(this.origProcessInfo.ForWorker(), entry);
      }
      finally
      {
        CurrentThread.SetLockObject(oldLockObject);
      }
    }
  }
}
