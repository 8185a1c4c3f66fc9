using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Diagnostics;
using Syromex.iTunes;


namespace A
{
	/// <summary>
	/// A container record. On disk it starts with a type tag and two 32-bit sizes, 12 bytes in all,
	/// then header bytes, then child records. Reading needs a seekable stream, because stream
	/// Length and Position are used.
	/// </summary>
	public class XAtom:BIH
	{
		public const int kUDTATypeValue=12;
		private string type;
		private byte[] headerBytes;
		private long pos;

		private XAtoms atoms;
		public XAtom()
		{
			this.atoms = new XAtoms(this);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="XAtom"/> class.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="data">The data.</param>
		public XAtom(string type, byte[] data) 
		{
			this.type = type;
			this.headerBytes = data;
			this.atoms=new XAtoms(this);
		}
		/// <summary>
		/// Reads the atom from the specified stream (reader) starting at the reader's current position.
		/// </summary>
		/// <param name="reader">The <see cref="BinaryReader"/> to read from.</param>
		public bool Read(BinaryReader reader, long sizeLimit)
		{
			// The caller has already consumed the type tag, so Position is 4 bytes past the record
			// start. len starts at 4 to count the tag.
			this.pos= reader.BaseStream.Position;
			
			int len=4;
			// This atom size
			uint size= reader.ReadUInt32();
			len+=4;

			// Contained atoms size
			uint pSize= reader.ReadUInt32();
			len+=4;

			this.headerBytes = ReadHeaderBytes(reader, size, len);
			len+= (int)AKH.I(this.headerBytes);
			// pSize covers the whole record including its children, matching what Write emits from
			// Length, so pSize - size is the child byte count. Example: size 20 and pSize 100 give
			// 8 header bytes and 80 bytes of children. That is further capped by what remains of
			// sizeLimit after these 20.
			this.atoms.Read(reader, Math.Min(sizeLimit-len, pSize-size));
			return true;		
		}

		private static byte[] ReadHeaderBytes(BinaryReader reader, uint size, int len)
		{
			long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
			// size counts the 12 prefix bytes, so it must be at least len, and the rest must fit
			// in the stream. Otherwise an InvalidDataException is thrown before any bytes are
			// read. Both comparisons are evaluated as long, so they do not wrap.
			if (size < len || size - len > remaining)
				throw new InvalidDataException("Atom size is out of range.");
			return reader.ReadBytes((int)(size - len));
		}

		public bool Write(BinaryWriter writer)
		{
			// Mirrors Read: the tag, then its own size (12 plus header), then the total size taken
			// from Length including children, then the header and the children.
			JJH.I(writer, this.Type);			//Type
			// Length of this atom
			writer.Write(12 + (int)AKH.I(this.headerBytes));
			// Length of post-header atoms
			writer.Write(this.Length);
			if(this.headerBytes != null)
				writer.Write(this.headerBytes);
			bool rs = this.atoms.Write(writer);
			return true;
		}

		internal bool ReadRaw(BinaryReader reader, long sizeLimit)
		{
			this.pos= reader.BaseStream.Position;
			
			int len=4;
			// This atom size

			uint size= reader.ReadUInt32();
			len+=4;

			// Contained atoms size
			uint pSize= reader.ReadUInt32();
			len+=4;

			this.headerBytes = ReadHeaderBytes(reader, size, len);
			len+= (int)AKH.I(this.headerBytes);
			// The layout is the same as Read, but the children become XUnknownAtom records. These
			// read no bytes, so the reader is left just after the header bytes.
			this.atoms.ReadUnknown(reader, Math.Min(sizeLimit-len, pSize-size));
			return true;		
		}
		

		protected virtual void OnAddAtom(BIH atom)
		{

				// The handler is copied to a local so that an unsubscribe between the null check
				// and the call cannot leave it null.
				EIH handler = AtomAdded;
				if (handler != null)
				{
					handler(this, new DIH(atom));
				}
		}

		/// <summary>
		/// Called when an atom is removed.
		/// </summary>
		/// <param name="atom"></param>
		protected virtual void OnRemoveAtom(BIH atom)
		{
			EIH handler = AtomRemoved;
			if (handler != null)
			{
				handler(this, new DIH(atom));
			}
		}
		

		public string Type
		{
			get
			{
				return this.type;
			}
			internal set
			{
				this.type = value;
			}
		}

		public byte[] HeaderData
		{
			get { return this.headerBytes; }
			set { this.headerBytes = value; }
		}

		public long Position
		{
			get
			{
				return this.pos;
			}
		}

		/// <summary>
		/// Gets the length (size) of this atom, including all child atoms.
		/// 
		/// The calculation asks all child atoms for their lengths,
		/// so the operation can have an impact on performance, as the operation
		/// cascades down the atom structure.
		/// 
		/// </summary>
		public int Length
		{
			get
			{
				// 12 covers the tag and both size fields. Each child's own length is added, and
				// for a container that recurses, so the result equals the total-size field that
				// Write emits.
				int length = 12;

				int header = (this.headerBytes == null ? 0 : (int)AKH.I(this.headerBytes));
				length += header;
				foreach (BIH atom in atoms)
				{
					length += atom.BB;
				}

				return length;
			}			
		}

		public XAtoms ChildAtoms
		{
			get
			{
				return this.atoms;
			}
		}

		bool BIH.I(BinaryReader reader, long sizeLimit)
		{
			return this.Read(reader, sizeLimit);
		}

		bool BIH.Z(BinaryWriter writer)
		{
			return this.Write(writer);
		}

		long BIH.AB
		{
			get { return this.Position; }
		}

		int BIH.BB
		{
			get { return this.Length; }
		}

		public event EIH AtomAdded;
		public event EIH AtomRemoved;


		/// <summary>
		/// Collection of atoms.
		/// </summary>
		public class XAtoms : ICollection
		{
			private List<BIH> list;
			private XAtom owner;
			
			public BIH this[int index]
			{
				get
				{
					return ((BIH)this.list[index]);
				}
			}

			internal XAtoms(XAtom owner)
			{
				this.list=new List<BIH>();
				this.owner = owner;
			}

			internal bool Read(BinaryReader reader, long sizeLimit)
			{
				long totalReaded = 0;
				while (totalReaded < sizeLimit)
				{
					BIH a = XAtomFactory.Read(reader, sizeLimit - totalReaded);

					// A null child, or one whose length is zero or less, ends the loop, since
					// adding it would never advance totalReaded.
					if (a == null || a.BB <= 0)
						break;

					totalReaded += a.BB;
					this.list.Add(a);
				}
				return true;
			}
			
			/// <summary>
			/// Writes the atom to the specified stream (writer).
			/// </summary>
			/// <param name="writer">The <see cref="BinaryWriter"/> to write the atom to.</param>
			public bool Write(BinaryWriter writer)
			{
				foreach (BIH atom in  this.list)
				{
					XAtomFactory.Write(writer, atom);
				}
				return true;
			}

			/// <summary>
			/// Adds the atom to this collection.
			/// </summary>
			/// <param name="atom"></param>
			/// <returns></returns>
			public bool Add(BIH atom)
			{
				this.list.Add(atom);
				// Add raises AtomAdded. Clear, RemoveAt and Read change the list without raising
				// any event.
				this.owner.OnAddAtom(atom);
				return true;
			}

			/// <summary>
			/// Determines whether an atom is in this collection.
			/// </summary>
			/// <param name="atom"></param>
			/// <returns></returns>
			public bool Contains(BIH atom)
			{
				return this.list.Contains(atom);
			}

			public void Clear()
			{
				this.list.Clear();
			}

			public bool Remove(BIH atom)
			{
				// AtomRemoved is raised even when the atom was not in the list. The return value
				// tells whether it was.
				bool rs = this.list.Remove(atom);
				this.owner.OnRemoveAtom(atom);
				return rs;
			}
			
			public void RemoveAt(int index)
			{
				this.list.RemoveAt(index);
			}
			
			#region ICollection Members

			public void CopyTo(Array array, int index)
			{
				((ICollection)this.list).CopyTo(array, index);
			}

			public int Count
			{
				get
				{
					return this.list.Count; 
				}
			}

			public bool IsSynchronized
			{
				get
				{
					return ((ICollection)this.list).IsSynchronized;
				}
			}

			public object SyncRoot
			{
				get
				{
					return ((ICollection)this.list).SyncRoot;
				}
			}

			#endregion
			
			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return (IEnumerator)this.list.GetEnumerator();
			}

			#endregion

			internal bool ReadUnknown(BinaryReader reader, long sizeLimit)
			{
				long totalReaded = 0;
				while (totalReaded < sizeLimit)
				{
					// Each XUnknownAtom spans min(bytes left in the stream, sizeLimit) without
					// moving the reader.
					BIH a = XAtomFactory.ReadNotContainAtom(reader, sizeLimit);

					if (a == null || a.BB <= 0)
						break;

					totalReaded += a.BB;
					this.list.Add(a);
				}
				return true;
			}
		}
	}

	/// <summary>
	/// Raw bytes with no framing. Its length is the number of bytes it holds, or 0 when Data is
	/// null.
	/// </summary>
	public class XDataAtom:BIH
	{		
		public XDataAtom()
		{
		}

		public XDataAtom(byte[] data)
		{
			this.Data = data;
		}

		public long Position { get; private set;}
		public byte[] Data { get; set; }
		public int Length
		{
			get
			{
				return this.Data != null ? (int)AKH.I(this.Data) : 0;
			}
		}


		/// <summary>
		/// Reads data from the specified reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public bool Read(BinaryReader reader, long sizeLimit)
		{
			this.Position = reader.BaseStream.Position;

			// Get the max length of data
			long length = reader.BaseStream.Length - reader.BaseStream.Position;
			// Takes the smaller of sizeLimit and the bytes left. Example: with 10 bytes left and
			// sizeLimit 64, it reads 10.
			if (sizeLimit < length)
				length = sizeLimit;

			// Yank some data.
			this.Data = reader.ReadBytes((int)length);
			return true;
		}


		/// <summary>
		/// Write the data to the specified writer.
		/// </summary>
		/// <param name="writer"></param>
		/// <returns></returns>
		public bool Write(System.IO.BinaryWriter writer)
		{
			OnWrite(new XAtomEventArgs(writer));
			return true;
		}

		/// <summary>
		/// Lets a handler write the atom, or writes the data when there is none.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnWrite(XAtomEventArgs e)
		{
			// When there is any Writing subscriber, the subscriber produces the output and Data is
			// not written here.
			MIH handler = Writing;
			if (handler != null)
			{
				handler(this, e);
			}
			else if (this.Data != null)
			{
				e.Writer.Write(this.Data);
			}
		}

		bool BIH.I(BinaryReader reader, long sizeLimit)
		{
			return this.Read(reader, sizeLimit);
		}

		bool BIH.Z(BinaryWriter writer)
		{
			return this.Write(writer);
		}

		long BIH.AB
		{
			get { return this.Position; }
		}

		int BIH.BB
		{
			get { return this.Length; }
		}

		public event MIH Writing;

	}
	
	/// <summary>
	/// Records only where its span starts and how long it is. No bytes are read or kept, so Write
	/// writes nothing and returns false.
	/// </summary>
	public class XUnknownAtom:BIH
	{
		public long Position { get; private set; }

		public int Length { get; private set; }

		/// <summary>
		/// Reads atom data from the specified reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public bool Read(BinaryReader reader, long sizeLimit)
		{
			this.Position = reader.BaseStream.Position;
			long len = reader.BaseStream.Length - this.Position;

			this.Length = (int)Math.Min(len, sizeLimit);

			return true;
		}


		/// <summary>
		/// write unknown atom not supported
		/// </summary>
		/// <param name="writer"></param>
		/// <returns></returns>
		public bool Write(System.IO.BinaryWriter writer)
		{
			return false;
		}

		bool BIH.I(BinaryReader reader, long sizeLimit)
		{
			return this.Read(reader, sizeLimit);
		}

		bool BIH.Z(BinaryWriter writer)
		{
			return this.Write(writer);
		}

		long BIH.AB
		{
			get { return this.Position; }
		}

		int BIH.BB
		{
			get { return this.Length; }
		}

		public event MIH Writing;
	}



	/// <summary>
	/// Atoms have 4 byte type identifiers, and 4 bytes that store the atom size.
	/// Atoms are "containers".
	/// Atoms are added to containers or markup containers for storage in files.
	/// Atoms are laid out linerarly inside of Atoms.
	/// </summary>
	public static class XAtomFactory
	{
		private static TraceListener m_Log;
		private static Dictionary<string, int> m_dicMediaKind;
		
		internal static List<int> unknownList = new List<int>();

		/// <summary>
		/// Adds a listener to the process-wide Trace.Listeners and clears the unknown-kind list.
		/// Call CloseAtomLog before calling this again, since it removes only the most recently
		/// created listener. AutoFlush pushes every trace line to the file at once.
		/// </summary>
		public static void InitAtomLog()
		{
			unknownList.Clear();

			m_Log = new XAtomListener(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "syncios.log"));
			m_Log.TraceOutputOptions |= TraceOptions.DateTime;
			Trace.AutoFlush = true;
			Trace.Listeners.Add(m_Log);
		}

		public static void CloseAtomLog()
		{
			// Valid only after InitAtomLog, since m_Log is null before that.
			Trace.Listeners.Remove(m_Log);
			m_Log.Dispose();
		}

		internal class XAtomListener: TextWriterTraceListener
		{
			public XAtomListener(string file): base(file)
			{
			}

			public override void WriteLine(string message)
			{
				// Plain WriteLine does not apply TraceOutputOptions, so the timestamp prefix is
				// added here when the DateTime option is set. InitAtomLog sets it.
				if ((this.TraceOutputOptions & TraceOptions.DateTime) == TraceOptions.DateTime)
				{
					this.Write(DateTime.Now.ToString());
					this.Write(": ");
				}
				
				base.WriteLine(message);
			}
		}

		

		/// <summary>
		/// Only "hohm" container records are examined. Each value of parsedAtom.Z that matches no
		/// HohmKind member is added to unknownList once. The list keeps growing until InitAtomLog
		/// clears it.
		/// </summary>
		public static void CheckUnknown(string filePath, BIH atom, BHH ipod)
		{
			if (atom as XAtom != null)
			{
				XAtom hohmAtom = (XAtom)atom;
				if (hohmAtom.Type == "hohm")
				{
					KHH parsedAtom = new KHH((BIH)hohmAtom, ipod);

					bool knownKnind = false;
					foreach (HohmKind kind in Enum.GetValues(typeof(HohmKind)))
					{
						if (kind == parsedAtom.Z)
						{
							knownKnind = true;
							break;
						}
					}

					if (!knownKnind)
					{
						if (!(unknownList.Contains((int)parsedAtom.Z)))
						{
							unknownList.Add((int)parsedAtom.Z);
						}
					}
				}
			}
		}


		/// <summary>
		/// Constructs a new instance of the <see cref="BIH"/>
		/// from an MP4 contrained <see cref="BinaryReader"/>.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public static BIH Read(BinaryReader reader, long sizeLimit)
		{
			BIH atom = null;
			string type;
			
			type = JJH.I(reader);

			if (type != null)
			{
				// Built once, on first use. 0 selects a container XAtom and 1 selects a CIH with
				// FB set to the tag. Any other tag, or a null tag, falls through.
				if (m_dicMediaKind == null)
				{
					m_dicMediaKind = new Dictionary<string, int>(15);
					m_dicMediaKind.Add("hohm", 0);
					m_dicMediaKind.Add("titl", 0);
					m_dicMediaKind.Add("arti", 0);
					m_dicMediaKind.Add("albm", 0);
					m_dicMediaKind.Add("genr", 0);
					m_dicMediaKind.Add("coms", 0);
					m_dicMediaKind.Add("cprt", 0);
					m_dicMediaKind.Add("medi", 1);
					m_dicMediaKind.Add("year", 1);
					m_dicMediaKind.Add("time", 1);
					m_dicMediaKind.Add("tinm", 1);
					m_dicMediaKind.Add("tcnt", 1);
					m_dicMediaKind.Add("dinm", 1);
					m_dicMediaKind.Add("dcnt", 1);
					m_dicMediaKind.Add("????", 1);
				}
				
				int intResult;
				if (m_dicMediaKind.TryGetValue(type, out intResult))
				{
					switch (intResult)
					{
					case 0:
						atom = new XAtom();
						((XAtom)atom).Type = type;
						break;
					case 1:
						atom = new CIH();
						((CIH)atom).FB = type;
						break;
					default:
						break;
					}
				}
			}

			if (atom == null)
			{
				// Steps back over the 4 tag bytes so an unrecognised record is kept whole as
				// XDataAtom payload. This needs a seekable stream.
				reader.BaseStream.Position -= 4;
				atom = new XDataAtom();
			}
				
			// If an object was created, tell it to read itself.
			if (atom != null)
			{
				bool result = atom.I(reader, sizeLimit);

			}

			return atom;
		}

		public static XAtom CreateContainerAtom(BinaryReader reader, long sizeLimit)
		{
			// Always builds an XAtom, whatever the tag is.
			string type = JJH.I(reader);
			XAtom atom = new XAtom();
			atom.Type = type;
			bool result = atom.Read(reader, sizeLimit);
			return atom;
		}


		/// <summary>
		/// Constructs a new instance of the <see cref="XAtom"/>
		/// from an MP4 contrained <see cref="BinaryReader"/>.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public static XAtom ReadEx(BinaryReader reader, long sizeLimit)
		{
			XAtom containerAtom = null;
			string type;

			// Reads one container whose children are kept as XUnknownAtom spans rather than
			// parsed.
			type = JJH.I(reader);

			containerAtom = new XAtom();
			containerAtom.Type = type;

			    containerAtom.ReadRaw(reader, sizeLimit);

			return containerAtom;
		}

		public static bool Write(BinaryWriter writer, BIH atom)
		{
			return atom.Z(writer);
		}


		internal static BIH ReadNotContainAtom(BinaryReader reader, long sizeLimit)
		{
			XUnknownAtom unknownAtom = new XUnknownAtom();
			unknownAtom.Read(reader, sizeLimit);
			return unknownAtom;
		}
	}

	public class XAtomEventArgs: EventArgs
	{
		private BinaryWriter m_writer;

		public XAtomEventArgs(BinaryWriter writer)
		{
			m_writer = writer;
		}

		public BinaryWriter Writer
		{
			get { return m_writer; }
		}
	}

	public class XSynciosException : Exception
	{
		public XSynciosException(string message)
			: base(message)
		{
		}

		public XSynciosException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}


}
