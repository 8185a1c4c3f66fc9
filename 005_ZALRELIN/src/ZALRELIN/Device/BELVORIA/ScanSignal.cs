/*
 * Declares the callback through which a scan returns a native data pointer together with its
 * progress.
 */
using System;
using ZALRELIN.Device.BELVORIA.COM;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.BELVORIA
{
    public delegate int ScanCallbackHandle(RecoverDataType datatype, IntPtr pData, int progress);    
}
