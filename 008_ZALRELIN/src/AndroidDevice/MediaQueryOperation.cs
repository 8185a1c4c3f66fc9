/*
 * When a response for an MK owner succeeds, each PK folder in the owner's IT gets two EE checks on
 * PL.I tasks. The first uses the folder's current NC and the second uses YTK.AB of the owner's NC
 * and the folder's JC. Only a true second check moves the folder's NC to that path, inside RT and
 * TT, followed by YQ. The base handling then runs last.
 */
namespace AndroidDevice
{
    using A;
    using ZALRELIN.Device.Android.Protocols.Packets;

    class MediaQueryOperation : DataItemQueryOperation
    {
        public MediaQueryOperation(MK query, IQPacket packet, IQResponseEventHandler handler, DKK callback, object userState) : base(query, packet, handler, callback, userState)
        {
        }

        protected internal override void GB(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                MK device = Owner as MK;
                if (device != null)
                {
                    PK folder;
                    foreach (BOH item in device.IT)
                    {
                        // Every entry in IT must be a PK, or the cast throws InvalidCastException.
                        folder = (PK)item;
                        bool flag = EE(PL.I(device.GZ.GZ.PC, folder.NC,
                            null, YN.I));
                        string text = YTK.AB(device.NC, folder.JC);
                        bool flag2 = EE(PL.I(device.GZ.GZ.PC, text,
                            null, YN.I));
                        if (flag2)
                        {
                            folder.RT();
                            folder.NC = text;
                            folder.TT();
                            folder.YQ();
                        }
                    }
                }
            }
            // The base runs after the path updates, so its YQ or VT call and the callbacks see the
            // new paths.
            base.GB(sender, e);
        }
    }
}
