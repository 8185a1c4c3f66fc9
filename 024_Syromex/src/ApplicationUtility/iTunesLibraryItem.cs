/*
 * Reads and writes library items as trees of length-prefixed, tagged chunks, and decodes the byte
 * streams they come from. ChunkFactory reads a chunk's length and tag, picks a chunk class from a
 * tag table, rewinds 8 bytes and lets that chunk load its own header and body. HashChunk and
 * ListChunk hold ChunkCollections that keep reading child chunks until their declared byte count
 * is used up; DataChunk holds plain bytes. On save, ChunkBase rewrites each length from the
 * chunk's current data. StreamDecoder strips a 4-byte prefix and then, depending on flag bits,
 * DES-decrypts and/or inflates the rest into static buffers shared under a lock. LibraryTime
 * converts timestamps counted from 2001-01-01.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace ApplicationUtility
{
  public static class LibraryTime {
	// seconds from 1.1.1970 00:00:00 to 1.1.2001 00:00:00
	public static long UnixEpochOffset = 978307200;

	/// <summary>
	/// Subtracts the offset, so 978307260 (one minute after the 2001 start) becomes 60; ToUnixTime
	/// adds it back.
	/// </summary>
	public static long FromUnixTime(long time) {
	  return time - UnixEpochOffset;
	}
	public static long ToUnixTime(long time) {
	  return time + UnixEpochOffset;
	}

	/// <summary>
	/// The result has DateTimeKind.Unspecified, so no time zone conversion is applied.
	/// </summary>
	public static DateTime ToDateTime(double seconds) {
	  DateTime d = new DateTime(2001, 1, 1, 0, 0, 0, 0);
	  return d.AddSeconds(seconds);
	}

	/// <summary>
	/// Floor drops fractions toward minus infinity: 1.9 seconds after the reference gives 1, and
	/// 0.5 seconds before it gives -1.
	/// </summary>
	public static double FromDateTime(DateTime time) {
	  DateTime d = new DateTime(2001, 1, 1, 0, 0, 0, 0);
	  return Math.Floor((time - d).TotalSeconds);
	}
  }

  /// <summary>
  /// An item is one header HashChunk followed by a flat run of entry chunks; Load, Save and Size
  /// all treat them as consecutive bytes.
  /// </summary>
  public class iTunesLibraryItem {
	private HashChunk header;
	private iTunesLibraryItem.iTunesLibraryItemPropertyCollection items;
	private iTunesLibraryFile library;

	public iTunesLibraryItem(iTunesLibraryFile library) {
	  this.library = library;
	  items = new iTunesLibraryItemPropertyCollection(library);
	  header = new HashChunk(StringResource.Get(1298), library);
	  header.Children.Add(new HashChunk(StringResource.Get(1307), library));
	}

	/// <summary>
	/// Whatever Load returns is discarded, so parse problems surface only as exceptions from the
	/// readers or casts.
	/// </summary>
	public iTunesLibraryItem(byte[] data, iTunesLibraryFile library) {
	  this.library = library;
	  items = new iTunesLibraryItemPropertyCollection(library);
	  using (MemoryStream stream = new MemoryStream(data)) {
		using (LibraryBinaryReader reader = new LibraryBinaryReader(stream, library)) {
		  bool loaded = this.Load(reader, data.Length, library);
		}
	  }
	}

	/// <summary>
	/// The header's HeaderLength + DataLength includes all its children, so the entries get the
	/// rest; for example, length 500 with a 100-byte header leaves 400 bytes. The cast throws if
	/// the first chunk is not a HashChunk.
	/// </summary>
	public bool Load(BinaryReader reader, long length, iTunesLibraryFile library) {
	  int d = 0;
	  header = (HashChunk)ChunkFactory.Read(reader, library);
	  d += header.HeaderLength + header.DataLength;
	  bool loaded = items.Load(reader, (int)length - d, library);
	  return true;
	}

	public bool Save(BinaryWriter writer) {
	  // The && stops after a failed header write, so the entries are not written.
	  return header.Save(writer) && items.Save(writer);
	}

	public HashChunk Header {
	  get {
		return header;
	  }
	}

	public iTunesLibraryItemPropertyCollection Items {
	  get {
		return items;
	  }
	}

	/// <summary>
	/// This uses the same per-chunk measure that Load consumes, so Size matches the byte count Save
	/// produces.
	/// </summary>
	internal int Size {
	  get {
		int size = header.HeaderLength + header.DataLength;

		foreach (LibraryEntry entry in items) {
		  size += entry.Chunk.HeaderLength;
		  size += entry.Chunk.DataLength;
		}

		return size;
	  }
	}

	public class iTunesLibraryItemPropertyCollection : ICollection, IEnumerable {
	  private iTunesLibraryFile library;
	  private ArrayList entries = new ArrayList();

	  internal iTunesLibraryItemPropertyCollection(iTunesLibraryFile library) {
		this.library = library;
	  }

	  /// <summary>
	  /// Each chunk must be a HashChunk, because LibraryEntry casts it. The null check guards
	  /// ChunkFactory.Read, which in this code returns a chunk for every tag.
	  /// </summary>
	  internal bool Load(BinaryReader reader, int length, iTunesLibraryFile library) {
		int d = 0;
		while (d < length) {
		  IChunk item = ChunkFactory.Read(reader, library);
		  if (item != null) {
			LibraryEntry entry = new LibraryEntry(item, library);
			d += item.HeaderLength + item.DataLength;
			entries.Add(entry);
		  }
		}
		return true;
	  }

	  internal bool Save(BinaryWriter writer) {
		foreach (LibraryEntry entry in this) {
		  if (!entry.Chunk.Save(writer))
			return false;
		}

		return true;
	  }

	  protected void OnItemAdded(LibraryEntry entry)
	  {
	  }

	  protected void OnItemRemoved(LibraryEntry entry)
	  {
	  }

	  /// <summary>
	  /// Builds a complete new entry tree through LibraryEntry's constructor. Name and id are not
	  /// checked for duplicates, so Find returns whichever match was added first.
	  /// </summary>
	  public void Add(string name, ulong id)
	  {
		LibraryEntry entry = new LibraryEntry(name, id, library);
		this.AddItem(entry);
	  }

	  private void AddItem(LibraryEntry entry)
	  {
		entries.Add(entry);
		this.OnItemAdded(entry);
	  }

	  public bool Contains(ulong id)
	  {
		return Find(id) != null;
	  }

	  public LibraryEntry Find(ulong id)
	  {
		foreach (LibraryEntry entry in entries) {
		  if (entry.Id == id) {
			return entry;
		  }
		}
		return null;
	  }

	  public LibraryEntry Find(string name)
	  {
		foreach (LibraryEntry entry in entries) {
		  // The match ignores case under the invariant culture.
		  if (string.Equals(entry.Name, name, StringComparison.InvariantCultureIgnoreCase)) {
			return entry;
		  }
		}
		return null;
	  }

	  public bool Remove(ulong id)
	  {
		// An id that isn't present makes Find return null, so this returns false.
		return Remove(Find(id));
	  }

	  /// <summary>
	  /// Returns true for any non-null entry, even one not in the list; ArrayList.Remove removes
	  /// only the first occurrence.
	  /// </summary>
	  public bool Remove(LibraryEntry entry)
	  {
		if (entry != null) {
		  entries.Remove(entry);
		  return true;
		}

		return false;
	  }

	  public bool RemoveAt(int index)
	  {
		// Bounds are checked here, so a bad index throws before the list is touched.
		if (index < 0 || index >= entries.Count)
		  throw new ArgumentOutOfRangeException();

		LibraryEntry entry = (LibraryEntry)entries[index];

		return Remove(entry);
	  }

	  public IEnumerator GetEnumerator()
	  {
		return entries.GetEnumerator();
	  }

	  public LibraryEntry this[int index] {
		get {
		  return (LibraryEntry)entries[index];
		}
	  }

	  public void CopyTo(Array array, int index)
	  {
		entries.CopyTo(array, index);
	  }

	  public int Count {
		get {
		  return entries.Count;
		}
	  }

	  public bool IsSynchronized {
		get {
		  return entries.IsSynchronized;
		}
	  }

	  public object SyncRoot {
		get {
		  return entries.SyncRoot;
		}
	  }
	}
  }

  /// <summary>
  /// The two buffers are static and reset on each use, so calls must not overlap; Decode serializes
  /// them on syncRoot and copies the result out before releasing it.
  /// </summary>
  internal class StreamDecoder {
	private static readonly object syncRoot = new object();
	private static readonly MemoryStream decryptBuffer = new MemoryStream(0);
	private static readonly MemoryStream inflateBuffer = new MemoryStream(0);

	public StreamDecoder() {
	}

	/// <summary>
	/// Turns the hex PublicKeyToken in the assembly's full name into 8 bytes. Any parse failure,
	/// including fewer than 16 characters after the marker, is caught and yields null.
	/// </summary>
	private static byte[] GetPublicKeyToken(Assembly a) {
	  try {
		string name = a.FullName;
		int index = name.IndexOf("PublicKeyToken=");
		if (index < 0) {
		  index = name.IndexOf("publickeytoken=");
		}

		if (index < 0) {
		  return null;
		}

		// 15 = length of "publickeytoken="
		index = index + 15;

		// check if the public key token is set to null
		if ((name[index] == 'n') || (name[index] == 'N')) {
		  return null;
		}

		string token = name.Substring(index, 16);

		long value = Int64.Parse(token, NumberStyles.HexNumber);
		byte[] bytes = BitConverter.GetBytes(value);

		// BitConverter gives little-endian bytes on common platforms; reversing restores the text
		// order, so "0102030405060708" becomes 1, 2, …, 8.
		Array.Reverse(bytes);

		return bytes;
	  }
	  catch {
		// return null which means we can't decrypt the stream
	  }

	  return null;
	}

	internal static byte[] Decode(Stream s) {
	  byte[] a;

	  Monitor.Enter(syncRoot);
	  try {
		a = DecodeCore(97, s);
	  }
	  finally {
		Monitor.Exit(syncRoot);
	  }
	  return a;
	}

	/// <summary>
	/// If Decode throws HostProtectionException, DecodeCore is called directly without taking
	/// syncRoot.
	/// </summary>
	internal static byte[] DecodeWithFallback(long size, Stream s) {
	  try {
		return Decode(s);
	  }
	  catch (HostProtectionException) {
		return DecodeCore(97, s);
	  }
	}

	/// <summary>
	/// The first byte is inverted to give flags, and the next three bytes are skipped. For example,
	/// 0xF5 inverts to low bits 0x0A, which sets both 0x2 (decrypt) and 0x8 (inflate). At end of
	/// stream ReadByte returns -1, which inverts to 0, so no flags are set and the rest is returned
	/// unchanged.
	/// </summary>
	internal static byte[] DecodeCore(long size, Stream s) {
	  Stream input = s;
	  MemoryStream result = null;

	  ushort flags = (ushort)s.ReadByte();
	  flags = (ushort)~flags;
	  for (int d = 1; d < 4; d++)
		s.ReadByte();

	  // The 8-byte IV and then the 8-byte key are read from the stream right after the prefix.
	  if ((flags & 0x2) != 0) {
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();

		byte[] iv = new byte[8];
		s.Read(iv, 0, 8);
		des.IV = iv;

		byte[] key = new byte[8];
		int keyRead = s.Read(key, 0, 8);

		/* Assume weak key if all NULLs. */

		bool allZero = true;

		foreach (byte b in key)
		{
		  if (b != 0)
		  {
			allZero = false;
			break;
		  }
		}

		if (allZero)
		  key = GetPublicKeyToken(Assembly.GetExecutingAssembly());

		des.Key = key;

		decryptBuffer.Position = 0;
		decryptBuffer.SetLength(0);

		ICryptoTransform decryptor = des.CreateDecryptor();
		int inputBlockSize = decryptor.InputBlockSize;
		byte[] outputBlock = new byte[decryptor.OutputBlockSize];
		byte[] inputBlock = new byte[decryptor.InputBlockSize];

		int position = (int)s.Position;

		// Whole blocks are transformed while more than one block remains; the last 1 to 8 bytes go
		// to TransformFinalBlock. For example, with position 20 and length 44, the loop handles 20
		// and 28, and the final call takes 36–43. Because written can be smaller than a block,
		// only that count is copied.
		while (position + inputBlockSize < s.Length) {
		  s.Read(inputBlock, 0, inputBlockSize);
		  int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
		  decryptBuffer.Write(outputBlock, 0, written);
		  position = position + inputBlockSize;
		}
		s.Read(inputBlock, 0, (int)(s.Length - position));
		byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(s.Length - position));
		decryptBuffer.Write(finalBlock, 0, finalBlock.Length);

		input = decryptBuffer;
		// Inflation below then reads the plaintext from its start rather than the original stream.
		input.Position = 0;

		// let the result point to the decrypted output
		result = decryptBuffer;
	  }

	  // Input is either the decrypted buffer or the original stream just after the prefix. Any
	  // inflate error is swallowed, and result keeps its earlier value (the decrypted buffer or
	  // null).
	  if ((flags & 0x8) != 0) {
		try {
		  inflateBuffer.Position = 0;
		  inflateBuffer.SetLength(0);

		  DeflateStream inflater = new DeflateStream(input, CompressionMode.Decompress);
		  int bufferSize = 1000;
		  byte[] buffer = new byte[bufferSize];

		  int read;
		  do {
			read = inflater.Read(buffer, 0, bufferSize);

			if (read > 0) {
			  inflateBuffer.Write(buffer, 0, read);
			}

		  } while (read > 0);

		  result = inflateBuffer;
		}
		catch (Exception) {
		}
	  }

	  if (result != null)
		return result.ToArray();

	  // With neither flag set, the bytes after the 4-byte prefix are returned as they stand.
	  byte[] rest = new byte[(int)(s.Length - s.Position)];
	  int restRead = s.Read(rest, 0, rest.Length);
	  return rest;
	}
  }

  /// <summary>
  /// Wraps one HashChunk; Name and Id walk its tree by tag on each access instead of caching
  /// values.
  /// </summary>
  public class LibraryEntry {
	private HashChunk chunk;
	private iTunesLibraryFile library;

	/// <summary>
	/// A chunk that isn't a HashChunk, such as the DataChunk ChunkFactory makes for an unknown tag,
	/// throws InvalidCastException here.
	/// </summary>
	internal LibraryEntry(IChunk chunk, iTunesLibraryFile library) {
	  this.library = library;
	  this.chunk = (HashChunk)chunk;
	}

	internal LibraryEntry(string Name, ulong ID, iTunesLibraryFile library) {
	  this.library = library;

	  // The tree is a hash root with two lists, where the second list holds a property list of
	  // data chunks; adding through Children keeps each ListChunk's ChildCount in step.
	  chunk = new HashChunk(StringResource.Get(1298), library);

	  ListChunk first = new ListChunk(StringResource.Get(1506), 0, 0, library);
	  ListChunk second = new ListChunk(StringResource.Get(1316), 1, 0, library);
	  bool firstAdded = chunk.Children.Add(first);
	  bool secondAdded = chunk.Children.Add(second);

	  ListChunk properties = new ListChunk(StringResource.Get(1325), 1, 0, library);
	  bool propertiesAdded = second.Children.Add(properties);

	  byte[] data = Encoding.UTF8.GetBytes(Name);
	  DataChunk name = new DataChunk(StringResource.Get(1334), 1, 0, 0, data, library);

	  data = new byte[8];
	  // The id is written as 8 bytes in the byte order LibraryBinaryWriter uses for this library.
	  LibraryBinaryWriter.Store(data, 0, ID, library);
	  DataChunk id = new DataChunk(StringResource.Get(1490), 1, 0, 0, data, library);

	  DataChunk unk1 = new DataChunk(StringResource.Get(1515), 1, 0, 0, new byte[40], library);
	  DataChunk unk2 = new DataChunk(StringResource.Get(1524), 1, 0, 0, new byte[4], library);
	  DataChunk unk3 = new DataChunk(StringResource.Get(1533), 1, 0, 0, new byte[4], library);
	  DataChunk unk4 = new DataChunk(StringResource.Get(1542), 1, 0, 0, new byte[4], library);
	  DataChunk unk5 = new DataChunk(StringResource.Get(1551), 1, 0, 0, new byte[4], library);

	  // Apart from the name and id, the data chunks start zero-filled; this one has byte 3 set to
	  // 1.
	  byte[] unk6Data = new byte[0x8C];
	  unk6Data[3] = 1;
	  DataChunk unk6 = new DataChunk(StringResource.Get(1560), 1, 0, 0, unk6Data, library);

	  bool nameAdded = properties.Children.Add(name);
	  bool idAdded = properties.Children.Add(id);
	  bool unk1Added = properties.Children.Add(unk1);
	  properties.Children.Add(unk2);
	  bool unk3Added = properties.Children.Add(unk3);
	  properties.Children.Add(unk4);
	  bool unk5Added = properties.Children.Add(unk5);
	  bool unk6Added = properties.Children.Add(unk6);
	}

	public string Name {
	  get {
		try {
		  // Any missing chunk or wrong type throws inside the try, and the getter then logs and
		  // returns an empty string. If the primary name tag is absent, a second tag is tried.
		  ListChunk second = (ListChunk)chunk.Children.Find(StringResource.Get(1316));
		  ListChunk properties = (ListChunk)second.Children.Find(StringResource.Get(1325));
		  DataChunk name = properties.Children.Find(StringResource.Get(1334)) as DataChunk;

		  if (name == null) {
			name = properties.Children.Find(StringResource.Get(1343)) as DataChunk;
		  }

		  return Encoding.UTF8.GetString(name.Content);
		}
		catch (Exception ex) {
		  Trace.WriteLine(string.Format(StringResource.Get(1352), ex.StackTrace));
		  return String.Empty;
		}
	  }
	  set {
		try {
		  ListChunk second = (ListChunk)chunk.Children.Find(StringResource.Get(1316));
		  ListChunk properties = (ListChunk)second.Children.Find(StringResource.Get(1325));
		  DataChunk name = properties.Children.Find(StringResource.Get(1334)) as DataChunk;

		  // Setting Content also rewrites the chunk's stored length; a failure is logged and the
		  // value is dropped.
		  name.Content = Encoding.UTF8.GetBytes(value);
		}
		catch (Exception ex) {
		  Trace.WriteLine(string.Format(StringResource.Get(1421), ex.StackTrace));
		}
	  }
	}

	public ulong Id {
	  get {
		try {
		  ListChunk second = (ListChunk)chunk.Children.Find(StringResource.Get(1316));
		  ListChunk properties = (ListChunk)second.Children.Find(StringResource.Get(1325));
		  DataChunk id = properties.Children.Find(StringResource.Get(1490)) as DataChunk;
		  // A failure returns 0, which callers cannot tell apart from a stored id of 0.
		  return LibraryBinaryReader.ToUInt64(id.Content, 0, library);
		}
		catch (Exception ex) {
		  Trace.WriteLine(string.Format(StringResource.Get(1352), ex.StackTrace));
		  return 0;
		}
	  }
	  set {
		try {
		  ListChunk second = (ListChunk)chunk.Children.Find(StringResource.Get(1316));
		  ListChunk properties = (ListChunk)second.Children.Find(StringResource.Get(1325));
		  DataChunk id = properties.Children.Find(StringResource.Get(1499)) as DataChunk;

		  // Overwrites the first 8 bytes in place, so the content length and the header length
		  // stay the same.
		  LibraryBinaryWriter.Store(id.Content, 0, value, library);
		}
		catch (Exception ex) {
		  Trace.WriteLine(string.Format(StringResource.Get(1421), ex.StackTrace));
		}
	  }
	}

	public IChunk Chunk {
	  get {
		return chunk;
	  }
	}
  }

  public static class ChunkFactory {
	private static Dictionary<string, int> tagKinds;

	/// <summary>
	/// Assumes TagCodec.Read consumes 4 bytes, so length plus tag are 8 bytes, which are rewound
	/// before Load. Kind 0 becomes HashChunk, 1 and 2 become ListChunk, and 3 becomes DataChunk. A
	/// null or unlisted tag falls back to DataChunk with a trace line, so a chunk is returned for
	/// every tag.
	/// </summary>
	public static IChunk Read(BinaryReader reader, iTunesLibraryFile library) {
	  int length = reader.ReadInt32();
	  string tag = TagCodec.Read(reader);

	  ChunkBase chunk = null;
	  if (tag != null) {
		if (tagKinds == null) {
		  // The table is built on the first read. Its default comparer matches tags
		  // case-sensitively, unlike ChunkCollection.Find.
		  Dictionary<string, int> kinds = new Dictionary<string, int>(15);
		  kinds.Add(StringResource.Get(1298), 0);
		  kinds.Add(StringResource.Get(1307), 0);

		  kinds.Add(StringResource.Get(1316), 1);

		  kinds.Add(StringResource.Get(1325), 2);

		  kinds.Add(StringResource.Get(1506), 3);

		  kinds.Add(StringResource.Get(1569), 3);
		  kinds.Add(StringResource.Get(1343), 3);
		  kinds.Add(StringResource.Get(1334), 3);
		  kinds.Add(StringResource.Get(1490), 3);
		  kinds.Add(StringResource.Get(1515), 3);
		  kinds.Add(StringResource.Get(1524), 3);

		  kinds.Add(StringResource.Get(1533), 3);

		  kinds.Add(StringResource.Get(1542), 3);

		  kinds.Add(StringResource.Get(1551), 3);

		  kinds.Add(StringResource.Get(1560), 3);

		  tagKinds = kinds;
		}

		// get the kind from the dictionary
		int kind;
		if (tagKinds.TryGetValue(tag, out kind)) {
		  switch (kind) {
			case (0):
			  chunk = new HashChunk(library);
			  break;

			case (1):
			  chunk = new ListChunk(library);
			  break;

			case (2):
			  chunk = new ListChunk(library);
			  break;

			case (3):
			  chunk = new DataChunk(library);
			  break;
		  }
		}
	  }

	  if (chunk == null) {
		chunk = new DataChunk(library);
		Trace.WriteLine(string.Format(StringResource.Get(1578), tag, chunk.Position));
	  }

	  // move the 8 bytes back where they are,
	  // so that the reading process works
	  reader.BaseStream.Position -= 8;
	  // Load reads the header again itself, so it records the chunk's true start position.
	  chunk.Load(reader);

	  return chunk;
	}
  }

  /// <summary>
  /// A container with only the 8-byte header; its length comes from its children, and it has no
  /// child-count field to maintain.
  /// </summary>
  public class HashChunk : ChunkBase, IChunkContainer {
	private ChunkCollection children;

	public HashChunk(string Tag, iTunesLibraryFile library) :
	  base(Tag, library) {
		this.children = new ChunkCollection(this);
	  }

	public HashChunk(iTunesLibraryFile library) : base(library) {
	  this.children = new ChunkCollection(this);
	}

	protected override bool LoadContent(BinaryReader reader) {
	  bool ret = base.LoadContent(reader);
	  if (!ret)
		return false;

	  // Children are read until the header's total minus 8 is used up; for example, a stored 108
	  // gives 100 bytes of children.
	  return children.Load(reader, this.TotalLength - this.HeaderLength, this.library);
	}

	protected override bool SaveContent(BinaryWriter writer) {
	  bool ret = base.SaveContent(writer);
	  if (!ret)
		return false;

	  return children.Save(writer);
	}

	public ChunkCollection Children {
	  get {
		return children;
	  }
	}

	void IChunkContainer.OnChildRemoved(IChunk item) {
	}

	void IChunkContainer.OnChildAdded(IChunk item) {
	}

	/// <summary>
	/// Recomputed from the children each time, so edits to the tree are reflected on Save. With no
	/// children this is 0, and ChunkBase.Save then writes a length of 0.
	/// </summary>
	public override int DataLength {
	  get {
		int length = 0;

		foreach (IChunk item in this.Children) {
		  length += item.HeaderLength + item.DataLength;
		}

		return length;
	  }
	}
  }

  /// <summary>
  /// An ordered list of child chunks. Add and Remove notify the owner so ListChunk can refresh
  /// ChildCount; Clear and RemoveAt change the list without notifying.
  /// </summary>
  public class ChunkCollection : ICollection, IEnumerable {
	private List<IChunk> items;
	private IChunkContainer owner;

	internal ChunkCollection(IChunkContainer owner) {
	  this.owner = owner;
	  items = new List<IChunk>();
	}

	internal bool Load(BinaryReader reader, long length, iTunesLibraryFile library) {
	  int d = 0;
	  // Each child's HeaderLength + DataLength is added to the consumed count until it reaches the
	  // parent's byte count.
	  while (d < length) {
		IChunk item = ChunkFactory.Read(reader, library);
		if (item != null) {
		  d += item.HeaderLength + item.DataLength;
		  items.Add(item);
		}
	  }

	  return true;
	}

	public bool Save(BinaryWriter writer) {
	  foreach (IChunk item in items) {
		if (!item.Save(writer))
		  return false;
	  }
	  return true;
	}

	/// <summary>
	/// Duplicates are allowed, and this returns true in every case.
	/// </summary>
	public bool Add(IChunk item) {
	  items.Add(item);

	  owner.OnChildAdded(item);
	  return true;
	}

	public bool Contains(IChunk item) {
	  return items.Contains(item);
	}

	public void Clear() {
	  items.Clear();
	}

	public bool Remove(IChunk item) {
	  bool ret = items.Remove(item);
	  // The owner is notified even when the item was not in the list.
	  owner.OnChildRemoved(item);
	  return ret;
	}

	/// <summary>
	/// Returns the first child whose tag matches, ignoring case; null if none matches, which the
	/// LibraryEntry accessors catch as a failure.
	/// </summary>
	public IChunk Find(string Tag) {
	  foreach (IChunk item in items) {
		if (string.Equals(item.Tag, Tag, StringComparison.InvariantCultureIgnoreCase))
		  return item;
	  }
	  return null;
	}


	public void RemoveAt(int index) {
	  items.RemoveAt(index);
	}

	public IChunk this[int index] {
	  get {
		return items[index];
	  }
	}

	public void CopyTo(Array array, int index) {
	  ((ICollection)items).CopyTo(array, index);
	}

	public int Count {
	  get {
		return items.Count;
	  }
	}

	public bool IsSynchronized {
	  get {
		return ((ICollection)items).IsSynchronized;
	  }
	}

	public object SyncRoot {
	  get {
		return ((ICollection)items).SyncRoot;
	  }
	}

	public IEnumerator GetEnumerator() {
	  return items.GetEnumerator();
	}
  }

  // chunk with a 4 byte length and a 4 byte tag
  public abstract class ChunkBase : IChunk {
	/// <summary>
	/// Stream offset where the header began, set by Load; it stays 0 for chunks built in code.
	/// </summary>
	private long position;
	private string tag;
	protected iTunesLibraryFile library;
	/// <summary>
	/// Bytes 0–3 hold the total length and bytes 4–7 the tag. The library-only constructor leaves
	/// this null, so Tag and DataLength need Load to run first.
	/// </summary>
	private byte[] header;

	public ChunkBase(iTunesLibraryFile library) {
	  this.library = library;
	}

	public ChunkBase(string Tag, iTunesLibraryFile library) : this(library) {
	  header = new byte[8];

	  this.Tag = Tag;
	}

	public bool Load(BinaryReader reader) {
	  position = reader.BaseStream.Position;

	  // read header
	  header = reader.ReadBytes(8);

	  // tag starts after length
	  tag = TagCodec.Decode(header, 4, library);
	  return LoadContent(reader);
	}

	protected virtual bool LoadContent(BinaryReader reader) {
	  return true;
	}

	/// <summary>
	/// For example, a DataChunk with 5 content bytes gets length 25; a chunk with no data writes 0
	/// instead of its header size. The tag bytes are written back unchanged.
	/// </summary>
	public bool Save(BinaryWriter writer) {
	  int unknown_size = this.DataLength;
	  // only write length if there's something after the header

	  if (unknown_size > 0)
		unknown_size = unknown_size + this.HeaderLength;
	  else
		unknown_size = 0;

	  LibraryBinaryWriter.Store(header, 0, unknown_size, library);
	  // write back the new length
	  writer.Write(header);


	  return SaveContent(writer);
	}

	protected virtual bool SaveContent(BinaryWriter writer) {
	  return true;
	}

	public long Position {
	  get {
		return position;
	  }
	}

	public string Tag {
	  get {
		return tag;
	  }
	  internal set {
		tag = value;
		TagCodec.Encode(header, 4, tag, library);
	  }
	}

	public virtual int HeaderLength {
	  get {
		// length is 8 in plain chunks
		return 8;
	  }
	}

	/// <summary>
	/// For example, a stored 28 in a 20-byte extended chunk gives 8; a stored 0 gives 0 rather than
	/// a negative value.
	/// </summary>
	public virtual int DataLength {
	  get {
		// total length is stored in header[0-3]
		int Length = LibraryBinaryReader.ToInt32(header, 0, library);
		// no data yet? must return 0
		if (Length == 0)
		  return 0;

		return Length - this.HeaderLength;
	  }
	  // A zero value is stored as 0 and not as the header size, matching the getter.
	  protected set {
		// write back length stored in header
		if (value == 0)
		  LibraryBinaryWriter.Store(header, 0, 0, library);
		else
		  LibraryBinaryWriter.Store(header, 0, value + this.HeaderLength, library);

	  }
	}

	/// <summary>
	/// This is the raw stored total, header included, which the loaders use to know how much to
	/// read.
	/// </summary>
	protected int TotalLength {
	  get {
		return LibraryBinaryReader.ToInt32(header, 0, library);
	  }
	}
  }

  // chunk with 12 more header bytes
  public abstract class ExtendedChunk : ChunkBase, IExtendedChunk {
	/// <summary>
	/// The 8-byte base header plus the 12 field bytes.
	/// </summary>
	private const int ExtendedHeaderLength = 20;
	/// <summary>
	/// Kind sits at offset 0, ChildCount at 4 and Flags at 8, each an int in the library's byte
	/// order.
	/// </summary>
	private byte[] fields;

	public ExtendedChunk(iTunesLibraryFile library) : base(library) {
	  fields = new byte[12];
	}

	public ExtendedChunk(string Tag, int kind, int childCount, int flags, iTunesLibraryFile library) : base(Tag, library) {
	  fields = new byte[12];

	  this.Kind = kind;
	  this.ChildCount = childCount;
	  this.Flags = flags;
	}

	protected override bool LoadContent(BinaryReader reader) {
	  bool ret = base.LoadContent(reader);
	  if (!ret)
		return false;

	  fields = reader.ReadBytes(12);
	  return true;
	}

	protected override bool SaveContent(BinaryWriter writer) {
	  bool ret = base.SaveContent(writer);
	  if (!ret)
		return false;

	  writer.Write(fields);
	  return true;
	}

	public int Kind {
	  get {
		return LibraryBinaryReader.ToInt32(fields, 0, library);
	  }
	  set {
		LibraryBinaryWriter.Store(fields, 0, value, library);
	  }
	}

	public int ChildCount {
	  get {
		return LibraryBinaryReader.ToInt32(fields, 4, library);
	  }
	  set {
		LibraryBinaryWriter.Store(fields, 4, value, library);
	  }
	}

	public int Flags {
	  get {
		return LibraryBinaryReader.ToInt32(fields, 8, library);
	  }
	  set {
		LibraryBinaryWriter.Store(fields, 8, value, library);
	  }
	}

	public override int HeaderLength {
	  get {
		return ExtendedHeaderLength;
	  }
	}
  }

  public class DataChunk : ExtendedChunk {
	private byte[] content;

	public DataChunk(iTunesLibraryFile library) : base(library) {
	}

	public DataChunk(string Tag, int kind, int childCount, int flags, byte[] contentdata, iTunesLibraryFile library) :
	  base(Tag, kind, childCount, flags, library) {
		this.Content = contentdata;
	  }


	protected override bool LoadContent(BinaryReader reader) {
	  bool ret = base.LoadContent(reader);
	  if (!ret)
		return false;

	  // Reads the total minus 20; a stored length of 20 or less, including 0, gives an empty
	  // array.
	  if (this.TotalLength > this.HeaderLength) {
		this.content = reader.ReadBytes(this.TotalLength - this.HeaderLength);
	  }
	  else
		this.content = new byte[0];

	  return true;
	}

	protected override bool SaveContent(BinaryWriter writer) {
	  bool ret = base.SaveContent(writer);
	  if (!ret)
		return false;

	  if ((this.content != null) && this.content.Length > 0)
		writer.Write(this.content);

	  return true;
	}

	public byte[] Content {
	  get {
		return content;
	  }
	  // For example, 40 bytes of content store a total length of 60. Null leaves the stored length
	  // as it was.
	  set {
		content = value;
		if (value != null)
		  base.DataLength = content.Length;
	  }
	}

	/// <summary>
	/// Forwards to the base so that the protected setter stays reachable from Content.
	/// </summary>
	public override int DataLength {
	  get {
		return base.DataLength;
	  }
	  protected set {
		base.DataLength = value;
	  }
	}
  }

  /// <summary>
  /// An extended header followed by child chunks; the container hooks keep ChildCount equal to the
  /// number of children.
  /// </summary>
  public class ListChunk : ExtendedChunk, IChunkContainer {
	private ChunkCollection children;

	public ListChunk(iTunesLibraryFile library) : base(library) {
	  children = new ChunkCollection(this);
	}

	public ListChunk(string Tag, int kind, int flags, iTunesLibraryFile library) : base(Tag, kind, 0, flags, library) {
	  children = new ChunkCollection(this);
	}

	protected override bool LoadContent(BinaryReader reader) {
	  bool ret = base.LoadContent(reader);
	  if (!ret)
		return false;

	  // The children span the stored total minus the 20-byte header.
	  return children.Load(reader, this.TotalLength - this.HeaderLength, library);
	}

	protected override bool SaveContent(BinaryWriter writer) {
	  bool ret = base.SaveContent(writer);
	  if (!ret)
		return false;

	  return children.Save(writer);
	}

	public ChunkCollection Children {
	  get {
		return children;
	  }
	}

	void IChunkContainer.OnChildRemoved(IChunk item) {
	  ChildCount = children.Count;
	}

	void IChunkContainer.OnChildAdded(IChunk item) {
	  ChildCount = children.Count;
	}

	/// <summary>
	/// Computed from the children, so the header's stored length may be stale until Save writes the
	/// recomputed value.
	/// </summary>
	public override int DataLength {
	  get {
		int length = 0;

		foreach (IChunk item in children) {
		  length += item.HeaderLength + item.DataLength;
		}

		return length;
	  }
	}
  }

  /// <summary>
  /// Carries a single BlockBase to event handlers.
  /// </summary>
  public class BlockEventArgs : EventArgs {
	private BlockBase block;

	public BlockEventArgs(BlockBase item) {
	  this.block = item;
	}

	public BlockBase Block {
	  get {
		return block;
	  }
	}
  }
}
