/*
 * Device module bound to one MediaType that reports the number and total size of items of that
 * type in the database; the capacity task and the WO value throw NotSupportedException.
 */
using System;
namespace A
{
    using System;
    using System.Data.SQLite;

    using MediaTagLib;
    using WUL.Multimedia;
    using WUL.Utilities;
    using ZALRELIN.Device;
    internal class BPG : APG, ZLG
    {
        internal MediaType I;
        public BPG(DMG device, MediaType mediaType) : base(device)
        {
            this.I = mediaType;
        }
        public CMG NHB()
        {
            ((HMG)Database).I(new KKG());
            int count;
            Database.EB(out count, NHB(I));
            long size;
            Database.FB(out size, NHB(I), new KKG());
            return new CMG(count, size);
        }
        /// <summary>
        /// Only Video and Music get their own kind; every other type, e.g. Podcasts, maps to PMG.Z.
        /// </summary>
        public static PMG NHB(MediaType mediaType)
        {
            if (mediaType == MediaType.Video)
            {
                return PMG.BB;
            }
            if (mediaType == MediaType.Music)
            {
                return PMG.AB;
            }
            return PMG.Z;
        }
        public IDeviceTask EGB(ZALRELIN.Device.SyncCompletedHandler completed)
        {
            throw new NotSupportedException();
        }
        public CMG WO
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
