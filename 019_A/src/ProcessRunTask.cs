using System;
using System.Diagnostics;
using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// A task that runs a program: the program starts when the task is made, and the task is done
	/// when the program has ended (or failed to start). ExitCode is the program's exit code.
	/// </summary>
	public class ProcessRunTask : BaseAsyncTask
	{
		private readonly Process process;

		public ProcessRunTask(ProcessStartInfo startInfo, SyncCompletedHandler completed, object userState)
			: base(completed, userState)
		{
			process = new Process();
			process.StartInfo = startInfo;
			process.EnableRaisingEvents = true;
			process.Exited += OnExited;
			taskState = AsyncTaskState.Working;
			try
			{
				process.Start();
			}
			catch (Exception exception)
			{
				FireCompleted(exception);
			}
		}

		public int ExitCode { get; private set; }

		private void OnExited(object sender, EventArgs e)
		{
			ExitCode = process.ExitCode;
			FireCompleted(true);
		}
	}
}
