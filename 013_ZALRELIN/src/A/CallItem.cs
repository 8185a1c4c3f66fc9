using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class PAC : SSB<RSB>, AZH, FWH, SBI, GHK
    {
        private OAC calendar;

        /// <summary>
        /// A single event item that holds a reference to its calendar owner.
        /// </summary>
        public PAC(OAC calendar)
        {
            this.calendar = calendar;
        }
    }
}
