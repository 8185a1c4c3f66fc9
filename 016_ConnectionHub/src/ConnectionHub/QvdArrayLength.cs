/*
 * Returns a QVD array's length as uint; reading Length on a null array throws
 * NullReferenceException.
 */
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ConnectionHub
{
    internal sealed class QvdArrayLength
    {


        internal static uint Of(QVD[] items)
        {
            return (uint)items.Length;
        }
    }
}
