using System;
using IPhone;
using Xunit;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace Tests.Part021
{
    /// <summary>
    /// Lockdown requests and answers through the daemon's connection to the peer phone.
    /// </summary>
    [Collection("iPhone peer")]
    public class LockdownTests
    {
        private readonly IPhonePeer peer;
        private readonly AMDeviceId device = new AMDeviceId(1, 0x12A8, IPhonePeerCollection.Udid, 0);

        public LockdownTests(IPhonePeer peer)
        {
            this.peer = peer;
            peer.Plug(IPhonePeerCollection.Udid, new NSDictionary());
            lock (peer.LockdownLog)
                peer.LockdownLog.Clear();
        }

        [Fact]
        public void ValuesAreReadInAnSslSession()
        {
            NSDictionary startSession = null;
            peer.Lockdown = r =>
            {
                switch (r.TryGetString("Request"))
                {
                    case "StartSession":
                        startSession = r;
                        return IPhonePeer.Dict("SessionID", "S1", "EnableSessionSSL", true);
                    case "GetValue":
                        return IPhonePeer.Dict("Value", IPhonePeer.Dict("DeviceName", "Peer", "ProductVersion", "12.4"));
                }
                return null;
            };
            using (LockdownClient client = new LockdownClient(device))
            {
                Assert.Equal(LockdownErrorCode.Success, client.StartSession(peer.PairRecord, true));
                object value;
                Assert.Equal(LockdownErrorCode.Success, client.GetValue(null, null, out value));
                Assert.Equal("12.4", ((NSDictionary)value).TryGetString("ProductVersion"));
                Assert.Equal(LockdownErrorCode.Success, client.StopSession());
            }
            Assert.Equal(new[] { "StartSession", "GetValue (ssl)", "StopSession (ssl)" }, peer.LockdownLog);
            Assert.Equal("HOST-1", startSession.TryGetString("HostID"));
            Assert.Equal("iTunes", startSession.TryGetString("Label"));
        }

        [Fact]
        public void SslFailsWithACertificateTheRecordDidNotSign()
        {
            peer.Lockdown = r => r.TryGetString("Request") == "StartSession" ? IPhonePeer.Dict("SessionID", "S1", "EnableSessionSSL", true) : null;
            PairRecordData other = new PairRecordData { HostID = "HOST-1", SystemBUID = "BUID-1" };
            other.Generate(peer.DevicePublicKey);
            using (LockdownClient client = new LockdownClient(device))
                Assert.Equal(LockdownErrorCode.SslFailed, client.StartSession(other, true));
        }

        [Fact]
        public void PairingSavesTheRecordWithTheEscrowBag()
        {
            NSDictionary pair = null;
            peer.Lockdown = r =>
            {
                if (r.TryGetString("Request") == "GetValue")
                    return IPhonePeer.Dict("Value", peer.DevicePublicKey);
                pair = r;
                return IPhonePeer.Dict("EscrowBag", new byte[] { 1, 2, 3 });
            };
            using (LockdownClient client = new LockdownClient(device))
                Assert.Equal(LockdownErrorCode.Success, client.Pair());
            Assert.Equal("Pair", pair.TryGetString("Request"));
            PairRecordData saved = new PairRecordData(peer.SavedPairRecord, false);
            Assert.True(saved.CheckValidate());
            Assert.Equal(new byte[] { 1, 2, 3 }, saved.EscrowBag);
            Assert.Equal("BUID-1", saved.SystemBUID);
            Assert.Equal(saved.HostID, ((NSDictionary)pair["PairRecord"]).TryGetString("HostID"));
        }
    }
}
