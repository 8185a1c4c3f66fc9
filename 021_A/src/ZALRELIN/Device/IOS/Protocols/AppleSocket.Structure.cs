using ZALRELIN.Common;

namespace ZALRELIN.Device.IOS.Protocols
{
    public partial class AppleSocket
    {
        /// <summary>
        /// Sends a structure as its marshalled bytes; the count sent, or -1.
        /// </summary>
        public int FixSizeSend(object structure, int timeout)
        {
            byte[] data = ByteArrayHelper.FromStructure(structure);
            return FixSizeSend(data, 0, data.Length, timeout);
        }
    }
}
