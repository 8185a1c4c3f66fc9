using System;
using System.Runtime.InteropServices;
using ZALRELIN.ThirdParty.Nokia;

namespace ZALRELIN.Device.Symbian
{
    partial class SymbianFileStream
    {
        /// <summary>
        /// Sends what was written to the phone, once: the buffer becomes the whole file, written
        /// over an existing one.
        /// </summary>
        private void EndWrite()
        {
            if (dataWritn && !flushed && handle != IntPtr.Zero)
            {
                flushed = true;
                byte[] data = writeBufferStream.ToArray();
                fileInfo.iSize = Marshal.SizeOf(typeof(CONAPI_FILE_INFO));
                fileInfo.pstrName = folder.File;
                fileInfo.iFileSize = data.Length;
                IntPtr pData = Marshal.AllocCoTaskMem(Math.Max(1, data.Length));
                try
                {
                    Marshal.Copy(data, 0, pData, data.Length);
                    int result = CONAFileSystem.CONAWriteFile(handle, 0x100, ref fileInfo, pData, folder.Folder);
                    if (result < 0)
                    {
                        throw new NokiaPCSDKException(result);
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(pData);
                }
            }
        }
    }
}
