using System;

namespace A
{
    /// <summary>
    /// What a BKK callback is told when its task ends: the result, the task's status and the
    /// two values the task reports with them.
    /// </summary>
    public class CKK : EventArgs
    {
        private AKK result;
        private AKK status;
        private object first;
        private object second;

        public CKK(AKK result, AKK status, object first, object second)
        {
            this.result = result;
            this.status = status;
            this.first = first;
            this.second = second;
        }

        public AKK IB
        {
            get { return this.result; }
        }

        public AKK Status
        {
            get { return this.status; }
        }

        public object JB
        {
            get { return this.first; }
        }

        public object KB
        {
            get { return this.second; }
        }
    }
}
