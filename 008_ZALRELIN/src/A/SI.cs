/*
 * Serves the client UF by handing out an NJ sampler made from it through AB, creating a new one if
 * the field is null. CB sends a request through QL.BB on client.PC and returns its MMK.
 */
using System;
using ZALRELIN.ADB.Apk;
using ZALRELIN.XHSR.Param;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.DeviceInfo.Protocols.Packets;

namespace A
{
    class SI : GOH,HOH
    {
        NJ sampling=null;
        UF client;   
        public SI(UF client)
        {
            this.client = client;
            sampling = new NJ(client);           
        }

        public FMH I
        {
            get { throw new NotImplementedException(); }
        }

        public GMH Z
        {
            get { throw new NotImplementedException(); }
        }

        public ZOH AB
        {
            get
            {
                if (sampling == null)
                {
                    sampling = new NJ(client);
                }
                return sampling;
            }
        }

        public EMH BB
        {
            get { throw new NotImplementedException(); }
        }

        public MMK CB(IOH monitor, BKK context, object state)
        {
            // The monitor argument is not passed on. QL.BB gets the client's PC, null, and the
            // caller's context and state.
            var ret=QL.BB(this.client.PC, null,context,state);
            return ret;
        }
    }
}
