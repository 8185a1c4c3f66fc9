using System;
using System.ComponentModel;
using System.IO;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Holds a whole stream in memory. A readable source is read in full on first use, then read
    /// and sought in memory; what is written stays in memory until Flush or Dispose writes it to
    /// the stream underneath. Reading or writing the stream underneath reports progress.
    /// </summary>
    public class FullBufferedStream : Stream, IBufferedStream
    {
        private const int ChunkSize = 0x10000;

        private readonly Stream inner;
        private readonly MemoryStream buffer = new MemoryStream();
        private bool loaded;
        private bool dirty;
        private long written;

        public event ProgressChangedEventHandler BufferedProgressChanged;

        protected FullBufferedStream(Stream inner)
        {
            this.inner = inner;
            // A write-only target starts empty.
            loaded = !inner.CanRead;
        }

        public static Stream Buffered(Stream stream)
        {
            return Buffered(stream, FileOptions.None);
        }

        public static Stream Buffered(Stream stream, FileOptions options)
        {
            if (stream == null || stream is FullBufferedStream)
                return stream;
            return new FullBufferedStream(stream);
        }

        public StreamBufferedLevel BufferedLevel
        {
            get { return StreamBufferedLevel.Full; }
        }

        private void OnProgress(long done, long total)
        {
            ProgressChangedEventHandler handler = BufferedProgressChanged;
            if (handler != null)
                handler(this, new ProgressChangedEventArgs(total > 0 ? (int)(done * 100 / total) : 100, null));
        }

        private void EnsureLoaded()
        {
            if (loaded)
                return;
            loaded = true;
            long total = inner.CanSeek ? inner.Length : -1;
            byte[] chunk = new byte[ChunkSize];
            int n;
            while ((n = inner.Read(chunk, 0, chunk.Length)) > 0)
            {
                buffer.Write(chunk, 0, n);
                OnProgress(buffer.Length, total);
            }
            buffer.Position = 0;
            written = buffer.Length;
        }

        public override bool CanRead { get { return inner.CanRead; } }
        public override bool CanSeek { get { return true; } }
        public override bool CanWrite { get { return inner.CanWrite; } }

        public override long Length
        {
            get { EnsureLoaded(); return buffer.Length; }
        }

        public override long Position
        {
            get { EnsureLoaded(); return buffer.Position; }
            set { EnsureLoaded(); buffer.Position = value; }
        }

        public override int Read(byte[] array, int offset, int count)
        {
            EnsureLoaded();
            return buffer.Read(array, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            EnsureLoaded();
            return buffer.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            EnsureLoaded();
            buffer.SetLength(value);
            dirty = true;
        }

        public override void Write(byte[] array, int offset, int count)
        {
            EnsureLoaded();
            buffer.Write(array, offset, count);
            dirty = true;
        }

        /// <summary>
        /// Writes the buffer to the stream underneath: all of it where that stream can seek, else
        /// what was added since the last flush.
        /// </summary>
        public override void Flush()
        {
            if (dirty)
            {
                long start = written;
                if (inner.CanSeek)
                {
                    inner.Position = 0;
                    inner.SetLength(buffer.Length);
                    start = 0;
                }
                byte[] data = buffer.GetBuffer();
                long total = buffer.Length;
                for (long at = start; at < total; at += ChunkSize)
                {
                    int n = (int)Math.Min(ChunkSize, total - at);
                    inner.Write(data, (int)at, n);
                    OnProgress(at + n, total);
                }
                written = total;
                dirty = false;
            }
            inner.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (inner.CanWrite)
                        Flush();
                }
                finally
                {
                    inner.Dispose();
                    buffer.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
