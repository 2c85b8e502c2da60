using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// The published CyraVel.exe (tests/desktop-tests.sh publishes it beside the tests) ends the thread of its
/// progress dialogs before the process exits. A thread still running at the exit is ended by it wherever it is (it
/// then carries the process's exit code): inside Wine's window system, with its lock held, it left the exit hanging.
/// </summary>
public class ViewerExitTests
{
    [Fact]
    public void TheProgressDialogThreadEndsBeforeTheProgramExits()
    {
        var exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "CyraVel", "CyraVel.exe"));
        Assert.True(File.Exists(exe), exe + " is published by tests/desktop-tests.sh before the test classes");
        // the licence agreement (refused here: the program exits with -10) shows until it has been accepted once
        var accepted = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyraVelExpress", ".LicensesAccepted");
        bool wasAccepted = File.Exists(accepted);
        if (wasAccepted)
            File.Move(accepted, accepted + ".test", true);
        using var program = Process.Start(exe);
        try
        {
            IntPtr agreement = IntPtr.Zero, progressThread = IntPtr.Zero;
            for (var until = DateTime.Now.AddMinutes(3); agreement == IntPtr.Zero && DateTime.Now < until && !program.HasExited; Thread.Sleep(500))
            {
                var window = FindWindow(null, "License agreement");
                if (window != IntPtr.Zero && GetWindowThreadProcessId(window, out uint pid) != 0 && pid == program.Id)
                    agreement = window;
            }
            Assert.NotEqual(IntPtr.Zero, agreement);
            foreach (ProcessThread thread in program.Threads)
            {
                var handle = OpenThread(0x00100000 | 0x0800, false, (uint)thread.Id); // SYNCHRONIZE, QUERY_LIMITED_INFORMATION
                if (GetThreadDescription(handle, out IntPtr name) >= 0 && Marshal.PtrToStringUni(name) == "MultiProgressDialog Thread")
                    progressThread = handle;
            }
            Assert.NotEqual(IntPtr.Zero, progressThread);

            PostMessage(agreement, 0x0010, IntPtr.Zero, IntPtr.Zero); // WM_CLOSE: the agreement is not accepted
            Assert.True(program.WaitForExit(60_000), "CyraVel did not exit within a minute after its licence agreement was refused");
            Assert.Equal(-10, program.ExitCode);
            Assert.True(GetExitCodeThread(progressThread, out int code));
            Assert.Equal(0, code);
        }
        finally
        {
            if (!program.HasExited)
                program.Kill();
            if (wasAccepted)
                File.Move(accepted + ".test", accepted, true);
        }
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern IntPtr FindWindow(string? className, string title);
    [DllImport("user32.dll")] private static extern uint GetWindowThreadProcessId(IntPtr window, out uint processId);
    [DllImport("user32.dll")] private static extern bool PostMessage(IntPtr window, int message, IntPtr w, IntPtr l);
    [DllImport("kernel32.dll")] private static extern IntPtr OpenThread(int access, bool inherit, uint threadId);
    [DllImport("kernel32.dll")] private static extern int GetThreadDescription(IntPtr thread, out IntPtr description);
    [DllImport("kernel32.dll")] private static extern bool GetExitCodeThread(IntPtr thread, out int exitCode);
}
