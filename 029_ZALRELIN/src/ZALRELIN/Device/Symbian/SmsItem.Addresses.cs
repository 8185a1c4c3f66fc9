using System;
using System.Runtime.InteropServices;
using ZALRELIN.ThirdParty.Nokia;

namespace ZALRELIN.Device.Symbian
{
    partial class SmsItem
    {
        /// <summary>
        /// Takes the message's number from its native address array (count CA_DATA_ADDRESS
        /// entries, as PCSuitFormat.GetSMSAddressBufferFromNumbers builds them): the first
        /// non-empty address.
        /// </summary>
        private void ParseAddrs(IntPtr pAddress, byte count)
        {
            int size = Marshal.SizeOf(typeof(CA_DATA_ADDRESS));
            for (int i = 0; i < count && pAddress != IntPtr.Zero; i++)
            {
                CA_DATA_ADDRESS address = (CA_DATA_ADDRESS)Marshal.PtrToStructure((IntPtr)((long)pAddress + i * size), typeof(CA_DATA_ADDRESS));
                string number = Marshal.PtrToStringUni(address.pstrAddress);
                if (!string.IsNullOrEmpty(number))
                {
                    Number = number;
                    return;
                }
            }
        }
    }
}
