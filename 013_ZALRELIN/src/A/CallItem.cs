using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class CallItem : SSB<RSB>, AZH, IDeviceItem, IWritableIntIdentifiable, ISyncItem
    {
        private CallManager owner;

        /// <summary>
        /// A single call item that holds a reference to its owner.
        /// </summary>
        public CallItem(CallManager owner)
        {
            this.owner = owner;
        }
    }
}
