/// <summary>
/// C# Wrapper for libheif.dll
/// </summary>

using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ZALRELIN.Device;
using ZALRELIN.Common;

namespace ZALRELIN.Conversion
{
    /// <summary>
    /// Decodes HEIC/HEIF images through the native heif library into GDI+ bitmaps. Input is either
    /// a file path or a managed stream that the library reads through read and seek callbacks.
    /// </summary>
    public static class HEIF
    {
        public enum HEIFPixelFormat
        {
            RGB24 = 1,
            ARGB32 = 2,
        }

        //typedef int(_stdcall * ReadStreamProc)(HSTREAM hstream, void* buffer, int count);
        private delegate Int32 ReadStreamProc(IntPtr hstream, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] buffer, Int32 count);
        // typedef S64(_stdcall * SeekStreamProc)(HSTREAM hstream, S64 offset, int origin);
        private delegate Int64 SeekStreamProc(IntPtr hstream, Int64 offset, Int32 origin);


        [DllImport("heif", ExactSpelling = true)]
        public static extern bool DecodeImageData(string heifPath, HEIFPixelFormat format, out ImageData imageData);



        /// <summary>
        /// Stream variant: the library pulls bytes through the two callbacks, and the hstream
        /// handle is passed back to them as given.
        /// </summary>
        [DllImport("heif", ExactSpelling = true)]
        private static extern bool DecodeImageData2(IntPtr hstream, HEIFPixelFormat format, ReadStreamProc readproc, SeekStreamProc seekproc, out ImageData imageData);



        /// <summary>
        /// Hands a decoded record back to the library. Every successful decode in this class ends
        /// with this call, after the pixels have been copied or saved.
        /// </summary>
        [DllImport("heif", ExactSpelling = true)]
        public static extern bool FreeImageData(ImageData imageData);

        [DllImport("Kernel32.dll", EntryPoint="RtlMoveMemory", ExactSpelling = true)]
        private static extern void RtlMoveMemory(IntPtr dest, IntPtr src, Int32 size);

        [DllImport("System", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        static extern IntPtr memmove(IntPtr dst, IntPtr src, int len);


        /// <summary>
        /// Sequential layout lets the library fill the fields in declaration order. bits points at
        /// Height rows of Stride bytes each in native memory, and ExifData points at ExifSize
        /// bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ImageData
        {
            public Int32 Width;
            public Int32 Height;
            public Int32 Stride;
            public HEIFPixelFormat format;
            /// <summary>
            /// Degrees read by RotationImage; after modulo 360, only 90, 180 and 270 turn the
            /// image.
            /// </summary>
            public Int32 rotation;
            public IntPtr bits;
            public Int32 ExifSize;
            public IntPtr ExifData;

            public ImageData()
            {

            }

            /// <summary>
            /// Formats other than the two known ones map to Undefined instead of throwing.
            /// </summary>
            public PixelFormat ToPixelFormat()
            {
                switch (format)
                {
                    case HEIFPixelFormat.RGB24: return PixelFormat.Format24bppRgb;
                    case HEIFPixelFormat.ARGB32: return PixelFormat.Format32bppArgb;
                    default: return PixelFormat.Undefined;
                }
            }

            /// <summary>
            /// Only describes the native buffer: Scan0 is the library's pointer, no pixels are
            /// copied, and PixelFormat is left unset.
            /// </summary>
            public BitmapData ToBitmapData()
            {
                BitmapData bmpData = new BitmapData();
                bmpData.Width = Width;
                bmpData.Height = Height;
                bmpData.Stride = Stride;
                bmpData.Scan0 = bits;
                return bmpData;
            }
        }		// ImageData

       /// <summary>
       /// Adapts a managed stream to the callback signatures. The native handle argument is ignored
       /// because each instance holds its own stream.
       /// </summary>
       class StreamReader
        {
            private Stream stream;

            public StreamReader(Stream stream)
            {
                this.stream = stream;
            }

            public Int64 SeekStream(IntPtr hstream, Int64 offset, Int32 origin)
            {
                // origin is cast straight to SeekOrigin, so the library's values 0, 1 and 2 must
                // mean begin, current and end.
                return stream.Seek(offset, (SeekOrigin)origin);
            }

            public Int32 ReadStream(IntPtr hstream, byte[] buffer, Int32 count)
            {
                // Fills the marshalled buffer from offset 0. A short count, or 0 at end of stream,
                // is passed to the library unchanged.
                return stream.Read(buffer, 0, count);
            }
        }
    
        /// <summary>
        /// Both callback delegates wrap one StreamReader for this call. IntPtr.Zero goes as the
        /// handle because the reader already holds the stream.
        /// </summary>
        public static bool DecodeImageData(Stream stream, HEIFPixelFormat format, out ImageData imageData)
        {
            StreamReader streamReader = new StreamReader(stream);
            ReadStreamProc readStreamProc = new ReadStreamProc(streamReader.ReadStream);
            SeekStreamProc seekStreamProc = new SeekStreamProc(streamReader.SeekStream);
            return DecodeImageData2(IntPtr.Zero, format, readStreamProc, seekStreamProc, out imageData);
        }

        /// <summary>
        /// Decodes a file to ARGB32 and copies the pixels into a bitmap that owns its memory, so
        /// the native record can be freed in finally. Returns null when decoding fails; exceptions
        /// after a successful decode propagate once the record is freed.
        /// </summary>
        public static Bitmap ImageFromFile(string fileName)
        {
            Bitmap image = null;
            ImageData imageData;

            Stopwatch watch = Stopwatch.StartNew();
            if (DecodeImageData(fileName, HEIFPixelFormat.ARGB32, out imageData))
            {
                try
                {
                    image = new Bitmap(imageData.Width, imageData.Height, imageData.ToPixelFormat());
                    BitmapData bmpData = image.LockBits(new Rectangle(0, 0, imageData.Width, imageData.Height),
                        ImageLockMode.WriteOnly, image.PixelFormat);
                    // Copies Stride times Height bytes, the whole decoded buffer. For example, a
                    // 4032-pixel-wide ARGB32 image has a Stride of at least 16128 bytes per row.
                    MoveMemory(bmpData.Scan0, imageData.bits, imageData.Stride * imageData.Height);
                    image.UnlockBits(bmpData);

                    // Rotation follows UnlockBits and acts on the bitmap's own copy of the pixels.
                    RotationImage(image, imageData.rotation);
                }
                finally
                {
                    FreeImageData(imageData);
                }

            }
            return image;
        }


        public static bool IsHEICFile(string fileName)
        {
            // Judged by extension only; the content is not inspected.
            string extension = UnixPath.GetExtensionWithoutDot(fileName);
            return IsHEICFileExtension(extension);
        }

        public static bool IsHEICFileExtension(string extension)
        {
            // Case-insensitive match of HEIC or HEIF, so "photo.Heic" qualifies; null or empty
            // gives false.
            return !string.IsNullOrEmpty(extension) && (string.Equals(extension, "HEIC", StringComparison.OrdinalIgnoreCase) ||
                                         string.Equals(extension, "HEIF", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns null without reading the stream unless fileName is non-empty and has a HEIC or
        /// HEIF extension.
        /// </summary>
        public static Bitmap ImageFromStream(Stream stream, string fileName)
        {
            string extension = UnixPath.GetExtensionWithoutDot(fileName);

            if(!string.IsNullOrEmpty(fileName) && IsHEICFileExtension(extension))
                return ImageFromStream(stream);
            return null;
        }

        /// <summary>
        /// Same decode-and-copy path as ImageFromFile, but from a stream, and every exception is
        /// logged instead of thrown. imageData starts null, so finally frees only what the library
        /// actually returned.
        /// </summary>
        public static Bitmap ImageFromStream(Stream stream)
        {
            Bitmap image = null;
            ImageData imageData = null;
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                if (DecodeImageData(stream, HEIFPixelFormat.ARGB32, out imageData))
                {
                    long tick1 = watch.ElapsedMilliseconds;
  
                    image = new Bitmap(imageData.Width, imageData.Height, imageData.ToPixelFormat());
                    BitmapData bmpData = image.LockBits(new Rectangle(0, 0, imageData.Width, imageData.Height),
                        ImageLockMode.WriteOnly, image.PixelFormat);
                    MoveMemory(bmpData.Scan0, imageData.bits, imageData.Stride * imageData.Height);
                    image.UnlockBits(bmpData);
        
                    RotationImage(image, imageData.rotation);
                }

            }
            catch (Exception e)
            {
                Loger.Write(e);
            }
            finally
            {
                if(imageData != null)
                    FreeImageData(imageData);
            }
            return image;
        }

        private static void RotationImage(Image image, int rotation)
        {
            // In C#, % keeps the sign, so 450 becomes 90 but -90 stays -90. A negative value, like
            // any value that is not a multiple of 90, leaves the image as is.
            switch (rotation % 360)
            {
                case 0: break; // no rotation

                // A rotation of 90 is applied as a 270-degree clockwise turn, that is 90
                // counterclockwise; 270 likewise becomes a 90-degree clockwise turn.
                case 90: image.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
                case 180: image.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                case 270: image.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
            }
        }

        /// <summary>
        /// Saves a decoded file in another format without copying pixels. The bitmap wraps the
        /// native buffer directly, so it is disposed inside try before FreeImageData runs in
        /// finally. Returns true only if both decode and save succeed; save errors propagate.
        /// </summary>
        public static bool ConvertTo(string fileName, string destFileName, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            bool converted = false;
            ImageData imageData;

            Stopwatch watch = Stopwatch.StartNew();
            if (DecodeImageData(fileName, HEIFPixelFormat.ARGB32, out imageData))
            {
                try
                {
                    using (Bitmap image = new Bitmap(imageData.Width, imageData.Height, imageData.Stride,
                        imageData.ToPixelFormat(), imageData.bits))
                    {
                        RotationImage(image, imageData.rotation);
                        image.Save(destFileName, imageFormat);
                    }
                }
                finally
                {
                    FreeImageData(imageData);
                }
                converted = true;
            }
            return converted;
        }

        public static bool ConvertTo(IFileProvider source, IFileConsumer dest, ImageFormat imageFormat)
        {
            // The source is opened for random access and wrapped by FullBufferedStream.Buffered,
            // since the decoder seeks through callbacks. Both streams are disposed once the stream
            // overload returns.
            using (Stream sourceStream = FullBufferedStream.Buffered(source.OpenRead(FileOptions.RandomAccess)))
            {
                using(Stream destStream = dest.Create())
                {
                    return ConvertTo(sourceStream, destStream, imageFormat);
                }
            }
            
        }


        /// <summary>
        /// Stream counterpart of the file overload: the same zero-copy bitmap over the native
        /// buffer, but errors are logged and give false. destStream is left open for the caller.
        /// </summary>
        public static bool ConvertTo(Stream stream, Stream destStream, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            bool converted = false;
            ImageData imageData = null;
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                if (DecodeImageData(stream, HEIFPixelFormat.ARGB32, out imageData))
                {
                    using (Bitmap image = new Bitmap(imageData.Width, imageData.Height, imageData.Stride,
                        imageData.ToPixelFormat(), imageData.bits))
                    {
                        RotationImage(image, imageData.rotation);
                        image.Save(destStream, imageFormat);
                    }
                    // Set only after Save returns, so a save failure caught below still reports
                    // false.
                    converted = true;
                }
            }
            catch (Exception e)
            {
                Loger.Write(e);
            }
            finally
            {
                if (imageData != null)
                    FreeImageData(imageData);
            }
            return converted;
        }

        private static void MoveMemory(IntPtr dest, IntPtr src, int size)
        {
            // PlatformID values below Unix are the Windows family (Win32S, Win32Windows, Win32NT,
            // WinCE), which use RtlMoveMemory from Kernel32; Unix, Xbox and MacOSX fall through to
            // memmove.
            if ((int)System.Environment.OSVersion.Platform <  (int)PlatformID.Unix)
            {
                RtlMoveMemory(dest, src, size);
            }
            else
            {
                memmove(dest, src, size);
            }
        }
    }
}
