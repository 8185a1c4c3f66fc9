/*
 * Presents one device file as a Stream over its own native handle. With ContentRead access, the
 * constructor loads the whole file into native memory with CONAReadFile, and Read copies slices of
 * it starting at position. Writes collect in a MemoryStream at position, and Flush, which Dispose
 * also calls, passes them to EndWrite. The handle is closed and zeroed for a folder path, and also
 * when the file lookup fails under any access other than ContentWrite. CanRead, CanWrite and
 * CanSeek are all false after that.
 */
using System;
using System.IO;
using ZALRELIN.ThirdParty.Nokia;
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    partial class SymbianFileStream : Stream
    {
        private string deviceSn;
        private string filePath;
        private FileStreamAccess fileAccess;
        private IntPtr handle;
        private int deviceId;
        /// <summary>
        /// Native memory that holds the whole file after CONAReadFile. Read offsets into it by
        /// position, and Dispose frees it with CONAFreeFileDataMemory.
        /// </summary>
        private IntPtr fileData;
        private MemoryStream writeBufferStream;
        /// <summary>
        /// Set before the read attempt and then overwritten with its outcome, so a failed load is
        /// tried again on the next Read.
        /// </summary>
        private bool dataRead;
        private bool dataWritn;
        private bool flushed;
        private long position;
        /// <summary>
        /// Starts as the device file size and can be changed by SetLength. Seek clamps to it only
        /// when the stream is not writable.
        /// </summary>
        private long length;

        private CONAPI_FILE_INFO fileInfo;
        private SymbianPath folder;
        /// <summary>
        /// fileInfo.pstrName is preset to the full path and marshaled into the buffer before
        /// CONAGetFileInfo fills that buffer. The structure is read back from the buffer even when
        /// the lookup failed.
        /// </summary>
        public SymbianFileStream(string deviceSn, string filePath, FileStreamAccess fileAccess)
        {
            this.deviceSn = deviceSn;
            this.filePath = filePath;
            this.fileAccess = fileAccess;

            int fileSource = 16;
            fileInfo = new CONAPI_FILE_INFO();
            fileInfo.pstrName = filePath;
            int result = CONAFileSystem.CONAOpenFS(deviceSn, ref fileSource, out handle, ref deviceId);
            if (result == 0)
            {
                folder = new SymbianPath(filePath);
                if (!folder.IsFolder)
                {
                    IntPtr pInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(CONAPI_FILE_INFO)));
                    Marshal.StructureToPtr(fileInfo, pInfo, false);
                    result = CONAFileSystem.CONAGetFileInfo(handle, folder.File, pInfo, folder.Folder);
                    // Under ContentWrite a failed lookup keeps the handle open, so CanWrite stays
                    // true for a file the device does not report.
                    if (result != 0
                        && fileAccess != FileStreamAccess.ContentWrite)
                    {
                        CONAFileSystem.CONACloseFS(handle);
                        handle = IntPtr.Zero;
                    }
                    fileInfo = (CONAPI_FILE_INFO)Marshal.PtrToStructure(pInfo, typeof(CONAPI_FILE_INFO));
                    CONAFileSystem.CONAFreeFileInfoStructure(pInfo);
                    Marshal.FreeCoTaskMem(pInfo);
                    length = fileInfo.iFileSize;
                    if (fileAccess == FileStreamAccess.ContentRead)
                    {
                        BeginReadData();
                    }
                }
                else
                {
                    CONAFileSystem.CONACloseFS(handle);
                    handle = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Flush runs first, so buffered writes are passed on before the handle is closed. Each
        /// later release is guarded, so a repeated Dispose skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Flush();

            if (writeBufferStream != null)
            {
                writeBufferStream.Close();
            }

            if (fileData != IntPtr.Zero)
            {
                CONAFileSystem.CONAFreeFileDataMemory(fileData);
                fileData = IntPtr.Zero;
            }

            if (handle != IntPtr.Zero)
            {
                CONAFileSystem.CONACloseFS(handle);
                handle = IntPtr.Zero;
            }

            base.Dispose(disposing);
        }

        public override void Flush()
        {
            EndWrite();
        }

        private bool BeginReadData()
        {
            if (!dataRead && CanRead)
            {
                dataRead = true;

                int result = CONAFileSystem.CONAReadFile(handle, ref fileInfo, out fileData, 0, folder.Folder);
                dataRead = (result == 0);
            }
            return dataRead;
        }

        /// <summary>
        /// The end is the smaller of length and the device file size. With size 1000, position 900
        /// and count 256, Read returns 100, and a call at position 1000 returns 0. It returns -1
        /// when the data cannot be loaded.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (BeginReadData())
            {
                int read = count;
                long end = Math.Min(length, fileInfo.iFileSize);
                if (position + count > end)
                {
                    read = (int)(end - position);
                }

                if (read > 0)
                {
                    Marshal.Copy((IntPtr)((long)fileData + position), buffer, offset, read);
                    position += read;
                }

                return read;

            }
            return -1;
        }

        /// <summary>
        /// The write buffer starts empty, with its capacity set to the current length. A write at a
        /// later position zero-fills the gap before it.
        /// </summary>
        private bool BeginWrite()
        {
            if (CanWrite)
            {
                writeBufferStream = new MemoryStream((int)length);
                dataWritn = true;
            }
            return false;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (CanWrite)
            {
                if (!dataWritn)
                {
                    BeginWrite();
                }
                // Each write lands at the stream position, so writing after a Seek overwrites the
                // buffer or extends it.
                writeBufferStream.Position = position;
                writeBufferStream.Write(buffer, offset, count);
                position += count;
            }
        }

        /// <summary>
        /// Negative targets clamp to 0, and targets past length clamp to length unless the stream
        /// is writable. For example, with length 100, Seek(20, End) gives 120 when writable and 100
        /// when read-only.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (!CanSeek)
            {
                throw new InvalidOperationException("This stream not support seek");
            }

            long newPosition = position;

            switch (origin)
            {
                case SeekOrigin.Begin:
                    newPosition = offset;
                    break;
                case SeekOrigin.Current:
                    newPosition += offset;
                    break;
                case SeekOrigin.End:
                    newPosition = length + offset;
                    break;
            }

            if (newPosition < 0)
            {
                newPosition = 0;
            }
            else if (newPosition > length)
            {
                if (!CanWrite)
                {
                    newPosition = length;
                }
            }

            position = newPosition;

            return position;
        }

        /// <summary>
        /// Only records the value. Read uses the smaller of it and the device file size, and Seek
        /// clamps against it.
        /// </summary>
        public override void SetLength(long value)
        {
            this.length = value;
        }

        public override bool CanRead
        {
            get { return this.handle != IntPtr.Zero && (fileAccess == FileStreamAccess.ContentRead || fileAccess == FileStreamAccess.ReadWrite); }
        }

        public override bool CanWrite
        {
            get { return handle != IntPtr.Zero && (fileAccess == FileStreamAccess.ReadWrite || fileAccess == FileStreamAccess.ContentWrite); }
        }

        public override bool CanSeek
        {
            get { return handle != IntPtr.Zero; }
        }

        public override long Position
        {
            get { return position; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override long Length
        {
            get { return length; }
        }
    }
}
