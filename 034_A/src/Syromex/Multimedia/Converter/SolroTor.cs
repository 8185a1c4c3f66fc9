/*
 * Binds a native media conversion library for managed callers: an encoding-parameter struct, a
 * Cdecl progress callback type, and static methods mapped to functions exported by one dylib.
 * Callers fill the struct and pass it to addConvertFile with source and output paths and a
 * callback. They then drive the work through start, pause, resume, stop and cleanObject. The
 * managed code holds no state and enforces no call order.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    /// <summary>
    /// A struct is laid out sequentially by default, so field order and sizes (ulong is 64 bits)
    /// must match what the native side reads.
    /// </summary>
    public struct StructMediaEncodeParam
    {
        public ulong           FourCC;
        public ulong           videoFourCC;
        public int 	            nWidth ;
        public int 	            nHeight ;
        public ulong	        dFrameRate;
        public int 	            nBitrate ;
        public int 	            bIsVBR;
        public int 	            nMaxBitrate;
        public uint         nResizeStyle;
        public uint         nInterpolation;
        public ulong	        dwCompression;
        public int 	            nBitsDepth;
        public ulong	        dwFormat;
        public ulong	        dwNorm;
        public ulong	        dwAspect;
        public int	            bFieldEnc;

        public ulong	        audioFourCC;
        public int 	            nSampleRate;
        public int 	            nChannels;
        public int 	            nBitsPerSample;
        public int 	            autoBitrate;

        public ulong	        left;
        public ulong	        top;
        public ulong	        right;
        public ulong	        bottom;

    }

    /// <summary>
    /// The delegate instance passed to native code must stay referenced on the managed side while
    /// native code may still call it, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
    public delegate void ConvertNotificationCallback(int taskIndex, int progressVal,int lparam);

    public static class WSMediaConverterLib
    {

        [DllImport("@executable_path/SolroTor.dylib", EntryPoint = "cleanObject", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void cleanObject();

        [DllImport("@executable_path/SolroTor.dylib", EntryPoint = "addConvertFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void addConvertFileNative(ConvertNotificationCallback pCallBack,
                                                   [MarshalAs(UnmanagedType.BStr)]String filePath,
                                                   ref StructMediaEncodeParam encodeParam,
                                                   [MarshalAs(UnmanagedType.BStr)]String outFile);

        public static void addConvertFile(ConvertNotificationCallback pCallBack,
                                                   String filePath,
                                                   StructMediaEncodeParam encodeParam,
                                                   String outFile)
        {
            // encodeParam is the wrapper's own by-value copy, so native writes through the ref
            // never reach the caller's struct.
            addConvertFileNative(pCallBack, filePath, ref encodeParam, outFile);
        }


        /// <summary>
        /// EntryPoint maps the public names start, pause, stop and resume to differently named
        /// exports; ExactSpelling means each symbol must match exactly.
        /// </summary>
        [DllImport("@executable_path/SolroTor.dylib", EntryPoint = "startConvert", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void start();

        [DllImport("@executable_path/SolroTor.dylib", EntryPoint = "pauseConvert", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void pause();

        [DllImport("@executable_path/SolroTor.dylib", EntryPoint = "stopConvert", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void stop();

        [DllImport("@executable_path/SolroTor.dylib", EntryPoint = "resumeConvert", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void resume();

    }


}
