using IPhone;
using Xunit;

namespace Tests.Part021
{
    /// <summary>
    /// The tests of the iPhone protocols share one phone stand-in (stubs/IPhone), with the phone
    /// Udid plugged in and, for the listener's test, ListenUdid.
    /// </summary>
    [CollectionDefinition("iPhone peer")]
    public class IPhonePeerCollection : ICollectionFixture<IPhonePeer>
    {
        public const string Udid = "00008020-peer";
        public const string ListenUdid = "00008020-plugged";
    }
}
