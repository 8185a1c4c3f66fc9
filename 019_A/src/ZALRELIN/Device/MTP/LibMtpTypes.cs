using System;

namespace ZALRELIN.Device.MTP
{
    /// <summary>
    /// libmtp's progress callback: bytes sent so far and in all; a nonzero return asks libmtp to
    /// stop the transfer.
    /// </summary>
    public delegate int LIBMTP_progressfunc_t(long sent, long total, IntPtr data);

    /// <summary>
    /// Holds an opened libmtp device record in a class field, so that PlatformAdapter's maps can
    /// pass the cached record itself by ref to libmtp and keep what libmtp writes into it.
    /// </summary>
    public class LibMtpdevice
    {
        public LIBMTP_mtpdevice_struct mtpdevice;

        public LibMtpdevice(LIBMTP_mtpdevice_struct mtpdevice)
        {
            this.mtpdevice = mtpdevice;
        }
    }
}
