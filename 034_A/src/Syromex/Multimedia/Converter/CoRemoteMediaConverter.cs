/*
 * Declares the COM coclass of the remote media converter; its attributes bind the class ID and
 * ProgID constants, so creating it with new goes through COM activation.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    [ComImport]
    [Guid(CoRemoteMediaConverter.CLSID_RemoteMediaConverter)]
    [ProgId(CoRemoteMediaConverter.PROGID_RemoteMediaConverter)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CoRemoteMediaConverter
    {
        public const string CLSID_RemoteMediaConverter = "BC563F1F-364E-42EE-A121-A3B14A849B57";
        public const string PROGID_RemoteMediaConverter = "Syromex.Multimedia.RemoteMediaConverter2";
    }
}
