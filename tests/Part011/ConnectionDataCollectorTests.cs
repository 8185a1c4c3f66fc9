using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Connection;

namespace Tests.Part011
{
    public class ConnectionDataCollectorTests
    {
        [Fact]
        public void AuthWaitingWhenAskedIsCountedAsSuccessWhenTheConnectSucceeds()
        {
            ConnectionDataCollector collector = ConnectionDataCollector.GetInstance("Maker_Phone_05AC_auth-test");
            Assert.Same(collector, ConnectionDataCollector.FindInstance("auth-test"));

            collector.OnStepChanged(ConnectionStep.ReadyGetAuthenticationRequest.ToString());
            Assert.Equal("wait", collector.FindStepInfo(ConnectionDataCollectorKeys.Step_Auth.ToString()).info);
            Assert.Equal(ConnectionStep.ReadyGetAuthenticationRequest.ToString(), collector.GetDataValue(ConnectionDataCollectorKeys.Connect_Step.ToString()));

            collector.OnStepChanged(ConnectionStep.ConnectionSuccess.ToString());
            Assert.Equal("success", collector.FindStepInfo(ConnectionDataCollectorKeys.Step_Auth.ToString()).info);

            ConnectionDataCollector.ReleaseInstance("Maker_Phone_05AC_auth-test");
            Assert.Null(ConnectionDataCollector.FindInstance("auth-test"));
        }
    }
}
