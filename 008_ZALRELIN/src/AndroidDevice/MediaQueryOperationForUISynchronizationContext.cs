/*
 * Builds its request packet on first read of HB by calling m_PacketFactory with the owner, then
 * stores the packet in ht for later reads.
 */
namespace AndroidDevice
{
    using A;
    using ZALRELIN.Device.Android.Protocols.Packets;

    class MediaQueryOperationForUISynchronizationContext : DataItemQueryOperation
    {
        private DK m_PacketFactory;

        public MediaQueryOperationForUISynchronizationContext(XVD owner, DK queryHandler, IQResponseEventHandler handler, DKK callback, object userState) : base(owner, null, handler, callback, userState)
        {
            m_PacketFactory = queryHandler;
        }

        public override IQPacket HB
        {
            get
            {
                // While the factory is null or returns null, ht stays null and the factory is
                // tried again on every read.
                if (ht == null)
                {
                    if (m_PacketFactory != null)
                    {
                        ht = m_PacketFactory(Owner);
                    }
                }
                return base.HB;
            }
        }
    }
}
