/*
 * Presents one logical stream spread over a chain of files: the given path holds the first
 * segment, and later segments replace the extension with its first letter plus a two-digit index,
 * e.g. "a.bak", "a.b01", "a.b02". Construction chooses the segment size, from the drive's file
 * system when it is negative, then deletes, checks or collects existing segment files according to
 * the FileMode. Read, Write and Seek share one logical position, which each call maps to a segment
 * index and offset by dividing by the segment size. Segment objects are added on demand and open
 * their FileStream on first use; a size of zero or less means no splitting.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.Backup.Archive
{
    internal class SegmentedFileStream : Stream, IZipSegmentStream
    {
        private string path;
        /// <summary>
        /// Negative means "choose automatically" until AutoCalcSegmentSize runs; zero or less
        /// afterwards keeps everything in the first segment.
        /// </summary>
        private long segmentSize;
        private List<Segment> segments;
        private FileMode fileMode;
        private FileAccess fileAccess;
        private FileShare fileShare;
        private string zipExtension = "";
        /// <summary>
        /// Used when the path has no extension, both for building segment names and for the search
        /// pattern.
        /// </summary>
        private char firstExtensionChar = 'z';

        /// <summary>
        /// Logical offsets across all segments, not offsets inside any one file.
        /// </summary>
        private long position;
        private long length;

        public SegmentedFileStream(string path, FileMode mode, FileAccess access, FileShare share, long segmentSize)
        {
            this.path = path;
            this.fileMode = mode;
            this.fileAccess = access;
            this.fileShare = share;
            this.segmentSize = segmentSize;

            segments = new List<Segment>();

            // Must run before InitSegments, which may still replace the size with the real length
            // of an existing first segment.
            AutoCalcSegmentSize();

            InitSegments();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Segment s in segments)
                    s.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void Flush()
        {
            foreach (Segment s in segments)
                s.Flush();
        }

        public static FileInfo[] GetSegmentFiles(FileInfo fileInfo)
        {
            DirectoryInfo dir = fileInfo.Directory;
            string exp = fileInfo.Extension.TrimStart('.');
            char first = 'z';
            if (exp.Length > 0)
                first = exp[0];

            // ChangeExtension with null strips the extension; with no extension the pattern
            // becomes "name.z", since the wildcard count is Math.Max(0, -1) = 0.
            string patten = Path.ChangeExtension(fileInfo.Name, null) + "." + first + new string('?', Math.Max(0, exp.Length - 1));
            return dir.GetFiles(patten, SearchOption.TopDirectoryOnly);
        }

        public void Delete()
        {
            // Removes the file behind each segment in the list; segments not yet in the list are
            // not touched.
            foreach (Segment s in segments)
                File.Delete(s.Path);
        }

        private void AutoCalcSegmentSize()
        {
            if (segmentSize < 0)
            {
                string fsType = "FAT";

                try
                {
                    FileInfo fi = new FileInfo(path);
                    DirectoryInfo di = fi.Directory.Root;
                    DriveInfo drive = new DriveInfo(di.Name);
                    // Any failure while reading the drive format keeps "FAT", which leads to an
                    // int.MaxValue segment size below.
                    fsType = drive.DriveFormat;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("GetDriveFormat Error: " + e.Message);
                }

                switch (fsType.ToUpper())
                {
                    case "NTFS":
                        segmentSize = 2199023254528L;
                        break;
                    case "FAT32":
                        segmentSize = uint.MaxValue;
                        break;
                    case "HFS":
                        segmentSize = 9223372034707292160L;
                        break;
                    case "FAT":
                        segmentSize = int.MaxValue;
                        break;
                    case "EXFAT":
                        segmentSize = 9223372034707292160L;
                        break;
                    default:
                        // Unrecognised formats get no practical limit when only reading, and
                        // int.MaxValue when writing.
                        if (fileAccess == FileAccess.Read)
                            segmentSize = long.MaxValue;
                        else
                            segmentSize = int.MaxValue;
                        break;
                }
            }
        }

        private void InitSegments()
        {
            FileInfo fi = new FileInfo(path);
            DirectoryInfo dir = fi.Directory;
            FileInfo[] files;
            // In Open mode a missing directory is not created, so the listing in the else branch
            // throws DirectoryNotFoundException.
            if (!fi.Directory.Exists && fileMode != FileMode.Open)
            {
                dir.Create();
                files = new FileInfo[0];
            }
            else
            {
                files = GetSegmentFiles(fi);
            }

            zipExtension = fi.Extension.TrimStart('.');
            firstExtensionChar = 'z';
            if (zipExtension.Length > 0)
                firstExtensionChar = zipExtension[0];

            switch (fileMode)
            {
                case FileMode.Create:
                case FileMode.Truncate:
                    foreach (FileInfo f in files)
                        f.Delete();
                    // Truncate needs the file to exist when each segment's FileStream opens; the
                    // files were just deleted, so the mode turns into Create.
                    if (fileMode == FileMode.Truncate && files.Length > 0)
                        fileMode = FileMode.Create;
                    break;
                case FileMode.CreateNew:
                    if (files.Length > 0)
                        throw new MobileIOException(string.Format("File '{0}' Exists.", files[0]));
                    break;
                case FileMode.Append:
                    throw new ArgumentException(null, "fileMode");
                case FileMode.Open:
                case FileMode.OpenOrCreate:
                    {
                        SortedList<int, FileInfo> sortedFiles = new SortedList<int, FileInfo>();
                        foreach (FileInfo file in files)
                        {
                            string trim = file.Extension.TrimStart('.');
                            if (string.Equals(trim, zipExtension, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Only a file whose extension equals the path's own extension,
                                // ignoring case, becomes segment 0.
                                AddFirstSegment();
                                length += file.Length;
                            }

                            int key;
                            // Strips the first extension letter in either case and keeps the rest
                            // as the index: "b01" gives 1, while "bak" gives "ak" and is skipped;
                            // two files whose indexes parse to the same number make SortedList.Add
                            // throw.
                            string numberpart = trim.TrimStart(char.ToUpper(firstExtensionChar), char.ToLower(firstExtensionChar));
                            if (int.TryParse(numberpart, out key))
                            {
                                sortedFiles.Add(key, file);
                            }
                        }

                        // Numbered files are used only when the first segment was found; otherwise
                        // they are ignored and the length stays at the first file's size or zero.
                        if (sortedFiles.Count > 0 && segments.Count > 0)
                        {
                            // The real size of the first file decides the split, e.g. "a.bak" 100,
                            // "a.b01" 100, "a.b02" 40 give segmentSize 100 and length 240. Indexes
                            // are taken in sorted order, so the list position, not the number in
                            // the name, decides which segment a position maps to.
                            segmentSize = segments[0].Stream.Length;
                            foreach (KeyValuePair<int, FileInfo> item in sortedFiles)
                            {
                                Segment segment = new Segment(this, item.Value.FullName);
                                segments.Add(segment);
                                length += item.Value.Length;
                            }
                        }
                    }
                    break;
            }
        }

        private Segment AddFirstSegment()
        {
            if (segments.Count == 0)
            {
                Segment segment = new Segment(this, path);
                segments.Add(segment);
                return segment;
            }
            else
            {
                return segments[0];
            }
        }

        private Segment GetSegment(int index)
        {
            if (index == 0)
            {
                return AddFirstSegment();
            }

            int count = segments.Count;
            if (index >= count)
            {
                Segment seg = segments[count - 1];
                // The last existing segment is flushed before moving past it.
                seg.Flush();
                for (int i = count; i <= index; ++i)
                {
                    // The index in the name is the list index, e.g. path "a.bak" and i 3 give
                    // "a.b03"; indexes of 100 or more get three digits.
                    string newName = Path.ChangeExtension(path, string.Format(firstExtensionChar + "{0:D2}", i));
                    // Segments skipped by a seek get an object here, but their file appears only
                    // when their Stream is first used.
                    Segment newseg = new Segment(this, newName);
                    segments.Add(newseg);
                }
            }

            return segments[index];
        }

        private Segment GetCurrentSegment(out long segPosition)
        {
            int index = 0;
            if (segmentSize > 0)
            {
                // For example, segmentSize 100 and position 250 give segment 2 at offset 50; the
                // cast to int limits the index range.
                index = (int)(position / segmentSize);
                segPosition = position % segmentSize;
            }
            else
            {
                segPosition = position;
            }

            Segment seg = GetSegment(index);
            
            return seg;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int readTotal = 0;
            int num = count;

            do
            {
                long segPosition;
                var currentSeg = GetCurrentSegment(out segPosition);
                Stream stream = currentSeg.Stream;
                if (segPosition != stream.Position)
                    stream.Position = segPosition;

                {
                    long leftLen = segmentSize - segPosition;

                    int readlen;
                    // When reading only, the remaining room is what the segment file actually
                    // holds, so a short last segment ends the read at its end.
                    if (!this.CanWrite)
                        leftLen = stream.Length - segPosition;

                    if (segmentSize <= 0)
                        leftLen = long.MaxValue;

                    // Never reads past the current segment's room, so a request that spans a
                    // boundary continues in the next pass: segmentSize 100, position 90, count 30
                    // reads 10 from segment 0, then 20 from segment 1.
                    if (num <= leftLen)
                        readlen = stream.Read(buffer, offset, num);
                    else
                        readlen = stream.Read(buffer, offset, (int)leftLen);

                    if (readlen > 0)
                    {
                        readTotal += readlen;
                        num -= readlen;
                        offset += readlen;
                        position += readlen;
                        continue;
                    }
                }

                // A read of 0 bytes ends the loop, so the call may return fewer bytes than asked,
                // including 0 at the end.
                break;

            } while (num > 0);

            return readTotal;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // Only the logical position changes; no segment is opened or created until the next
            // Read or Write.
            long pos = this.position;

            long newPos = pos;
            switch (origin)
            {
                case SeekOrigin.Begin:
                    newPos = offset;
                    break;
                case SeekOrigin.Current:
                    newPos += offset;
                    break;
                case SeekOrigin.End:
                    // End is measured from the tracked logical length, not from any file size.
                    newPos = length + offset;
                    break;
            }

            if (newPos < 0)
            {
                throw new MobileIOException("An attempt was made to move the position before the beginning of the stream.");
            }

            position = newPos;

            return newPos;
        }

        /// <summary>
        /// The segment holding the new end is cut there and the parts after it are deleted, so a
        /// zip that shrinks leaves no old bytes behind its end.
        /// </summary>
        public override void SetLength(long value)
        {
            this.length = value;
            // For example, segmentSize 100 and value 250 give last 2: segment 2 is cut to 50 bytes
            // and segments 3 onwards are closed and their files deleted.
            int last = segmentSize > 0 ? (int)(value / segmentSize) : 0;
            // When the new end lies past the known segments, only the logical length changes and
            // no file grows; the position is never clamped.
            if (last < segments.Count)
            {
                // With no splitting, Math.Max makes the subtracted part 0, so the single segment
                // is cut to value.
                segments[last].Stream.SetLength(value - (long)last * Math.Max(segmentSize, 0));
                while (segments.Count > last + 1)
                {
                    Segment segment = segments[segments.Count - 1];
                    segment.Dispose();
                    File.Delete(segment.Path);
                    segments.RemoveAt(segments.Count - 1);
                }
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            int num = count;

            do
            {
                long segPosition;
                var currentSeg = GetCurrentSegment(out segPosition);
                Stream stream = currentSeg.Stream;
                // The segment stream is always repositioned, since another segment may have been
                // used in between.
                stream.Position = segPosition;

                long leftLen = segmentSize - segPosition;

                if (segmentSize <= 0)
                    leftLen = long.MaxValue;

                int writelen = 0;
                // Writes only up to the segment's room and moves on: segmentSize 100, position 95
                // and 20 bytes put 5 into segment 0 and 15 into a new segment 1. Every byte is
                // written before the method returns.
                if (num <= leftLen)
                {
                    writelen = num;
                    stream.Write(buffer, offset, num);
                }
                else
                {
                    writelen = (int)leftLen;
                    stream.Write(buffer, offset, writelen);
                }

                num -= writelen;
                offset += writelen;
                position += writelen;

                // Length grows with writes past the end but never shrinks here; only SetLength
                // lowers it.
                if (position > length)
                    length = position;


            } while (num > 0);
        }

        #region IZipSegmentStream

        public bool NeedSegment
        {
            // Splitting is active only for a positive segment size.
            get { return segmentSize > 0; }
        }

        public int SegmentIndex
        {
            get 
            {
                int i = 0;
                if (segmentSize > 0)
                {
                    // Same division as GetCurrentSegment, so it names the segment the next Read or
                    // Write will use.
                    i = (int)(position / segmentSize);
                }
                return i;
            }
        }

        #endregion

        public override bool CanRead
        {
            get { return (fileAccess & FileAccess.Read) == FileAccess.Read; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return (fileAccess & FileAccess.Write) == FileAccess.Write; }
        }

        public override long Length
        {
            get { return length;}
        }

        public override long Position
        {
            get
            {
                return position;
            }

            set
            {
                // Goes through Seek, so a negative value throws MobileIOException.
                Seek(value, SeekOrigin.Begin);
            }
        }
        /// <summary>
        /// One file of the chain; it shares the owner's mode, access and share settings and opens
        /// its stream lazily.
        /// </summary>
        private class Segment
        {
            private SegmentedFileStream owner;
            private string path;
            private Stream stream;

            public Segment(SegmentedFileStream owner, string path)
            {
                this.owner = owner;
                this.path = path;
            }

            public void Dispose()
            {
                Stream s = stream;
                if (s != null)
                {
                    // The field is cleared before disposing, so a later Stream read reopens the
                    // file with the owner's current mode; in Create mode that reopened file starts
                    // empty.
                    stream = null;
                    s.Dispose();
                }
            }

            public void Flush()
            {
                // Unopened or read-only streams are skipped.
                if (stream != null && stream.CanWrite)
                    stream.Flush();
            }

            public Stream Stream
            {
                get
                {
                    if (stream == null)
                        stream = new FileStream(path, owner.fileMode, owner.fileAccess, owner.fileShare);
                    return stream;
                }
            }

            public string Path
            {
                get
                {
                    return path;
                }
            }
        }
    }
}
