/*
 * Runs a delegate once on a control's thread after a delay. A WinForms timer fires once, then
 * stops and disposes itself, and queues the delegate with its arguments through BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class DelayedTimer
{
	private readonly Timer timer;

	private readonly Control control;

	private readonly Delegate del;

	private readonly object[] args;

	public DelayedTimer(Control control, Delegate del, object[] args, int delayMs)
	{
		this.control = control;
		this.del = del;
		this.args = args;
		timer = new Timer
		{
			Interval = Math.Max(1, delayMs)
		};
		timer.Tick += timer_Tick;
		timer.Start();
	}

	private void timer_Tick(object sender, EventArgs e)
	{
		timer.Stop();
		timer.Dispose();
		control.BeginInvoke(del, args);
	}
}
