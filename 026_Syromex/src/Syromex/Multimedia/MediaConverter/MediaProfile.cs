/*
 * Decodes HEIF images through a native "heif" library into GDI+ bitmaps, and gives TagLib two
 * read-only file abstractions to read from. Decoding runs either from a path or from a stream; in
 * the stream case, managed read and seek callbacks let native code pull bytes. The decoded pixels
 * stay in a native buffer until FreeImageData releases it. The load paths copy that buffer into a
 * managed Bitmap before freeing it, while the save paths wrap the buffer directly and must dispose
 * the bitmap first. Each decode then turns the image by the orientation the decoder reports.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using ZALRELIN.Device;
using Syromex.Collections.ExtensionMethods;
using Syromex.Multimedia.MediaInfo;

namespace Syromex.Multimedia.MediaConverter
{
    #region IVFSProfile
    /// <summary>
    /// File abstraction over an already opened stream.
    /// </summary>
    public class TempFileStreamProfile : TagLib.File.IFileAbstraction
    {
        /// <summary>
        /// Name reported to TagLib; it is not used to open anything.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Stream supplied by the caller and handed out unchanged; this class never opens or closes
        /// it.
        /// </summary>
        private Stream source;

        public TempFileStreamProfile(string fileName, Stream source)
        {
            this.fileName = fileName;
            this.source = source;
        }

        #region IFileAbstraction Members

        public string Name
        {
            get { return this.fileName; }
        }

        public Stream ReadStream
        {
            get { return this.source; }
        }

        public Stream WriteStream
        {
            // Only reading is supported, so a request for a writable stream throws
            // NotSupportedException.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Does nothing, so the caller keeps ownership of the stream and must dispose it after
        /// TagLib is done.
        /// </summary>
        public void CloseStream(Stream stream)
        {
        }

        #endregion
    }

    /// <summary>
    /// File abstraction over a file of the virtual file system.
    /// </summary>
    public class FileInfoProfile : TagLib.File.IFileAbstraction
    {
        /// <summary>
        /// Source of both the name and the stream; every ReadStream access opens a new stream from
        /// it.
        /// </summary>
        private IO.IFileInfo fileInfo;

        public FileInfoProfile(IO.IFileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
        }

        #region IFileAbstraction Members

        public string Name
        {
            get { return this.fileInfo.Name; }
        }

        public Stream ReadStream
        {
            // Each get opens a fresh random-access stream, which TagLib hands back through
            // CloseStream.
            get { return this.fileInfo.Open(FileOptions.RandomAccess); }
        }

        public Stream WriteStream
        {
            get { throw new NotSupportedException(); }
        }

        public void CloseStream(Stream stream)
        {
            // A null stream is ignored; any other stream is closed, since this class opened it.
            if (stream != null)
            {
                stream.Close();
            }
        }
        #endregion
    }
    #endregion

    #region HeifReader
    /// <summary>
    /// Decodes HEIF images through the native heif library.
    /// </summary>
    public static class HeifReader
    {
        /// <summary>
        /// Path-based decode: the native side reads the file itself and fills data with a buffer
        /// that must later be passed to FreeImageData.
        /// </summary>
        [DllImport("heif", ExactSpelling = true)]
        public static extern bool DecodeImageData(string file, ColorFormats format, out ImageData data);

        /// <summary>
        /// Stream-based decode: native code calls read and seek to pull bytes, and hstream is
        /// handed back to those callbacks; this class passes IntPtr.Zero.
        /// </summary>
        [DllImport("heif", ExactSpelling = true)]
        private static extern bool DecodeImageData2(IntPtr hstream, ColorFormats format, ReadDelegate read, SeekDelegate seek, out ImageData data);

        /// <summary>
        /// Windows copy routine used by CopyMemory.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory", ExactSpelling = true)]
        private static extern void RtlMoveMemory(IntPtr destination, IntPtr source, Int32 sizeInByte);

        /// <summary>
        /// memmove used by CopyMemory on platforms outside the Windows family.
        /// </summary>
        [DllImport("System", EntryPoint = "memmove", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr memmove(IntPtr dest, IntPtr src, Int32 n);

        [DllImport("heif", ExactSpelling = true)]
        public static extern bool FreeImageData(ImageData data);

        /// <summary>
        /// Undoes the reported angle: 90 is turned back with Rotate270 and 270 with Rotate90. The
        /// angle is taken modulo 360, so 450 acts as 90. Negative values such as -90, and angles
        /// that are not a multiple of 90, reach default and leave the image as is.
        /// </summary>
        private static void RotateOrientation(Image image, int orientation)
        {
            switch (orientation % 360)
            {
                case 0: { break; }
                case 90: { image.RotateFlip(RotateFlipType.Rotate270FlipNone); break; }
                case 180: { image.RotateFlip(RotateFlipType.Rotate180FlipNone); break; }
                case 270: { image.RotateFlip(RotateFlipType.Rotate90FlipNone); break; }
                default: { break; }
            }
        }

        /// <summary>
        /// Wraps the stream so native code can pull from it. On true, the caller owns data and must
        /// pass it to FreeImageData.
        /// </summary>
        public static bool DecodeImageData(Stream source, ColorFormats format, out ImageData data)
        {
            MemoryStreamWrapper wrapper = new MemoryStreamWrapper(source);
            ReadDelegate read = new ReadDelegate(wrapper.Read);
            SeekDelegate seek = new SeekDelegate(wrapper.Seek);
            return DecodeImageData2(IntPtr.Zero, format, read, seek, out data);
        }

        #region Stream

        public static Bitmap DecodeImageData(string file)
        {
            // Returned unchanged when decoding fails, so this overload does not return null on a
            // failed decode.
            Bitmap bitmap = Images.Default;

            ImageData data;
            ///[-] Start time counter.
            Stopwatch sw = Stopwatch.StartNew();
            // The native buffer exists only when this returns true, so the try/finally sits inside
            // the if.
            if (DecodeImageData(file, ColorFormats.BGRA, out data))
            {
                try
                {
                    // Managed bitmap with its own pixel memory; the native buffer is copied into
                    // it so that buffer can be freed right after.
                    bitmap = new Bitmap(data.width, data.height, data.Format());

                    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, data.width, data.height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                    // Copies stride times height bytes in one block; for example, a 4000x3000 BGRA
                    // image with stride 16000 copies 48,000,000 bytes.
                    CopyMemory(bits.Scan0, data.data, data.stride * data.height);
                    bitmap.UnlockBits(bits);

                    HeifReader.RotateOrientation(bitmap, data.orientation);
                }
                finally
                {
                    // Runs even if Bitmap creation throws, so the native buffer is released while
                    // the exception still propagates.
                    FreeImageData(data);
                }
            }
            return bitmap;
        }

        public static bool IsSupported(string file)
        {
            ///[-] Try to get the file extension at first.
            string ext = PathHelper.GetExtension(file);
            // Decided by extension alone; the file contents are not inspected.
            return (HeifReader.IsSupportedExtension(ext));
        }

        public static bool IsSupportedExtension(string ext)
        {
            // .heif and .heic match in any letter case; null or empty gives false.
            return !string.IsNullOrEmpty(ext)
                && (string.Equals(ext, ".heif", StringComparison.OrdinalIgnoreCase)
                || string.Equals(ext, ".heic", StringComparison.OrdinalIgnoreCase));
        }

        public static Bitmap DecodeImageData(Stream source, string ext)
        {
            // The argument is reduced to its extension through PathHelper before the check.
            ext = PathHelper.GetExtension(ext);
            if (!string.IsNullOrEmpty(ext))
            {
                if (IsSupportedExtension(ext))
                {
                    return DecodeImageData(source);
                }
            }
            // Unlike the other decode overloads, null here means the extension is not HEIF, not
            // that decoding failed.
            return null;
        }

        public static Bitmap DecodeImageData(Stream source)
        {
            // Fallback image returned when decoding fails or throws.
            Bitmap bitmap = Images.Default;
            // Starts as null so the finally block can tell whether the decoder produced a buffer.
            ImageData data = null;

            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                if (HeifReader.DecodeImageData(source, ColorFormats.BGRA, out data))
                {
                    long elapsed = sw.ElapsedMilliseconds;

                    bitmap = new Bitmap(data.width, data.height, data.Format());

                    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, data.width, data.height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                    CopyMemory(bits.Scan0, data.data, data.stride * data.height);
                    bitmap.UnlockBits(bits);

                    HeifReader.RotateOrientation(bitmap, data.orientation);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown.
                LoggingHelper.DoLog(e);
            }
            finally
            {
                if (data != null)
                {
                    FreeImageData(data);
                }
            }
            return bitmap;
        }

        public static bool Save(string file, string saveFile, ImageFormat imageFormat)
        {
            bool isSuccess = false;
            ImageData data;
            Stopwatch sw = Stopwatch.StartNew();
            if (DecodeImageData(file, ColorFormats.BGRA, out data))
            {
                try
                {
                    // This Bitmap constructor wraps the native buffer instead of copying it, so
                    // the using block must end before FreeImageData runs in the finally.
                    using (Bitmap bitmap = new Bitmap(data.width, data.height, data.stride, data.Format(), data.data))
                    {
                        HeifReader.RotateOrientation(bitmap, data.orientation);

                        bitmap.Save(saveFile, imageFormat);
                    }
                }
                finally
                {
                    HeifReader.FreeImageData(data);
                }
                // Reached only when saving did not throw; a throw still frees the buffer and then
                // propagates to the caller.
                isSuccess = true;
            }
            return isSuccess;
        }

        public static bool Save(IO.IFileInfo file, IO.IFileTarget saveFile, ImageFormat imageFormat)
        {
            // The source is made seekable because the native decoder seeks through the callbacks;
            // both streams are disposed when saving ends.
            using (Stream source = StreamHelper.ToSeekableStream(file.Open(FileOptions.RandomAccess)))
            using (Stream destination = FileStreamFactory.OpenWrite(saveFile))
            {
                return HeifReader.Save(source, destination, imageFormat);
            }
        }

        public static bool Save(Stream source, Stream destination, ImageFormat imageFormat)
        {
            bool isSuccess = false;
            ImageData data = null;

            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                if (HeifReader.DecodeImageData(source, ColorFormats.BGRA, out data))
                {
                    // Wraps the native buffer without copying, like the path-based Save, so the
                    // bitmap is disposed before the buffer is released.
                    using (Bitmap bitmap = new Bitmap(data.width, data.height, data.stride, data.Format(), data.data))
                    {
                        HeifReader.RotateOrientation(bitmap, data.orientation);

                        bitmap.Save(destination, imageFormat);
                    }
                    isSuccess = true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged, and the method reports false.
                LoggingHelper.DoLog(e);
            }
            finally
            {
                if (data != null)
                {
                    if (isSuccess)
                    {
                        HeifReader.FreeImageData(data);
                    }
                }
            }
            return isSuccess;
        }

        #region MemShare
        private static void CopyMemory(IntPtr dest, IntPtr src, int bytes)
        {
            // PlatformID values below Unix are Win32S, Win32Windows, Win32NT and WinCE; Unix, Xbox
            // and MacOSX take the memmove branch.
            if (Environment.OSVersion.Platform < PlatformID.Unix)
            {
                HeifReader.RtlMoveMemory(dest, src, bytes);
            }
            else
            {
                IntPtr p = HeifReader.memmove(dest, src, bytes);
            }
        }
        #endregion

        #region ReadWrite Delegate
        /// <summary>
        /// Adapts a managed stream to the native callback signatures; the hstream handle is
        /// ignored.
        /// </summary>
        private class MemoryStreamWrapper
        {
            private Stream ioBase;
            public MemoryStreamWrapper(Stream ioBase)
            {
                this.ioBase = ioBase;
            }

            public long Seek(IntPtr hstream, long offset, int origin)
            {
                // origin is cast straight to SeekOrigin, whose values are Begin 0, Current 1 and
                // End 2.
                return this.ioBase.Seek(offset, (SeekOrigin)origin);
            }

            public int Read(IntPtr hstream, byte[] buffer, int count)
            {
                // Fills buffer from index 0 and returns the number of bytes actually read, which
                // is 0 at the end of the stream.
                return this.ioBase.Read(buffer, 0, count);
            }
        }

        /// <summary>
        /// The buffer is marshaled as an array sized by the count argument, and Out copies it back
        /// to native memory after the call.
        /// </summary>
        private delegate int ReadDelegate(IntPtr hstream, [Out][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]byte[] buffer, int count);
        private delegate long SeekDelegate(IntPtr hstream, long offset, int origin);
        #endregion

        #endregion

        #region Nested HEIF.Image Info class
        /// <summary>
        /// Pixel layouts returned by the decoder.
        /// </summary>
        public enum ColorFormats : int
        {
            RGB = 1,
            BGRA = 2,
        }

        /// <summary>
        /// Decoded image returned by the native library.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ImageData
        {
            /// <summary>
            /// The native decoder fills these fields in this order, and Sequential layout keeps
            /// them matching the native struct, so they must not be reordered.
            /// </summary>
            public Int32 width;
            public Int32 height;
            /// <summary>
            /// Bytes per row as reported by the decoder; copy sizes use stride times height.
            /// </summary>
            public Int32 stride;
            public ColorFormats format;
            /// <summary>
            /// Angle in degrees, applied by RotateOrientation.
            /// </summary>
            public Int32 orientation;
            /// <summary>
            /// Native pixel buffer, valid only until FreeImageData.
            /// </summary>
            public IntPtr data;
            public Int32 pts;
            public IntPtr userData;

            /// <summary>
            /// BGRA maps to Format32bppArgb because GDI+ stores that format as B, G, R, A bytes in
            /// memory; any other value gives Undefined.
            /// </summary>
            public PixelFormat Format()
            {
                switch (format)
                {
                    case ColorFormats.RGB: { return PixelFormat.Format24bppRgb; }
                    case ColorFormats.BGRA: { return PixelFormat.Format32bppArgb; }
                    default: { return PixelFormat.Undefined; }
                }
            }

            /// <summary>
            /// Describes the native buffer without copying it, so the result is only usable before
            /// FreeImageData.
            /// </summary>
            public BitmapData GetBitmapData()
            {
                BitmapData destinationData = new BitmapData();
                destinationData.Width = this.width;
                destinationData.Height = this.height;
                destinationData.Stride = this.stride;
                destinationData.Scan0 = this.data;
                return destinationData;
            }
        }
        #endregion
    }
    #endregion
}
