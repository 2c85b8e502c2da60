using System;

namespace QUARONEX.LibViewer.GPS
{
    /// <summary>Abstract base class for GPS receiver back ends</summary>
    public abstract class GpsReader : IDisposable
    {
        /// <summary>Raised when a new GPS signal has been received</summary>
        public event NewGpsSignalHandler OnNewSignalEvent;
        
        /// <summary>This delegate defines the form of a new gps signal event</summary>
        public delegate void NewGpsSignalHandler(object sender, GpsSignal e);

        /// <summary>
        /// Overrides must call base, or listeners never receive the signal.
        /// </summary>
        protected virtual void OnNewSignal(GpsSignal e)
        {
            // With no subscribers this does nothing. Handlers run synchronously on the caller's
            // thread.
            OnNewSignalEvent?.Invoke(this, e);
        }
                
        /// <summary>Close the Gps receiver and release any resources such as files, serial port, etc</summary>
        protected abstract void Dispose(bool disposing);
        
        /// <summary>Close the Gps receiver and release any resources such as files, serial port, etc</summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed only after Dispose(true) has done the cleanup.
            GC.SuppressFinalize(this);
        }
    }
}
