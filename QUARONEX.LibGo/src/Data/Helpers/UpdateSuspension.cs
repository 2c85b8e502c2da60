/*
 * Collects IReactUpdateSuspension items, calling UpdateStarting on each as it is added and
 * UpdateFinished on all of them, in reverse order, on Dispose.
 */
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Helpers
{
    public class UpdateSuspension : IDisposable
    {

        public readonly List<IReactUpdateSuspension> list = new List<IReactUpdateSuspension>();

        public void Add(IReactUpdateSuspension item)
        {
            list.Add(item);
            item.UpdateStarting();
        }

        public void Dispose()
        {
            // The last started item finishes first; a throwing item is logged so the rest still
            // finish, and the cleared list makes a second Dispose do nothing.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                try
                {
                    list[i].UpdateFinished();
                }
                catch (Exception e)
                {
                    GlobalLog.LogWarning(e);
                }
            }
            list.Clear();
        }
    }
}
