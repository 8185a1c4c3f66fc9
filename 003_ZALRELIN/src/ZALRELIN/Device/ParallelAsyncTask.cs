/*
 * Waits on a set of child tasks as one task, completing when all of them finish or as soon as any
 * one does, depending on the ParallelResult mode. In the one-task modes the first finished child
 * is kept so that its result can be passed on, and an optional designated task decides whether
 * that first finish counts as success. Disposing cancels every child.
 */
namespace ZALRELIN.Device
{
    public class ParallelAsyncTask : AsyncTask, IMultiAsyncTask
    {
        private IAsyncTask[] tasks;
        private ParallelResult parallelResult;
        private IAsyncTask oneTask;
        private IAsyncTask resultTask;

        /// <summary>
        /// All waits for every task. OneSuccess succeeds only if the first task to finish succeeded
        /// and is oneTask; OneFailure succeeds only if it succeeded and is not oneTask. Without
        /// oneTask, both one-task modes take the first finished task's success.
        /// </summary>
        public enum ParallelResult
        {
            All,
            OneSuccess,
            OneFailure,
        }

        public ParallelAsyncTask(IAsyncTask[] tasks, ParallelResult parallelResult, IAsyncTask oneTask,
            SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.tasks = tasks;
            this.parallelResult = parallelResult;
            this.oneTask = oneTask;
        }

        public override object Result
        {
            get
            {
                // Passes on the first finished child's result only after a successful completion
                // and only if that child implements IAsyncTask2; otherwise the base result is
                // returned.
                if (resultTask != null)
                {
                    if (IsSuccessCompleted)
                    {
                        IAsyncTask2 asyncTask2 = resultTask as IAsyncTask2;
                        if (asyncTask2 != null)
                        {
                            return asyncTask2.Result;
                        }
                    }
                }
                return base.Result;
            }
        }

        public IAsyncTask[] Tasks
        {
            get
            {
                return tasks;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Cancels every child, finished or not, then drops the array, so Tasks returns null
            // afterwards.
            foreach (IAsyncTask task in tasks)
            {
                task.Cancel();
            }
            tasks = null;
            base.Dispose(disposing);
        }

        public override bool WaitDone(int millisecondsTimeout)
        {
            if (parallelResult == ParallelResult.All)
            {
                // When all tasks finish in time, any unsuccessful child clears isSuccess before
                // Complete runs; on a timeout nothing is completed here.
                if (WaitAll(tasks, millisecondsTimeout))
                {
                    foreach (IAsyncTask task in tasks)
                    {
                        if (!task.IsSuccessCompleted)
                        {
                            isSuccess = false;
                        }
                    }
                    Complete();
                }
            }
            else
            {
                IAsyncTask oneDone = WaitAny(tasks, millisecondsTimeout);
                if (oneDone != null)
                {
                    resultTask = oneDone;
                    bool success = oneDone.IsSuccessCompleted;
                    if (oneTask != null)
                    {
                        if (parallelResult == ParallelResult.OneSuccess)
                        {
                            // For example, if oneTask finishes first and succeeded, OneSuccess
                            // yields true and OneFailure yields false.
                            success &= (oneDone == oneTask);
                        }
                        else
                        {
                            success &= (oneDone != oneTask);
                        }
                        if (!success)
                        {
                            // Error details are copied only in the designated-task case, and only
                            // from a child that implements IAsyncTask2.
                            IAsyncTask2 asyncTask2 = oneDone as IAsyncTask2;
                            if (asyncTask2 != null)
                            {
                                errorText = asyncTask2.ErrorText;
                                errorCode = asyncTask2.ErrorCode;
                                error = asyncTask2.Error;
                            }
                        }
                    }
                    DoComplete(success);
                }
                else if (millisecondsTimeout == -1)
                {
                    // With the infinite timeout of -1, no finished task completes this one as
                    // failed; a finite timeout leaves it uncompleted.
                    DoComplete(false);
                }
            }
            return IsSuccessCompleted;
        }
    }
}
