/*
 * Carries a transfer item with the state it left and the state it entered; all three are fixed by
 * the constructor and read through the properties by state-change handlers.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;

    class TransferStateChangedEventArgs : EventArgs
    {
        TransferItem item;
        TransferState oldState;
        TransferState newState;

        public TransferStateChangedEventArgs(TransferItem item, TransferState oldState, TransferState newState)
        {
            this.item = item;
            this.oldState = oldState;
            this.newState = newState;
        }

        public TransferItem Item
        {
            get { return this.item; }
        }

        public TransferState OldState
        {
            get { return this.oldState; }
        }

        public TransferState NewState
        {
            get { return this.newState; }
        }
    }
}
