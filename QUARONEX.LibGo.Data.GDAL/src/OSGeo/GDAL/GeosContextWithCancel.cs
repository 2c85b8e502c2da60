/*
 * Ties a GeosContext's cancellation to a using block: disposing this wrapper calls the context's
 * DisposeCancellation, once per Dispose call.
 */
using System;

namespace OSGeo.GDAL
{
    internal class GeosContextWithCancel : IDisposable
    {
        private readonly GeosContext context;
        internal GeosContextWithCancel(GeosContext context)
        {
            this.context = context;
        }

        public void Dispose()
        {
            context.DisposeCancellation();
        }

    }
}
