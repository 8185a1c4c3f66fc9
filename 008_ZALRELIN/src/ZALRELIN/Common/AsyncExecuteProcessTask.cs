namespace ZALRELIN.Common
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Text;
    using System.Threading;
    using ZALRELIN.Device;

    public delegate void AsyncExecuteCompletedEventHandler(object sender, AsyncExecuteCompletedEventArgs e);

    /// <summary>
    /// The text a process wrote: its whole output when it ended, or one line while it runs.
    /// </summary>
    public class AsyncExecuteCompletedEventArgs : AsyncCompletedEventArgs
    {
        private string result;

        public AsyncExecuteCompletedEventArgs(string result, bool cancelled, object userState)
            : base(null, cancelled, userState)
        {
            this.result = result;
        }

        public string Result
        {
            get { return this.result; }
        }
    }

    /// <summary>
    /// Runs a command-line program and collects what it writes to standard output and standard
    /// error, one line at a time in the order the lines arrive. Cancel kills the program.
    /// </summary>
    public class AsyncExecuteProcessTask : BaseAsyncTask
    {
        private AsyncExecuteCompletedEventHandler executeCompleted;
        private StringBuilder output = new StringBuilder();
        private Process process;

        /// <summary>
        /// Raised for each line the program writes, with the line as Result.
        /// </summary>
        public event AsyncExecuteCompletedEventHandler NewOutputLine;

        public AsyncExecuteProcessTask(AsyncExecuteCompletedEventHandler completed, object userState)
            : base(null, userState)
        {
            this.executeCompleted = completed;
        }

        public AsyncExecuteProcessTask(AsyncExecuteCompletedEventHandler completed, AsyncExecuteCompletedEventHandler newOutputLine, object userState)
            : this(completed, userState)
        {
            this.NewOutputLine += newOutputLine;
        }

        /// <summary>
        /// Everything the program wrote so far, lines ended by the platform's new line.
        /// </summary>
        public string ResultStr
        {
            get
            {
                lock (this.output)
                {
                    return this.output.ToString();
                }
            }
        }

        public override object Result
        {
            get { return this.ResultStr; }
        }

        /// <summary>
        /// Starts the program. A synchronous start returns when the program has ended and all its
        /// output is read; otherwise the task completes on a pool thread.
        /// </summary>
        public void Start(bool synchronous, ProcessStartInfo startInfo)
        {
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            Process p = new Process();
            p.StartInfo = startInfo;
            p.OutputDataReceived += OnDataReceived;
            p.ErrorDataReceived += OnDataReceived;
            this.process = p;
            this.taskState = AsyncTaskState.Working;
            try
            {
                p.Start();
            }
            catch (Exception ex)
            {
                this.process = null;
                p.Dispose();
                this.DoComplete(false, ex);
                throw;
            }
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            if (synchronous)
            {
                WaitForExit(p);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(delegate { WaitForExit(p); });
            }
        }

        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null)
            {
                return;
            }
            lock (this.output)
            {
                this.output.Append(e.Data).Append(Environment.NewLine);
            }
            AsyncExecuteCompletedEventHandler handler = NewOutputLine;
            if (handler != null)
            {
                handler(this, new AsyncExecuteCompletedEventArgs(e.Data, false, this.AsyncState));
            }
        }

        private void WaitForExit(Process p)
        {
            try
            {
                // The parameterless wait also waits for the end of the redirected output.
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            AsyncExecuteCompletedEventHandler handler = this.executeCompleted;
            if (handler != null)
            {
                handler(this, new AsyncExecuteCompletedEventArgs(this.ResultStr, this.IsCancelled, this.AsyncState));
            }
            this.DoComplete(!this.IsCancelled);
        }

        public override void Cancel()
        {
            base.Cancel();
            Process p = this.process;
            if (p != null)
            {
                try
                {
                    if (!p.HasExited)
                    {
                        p.Kill();
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Process p = this.process;
                this.process = null;
                if (p != null)
                {
                    p.Dispose();
                }
            }
        }
    }
}
