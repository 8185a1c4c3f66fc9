using AndroidConnection;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace Tests.Part008
{
    public class ConnectorTests
    {
        [Fact]
        public void RequestsOnAClosedConnectionFinishAtOnceWithAnError()
        {
            using (Connector connector = new Connector())
            {
                IQResponseEventArgs reply = null;
                AsyncTaskCompletedEventArgs done = null;
                IIQRequest iq = connector.SendIQ(new IQPacket(IQPacketType.get, new IQQuery("ftp")),
                    delegate(object sender, IQResponseEventArgs e) { reply = e; },
                    delegate(object sender, AsyncTaskCompletedEventArgs e) { done = e; }, "state");
                Assert.True(iq.IsCompleted);
                Assert.False(iq.IsSuccessCompleted);
                Assert.Equal(IQResponseType.error, reply.State);
                Assert.Equal("state", reply.UserState);
                Assert.Equal(ZALRELIN.Tasks.SyncState.SynchronizeError, ((ZALRELIN.Tasks.SyncCompletedEventArgs)done).State);

                MsgResponseEventArgs msg = null;
                IMsgRequest request = connector.SendMsg(new MsgPacket(MsgPacketType.chat, null),
                    delegate(object sender, MsgResponseEventArgs e) { msg = e; }, null);
                Assert.True(request.WaitDone(0));
                Assert.IsType<ResponseErrorException>(msg.Exception);
            }
        }
    }
}
