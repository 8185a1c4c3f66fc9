/*
 * Event-argument types for device sync work: shutdown requests and connection steps that handlers
 * can cancel, completion results with a result code, error details and an optional result object,
 * and progress reports that handlers can flag for cancel or pause. SyncCompletedEventArgs is the
 * shared completion type, and SyncItemCompletedEventArgs adds the per-item action. The detailed
 * progress form derives its percentage from a current and a total count.
 */
using System;
using System.ComponentModel;

namespace ZALRELIN.Device
{
    /// <summary>
    /// CancelEventArgs supplies the Cancel flag that a handler can set for the raiser to read.
    /// </summary>
    public class DeviceShutdowningEventArgs : CancelEventArgs
    {
        private DeviceShutdownKind kind;
        public DeviceShutdowningEventArgs(DeviceShutdownKind kind)
            : base()
        {
            this.kind = kind;
        }

        public DeviceShutdownKind Kind
        {
            get
            {
                return kind;
            }
        }
    }


    /// <summary>
    /// The one-argument constructor leaves Task, Name and ValueName null.
    /// </summary>
    public class ConnectionStepChangedEventArgs : CancelEventArgs
    {
        private ConnectionStep step;

        public ConnectionStepChangedEventArgs(ConnectionStep step)
            : base()
        {
            this.step = step;
        }

        /// <summary>
        /// A step the connection's task reached: the task, the step's name, the step and its
        /// value's name.
        /// </summary>
        public ConnectionStepChangedEventArgs(IAsyncTask task, string name, ConnectionStep step, string valueName)
            : this(step)
        {
            this.Task = task;
            this.Name = name;
            this.ValueName = valueName;
        }

        public IAsyncTask Task { get; private set; }

        public string Name { get; private set; }

        public string ValueName { get; private set; }

        public ConnectionStep Step
        {
            get
            {
                return step;
            }
        }
    }

    public class SyncItemCompletedEventArgs : SyncCompletedEventArgs
    {
        private SyncItemAction action;
        /// <summary>
        /// Starts with no exception, a progress of 100 percent and no result object.
        /// </summary>
        public SyncItemCompletedEventArgs(object userState, object syncObject, SyncResult result, int errorCode, string errorText, SyncItemAction action)
            : base(userState, syncObject, result, errorCode, errorText, null)
        {
            this.action = action;
        }

        /// <summary>
        /// Copies the base fields from args, then SyncResult, which the chosen base constructor
        /// sets to null; ProgressPercentage becomes 100, and Task is not copied.
        /// </summary>
        public SyncItemCompletedEventArgs(SyncCompletedEventArgs args, SyncItemAction action) :
            base(args.UserState, args.SyncObject, args.Result, args.ErrorCode, args.ErrorText, args.Error)
        {
            this.SyncResult = args.SyncResult;
            this.action = action;
        }

        public SyncItemAction Action
        {
            get
            {
                return action;
            }
        }
    }

    public class SyncCompletedEventArgs : EventArgs
    {
        private object userState;
        private object syncObject;
        private object syncResult;
        private SyncResult result;
        private int errorCode;
        private string errorText;
        private Exception error;
        private int progressPercentage;

        /// <summary>
        /// The shorter forms fix progress at 100 percent and the result object at null.
        /// </summary>
        public SyncCompletedEventArgs(object userState, SyncResult result, int errorCode, string errorText)
            : this(userState, null, result, errorCode, errorText, null, 100, null)
        {
        }

        public SyncCompletedEventArgs(object userState, object syncObject, SyncResult result, int errorCode, string errorText, Exception error)
            : this(userState, syncObject, result, errorCode, errorText, error, 100, null)
        {
        }

        public SyncCompletedEventArgs(object userState, object syncObject, SyncResult result, int errorCode, string errorText, Exception error, int percent, object syncResult)
        {
            this.userState = userState;
            this.syncObject = syncObject;
            this.errorText = errorText;
            this.result = result;
            this.errorCode = errorCode;
            this.error = error;
            this.progressPercentage = percent;
            this.syncResult = syncResult;
        }

        /// <summary>
        /// Both flags derive from the result code, so a result that is neither success nor
        /// cancelled reads false for both.
        /// </summary>
        public bool Cancelled
        {
            get
            {
                return this.result == ZALRELIN.Device.SyncResult.Cancelled;
            }
        }

        public bool IsSuccessCompleted
        {
            get
            {
                return this.result == ZALRELIN.Device.SyncResult.Success;
            }
        }

        /// <summary>
        /// The task that completed, when a task made these arguments.
        /// </summary>
        public IAsyncTask Task { get; internal set; }

        public object UserState
        {
            get
            {
                return userState;
            }
        }

        public SyncResult Result
        {
            get
            {
                return result;
            }
        }

        /// <summary>
        /// Shares its name with the SyncResult enum type, so inside this class the enum is reached
        /// through its full name, as in Cancelled and IsSuccessCompleted.
        /// </summary>
        public object SyncResult
        {
            get
            {
                return syncResult;
            }
            protected set
            {
                syncResult = value;
            }
        }

        public Exception Error
        {
            get
            {
                return error;
            }
        }

        public object SyncObject
        {
            get
            {
                return syncObject;
            }
            set
            {
                syncObject = value;
            }
        }

        public int ErrorCode
        {
            get
            {
                return errorCode;
            }
        }

        /// <summary>
        /// Falls back to the exception's message only when no text was given and an exception
        /// exists; otherwise the stored text, possibly null, is returned.
        /// </summary>
        public string ErrorText
        {
            get
            {
                if (string.IsNullOrEmpty(errorText) && error != null)
                {
                    return error.Message;
                }
                return errorText;
            }
        }

		public int ProgressPercentage
		{
			get
			{
				return progressPercentage;
			}
        }

        /// <summary>
        /// Copies everything, including Task, except the user state, which the caller supplies;
        /// ErrorText is read through the property, so an empty text with an exception is stored as
        /// the exception's message.
        /// </summary>
        public SyncCompletedEventArgs Clone(object newUserState)
        {
            SyncCompletedEventArgs clone = new SyncCompletedEventArgs(newUserState, this.SyncObject, this.Result,
                this.ErrorCode, this.ErrorText, error, this.progressPercentage, this.syncResult);
            clone.Task = this.Task;
            return clone;
        }
    }

    /// <summary>
    /// Cancel and Pause are plain flags that a handler sets for the raiser to read after the event.
    /// </summary>
    public class CancelableProgressChangedEventArgs : ProgressChangedEventArgs
    {
        private bool cancel;
        private bool pause;
        public CancelableProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
        {
        }

        public bool Cancel
        {
            get
            {
                return cancel;
            }
            set
            {
                cancel = value;
            }
        }

        public bool Pause
        {
            get
            {
                return pause;
            }
            set
            {
                pause = value;
            }
        }
    }

    public class DetailProgressChangedEventArgs : CancelableProgressChangedEventArgs
    {
        private int current;
        private int total;

        public DetailProgressChangedEventArgs(int progressPercentage, object userState, int current, int total)
            : base(progressPercentage, userState)
        {
            this.current = current;
            this.total = total;
        }
        /// <summary>
        /// Takes current and total first, unlike the four-argument form. The percentage is integer
        /// math: 3 of 8 gives 300 / 8 = 37. A total of zero throws DivideByZeroException, and 100 *
        /// current must fit in an int.
        /// </summary>
        public DetailProgressChangedEventArgs(int current, int total, object userState)
            : this(100 * current / total, userState, current, total)
        {
        }

        public int Current
        {
            get
            {
                return current;
            }
        }

        public int Total
        {
            get
            {
                return total;
            }
        }
    }
}
