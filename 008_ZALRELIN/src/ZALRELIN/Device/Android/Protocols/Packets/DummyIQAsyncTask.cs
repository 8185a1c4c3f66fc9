/*
 * An IQ task that is already finished; its Response is built on first read as a normal response
 * carrying the task's AsyncState, and the same object is returned afterwards.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System;

    public class DummyIQAsyncTask : DummyAsyncTask, IIQAsyncResult
    {
        IQResponseEventArgs args;

        public DummyIQAsyncTask(bool result, AsyncCallback callback, object state) : base(result, callback, state) { }

        public IQResponseEventArgs Response
        {
            get
            {
                if (this.args == null)
                {
                    this.args = new IQResponseEventArgs(IQResponseType.response,this.AsyncState);
                }

                return this.args; 
            }
        }

    }
}
