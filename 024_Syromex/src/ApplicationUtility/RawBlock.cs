/*
 * Holds one tagged block as raw bytes. Loading records where the block starts, reads a 4-byte
 * length and takes the remaining payload bytes. Saving writes the tag, then a length of 8 plus the
 * payload size, then the payload.
 */
using System;
using System.IO;

namespace ApplicationUtility
{
	public class RawBlock : BlockBase
	{
	  private string tag;
	  private byte[] data;
	  private long position;

	  public RawBlock(string Type, byte[] Data) {
		tag = Type;
		data = Data;
	  }

	  public RawBlock() {
		tag = String.Empty;
	  }


	  public bool LoadFromStream(BinaryReader reader, long length)
	  {
		this.position = reader.BaseStream.Position;

		int r = 4;

		uint l = reader.ReadUInt32();
	    r += 4;
		// r is 8 at this point, so l counts 8 bytes besides the payload; for example, l = 20 reads
		// 12 bytes.
		this.data = reader.ReadBytes((int)(l - r));
	    r += this.data.Length;

		return true;
	  }

	  public bool SaveToStream(BinaryWriter writer)
	  {
	    TagCodec.Write(writer, tag);
	    writer.Write((8 + this.data.Length));
		writer.Write(this.data);

		return true;
	  }

	  public string Tag {
		get {
		  return tag;
		}
		internal set {
		  tag = value;
		}
	  }

	  public byte[] Data {
		get {
		  return data;
		}
		set {
		  data = value;
		}
	  }

	  public long Position {
		get {
		  return position;
		}
	  }

	  public int Size {
		get {
		  int unknown_size = 8 + this.data.Length;

		  return unknown_size;
		}
	  }
	}
}
