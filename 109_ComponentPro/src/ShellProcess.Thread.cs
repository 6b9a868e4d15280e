using System;

/// <summary>The process thread of ShellProcess (its start names it): runs the command, then marks it exited.</summary>
internal abstract partial class ShellProcess
{
	private void ThreadProc()
	{
		try
		{
			this.Run();
		}
		catch (ShellProcess.ProcessKilledException)
		{
		}
		catch (Exception exception)
		{
			this.ReportException(exception);
		}
		finally
		{
			this.exitedEvent.Set();
			EventHandler handler = this.Closed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
