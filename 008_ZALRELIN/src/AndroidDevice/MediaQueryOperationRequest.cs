/*
 * When a response for an RJ folder owner succeeds, each media item in the folder's IT gets two EE
 * checks. The first is on a PL.I task for its current NC and the second on one for YTK.AB of the
 * folder's NC and the item's JC. Only a true second check moves the item's NC there, inside RT and
 * TT, followed by YQ. Base handling runs last.
 */
namespace AndroidDevice
{
    using A;
    using ZALRELIN.Device.Android.Protocols.Packets;

    class MediaQueryOperationRequest : DataItemQueryOperation
    {
        public MediaQueryOperationRequest(RJ query, IQPacket packet, IQResponseEventHandler handler, DKK callback, object userState) : base(query, packet, handler, callback, userState)
        {
        }

        protected internal override void GB(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                RJ folder = Owner as RJ;
                if (folder != null)
                {
                    MediaItem mediaItem;
                    foreach (RNH item in folder.IT)
                    {
                        // Every entry in IT must be a MediaItem, or the cast throws
                        // InvalidCastException.
                        mediaItem = (MediaItem)item;
                        EE(PL.I(folder.GZ.GZ.PC, mediaItem.NC, null, YN.I));
                        string text = YTK.AB(folder.NC, mediaItem.JC);
                        bool flag = EE(PL.I(folder.GZ.GZ.PC, text, null, YN.I));
                        if (flag)
                        {
                            mediaItem.RT();
                            mediaItem.NC = text;
                            mediaItem.TT();
                            mediaItem.YQ();
                        }
                    }
                }
            }
            base.GB(sender, e);
        }
    }
}
