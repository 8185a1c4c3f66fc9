using System;
using System.Diagnostics;

namespace ZALRELIN.Device
{
    /// <summary>
    /// What ends a process task: the program's exit, or a reader of its output lines that
    /// completes the task (a service that keeps running once it has told it is ready).
    /// </summary>
    public enum ExecuteWait
    {
        WaitExit,
        WaitOutputLine
    }

    /// <summary>
    /// A task that runs a program when it is started and raises NewOutputLine for each line the
    /// program writes. With WaitExit it ends when the program ends (ExitCode is then the program's
    /// exit code); with WaitOutputLine a line reader ends it through FireCompleted, and the
    /// program's end before that fails it. Cancel kills a program the task still waits on.
    /// </summary>
    public class AsyncProcessTask : AsyncTask
    {
        private readonly ProcessStartInfo startInfo;
        private readonly ExecuteWait wait;
        private int exitCode;

        public event AsyncTaskReadLineEventHandler NewOutputLine;

        public AsyncProcessTask(ProcessStartInfo startInfo, SyncCompletedHandler completed, object userState)
            : this(startInfo, ExecuteWait.WaitExit, completed, userState)
        {
        }

        public AsyncProcessTask(ProcessStartInfo startInfo, ExecuteWait wait, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.startInfo = startInfo;
            this.wait = wait;
        }

        public int ExitCode
        {
            get { return this.exitCode; }
        }

        protected override bool OnWork(object workUserState)
        {
            this.startInfo.RedirectStandardOutput = true;
            Process process = new Process();
            process.StartInfo = this.startInfo;
            process.OutputDataReceived += OnDataReceived;
            process.ErrorDataReceived += OnDataReceived;
            process.Start();
            process.BeginOutputReadLine();
            if (this.startInfo.RedirectStandardError)
            {
                process.BeginErrorReadLine();
            }
            while (!process.WaitForExit(100))
            {
                if (this.IsCancelled)
                {
                    process.Kill();
                    return false;
                }
                if (this.wait == ExecuteWait.WaitOutputLine && this.IsCompleted)
                {
                    // the program goes on running, and its later lines are still read, so that
                    // its writes do not fail on a closed pipe
                    return this.IsSuccessCompleted;
                }
            }
            // the wait without a timeout also waits for the end of the redirected output
            process.WaitForExit();
            this.exitCode = process.ExitCode;
            return this.wait == ExecuteWait.WaitExit ? !this.IsCancelled : this.IsSuccessCompleted;
        }

        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            AsyncTaskReadLineEventHandler handler = this.NewOutputLine;
            if (e.Data != null && handler != null)
            {
                handler(this, new AsyncTaskReadLineEventArgs(this, e.Data));
            }
        }
    }
}
