/*
 * Reads, edits and writes two tree-shaped binary formats. The first is a tree of length-prefixed
 * dots. DotHelper reads each dot's size and signature and picks DotContainer, ContentDotContainer
 * or ContentDot by signature. Each type's OnParse chain then reads its own header part, followed
 * by raw data or nested dots, and Write rebuilds each dot's size field from its current data or
 * children. Subscription sits on top: it holds one leading container and a list of
 * SubscriptionItem objects, each wrapping a pech tree whose nested sean, chan, url and piid dots
 * carry a URL string and a 64-bit track id. The second format is a tree of nodes written as
 * signature, 32-bit length and header block; NodeContainer adds a container size and child nodes,
 * and UnknownNode keeps raw bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;

namespace Syromex.iTunes
{
    /// <summary>
    /// Root of a subscription buffer. Start is the first dot in the buffer, and Children wraps
    /// every dot after it as a SubscriptionItem. Parse, Size and Write all handle the two parts in
    /// that order.
    /// </summary>
    public class Subscription
    {
        /// <summary>
        /// Leading container. Parsing casts the first dot to DotContainer, and DotHelper makes that
        /// type only for pech and strt, so the buffer must open with one of those.
        /// </summary>
        DotContainer start;
        NativeSubscriptionItems children;
        Endian endian;
	
        /// <summary>
        /// Builds an empty subscription with no items. strt has no children, so it writes a size
        /// field of 0 and takes 8 bytes. pech then has DataLength 8 and writes size 16.
        /// </summary>
        public Subscription(Endian endian)
        {
            this.endian = endian;
            this.children = new NativeSubscriptionItems(endian);
            this.start = new DotContainer("pech", endian);
            this.start.Children.Add(new DotContainer("strt", endian));
        }

        /// <summary>
        /// Parses the whole buffer with an endian-aware reader. The stream and reader are disposed
        /// when Parse returns, and any exception from the dot parsers propagates out of the
        /// constructor.
        /// </summary>
        public Subscription(byte[] buffer, Endian endian)
        {
            this.endian = endian;
            this.children = new NativeSubscriptionItems(endian);

            using (MemoryStream stream = new MemoryStream(buffer))
            {
                using (EndianAwareBinaryReader reader = new EndianAwareBinaryReader(stream, endian))
                {
                    Parse(reader, buffer.Length, endian);
                }
            }
        }

        /// <summary>
        /// Reads the leading dot and hands the bytes left in length to the item list. The consumed
        /// count comes from HeaderLength + DataLength rather than from the stream position, so for
        /// a container it is 8 plus the sum of its parsed children, not the size field stored in
        /// the buffer.
        /// </summary>
        public bool Parse(BinaryReader reader, long length, Endian endian)
        {
            int size = 0;

            this.start = (DotContainer)DotHelper.Parse(reader, endian);
            size += this.start.HeaderLength + this.start.DataLength;

            // Example: a 500-byte buffer whose pech tree accounts for 435 bytes leaves 65 bytes
            // for the items.
            this.children.Parse(reader, (int)length - size, endian);
            return true;
        }

        /// <summary>
        /// Writes the leading dot and then each item in list order. The &amp;&amp; stops at the
        /// first Write that returns false.
        /// </summary>
        public bool Write(BinaryWriter writer)
        {
            return this.start.Write(writer) && this.children.Write(writer);
        }

        public DotContainer Start
        {
            get { return this.start; }
        }

        public NativeSubscriptionItems Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// Expected byte count of Write: HeaderLength + DataLength of the leading dot plus the same
        /// sum for each item's pech dot.
        /// </summary>
        internal int Size
        {
            get
            {
                int length = this.start.HeaderLength + this.start.DataLength;
                foreach (SubscriptionItem item in this.children)
                {
                    length += item.Data.HeaderLength;
                    length += item.Data.DataLength;
                }

                return length;
            }
        }

        /// <summary>
        /// SubscriptionItem objects kept in an ArrayList. Items created by Add use the list's
        /// Endian, and every lookup scans linearly and returns the first match.
        /// </summary>
        public class NativeSubscriptionItems : ICollection
        {
            Endian endian;
            ArrayList innerList = new ArrayList();

            internal NativeSubscriptionItems(Endian endian)
            {
                this.endian = endian;
            }

            /// <summary>
            /// Reads top-level dots until their summed lengths reach length and wraps each one in a
            /// SubscriptionItem. Each dot must be pech or strt, because SubscriptionItem casts it
            /// to DotContainer. Every dot adds at least its HeaderLength of 8, even with a size
            /// field of 0, so each pass moves the count forward.
            /// </summary>
            internal bool Parse(BinaryReader reader, int length, Endian endian)
            {
                int size = 0;
                while (size < length)
                {
                    IDot dot = DotHelper.Parse(reader, endian);
                    if (dot != null)
                    {
                        SubscriptionItem item = new SubscriptionItem(dot, endian);
                        size += dot.HeaderLength + dot.DataLength;
                        this.innerList.Add(item);
                    }
                }
                return true;
            }

            /// <summary>
            /// Writes each item's pech tree in list order. Returns false as soon as one write
            /// fails, and the items after it are not written.
            /// </summary>
            internal bool Write(BinaryWriter writer)
            {
                foreach (SubscriptionItem item in this)
                {
                    if (!item.Data.Write(writer))
                    {
                        return false;
                    }
                }
                return true;
            }

            #region Collection
            /// <summary>
            /// Empty hook that InnerAdd calls after appending. Items added by Parse do not pass
            /// through it.
            /// </summary>
            protected void OnItemAdd(SubscriptionItem item)
            {

            }

            protected void OnItemRemove(SubscriptionItem item)
            {

            }

            /// <summary>
            /// Builds a new item with a fresh pech tree for the URL and track id and appends it.
            /// Duplicates are not checked, so Find and Remove only see the first item with a given
            /// id.
            /// </summary>
            public void Add(string url, ulong trackPid)
            {
                SubscriptionItem item = new SubscriptionItem(url, trackPid, this.endian);

                InnerAdd(item);
            }

            private void InnerAdd(SubscriptionItem item)
            {
                this.innerList.Add(item);
                OnItemAdd(item);
            }

            public bool Contains(ulong trackPid)
            {
                return (this.Find(trackPid) != null);
            }

            /// <summary>
            /// Returns the first item whose TrackPId matches, or null. An item whose piid cannot be
            /// read reports 0, so searching for 0 can match it.
            /// </summary>
            public SubscriptionItem Find(ulong trackPid)
            {
                foreach (SubscriptionItem item in this.innerList)
                {
                    if (item.TrackPId == trackPid)
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Compares each item's Url ignoring case under the invariant culture. An item whose
            /// URL cannot be read reports an empty string, so an empty feedUrl can match it.
            /// </summary>
            public SubscriptionItem Find(string feedUrl)
            {
                foreach (SubscriptionItem item in this.innerList)
                {
                    if (String.Equals(item.Url, feedUrl, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Removes the first item with this track id. Returns false when none matches, because
            /// Find then gives null.
            /// </summary>
            public bool Remove(ulong trackPid)
            {
                return Remove(Find(trackPid));
            }

            /// <summary>
            /// Returns true for any non-null item, whether or not the list held it, because
            /// ArrayList.Remove ignores missing items.
            /// </summary>
            public bool Remove(SubscriptionItem item)
            {
                if (item != null)
                {
                    this.innerList.Remove(item);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Throws ArgumentOutOfRangeException for a negative index or one at or beyond Count.
            /// Otherwise it removes the item at that index by reference through Remove.
            /// </summary>
            public bool RemoveAt(int index)
            {
                if (index < 0 || index >= this.innerList.Count)
                {
                    throw new ArgumentOutOfRangeException();
                }
                SubscriptionItem item = (SubscriptionItem)this.innerList[index];
                return Remove(item);
            }

            public IEnumerator GetEnumerator()
            {
                return this.innerList.GetEnumerator();
            }

            /// <summary>
            /// Read-only indexer. An out-of-range index throws from the ArrayList.
            /// </summary>
            public SubscriptionItem this[int index]
            {
                get { return (SubscriptionItem)this.innerList[index]; }
            }

            public void CopyTo(Array array, int index)
            {
                this.innerList.CopyTo(array, index);
            }

            public int Count
            {
                get { return this.innerList.Count; }
            }

            public bool IsSynchronized
            {
                get { return this.innerList.IsSynchronized; }
            }

            public object SyncRoot
            {
                get { return this.innerList.SyncRoot; }
            }
            #endregion
        }
    }

    /// <summary>
    /// Wraps one pech dot tree and reads or writes the URL and track id stored along its pech,
    /// sean, chan path. The properties walk that path on every call and cache nothing.
    /// </summary>
    public class SubscriptionItem
    {
        DotContainer pech;
        Endian endian;

        /// <summary>
        /// Wraps a parsed dot. The cast throws InvalidCastException unless the dot is a
        /// DotContainer, which DotHelper creates only for pech and strt.
        /// </summary>
        internal SubscriptionItem(IDot dot, Endian endian)
        {
            this.endian = endian;
            this.pech = (DotContainer)dot;
        }

        /// <summary>
        /// Builds the tree pech containing chac and sean, with sean containing chan and chan
        /// holding eight content dots, url first and piid second. Adding children to a
        /// ContentDotContainer sets its Unknown2 to the child count, so sean ends with 1 and chan
        /// with 8. Example for url "abc": chan holds 367 data bytes and writes 387, sean writes
        /// 407, chac takes 20 bytes with a size field of 0, and pech writes 435.
        /// </summary>
        internal SubscriptionItem(string url, ulong trackPid, Endian endian)
        {
            this.endian = endian;
            this.pech = new DotContainer("pech", endian);
            // chac never gets children, so it is written with a size field of 0. When read back,
            // DotHelper maps chac to a plain ContentDot with empty data.
            ContentDotContainer chac = new ContentDotContainer("chac", 0, 0, endian);
            ContentDotContainer sean = new ContentDotContainer("sean", 1, 0, endian);

            pech.Children.Add(chac);
            pech.Children.Add(sean);

            ContentDotContainer chan = new ContentDotContainer("chan", 1, 0, endian);
            sean.Children.Add(chan);

            // The URL is stored as UTF-8 bytes with no terminator. Its byte length, not its
            // character count, sets the dot size.
            byte[] buffer = Encoding.UTF8.GetBytes(url);
            ContentDot surl = new ContentDot("url ", 1, 0, 0, buffer, endian);

            // The track id fills an 8-byte buffer in the item's byte order. The TrackPId getter
            // reads it back from offset 0.
            buffer = new byte[8];
            EndianAwareBinaryWriter.Write(buffer, 0, trackPid, endian);
            ContentDot piid = new ContentDot("piid", 1, 0, 0, buffer, endian);

            // The remaining dots are zero-filled blocks of fixed size: 40 bytes for hedr, 4 bytes
            // each for igod, igoc, dark and fudg, and 140 bytes for sett.
            ContentDot hedr = new ContentDot("hedr", 1, 0, 0, new byte[40], endian);
            ContentDot igod = new ContentDot("igod", 1, 0, 0, new byte[4], endian);
            ContentDot igoc = new ContentDot("igoc", 1, 0, 0, new byte[4], endian);
            ContentDot dark = new ContentDot("dark", 1, 0, 0, new byte[4], endian);
            ContentDot fudg = new ContentDot("fudg", 1, 0, 0, new byte[4], endian);
            byte[] bufferSet = new byte[140];
            bufferSet[3] = 1;
            ContentDot sett = new ContentDot("sett", 1, 0, 0, bufferSet, endian);
            // Write emits children in this order. Lookups by signature do not depend on it.
            chan.Children.Add(surl);
            chan.Children.Add(piid);
            chan.Children.Add(hedr);
            chan.Children.Add(igod);
            chan.Children.Add(igoc);
            chan.Children.Add(dark);
            chan.Children.Add(fudg);
            chan.Children.Add(sett);
        }

        /// <summary>
        /// Follows pech, sean and chan and decodes the url dot as UTF-8, falling back to an aurl
        /// dot when chan has no url dot. A missing link anywhere on that path raises an exception,
        /// which is traced and returned as an empty string.
        /// </summary>
        public string Url
        {
            get
            {
                try
                {
                    ContentDotContainer sean = (ContentDotContainer)this.pech.Children.Find("sean");
                    ContentDotContainer chan = (ContentDotContainer)sean.Children.Find("chan");
                    ContentDot surl = (ContentDot)chan.Children.Find("url ");
                    if (surl == null)
                    {
                        surl = (ContentDot)chan.Children.Find("aurl");
                    }
                    string url = System.Text.Encoding.UTF8.GetString(surl.Data);
                    return url;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("Subscription get URL exception:{0}", ex.StackTrace));
                    return string.Empty;
                }
            }
            // Replaces only the url dot's bytes, and assigning Data also rewrites that dot's size
            // field to the new length. An item that holds only aurl, or a null value, ends in a
            // traced exception and leaves the tree unchanged.
            set
            {
                try
                {
                    ContentDotContainer sean = (ContentDotContainer)this.pech.Children.Find("sean");
                    ContentDotContainer chan = (ContentDotContainer)sean.Children.Find("chan");
                    ContentDot surl = (ContentDot)chan.Children.Find("url ");
                    surl.Data = Encoding.UTF8.GetBytes(value);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("Subscription Set URL exception:{0}", ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// Reads 8 bytes at offset 0 of the piid dot in the item's byte order. Any failure is
        /// traced and read as 0.
        /// </summary>
        public ulong TrackPId
        {
            get
            {
                try
                {
                    ContentDotContainer sean = (ContentDotContainer)this.pech.Children.Find("sean");
                    ContentDotContainer chan = (ContentDotContainer)sean.Children.Find("chan");
                    ContentDot piid = (ContentDot)chan.Children.Find("piid");
                    ulong pid = EndianAwareBinaryReader.ReadUInt64(piid.Data, 0, this.endian);
                    return pid;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("Subscription get URL exception:{0}", ex.StackTrace));
                    return 0;
                }
            }
            // Overwrites the existing piid bytes in place, so the dot's length and size field stay
            // unchanged. If the piid dot is missing, the exception is traced and the value is
            // dropped.
            set
            {
                try
                {
                    ContentDotContainer sean = (ContentDotContainer)this.pech.Children.Find("sean");
                    ContentDotContainer chan = (ContentDotContainer)sean.Children.Find("chan");
                    ContentDot piid = (ContentDot)chan.Children.Find("piid");
                    EndianAwareBinaryWriter.Write(piid.Data, 0, value, this.endian);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("Subscription Set URL exception:{0}", ex.StackTrace));
                }
            }
        }

        /// <summary>
        /// The pech tree that NativeSubscriptionItems writes and that Subscription.Size measures.
        /// </summary>
        public IDot Data
        {
            get { return this.pech; }
        }
    }

    public static class DotHelper
    {
        /// <summary>
        /// Peeks at the next dot's size and signature, picks a type from the signature, then
        /// rewinds so the chosen dot's Parse reads the whole header itself and records its own
        /// offset. pech and strt become DotContainer with an 8-byte header. sean and chan become
        /// ContentDotContainer. Every other signature, known or not, becomes a leaf ContentDot with
        /// a 20-byte header. Example: a chan dot is read as a container, and its children come back
        /// through this method recursively.
        /// </summary>
        public static IDot Parse(BinaryReader reader, Endian endian)
        {
            int dotLength = reader.ReadInt32();
            string signature = Util.ReadSignature(reader);

            DotBase dot = null;
            if (signature != null)
            {
                switch (signature)
                {
                    case "pech":
                    case "strt":
                        dot = new DotContainer(endian);
                        break;
                    case "sean":
                    case "chan":
                        dot = new ContentDotContainer(endian);
                        break;
                    case "chac":
                    case "link":
                    case "aurl":
                    case "url ":
                    case "piid":
                    case "hedr":
                    case "igod":
                    case "igoc":
                    case "dark":
                    case "fudg":
                    case "sett":
                        dot = new ContentDot(endian);
                        break;
                    default:
                        dot = new ContentDot(endian);
                        Trace.WriteLine(string.Format("Info: Dot Unkown signature :{0:X} Offset:{1:X}", signature, dot.Offset));
                        break;
                }
            }
            else
            {
                dot = new ContentDot(endian);
                Trace.WriteLine(string.Format("Info: Dot Unkown signature :{0:X} Offset:{1:X}", signature, dot.Offset));
            }

            if (dot != null)
            {
                // Needs a seekable stream. dot.Parse then starts its 8-byte header read from the
                // rewound position.
                reader.BaseStream.Position -= 8;
                dot.Parse(reader);
            }
            return dot;
        }
    }

    /// <summary>
    /// Dot with an 8-byte header whose body is only child dots. Its DataLength is recomputed from
    /// the children rather than read from the header.
    /// </summary>
    public class DotContainer : DotBase, IDotContainer
    {
        DotsCollection children;

        public DotContainer(string signature, Endian endian)
            : base(signature, endian)
        {
            this.children = new DotsCollection(this);
        }

        public DotContainer(Endian endian)
            : base(endian)
        {
            this.children = new DotsCollection(this);
        }

        /// <summary>
        /// After the header, parses children over Size - 8 bytes. A size field of 0 gives a
        /// negative length, so no children are read.
        /// </summary>
        protected override bool OnParse(BinaryReader reader)
        {
            bool success = base.OnParse(reader);
            if (!success)
            {
                return false;
            }

            return this.children.Parse(reader, this.Size - this.HeaderLength, endian);
        }

        /// <summary>
        /// DotBase.Write has already emitted the header and the base OnWrite writes nothing, so
        /// only the children follow.
        /// </summary>
        protected override bool OnWrite(BinaryWriter writer)
        {
            bool success = base.OnWrite(writer);
            if (!success)
            {
                return false;
            }

            return this.children.Write(writer);
        }

        public DotsCollection Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// Empty hooks: a plain container's header has no count field to keep in step.
        /// </summary>
        void IDotContainer.OnDotRemoved(IDot value)
        {
        }

        void IDotContainer.OnDotAdd(IDot value)
        {
        }

        /// <summary>
        /// Sum of every child's header and data lengths, recomputed on each read. Write turns it
        /// into the size field, so editing children changes the written size. With no children it
        /// is 0, and the container writes a size field of 0.
        /// </summary>
        public override int DataLength
        {
            get
            {
                int length = 0;
                foreach (IDot dot in Children)
                {
                    length += dot.HeaderLength;
                    length += dot.DataLength;
                }
                return length;
            }
        }
    }

    /// <summary>
    /// Ordered child dots of one container. Add and Remove report to the parent through
    /// IDotContainer. Parse, Clear and RemoveAt change the list without telling it, so a
    /// ContentDotContainer's Unknown2 keeps its earlier value after those.
    /// </summary>
    public class DotsCollection : ICollection
    {
        List<IDot> innerList;
        IDotContainer parent;

        internal DotsCollection(IDotContainer parent)
        {
            this.parent = parent;
            innerList = new List<IDot>();
        }

        /// <summary>
        /// Parses dots until their summed HeaderLength + DataLength reaches length. Parsed children
        /// go straight into the list, so the parent's Unknown2 keeps the value read from the
        /// buffer. Each dot adds at least 8, so the loop ends.
        /// </summary>
        internal bool Parse(BinaryReader reader, long length, Endian endian)
        {
            int size = 0;

            while (size < length)
            {
                IDot dot = DotHelper.Parse(reader, endian);
                if (dot != null)
                {
                    size += dot.HeaderLength + dot.DataLength;
                    this.innerList.Add(dot);
                }
            }

            return true;
        }

        /// <summary>
        /// Writes children in list order, stopping with false at the first failed write.
        /// </summary>
        public bool Write(BinaryWriter writer)
        {
            foreach (IDot dot in this.innerList)
            {
                if (!dot.Write(writer))
                {
                    return false;
                }
            }
            return true;
        }

        public bool Add(IDot value)
        {
            this.innerList.Add(value);
            parent.OnDotAdd(value);
            return true;
        }

        public bool Contains(IDot value)
        {
            return this.innerList.Contains(value);
        }

        public void Clear()
        {
            this.innerList.Clear();
        }

        /// <summary>
        /// Notifies the parent even when value was not in the list, then returns whether
        /// List.Remove found it.
        /// </summary>
        public bool Remove(IDot value)
        {
            bool bSuccess = this.innerList.Remove(value);
            parent.OnDotRemoved(value);
            return bSuccess;
        }

        /// <summary>
        /// Returns the first child whose signature matches ignoring case under the invariant
        /// culture, or null. With duplicate signatures only the first is returned.
        /// </summary>
        public IDot Find(string sign)
        {
            foreach (IDot dot in this.innerList)
            {
                if (string.Equals(dot.Signature, sign, StringComparison.InvariantCultureIgnoreCase))
                {
                    return dot;
                }
            }
            return null;
        }

        public void RemoveAt(int index)
        {
            this.innerList.RemoveAt(index);
        }

        public IDot this[int index]
        {
            get
            {
                return this.innerList[index];
            }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)this.innerList).CopyTo(array, index);
        }

        public int Count
        {
            get { return this.innerList.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)this.innerList).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)this.innerList).SyncRoot; }
        }

        public IEnumerator GetEnumerator()
        {
            return this.innerList.GetEnumerator();
        }
    }

    /// <summary>
    /// Shared 8-byte header: bytes 0-3 hold the total size including the header and bytes 4-7 the
    /// signature, both in the dot's byte order. A size of 0 marks an empty dot and is read as
    /// DataLength 0.
    /// </summary>
    public abstract class DotBase : IDot
    {
        /// <summary>
        /// Stream position where the header starts. Only Parse sets it, so dots built in code
        /// report 0.
        /// </summary>
        long offset;
        string signature;

        protected Endian endian;

        /// <summary>
        /// Null for dots made with the endian-only constructor until Parse fills it, so Size,
        /// DataLength and the Signature setter need Parse first on those dots.
        /// </summary>
        byte[] header;

        public DotBase(Endian endian)
        {
            this.endian = endian;
        }

        /// <summary>
        /// Allocates the header before setting Signature, because the Signature setter writes into
        /// it. The size field starts at 0.
        /// </summary>
        public DotBase(string signature, Endian endian)
            : this(endian)
        {
            this.header = new byte[8];
            this.Signature = signature;
        }

        /// <summary>
        /// Reads the 8-byte header, checks its size field, decodes the signature, then lets
        /// subclasses read the rest of the dot through the OnParse chain.
        /// </summary>
        public bool Parse(BinaryReader reader)
        {
            this.offset = reader.BaseStream.Position;
            this.header = reader.ReadBytes((int)8);
            if (this.header.Length < 8)
            {
                throw new EndOfStreamException();
            }

            int size = this.Size;
            // Size 0 passes as an empty dot; any other size must cover the virtual HeaderLength
            // and fit between offset and the end of the stream. Example: a content dot with size
            // 0x10 fails because it is positive but below 20. Size 0x40 at offset 0x100 in a
            // 0x120-byte stream fails because only 0x20 bytes remain.
            if (size < 0 || (size > 0 && size < HeaderLength) || size > reader.BaseStream.Length - this.offset)
            {
                throw new InvalidDataException(string.Format("Invalid dot length {0:X} at offset {1:X}", size, this.offset));
            }

            this.signature = Util.ReadSignature(header, 4, this.endian);

            return OnParse(reader);
        }

        protected virtual bool OnParse(BinaryReader reader)
        {
            return true;
        }

        /// <summary>
        /// Rebuilds the size field from DataLength before writing, so the stored size follows the
        /// current children or data rather than the parsed value. An empty dot writes size 0, not
        /// HeaderLength. Example: a ContentDot holding 4 bytes has DataLength 4 and writes size 24.
        /// </summary>
        public bool Write(BinaryWriter writer)
        {
            int length = DataLength;
            if (length > 0)
            {
                length += HeaderLength;
            }
            else
            {
                length = 0;
            }

            EndianAwareBinaryWriter.WriteInt(header, 0, length, endian);
            writer.Write(header);

            return OnWrite(writer);
        }

        protected virtual bool OnWrite(BinaryWriter writer)
        {
            return true;
        }

        public long Offset
        {
            get { return this.offset; }
        }

        public string Signature
        {
            get
            {
                return signature;
            }

            internal set
            {
                signature = value;
                Util.WriteSignature(header, 4, signature, endian);
            }
        }

        public virtual int HeaderLength
        {
            get { return 8; }
        }

        /// <summary>
        /// Length exclude head length. 
        /// </summary>
        public virtual int DataLength
        {
            // Derived from the size field: 0 stays 0, and any other value has HeaderLength
            // subtracted. Example: size 28 on a content dot gives 8.
            get
            {
                int size = EndianAwareBinaryReader.ReadInt32(header, 0, endian);
                if (size == 0)
                {
                    return 0;
                }
                return size - HeaderLength;
            }

            // Inverse of the getter: 0 is stored as 0, and other values get HeaderLength added.
            // Example: setting 4 on a content dot stores 24.
            protected set
            {
                if (value == 0)
                {
                    EndianAwareBinaryWriter.WriteInt(header, 0, 0, endian);
                }
                else
                {
                    EndianAwareBinaryWriter.WriteInt(header, 0, value + HeaderLength, endian);
                }
            }
        }

        /// <summary>
        /// Raw size field, including the header, as last parsed or written. It is 0 for an empty
        /// dot.
        /// </summary>
        protected int Size
        {
            get
            {
                return EndianAwareBinaryReader.ReadInt32(header, 0, endian);
            }
        }
    }

    /// <summary>
    /// Adds a 12-byte extension right after the 8-byte header, holding three Int32 fields at
    /// offsets 0, 4 and 8. HeaderLength is therefore 20.
    /// </summary>
    public abstract class ContentDotBase : DotBase, IContent
    {
        const int HEAD_LENGTH = 20;

        byte[] headerEx;

        /// <summary>
        /// headerEx starts zeroed, and Parse replaces it with the 12 bytes read from the stream.
        /// </summary>
        public ContentDotBase(Endian endian)
            : base(endian)
        {
            this.headerEx = new byte[12];
        }

        public ContentDotBase(string signature, int unknown1, int unknown2, int unknown3, Endian endian)
            : base(signature, endian)
        {
            this.headerEx = new byte[12];
            this.Unknown1 = unknown1;
            this.Unknown2 = unknown2;
            this.Unknown3 = unknown3;
        }

        protected override bool OnParse(BinaryReader reader)
        {
            bool success = base.OnParse(reader);
            if (!success)
            {
                return false;
            }
            // Read right after the 8 base bytes, which leaves the stream at the dot's data or
            // first child.
            this.headerEx = reader.ReadBytes(12);
            return true;
        }

        /// <summary>
        /// Writes the extension right after the base header, mirroring the order used by OnParse.
        /// </summary>
        protected override bool OnWrite(BinaryWriter writer)
        {
            bool success = base.OnWrite(writer);
            if (!success)
            {
                return false;
            }
            writer.Write(headerEx);
            return true;
        }

        /// <summary>
        /// The three Unknown properties read and write Int32 values in place in headerEx, in the
        /// dot's byte order, so changes go out with the next Write.
        /// </summary>
        public int Unknown1
        {
            get
            {
                return EndianAwareBinaryReader.ReadInt32(headerEx, 0, this.endian);
            }
            set
            {
                EndianAwareBinaryWriter.WriteInt(headerEx, 0, value, this.endian);
            }
        }

        public int Unknown2
        {
            get
            {
                return EndianAwareBinaryReader.ReadInt32(headerEx, 4, this.endian);
            }
            set
            {
                EndianAwareBinaryWriter.WriteInt(headerEx, 4, value, this.endian);
            }
        }

        public int Unknown3
        {
            get
            {
                return EndianAwareBinaryReader.ReadInt32(headerEx, 8, this.endian);
            }
            set
            {
                EndianAwareBinaryWriter.WriteInt(headerEx, 8, value, this.endian);
            }
        }

        public override int HeaderLength
        {
            get { return HEAD_LENGTH; }
        }
    }

    /// <summary>
    /// Leaf dot whose bytes after the 20-byte header are kept as a raw array.
    /// </summary>
    public class ContentDot : ContentDotBase
    {
        byte[] data;

        public ContentDot(Endian endian)
            : base(endian)
        {
        }

        public ContentDot(string signature, int unknown1, int unknown2, int unknown3, byte[] data, Endian endian)
            : base(signature, unknown1, unknown2, unknown3, endian)
        {
            this.Data = data;
        }

        /// <summary>
        /// Reads Size - 20 data bytes. A size of 0, or exactly 20, gives an empty array rather than
        /// null.
        /// </summary>
        protected override bool OnParse(BinaryReader reader)
        {
            bool success = base.OnParse(reader);
            if (!success)
            {
                return false;
            }

            if (this.Size > this.HeaderLength)
            {
                this.data = reader.ReadBytes(Size - HeaderLength);
            }
            else
            {
                this.data = new byte[0];
            }
            return true;
        }

        /// <summary>
        /// Writes the data after the extension only when it has bytes.
        /// </summary>
        protected override bool OnWrite(BinaryWriter writer)
        {
            bool success = base.OnWrite(writer);
            if (!success)
            {
                return false;
            }
            if (this.data != null &&
                this.data.Length > 0)
            {
                writer.Write(this.data);
            }
            return true;
        }

        /// <summary>
        /// Setting non-null data also rewrites the size field through DataLength. Setting null
        /// keeps the previous size field.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return data;
            }

            set
            {
                this.data = value;
                if (value != null)
                {
                    this.DataLength = data.Length;
                }
            }
        }

        public override int DataLength
        {
            get
            {
                return base.DataLength;
            }
            protected set
            {
                base.DataLength = value;
            }
        }
    }

    /// <summary>
    /// Dot with the 20-byte content header whose body is child dots. Unknown2 follows the child
    /// count whenever a child is added or removed through Children.Add or Children.Remove.
    /// </summary>
    public class ContentDotContainer : ContentDotBase, IDotContainer
    {
        DotsCollection children;

        public ContentDotContainer(Endian endian)
            : base(endian)
        {
            this.children = new DotsCollection(this);
        }

        /// <summary>
        /// Unknown2 starts at 0 here and then follows the child count as children are added.
        /// </summary>
        public ContentDotContainer(string signature, int unknown1, int unknown3, Endian endian)
            : base(signature, unknown1, 0, unknown3, endian)
        {
            this.children = new DotsCollection(this);
        }

        /// <summary>
        /// Parses children over Size - 20 bytes after the extension. A size field of 0 leaves the
        /// child list empty.
        /// </summary>
        protected override bool OnParse(BinaryReader reader)
        {
            bool success = base.OnParse(reader);
            if (!success)
            {
                return false;
            }

            return this.children.Parse(reader, this.Size - this.HeaderLength, endian);
        }

        protected override bool OnWrite(BinaryWriter writer)
        {
            bool success = base.OnWrite(writer);
            if (!success)
            {
                return false;
            }

            return this.children.Write(writer);
        }

        public DotsCollection Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// Runs after the list has changed, so Count already reflects the removal.
        /// </summary>
        void IDotContainer.OnDotRemoved(IDot value)
        {
            this.Unknown2 = this.children.Count;
        }

        void IDotContainer.OnDotAdd(IDot value)
        {
            this.Unknown2 = this.children.Count;
        }

        /// <summary>
        /// Recomputed from the children, so the size written for sean or chan follows edits below
        /// them. Example: a chan holding only an 8-byte piid dot has DataLength 28 and writes size
        /// 48.
        /// </summary>
        public override int DataLength
        {
            get
            {
                int length = 0;
                foreach (IDot dot in this.children)
                {
                    length += dot.HeaderLength;
                    length += dot.DataLength;
                }
                return length;
            }
        }
    }

    /// <summary>
    /// Node made of a signature, a 32-bit length and a header block. Parse reads the length and
    /// header but not the signature, which comes from the constructor or the internal setter.
    /// </summary>
    public class Node : INode
    {
        string signature;
        byte[] header;
        long offset;

        public Node(string signature, byte[] header)
        {
            this.signature = signature;
            this.header = header;
        }

        /// <summary>
        /// The header stays null here, so Size and Write need Parse or the Header setter first.
        /// </summary>
        public Node()
        {
            this.signature = string.Empty;
        }

        /// <summary>
        /// Reads the length that follows the signature and takes length minus 8 bytes as the
        /// header, the 8 covering the signature and the length field. Example: length 0x20 gives a
        /// 24-byte header and Size 32. A length below 8, or one needing more bytes than remain
        /// after the length field, throws InvalidDataException.
        /// </summary>
        public bool Parse(BinaryReader reader, long length)
        {
            this.offset = reader.BaseStream.Position;

            int size = 4;
            uint total = reader.ReadUInt32();
            size += 4; // dword length

            if (total < size || total - size > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new InvalidDataException(string.Format("Invalid node length {0:X} at offset {1:X}", total, this.offset));
            }

            this.header = reader.ReadBytes((int)(total - size));
            size += this.header.Length;

            return true;
        }
        
        /// <summary>
        /// Writes the signature, then 8 plus the header length as an Int32, then the header, which
        /// matches Size.
        /// </summary>
        public bool Write(BinaryWriter writer)
        {
            Util.WriteSignature(writer, this.signature);
            writer.Write(8 + this.header.Length);
            writer.Write(this.header);
            return true;
        }

        public string Signature
        {
            get { return this.signature; }
            internal set {this.signature = value;}
        }

        public byte[] Header
        {
            get { return this.header; }

            set { this.header = value; }
        }

        public long Offset
        {
            get { return this.offset; }
        }

        public int Size
        {
            get 
            {
                return 8 + this.header.Length;
            }
        }
    }

    /// <summary>
    /// Event data carrying the node that was added to or removed from a NodeContainer's children.
    /// </summary>
    public class NodeEventArgs : System.EventArgs
    {
        INode node;

        public NodeEventArgs(INode node)
        {
            this.node = node;
        }

        public INode Node
        {
            get { return node; }
        }
    }

    /// <summary>
    /// Node whose 12-byte lead-in (signature, header length and total container size) is followed
    /// by a header block and then child nodes. Size and the written container size are recomputed
    /// from the children. Adds and removes through Children raise NodeAdded and NodeRemoved.
    /// </summary>
    public class NodeContainer : INode
    {
        /// <summary>
        /// Signature, header length and container size, 4 bytes each.
        /// </summary>
        public const int HEAD_LENGTH = 0xC;

        string signature;
        byte[] header;
        long offset;

        NodesCollection nodesCollection;

        /// <summary>
        /// Leaves signature and header null until Parse or the setters fill them. Size reads
        /// header.Length.
        /// </summary>
        public NodeContainer()
        {
            this.nodesCollection = new NodesCollection(this);
        }

        public NodeContainer(string signature, byte[] header)
        {
            this.signature = signature;
            this.header = header;
            this.nodesCollection = new NodesCollection(this);
        }

        /// <summary>
        /// Reads the header length totalSize and the container size, takes totalSize - 12 header
        /// bytes, then parses children over the smaller of the caller's remaining length and
        /// containerSize - totalSize. Example: totalSize 0x5C and containerSize 0x200 give an
        /// 80-byte header and up to 420 bytes of children.
        /// </summary>
        public bool Parse(BinaryReader reader, long length)
        {
            this.offset = reader.BaseStream.Position;

            int size = 4; // start from signature
            uint totalSize = reader.ReadUInt32();
            size += 4;

            uint containerSize = reader.ReadUInt32();
            size += 4;

            // A totalSize under 12, or a header longer than the rest of the stream, throws
            // InvalidDataException.
            if (totalSize < size || totalSize - size > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new InvalidDataException(string.Format("Invalid container length {0:X} at offset {1:X}", totalSize, this.offset));
            }
            
            this.header = reader.ReadBytes((int)(totalSize - size));
            size += this.header.Length;

            // length counts from the signature, so subtracting size leaves what the caller allows
            // after this header.
            this.nodesCollection.Parse(reader, Math.Min(length - size, containerSize - totalSize));
            return true;
        }

        /// <summary>
        /// Writes the header length as 12 plus the header, then Size, which includes every child.
        /// The container size written therefore follows the current children, not the parsed value.
        /// </summary>
        public bool Write(BinaryWriter writer)
        {
            Util.WriteSignature(writer, Signature);
            writer.Write(HEAD_LENGTH + this.header.Length);
            writer.Write(Size);
            writer.Write(this.header);
            this.nodesCollection.Write(writer);
            return true;
        }

        /// <summary>
        /// Raises NodeAdded only when a handler is attached. NodesCollection.Add calls this after
        /// appending the node.
        /// </summary>
        protected virtual void OnNodeAdd(INode node)
        {
            if (this.NodeAdded != null)
            {
                this.NodeAdded(this, new NodeEventArgs(node));
            }
        }

        /// <summary>
        /// Raises NodeRemoved only when a handler is attached.
        /// </summary>
        protected virtual void OnNodeRemoved(INode node)
        {
            if (this.NodeRemoved != null)
            {
                this.NodeRemoved(this, new NodeEventArgs(node));
            }
        }

        #region INode Members
        public string Signature
        {
            get { return this.signature; }

            internal set { this.signature = value; }
        }

        public byte[] Header
        {
            get { return this.header; }
            set { this.header = value; }
        }

        public long Offset
        {
            get { return this.offset; }
        }

        /// <summary>
        /// Example: a 20-byte header and two 32-byte children give 12 + 20 + 64 = 96.
        /// </summary>
        public int Size
        {
            get 
            {
                int Length = HEAD_LENGTH + this.header.Length;
                foreach (INode node in this.Children)
                {
                    Length += node.Size;
                }
                return Length;
            }
        }
        #endregion

        #region Public Members
        public event NodeEventHandler NodeAdded;

        public event NodeEventHandler NodeRemoved;

        public NodesCollection Children
        {
            get
            {
                return this.nodesCollection;
            }
        }
        #endregion

        #region Internal Method
        /// <summary>
        /// Same layout and checks as Parse, but the children are read through ParseRootUnknownNode
        /// instead of NodesCollection.Parse.
        /// </summary>
        internal bool ParseRootContainer(BinaryReader reader, long length)
        {
            this.offset = reader.BaseStream.Position;

            int size = 4; // start from signature
            uint totalSize = reader.ReadUInt32();
            size += 4;

            uint containerSize = reader.ReadUInt32();
            size += 4;

            if (totalSize < size || totalSize - size > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new InvalidDataException(string.Format("Invalid container length {0:X} at offset {1:X}", totalSize, this.offset));
            }

            this.header = reader.ReadBytes((int)(totalSize - size));
            size += this.header.Length;

            this.nodesCollection.ParseRootUnknownNode(reader, Math.Min(length - size, containerSize - totalSize));
            return true;
        }

        #endregion


        //a class, cos it's read/write.
        public class NodesCollection : ICollection
        {
            List<INode> innerList;

            NodeContainer parent;

            /// <summary>
            /// Bound to one parent so Add and Remove can raise its events. Parse, Clear and
            /// RemoveAt do not raise them.
            /// </summary>
            internal NodesCollection(NodeContainer parent)
            {
                this.parent = parent;
                this.innerList = new List<INode>();
            }

            /// <summary>
            /// Parses nodes through NodeHelper, passing the bytes still allowed, and adds each
            /// node's Size to the count. If a pass leaves the stream position unchanged the loop
            /// stops; without that check, a call that consumes nothing would repeat forever.
            /// </summary>
            internal bool Parse(BinaryReader reader, long length)
            {
                long size = 0;

                while (size < length)
                {
                    long position = reader.BaseStream.Position;
                    INode node = NodeHelper.Parse(reader, length - size);
                    if (node != null)
                    {
                        size += node.Size;
                        innerList.Add(node);
                    }
                    if (reader.BaseStream.Position == position)
                    {
                        break;
                    }
                }

                return true;
            }

            /// <summary>
            /// Writes each child through NodeHelper.Write in list order and reports true.
            /// </summary>
            public bool Write(BinaryWriter writer)
            {
                foreach (INode node in this.innerList)
                {
                    NodeHelper.Write(writer, node);
                }
                return true;
            }

            #region Public Methods
            public bool Add(INode value)
            {
                innerList.Add(value);
                parent.OnNodeAdd(value);
                return true;
            }

            public bool Contains(INode value)
            {
                return innerList.Contains(value);
            }

            public void Clear()
            {
                innerList.Clear();
            }

            /// <summary>
            /// Returns whether the node was found. The parent's removal hook runs either way.
            /// </summary>
            public bool Remove(INode value)
            {
                bool bSuccess = innerList.Remove(value);
                parent.OnNodeRemoved(value);
                return bSuccess;
            }

            public void RemoveAt(int index)
            {
                innerList.RemoveAt(index);
            }

            public INode this[int index]
            {
                get
                {
                    return innerList[index];
                }
            }

            public void CopyTo(Array array, int index)
            {
                ((ICollection)this.innerList).CopyTo(array, index);
            }

            public int Count
            {
                get
                {
                    return this.innerList.Count;
                }
            }

            public bool IsSynchronized
            {
                get
                {
                    return ((ICollection)this.innerList).IsSynchronized;
                }
            }

            public object SyncRoot
            {
                get { return ((ICollection)this.innerList).SyncRoot; }
            }

            public IEnumerator GetEnumerator()
            {
                return this.innerList.GetEnumerator();
            }
            #endregion

            #region Public Method
            /// <summary>
            /// Same loop as Parse, but each NodeHelper call receives the full length instead of the
            /// part left. The summed node sizes still end the loop once they reach length.
            /// </summary>
            internal bool ParseRootUnknownNode(BinaryReader reader, long length)
            {
                long size = 0;

                while (size < length)
                {
                    long position = reader.BaseStream.Position;
                    INode node = NodeHelper.ParseRootUnknownNode(reader, length);
                    if (node != null)
                    {
                        size += node.Size;
                        this.innerList.Add(node);
                    }
                    if (reader.BaseStream.Position == position)
                    {
                        break;
                    }
                }

                return true;
            }
            #endregion
        }
    }

    /// <summary>
    /// Node kept as raw bytes with no signature or header of its own. Its Size is the byte count.
    /// </summary>
    public class UnknownNode : INode
    {
        byte[] data;
        long offset;

        public UnknownNode()
        {
        }

        public UnknownNode(byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Takes length bytes from the current position, cut down to what is left in the stream.
        /// Example: length 0x100 with 0x40 bytes remaining reads 0x40. At the end of the stream it
        /// reads nothing, which lets the collection's position check stop its loop.
        /// </summary>
        public bool Parse(BinaryReader reader, long length)
        {
            this.offset = reader.BaseStream.Position;
            long remain = reader.BaseStream.Length - this.offset;
            if (length > remain)
            {
                length = remain;
            }
            this.data = reader.ReadBytes((int)length);

            return true;
        }

        /// <summary>
        /// Writing goes through OnWriteEvent, so a WriteEvent handler can replace the stored bytes.
        /// </summary>
        public bool Write(BinaryWriter writer)
        {
            OnWriteEvent(new WriteEventArgs(writer));
            return true;
        }

        /// <summary>
        /// With a handler attached, only the handler writes and the stored data is skipped. Without
        /// one, data is written as is, or nothing is written when it is null.
        /// </summary>
        protected virtual void OnWriteEvent(WriteEventArgs e)
        {
            if (this.WriteEvent != null)
            {
                this.WriteEvent(this, e);
            }
            else if (this.data != null)
            {
                e.Writer.Write(this.data);
            }
        }
        #region INode Members
        public long Offset
        {
            get { return this.offset; }
        }

        public byte[] Data
        {
            get { return this.data;}
            set { this.data = value; }
        }

        /// <summary>
        /// Counts only the stored bytes, or 0 when data is null, even when a WriteEvent handler
        /// writes something else. Parent Size sums use this value.
        /// </summary>
        public int Size
        {
            get
            {
                if (this.data != null)
                {
                    return this.data.Length;
                }
                return 0;
            }
        }
        #endregion

        public event WriteEventHandler WriteEvent;
    }
}
