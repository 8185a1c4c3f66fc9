using System;
using System.IO;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// A file on the device opened through its file service. With start and length the stream
    /// shows only that part of the file, from position 0.
    /// </summary>
    public class IOSFileStream : Stream
    {
        private const int MaxChunkSize = 1024 * 1024;

        private readonly AFCFileService service;
        private readonly AFCFileMode mode;
        private readonly long start;
        private readonly long length;
        private long handle;
        private bool closed;

        public IOSFileStream(AFCFileService service, string path, AFCFileMode mode)
            : this(service, path, mode, 0, -1)
        {
        }

        public IOSFileStream(AFCFileService service, string path, AFCFileMode mode, long start, long length)
        {
            this.service = service;
            this.mode = mode;
            this.start = start;
            this.length = length;
            AFCErrorCode result = service.Client.FileOpen(path, mode, out handle);
            if (result != AFCErrorCode.Success)
            {
                throw new MobileIOException(string.Format("Open {0} Error {1}", path, result), (int)result);
            }
            if (start > 0)
            {
                Check(service.Client.FileSeek(handle, start, SeekOrigin.Begin));
            }
        }

        private static void Check(AFCErrorCode result)
        {
            if (result != AFCErrorCode.Success)
            {
                throw new MobileIOException("File service Error " + result, (int)result);
            }
        }

        private AFCClient Client
        {
            get
            {
                if (closed)
                    throw new ObjectDisposedException("IOSFileStream");
                return service.ClientInternal;
            }
        }

        public override bool CanRead
        {
            get { return !closed && mode != AFCFileMode.WriteNew; }
        }

        public override bool CanSeek
        {
            get { return !closed; }
        }

        public override bool CanWrite
        {
            get { return !closed && mode != AFCFileMode.ReadOnly; }
        }

        public override long Length
        {
            get
            {
                if (length >= 0)
                    return length;
                long position;
                Check(Client.FileTell(handle, out position));
                Check(Client.FileSeek(handle, 0, SeekOrigin.End));
                long end;
                Check(Client.FileTell(handle, out end));
                Check(Client.FileSeek(handle, position, SeekOrigin.Begin));
                return end;
            }
        }

        public override long Position
        {
            get
            {
                long position;
                Check(Client.FileTell(handle, out position));
                return position - start;
            }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (length >= 0 && origin == SeekOrigin.End)
            {
                offset = start + length + offset;
                origin = SeekOrigin.Begin;
            }
            else if (origin == SeekOrigin.Begin)
            {
                offset += start;
            }
            Check(Client.FileSeek(handle, offset, origin));
            return Position;
        }

        /// <summary>
        /// Reads at most 1 MB per request; 0 at the end of the file (or of the part shown).
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (length >= 0)
            {
                count = (int)Math.Max(0, Math.Min(count, length - Position));
            }
            if (count <= 0)
                return 0;
            int read;
            Check(Client.FileRead(handle, buffer, offset, Math.Min(count, MaxChunkSize), out read));
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int chunk = Math.Min(count, MaxChunkSize);
                Check(Client.FileWrite(handle, buffer, offset, chunk));
                offset += chunk;
                count -= chunk;
            }
        }

        public override void SetLength(long value)
        {
            Check(Client.FileSetSize(handle, start + value));
        }

        public override void Flush()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (!closed)
            {
                closed = true;
                AFCClient client = service.ClientInternal;
                if (disposing && client != null)
                {
                    client.FileClose(handle);
                }
            }
            base.Dispose(disposing);
        }
    }

    public class AFCFileInfo : AFCFileSystemInfo, IFileInfo, IFileProvider
    {
        public AFCFileInfo(AFCFileService service, string path)
            : base(service, path)
        {
        }

        public Stream OpenRead(FileOptions options)
        {
            return service.OpenRead(path);
        }

        public void CopyTo(IMutableFileInfo destFileInfo, bool overwrite)
        {
            using (Stream input = OpenRead(FileOptions.SequentialScan))
            using (Stream output = destFileInfo.Create(FileOptions.None))
                StreamHelper.CopyTo(input, output);
        }
    }

    public class AFCDirectoryInfo : AFCFileSystemInfo, IDirectoryInfo
    {
        public AFCDirectoryInfo(AFCFileService service, string path)
            : base(service, path)
        {
        }
    }
}
