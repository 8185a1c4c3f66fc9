using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// Sends SCSI commands straight to a USB mass-storage device through Windows' SCSI pass-through,
    /// as phones that first show up as a CD-ROM of their installer need: ejecting that medium makes
    /// them switch to their phone interfaces.
    /// </summary>
    public static class USBStorPassthrough
    {
        /// <summary>
        /// Sends START STOP UNIT with the eject bit to the device at the given physical device
        /// object name (the same command for every vendor).
        /// </summary>
        public static bool EjectUsbStor(int vid, string physicalDeviceObjectName)
        {
            if (string.IsNullOrEmpty(physicalDeviceObjectName))
            {
                return false;
            }
            using (SafeFileHandle device = CreateFileW(@"\\?\GLOBALROOT" + physicalDeviceObjectName,
                GENERIC_READ | GENERIC_WRITE, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero))
            {
                if (device.IsInvalid)
                {
                    return false;
                }
                SCSI_PASS_THROUGH command = new SCSI_PASS_THROUGH();
                command.Length = (ushort)Marshal.SizeOf(typeof(SCSI_PASS_THROUGH));
                command.CdbLength = 6;
                command.DataIn = SCSI_IOCTL_DATA_UNSPECIFIED;
                command.TimeOutValue = 10;
                command.Cdb = new byte[16];
                command.Cdb[0] = 0x1B;
                command.Cdb[4] = 0x02;
                int returned;
                return DeviceIoControl(device, IOCTL_SCSI_PASS_THROUGH, ref command, command.Length, ref command, command.Length, out returned, IntPtr.Zero);
            }
        }

        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const int FILE_SHARE_READ = 1;
        private const int FILE_SHARE_WRITE = 2;
        private const int OPEN_EXISTING = 3;
        private const int IOCTL_SCSI_PASS_THROUGH = 0x4D004;
        private const byte SCSI_IOCTL_DATA_UNSPECIFIED = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct SCSI_PASS_THROUGH
        {
            public ushort Length;
            public byte ScsiStatus;
            public byte PathId;
            public byte TargetId;
            public byte Lun;
            public byte CdbLength;
            public byte SenseInfoLength;
            public byte DataIn;
            public uint DataTransferLength;
            public uint TimeOutValue;
            public UIntPtr DataBufferOffset;
            public uint SenseInfoOffset;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Cdb;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFileW(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes,
            int creationDisposition, int flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle device, int ioControlCode, ref SCSI_PASS_THROUGH inBuffer, int inBufferSize,
            ref SCSI_PASS_THROUGH outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);
    }
}
