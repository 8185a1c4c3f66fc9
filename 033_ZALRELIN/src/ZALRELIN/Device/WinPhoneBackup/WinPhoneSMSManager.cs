/*
 * Acts as the SMS module of a WinPhone device. It owns one thread list, created when the module is
 * constructed, and exposes it both through WDI and as the concrete type. XB empties that list, PO
 * counts messages across all threads, and NHB raises the TO event for a given message.
 */
namespace ZALRELIN.Device.WinPhoneBackup
{
    internal class WinPhoneSMSManager : WDI, IDeviceModule
    {
        private WinPhoneDevice device;

        private const CEI InterfaceKind = CEI.DeviceInterface;

        private WinPhoneSmsThreadList cllNotes;

        public WinPhoneSMSManager(WinPhoneDevice device)
        {
            this.device = device;
            cllNotes = new WinPhoneSmsThreadList(this);
        }

        public IThreadMessage LO(string name, string number, GEI type, SyncCompletedHandler completed, out IDeviceTask command)
        {
            command = null;

            return null;
        }

        /// <exclude />
        internal void NHB(MessageEventArgs record)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate.
            XDI handler = TO;
            if (handler != null) handler(this, record);
        }

        public IDeviceTask XB(SyncCompletedHandler completed, object state)
        {
            // Only empties the list; the TTK returned is built with true and the caller's
            // completion and state.
            cllNotes.ListClear();

            return new TTK(true, completed, state);
        }

        public int PO
        {
            get
            {
                // Sums the item count of every thread; each thread must be a WinPhoneSmsThread or
                // the cast throws.
                int count = 0;

                WinPhoneSmsThread note;
                foreach (IMessageThread thread in cllNotes)
                {
                    note = (WinPhoneSmsThread)thread;

                    count += note.HBB.Count;
                }

                return count;
            }
        }

        public WinPhoneDevice PS
        {
            get { return device; }
        }

        IMessageThreadCollection WDI.DBB
        {
            get { return cllNotes; }
        }

        public WinPhoneSmsThreadList DBB
        {
            get { return cllNotes; }
        }

        IThreadMessageCollection WDI.EBB
        {
            get { return null; }
        }

        public CEI IC
        {
            get { return InterfaceKind; }
        }

        public event XDI TO;
    }
}
