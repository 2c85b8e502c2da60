/*
 * Runs a hidden WinForms control on its own STA thread with a message loop, so other threads can
 * send work to that loop and wait for it. StartLoaderInNewThread returns only once the thread has
 * built the control. Sync waits for the loop to catch up, and CloseLoader ends it.
 */
using System.Windows.Forms;
using System.Threading;

namespace QUARONEX.LibViewer.View3D.Controls;

public class ContentLoaderControl : UserControl
{
    static public ContentLoaderControl StartLoaderInNewThread(object lockObject)
    {
        return new ThreadStarter(lockObject).ContentLoader;
    }

    private readonly object lockObject;

    private class ThreadStarter
    {
        readonly object lockObject;

        public ContentLoaderControl ContentLoader { get; private set; }

        readonly object threadStartedLock = new object();

        public ThreadStarter(object lockObject)
        {
            this.lockObject = lockObject;
            // The lock is held while the thread starts, so startThread cannot take it before
            // Monitor.Wait releases it, and Pulse wakes this constructor only after ContentLoader
            // is set.
            lock (threadStartedLock)
            {
                Thread thread = new Thread(startThread);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Priority = ThreadPriority.BelowNormal;
                thread.Name = "Content Loader";
                thread.Start();
                Monitor.Wait(threadStartedLock);
            }
        }

        private void startThread()
        {
            lock (threadStartedLock)
            {
                ContentLoader = new ContentLoaderControl(lockObject);
                Monitor.Pulse(threadStartedLock);
            }
            // Runs a message loop with no form until CloseLoader invokes ExitThread.
            Application.Run();
        }
    }

    public ContentLoaderControl(object lockObject)
    {
        this.lockObject = lockObject;
        // Creating the handle here ties the control to the loader thread, so InvokeRequired is
        // true on other threads.
        this.CreateHandle();
        this.CreateControl();

        InitializeComponent();
    }

    public void Sync()
    {
        if (InvokeRequired)
        {
            int releaseLevel = 0;
            try
            {
                // Drops every recursive hold the caller has on lockObject (entered twice gives
                // releaseLevel 2), so the loader thread can take it during Invoke; finally
                // re-enters the same count even if Invoke throws.
                while (Monitor.IsEntered(lockObject))
                {
                    Monitor.Exit(lockObject);
                    ++releaseLevel;
                }
                // Blocks until the empty sync runs, that is, until messages queued before it are
                // handled.
                Invoke(new ThreadStart(sync));
            }
            finally
            {
                for (; releaseLevel > 0; --releaseLevel)
                {
                    Monitor.Enter(lockObject);
                }
            }
        }
    }

    void sync()
    {
        //just let other end of messaging queue run
    }

    public void CloseLoader()
    {
        Invoke(new ThreadStart(Application.ExitThread));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components=new System.ComponentModel.Container();
        this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Inherit;
    }

    private System.ComponentModel.IContainer components;
}
