/*
 * Wraps native audio, bitmap and logging components for managed callers and holds the support code
 * they share. AudioFilterChain creates a native component and forwards every call to the interface
 * it gets back, with failures raised as EngineCreateException. DibBitmap and ManagedBitmapData
 * convert pixel data in both directions between System.Drawing bitmaps, device-independent bitmaps
 * in unmanaged memory, and byte arrays. XEN reads length-prefixed strings from an embedded
 * resource that WEN unpacks. ZWM turns those strings into Guid constants, one of which selects the
 * component AudioFilterChain creates. NativeLog and SampleReader are thin bridges to native entry
 * points and COM objects.
 */
using A;
namespace A
{
	public class AudioFilterChain : IAudioFilterChain
	{
		/// <summary>
		/// Set only when creation succeeds, so a constructed instance always has a target for the
		/// forwarding members below.
		/// </summary>
		private IAudioFilterChain inner;
		public AudioFilterChain()
		{
			object instance;
			// Creates the component and asks for its interface. Any HRESULT other than 0 (S_OK) is
			// raised as EngineCreateException carrying that code.
			int hr = GWM.I(ZWM.XB, null, 1, ZWM.GC, out instance);
			if (hr == 0)
			{
				// Only a zero HRESULT reaches here; the raw object is converted to the interface
				// that all later calls use.
				this.inner = YEN.I(instance);
			}
			else
			{
				// The message text comes from the XEN string table at offset 1; the HRESULT is
				// kept as the exception's ErrorCode.
				throw new EngineCreateException(XEN.I(1), hr);
			}
		}
		public void SetInput(IDecodedStream value)
		{
			this.inner.SetInput(value);
		}
		public IDecodedStream GetOutput()
		{
			return this.inner.GetOutput();
		}
		public IAudioResampler GetResampler()
		{
			return this.inner.GetResampler();
		}
		public IAudioPriority GetPriority()
		{
			return this.inner.GetPriority();
		}
		public IAudioFader GetFader()
		{
			return this.inner.GetFader();
		}
		public DXM DB()
		{
			return this.inner.DB();
		}
	}
}
namespace A
{
	internal class AssemblyInfoAttribute : System.Attribute
	{
		/// <summary>
		/// The argument is accepted and discarded; the attribute carries no data at run time.
		/// </summary>
		public AssemblyInfoAttribute(string str)
		{
		}
	}
	public partial class DibBitmap : DisposableBase, IDibBitmap
	{
		/// <summary>
		/// Kept as a value; GetHeader marshals a fresh copy to unmanaged memory on each call.
		/// </summary>
		private DibInfoHeader header;
		private System.Drawing.Imaging.PixelFormat pixelFormat;
		/// <summary>
		/// Lazily allocated by GetHeader and freed in GB; zero means not allocated yet.
		/// </summary>
		private System.IntPtr headerPointer;
		/// <summary>
		/// Owned unmanaged pixel memory from the IntPtr constructor; freed in GB with
		/// FreeCoTaskMem.
		/// </summary>
		private System.IntPtr bitsPointer;
		/// <summary>
		/// Set only by the byte[] constructor, which stores the caller's array reference without
		/// copying it.
		/// </summary>
		private byte[] bitsData;
		/// <summary>
		/// When adopt is true, this instance takes ownership of scan0 and later frees it with
		/// FreeCoTaskMem. It must therefore have been allocated with AllocCoTaskMem. Otherwise the
		/// pixels are copied into a new allocation of header.imageSize bytes plus 4 spare.
		/// </summary>
		public DibBitmap(int width, int height, System.Drawing.Imaging.PixelFormat format, int stride, System.IntPtr scan0, bool adopt)
		{
			this.pixelFormat = format;
			int bitCount = PixelFormatBitCount.I(format);
			this.header = new DibInfoHeader(width, height, bitCount, stride);
			if (adopt)
			{
				this.bitsPointer = scan0;
			}
			else
			{
				int size = this.header.imageSize;
				this.bitsPointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(size + 4);
				MOK.I(scan0, this.bitsPointer, size);
			}
		}
		public DibBitmap(int width, int height, System.Drawing.Imaging.PixelFormat format, int stride, byte[] bits)
		{
			this.pixelFormat = format;
			int bitCount = PixelFormatBitCount.I(format);
			this.header = new DibInfoHeader(width, height, bitCount, stride);
			// The array is not copied, so later writes through the caller's reference show up in
			// this bitmap.
			this.bitsData = bits;
		}
		public DibBitmap(IManagedBitmapData source) : this(source.Width, source.Height, (System.Drawing.Imaging.PixelFormat)source.PixelFormat, source.Stride, source.Bits)
		{
		}
		public DibBitmap FromBitmap(System.Drawing.Bitmap bitmap)
		{
			// Returned unchanged when LockBits yields null.
			DibBitmap result = EFN.I;
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
			// LockBits converts to 32bpp ARGB, so the copy always has 4 bytes per pixel whatever
			// the source format.
			System.Drawing.Imaging.BitmapData data = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			if (data != null)
			{
				// The pixels are copied before UnlockBits because Scan0 is valid only while the
				// bits are locked.
				result = new DibBitmap(data.Width, data.Height, data.PixelFormat, data.Stride, data.Scan0, false);
				bitmap.UnlockBits(data);
			}
			return result;
		}
		public System.Drawing.Bitmap ToBitmap()
		{
			// The System.Drawing.Bitmap built from a pointer uses that memory in place, so the
			// result must not outlive this DibBitmap or its Dispose.
			return new System.Drawing.Bitmap(this.Width, System.Math.Abs(this.Height), this.Stride, this.PixelFormat, this.GetBits());
		}
		/// <summary>
		/// Runs from Dispose and from the finalizer, and it frees only unmanaged memory. Each
		/// pointer is zeroed after freeing, so a second call does nothing.
		/// </summary>
		protected override void GB(bool disposing)
		{
			if (CFN.I(this.headerPointer, System.IntPtr.Zero))
			{
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(this.headerPointer);
				this.headerPointer = System.IntPtr.Zero;
			}
			if (CFN.I(this.bitsPointer, System.IntPtr.Zero))
			{
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(this.bitsPointer);
				this.bitsPointer = System.IntPtr.Zero;
			}
			// Drops the array reference but frees nothing, since the array is managed.
			this.bitsData = DFN.I;
			base.GB(disposing);
		}
		public System.Drawing.Size Size
		{
			get
			{
				return new System.Drawing.Size(this.Width, this.Height);
			}
		}
		public int Width
		{
			get
			{
				return this.header.width;
			}
		}
		public int Height
		{
			get
			{
				// The header may store a negative height for top-down rows; the absolute value is
				// the row count.
				return System.Math.Abs(this.header.height);
			}
		}
		public System.Drawing.Imaging.PixelFormat PixelFormat
		{
			get
			{
				return this.pixelFormat;
			}
		}
		public int GetWidth()
		{
			return this.header.width;
		}
		public int GetHeight()
		{
			return System.Math.Abs(this.header.height);
		}
		public int GetBitCount()
		{
			return this.header.bitCount;
		}
		public int Stride
		{
			get
			{
				return this.header.imageSize / this.header.height;
			}
		}
		public int GetImageSize()
		{
			return this.header.imageSize;
		}
		/// <summary>
		/// Divides by the absolute height so that the stride is positive either way: imageSize 4000
		/// with height -10 gives 400. A zero height returns 0 rather than dividing.
		/// </summary>
		public int GetStride()
		{
			if (this.header.height != 0)
			{
				return this.header.imageSize / System.Math.Abs(this.header.height);
			}
			return 0;
		}
		/// <summary>
		/// Allocates the block once, with 8 spare bytes, then overwrites it with the current header
		/// on every call. Callers get the same pointer each time and must not free it; GB frees it.
		/// </summary>
		public System.IntPtr GetHeader()
		{
			if (BFN.I(this.headerPointer, System.IntPtr.Zero))
			{
				this.headerPointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(this.header) + 8);
			}
			System.Runtime.InteropServices.Marshal.StructureToPtr(this.header, this.headerPointer, true);
			return this.headerPointer;
		}
		/// <summary>
		/// Size in bytes of the marshaled header, without the spare bytes GetHeader allocates.
		/// </summary>
		public int QB()
		{
			return System.Runtime.InteropServices.Marshal.SizeOf(this.header);
		}
	}
	public partial class ManagedBitmapData : IManagedBitmapData
	{
		/// <summary>
		/// Each backing field is hidden from the debugger so that only the public properties show.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int width;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int height;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int stride;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int pixelFormat;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private int reserved;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private byte[] bits;
		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}
		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}
		public int Stride
		{
			get
			{
				return this.stride;
			}
			set
			{
				this.stride = value;
			}
		}
		public int PixelFormat
		{
			get
			{
				return this.pixelFormat;
			}
			set
			{
				this.pixelFormat = value;
			}
		}
		public int Reserved
		{
			get
			{
				return this.reserved;
			}
			set
			{
				this.reserved = value;
			}
		}
		public byte[] Bits
		{
			get
			{
				return this.bits;
			}
			set
			{
				this.bits = value;
			}
		}
		public static ManagedBitmapData FromBitmap(System.Drawing.Bitmap bitmap)
		{
			ManagedBitmapData result = GFN.I;
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
			System.Drawing.Imaging.PixelFormat format = bitmap.PixelFormat;
			// Every format except 32bpp ARGB is locked as 24bpp RGB, so the data always holds 3 or
			// 4 bytes per pixel.
			if (format != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
			{
				format = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
			}
			System.Drawing.Imaging.BitmapData data = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, format);
			if (data != null)
			{
				result = new ManagedBitmapData();
				result.Width = data.Width;
				result.Height = data.Height;
				result.PixelFormat = (int)data.PixelFormat;
				result.Stride = data.Stride;
				result.Reserved = data.Reserved;
				// Stride is negative for bottom-up data, so its absolute value sizes the buffer.
				// For example, width 10 at 24bpp pads 30 bytes to a stride of 32, and height 5
				// then gives 160 bytes.
				result.Bits = JFN.I(System.Math.Abs(data.Stride) * data.Height);
				// Copies from Scan0 before UnlockBits, while the pointer is still valid.
				System.Runtime.InteropServices.Marshal.Copy(data.Scan0, result.Bits, 0, (int)ZEN.I(result.Bits));
				bitmap.UnlockBits(data);
			}
			return result;
		}
		public static ManagedBitmapData FromDibBitmap(IDibBitmap source)
		{
			ManagedBitmapData result = GFN.I;
			int imageWidth = source.GetWidth();
			int imageHeight = source.GetHeight();
			// Images with a zero or negative width or height yield the GFN.I result instead of a
			// copy.
			if (imageWidth > 0 && imageHeight > 0)
			{
				result = new ManagedBitmapData();
				result.Width = imageWidth;
				result.Height = imageHeight;
				result.PixelFormat = (int)PixelFormatBitCount.Z(source.GetBitCount());
				System.IntPtr headerPointer = source.GetHeader();
				DibInfoHeader header = default(DibInfoHeader);
				HFN.I(ref header);
				header.size = System.Runtime.InteropServices.Marshal.SizeOf(header);
				// Reads back the header that GetHeader just marshaled, so the height sign is the
				// one stored in the DIB.
				header = (DibInfoHeader)System.Runtime.InteropServices.Marshal.PtrToStructure(headerPointer, System.Type.GetTypeFromHandle(IFN.I()));
				result.Stride = source.GetStride();
				// A positive DIB height means rows run bottom-up, which this type records as a
				// negative stride.
				if (header.height > 0)
				{
					result.Stride = -result.Stride;
				}
				result.Bits = JFN.I(source.GetImageSize());
				// Copies exactly GetImageSize bytes from the source's pixel memory into the new
				// array.
				System.Runtime.InteropServices.Marshal.Copy(source.GetBits(), result.Bits, 0, (int)ZEN.I(result.Bits));
			}
			return result;
		}
		public DibBitmap I()
		{
			// The new DibBitmap keeps a reference to this Bits array instead of a copy, so both
			// objects share the pixels.
			DibBitmap result = new DibBitmap(this.Width, this.Height, (System.Drawing.Imaging.PixelFormat)this.PixelFormat, this.Stride, this.Bits);
			return result;
		}
		public System.Drawing.Bitmap km()
		{
			return kn(this);
		}
		/// <summary>
		/// Returns null for a null source; otherwise it shares the source's Bits array the same way
		/// the instance method does.
		/// </summary>
		public static DibBitmap I(IManagedBitmapData source)
		{
			if (source != null)
			{
				DibBitmap result = new DibBitmap(source.Width, source.Height, (System.Drawing.Imaging.PixelFormat)source.PixelFormat, source.Stride, source.Bits);
				return result;
			}
			return null;
		}
	}
	public class DisposableBase : System.IDisposable
	{
		public DisposableBase()
		{
		}
		/// <summary>
		/// The finalizer passes false, so overrides must not touch other managed objects on that
		/// path.
		/// </summary>
		~DisposableBase()
		{
			this.GB(false);
		}
		public void Dispose()
		{
			this.GB(true);
			// After an explicit dispose the finalizer is skipped, so GB runs only once along this
			// path.
			System.GC.SuppressFinalize(this);
		}
		protected virtual void GB(bool disposing)
		{
		}
	}
	internal class XEN
	{
		/// <summary>
		/// Filled once by the static constructor and read by every later call to I(int).
		/// </summary>
		internal static readonly byte[] h;
		static XEN()
		{
			if (XEN.h == null)
			{
				string name = "V3NNdWx0aW1lZGlhJA==";
				byte[] nameBytes = System.Convert.FromBase64String(name);
				name = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
				// The resource name is Base64-encoded text that is decoded to UTF-8 before the
				// lookup. The resource bytes then pass through WEN to become the string table.
				System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
				XEN.h = WEN.I(97L, stream);
			}
		}
		public XEN()
		{
		}
		/// <summary>
		/// A length prefix comes first. If the top bit is clear, one byte gives a length of 0 to
		/// 127. Top bits 10 use two bytes, so 0x81 0x02 gives (1 &lt;&lt; 8) | 2 = 258. Top bits 11
		/// use four bytes with 30 bits of length. The length counts bytes, so each UTF-16 character
		/// uses two of them.
		/// </summary>
		internal static string I(int offset)
		{
			int length = 0;
			if ((XEN.h[offset] & 128) == 0)
			{
				length = (int)XEN.h[offset];
				offset++;
			}
			else
			{
				if ((XEN.h[offset] & 64) == 0)
				{
					length = ((int)((XEN.h[offset] & 127) << 8) | (int)XEN.h[offset + 1]);
					offset += 2;
				}
				else
				{
					length = (((int)((XEN.h[offset] & 63) << 24) | (int)XEN.h[offset + 1] << 16) | (int)XEN.h[offset + 2] << 8 | (int)XEN.h[offset + 3]);
					offset += 4;
				}
			}
			if (length < 1)
			{
				return string.Empty;
			}
			string value = System.Text.Encoding.Unicode.GetString(XEN.h, offset, length);
			// Interning makes repeated reads at one offset return the same string instance.
			return string.Intern(value);
		}
	}
	internal class WEN
	{
		private static readonly object syncRoot = new object();
		/// <summary>
		/// Shared static buffers for decrypted and inflated output. They are reused across calls,
		/// which is why calls to Z go through the lock in I(Stream).
		/// </summary>
		private static readonly System.IO.MemoryStream decryptBuffer;
		private static readonly System.IO.MemoryStream inflateBuffer;
		static WEN()
		{
			WEN.decryptBuffer = QIN.I;
			WEN.inflateBuffer = QIN.I;
			WEN.decryptBuffer = new System.IO.MemoryStream(0);
			WEN.inflateBuffer = new System.IO.MemoryStream(0);
		}
		public WEN()
		{
		}
		private static string GetAssemblyName(System.Reflection.Assembly assembly)
		{
			string name = assembly.FullName;
			int index = name.IndexOf(',');
			if (index >= 0)
			{
				name = name.Substring(0, index);
			}
			return name;
		}
		/// <summary>
		/// Takes the 16 hex digits after PublicKeyToken= and parses them as a long. It then
		/// reverses the bytes from BitConverter so they follow the text order. A token of null, or
		/// one that is missing, returns DFN.I; a parsing exception returns null.
		/// </summary>
		private static byte[] GetPublicKeyToken(System.Reflection.Assembly assembly)
		{
			try
			{
				string name = assembly.FullName;
				int index = name.IndexOf("PublicKeyToken=");
				if (index < 0)
				{
					index = name.IndexOf("publickeytoken=");
				}
				if (index < 0)
				{
					return DFN.I;
				}
				index += 15;
				if ((name[index] == 'n' || name[index] == 'N'))
				{
					return DFN.I;
				}
				string token = name.Substring(index, 16);
				long value = long.Parse(token, System.Globalization.NumberStyles.HexNumber);
				byte[] bytes = System.BitConverter.GetBytes(value);
				System.Array.Reverse(bytes);
				return bytes;
			}
			catch
			{
			}
			return null;
		}
		internal static byte[] I(System.IO.Stream input)
		{
			System.Threading.Monitor.Enter(WEN.syncRoot);
			byte[] result;
			try
			{
				result = WEN.Z(97L, input);
			}
			finally
			{
				System.Threading.Monitor.Exit(WEN.syncRoot);
			}
			return result;
		}
		/// <summary>
		/// Tries the locked path first. When the host forbids Monitor use
		/// (HostProtectionException), it decodes without the lock and so without serializing access
		/// to the shared buffers.
		/// </summary>
		internal static byte[] I(long tag, System.IO.Stream input)
		{
			try
			{
				return WEN.I(input);
			}
			catch (System.Security.HostProtectionException)
			{
				return WEN.Z(97L, input);
			}
		}
		internal static byte[] Z(long tag, System.IO.Stream input)
		{
			System.IO.Stream stream = input;
			System.IO.MemoryStream output = QIN.I;
			// The first byte is stored inverted. For example, 0xF5 inverts to a value with bits 2
			// and 8 set, which asks for both decryption and inflation. The next three bytes are
			// read and ignored.
			ushort flags = (ushort)input.ReadByte();
			flags = (ushort)~(int)flags;
			for (int index = 1; index < 4; index++)
			{
				input.ReadByte();
			}
			// Bit 2 means DES: an 8-byte IV and an 8-byte key follow the header, and the
			// ciphertext runs to the end of the stream.
			if ((flags & 2) != 0)
			{
				System.Security.Cryptography.DESCryptoServiceProvider des = new System.Security.Cryptography.DESCryptoServiceProvider();
				byte[] iv = JFN.I(8);
				input.Read(iv, 0, 8);
				des.IV = iv;
				byte[] key = JFN.I(8);
				input.Read(key, 0, 8);
				bool keyIsEmpty = true;
				byte[] keyBytes = key;
				for (int index = 0; index < (int)ZEN.I(keyBytes); index++)
				{
					byte value = keyBytes[index];
					if (value != 0)
					{
						keyIsEmpty = false;
						break;
					}
				}
				if (keyIsEmpty)
				{
					key = WEN.GetPublicKeyToken(System.Reflection.Assembly.GetExecutingAssembly());
				}
				des.Key = key;
				WEN.decryptBuffer.Position = 0L;
				System.Security.Cryptography.ICryptoTransform transform = des.CreateDecryptor();
				int blockSize = transform.InputBlockSize;
				byte[] outputBlock = JFN.I(transform.OutputBlockSize);
				byte[] inputBlock = JFN.I(transform.InputBlockSize);
				int position = (int)input.Position;
				// Full blocks go through TransformBlock while more than one block remains. The
				// tail goes to TransformFinalBlock, which removes the padding.
				for (; position + blockSize < input.Length; position += blockSize)
				{
					input.Read(inputBlock, 0, blockSize);
					int written = transform.TransformBlock(inputBlock, 0, blockSize, outputBlock, 0);
					WEN.decryptBuffer.Write(outputBlock, 0, written);
				}
				input.Read(inputBlock, 0, (int)(input.Length - position));
				byte[] finalBlock = transform.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));
				WEN.decryptBuffer.Write(finalBlock, 0, (int)ZEN.I(finalBlock));
				// Inflation that follows reads the decrypted bytes, not the raw input.
				stream = WEN.decryptBuffer;
				stream.Position = 0L;
				output = WEN.decryptBuffer;
			}
			// Bit 8 means the data, decrypted or not, is deflate-compressed and is inflated in
			// chunks of 1000 bytes.
			if ((flags & 8) != 0)
			{
				try
				{
					WEN.inflateBuffer.Position = 0L;
					System.IO.Compression.DeflateStream deflateStream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress);
					int chunkSize = 1000;
					byte[] chunk = JFN.I(chunkSize);
					int read;
					do
					{
						read = deflateStream.Read(chunk, 0, chunkSize);
						if (read > 0)
						{
							WEN.inflateBuffer.Write(chunk, 0, read);
						}
					}
					while (read >= chunkSize);
					output = WEN.inflateBuffer;
				}
				catch (System.Exception)
				{
				}
			}
			if (output != null)
			{
				return output.ToArray();
			}
			// With neither step applied, the rest of the input after the 4-byte header is returned
			// as is.
			byte[] remaining = JFN.I((int)(input.Length - input.Position));
			input.Read(remaining, 0, (int)ZEN.I(remaining));
			return remaining;
		}
	}
	public class EngineCreateException : System.Runtime.InteropServices.COMException
	{
		public EngineCreateException(string message, int errorCode) : base(message, errorCode)
		{
		}
	}
	public class ZWM
	{
		public ZWM()
		{
		}
		/// <summary>
		/// Each value parses a string read from XEN at a fixed offset. A string that is not a valid
		/// GUID makes Guid throw, which fails this type's initialization and every later use of
		/// ZWM.
		/// </summary>
		public static readonly System.Guid I = new System.Guid(XEN.I(70));
		public static readonly System.Guid Z = new System.Guid(XEN.I(147));
		public static readonly System.Guid AB = new System.Guid(XEN.I(224));
		public static readonly System.Guid BB = new System.Guid(XEN.I(297));
		public static readonly System.Guid CB = new System.Guid(XEN.I(374));
		public static readonly System.Guid DB = new System.Guid(XEN.I(451));
		public static readonly System.Guid EB = new System.Guid(XEN.I(528));
		public static readonly System.Guid FB = new System.Guid(XEN.I(605));
		public static readonly System.Guid GB = new System.Guid(XEN.I(682));
		public static readonly System.Guid HB = new System.Guid(XEN.I(759));
		public static readonly System.Guid IB = new System.Guid(XEN.I(836));
		public static readonly System.Guid JB = new System.Guid(XEN.I(913));
		public static readonly System.Guid KB = new System.Guid(XEN.I(990));
		public static readonly System.Guid LB = new System.Guid(XEN.I(1067));
		public static readonly System.Guid MB = new System.Guid(XEN.I(1144));
		public static readonly System.Guid NB = new System.Guid(XEN.I(1221));
		public static readonly System.Guid OB = new System.Guid(XEN.I(1298));
		public static readonly System.Guid PB = new System.Guid(XEN.I(1375));
		public static readonly System.Guid QB = new System.Guid(XEN.I(1452));
		public static readonly System.Guid RB = new System.Guid(XEN.I(1529));
		public static readonly System.Guid SB = new System.Guid(XEN.I(1606));
		public static readonly System.Guid TB = new System.Guid(XEN.I(1679));
		public static readonly System.Guid UB = new System.Guid(XEN.I(1752));
		public static readonly System.Guid VB = new System.Guid(XEN.I(1825));
		public static readonly System.Guid WB = new System.Guid(XEN.I(1898));
		public static readonly System.Guid XB = new System.Guid(XEN.I(1971));
		public static readonly System.Guid YB = new System.Guid(XEN.I(2044));
		public static readonly System.Guid ZB = new System.Guid(XEN.I(2117));
		public static readonly System.Guid AC = new System.Guid(XEN.I(2190));
		public static readonly System.Guid CC = new System.Guid(XEN.I(2263));
		public static readonly System.Guid EC = new System.Guid(XEN.I(2336));
		public static readonly System.Guid FC = new System.Guid(XEN.I(2409));
		public static readonly System.Guid GC = new System.Guid(XEN.I(2482));
		public static readonly System.Guid HC = new System.Guid(XEN.I(2555));
		public static readonly System.Guid IC = new System.Guid(XEN.I(2628));
		public static readonly System.Guid JC = new System.Guid(XEN.I(2705));
		public static readonly System.Guid LC = new System.Guid(XEN.I(2782));
		public static readonly System.Guid MC = new System.Guid(XEN.I(2859));
		public static readonly System.Guid NC = new System.Guid(XEN.I(2936));
		public static readonly System.Guid OC = new System.Guid(XEN.I(3013));
		public static readonly System.Guid PC = new System.Guid(XEN.I(3090));
		public static readonly System.Guid QC = new System.Guid(XEN.I(3167));
		public static readonly System.Guid RC = new System.Guid(XEN.I(3244));
		public static readonly System.Guid SC = new System.Guid(XEN.I(3321));
		public static readonly System.Guid TC = new System.Guid(XEN.I(3398));
		public static readonly System.Guid UC = new System.Guid(XEN.I(3475));
		public static readonly System.Guid VC = new System.Guid(XEN.I(3552));
		public static readonly System.Guid WC = new System.Guid(XEN.I(3629));
		public static readonly System.Guid XC = new System.Guid(XEN.I(3706));
		public static readonly System.Guid YC = new System.Guid(XEN.I(3783));
		public static readonly System.Guid ZC = new System.Guid(XEN.I(3860));
		public static readonly System.Guid AD = new System.Guid(XEN.I(3937));
		public static readonly System.Guid BD = new System.Guid(XEN.I(4014));
		public static readonly System.Guid CD = new System.Guid(XEN.I(4091));
		public static readonly System.Guid DD = new System.Guid(XEN.I(4168));
		public static readonly System.Guid ED = new System.Guid(XEN.I(4245));
		public static readonly System.Guid FD = new System.Guid(XEN.I(4322));
		public static readonly System.Guid GD = new System.Guid(XEN.I(4399));
		public static readonly System.Guid JD = new System.Guid(XEN.I(4476));
		public static readonly System.Guid KD = new System.Guid(XEN.I(4553));
		public static readonly System.Guid LD = new System.Guid(XEN.I(4630));
		public static readonly System.Guid MD = new System.Guid(XEN.I(4707));
		public static readonly System.Guid ND = new System.Guid(XEN.I(4784));
		public static readonly System.Guid OD = new System.Guid(XEN.I(4861));
		public static readonly System.Guid PD = new System.Guid(XEN.I(4938));
		public static readonly System.Guid QD = new System.Guid(XEN.I(5015));
		public static readonly System.Guid RD = new System.Guid(XEN.I(5092));
		public static readonly System.Guid TD = new System.Guid(XEN.I(5169));
		public static readonly System.Guid UD = new System.Guid(XEN.I(5246));
		public static readonly System.Guid VD = new System.Guid(XEN.I(5323));
		public static readonly System.Guid WD = new System.Guid(XEN.I(5400));
		public static readonly System.Guid XD = new System.Guid(XEN.I(5477));
		public static readonly System.Guid YD = new System.Guid(XEN.I(5554));
	}
	[TNK]
	public static class SampleReader
	{
		[TNK]
		public static System.IntPtr CurrentSample(IDecodedStream source)
		{
			System.IntPtr result = System.IntPtr.Zero;
			// The stream hands over a raw IUnknown pointer; a zero pointer gives IntPtr.Zero as
			// the result.
			System.IntPtr unknown = source.GetSampleObject();
			if (CFN.I(unknown, System.IntPtr.Zero))
			{
				// Adds a reference before a runtime wrapper is built over the pointer, so the
				// wrapper has a reference of its own to hold.
				System.Runtime.InteropServices.Marshal.AddRef(unknown);
				ISampleSource instance = KFN.I(System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unknown));
				if (instance != null)
				{
					result = instance.GetCurrentSample();
				}
				// The wrapper is released at once unless the SOK.BB flag is set.
				if (!SOK.BB)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(instance);
				}
			}
			return result;
		}
	}
	public static class NativeLog
	{
		private const string LibraryName = "WS_Log";
		private static bool initialized;
		/// <summary>
		/// These declarations set no CharSet, so string arguments are marshaled as ANSI by default.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("WS_Log", EntryPoint = "WSLogInit", ExactSpelling = true)]
		private static extern void LogInit(string path, bool optionA, bool optionB, int level);
		[System.Runtime.InteropServices.DllImport("WS_Log", EntryPoint = "WSLog", ExactSpelling = true)]
		private static extern void WriteLog(string message);
		[System.Runtime.InteropServices.DllImport("WS_Log", EntryPoint = "SetLogPath", ExactSpelling = true)]
		public static extern void SetLogPath(string path);
		[System.Runtime.InteropServices.DllImport("WS_Log", EntryPoint = "SetAppPath", ExactSpelling = true)]
		public static extern void SetAppPath(string path);
		[System.Runtime.InteropServices.DllImport("WS_Log", EntryPoint = "SetAppTmpPath", ExactSpelling = true)]
		public static extern void SetAppTmpPath(string path, int size = 1024);
		[System.Runtime.InteropServices.DllImport("WS_Log", EntryPoint = "SetFontCachePath", ExactSpelling = true)]
		public static extern void SetFontCachePath(string path);
		[System.Runtime.InteropServices.DllImport("WS_Log", EntryPoint = "SetAppResourcePath", ExactSpelling = true)]
		public static extern void SetAppResourcePath(string path, int size = 1024);
		/// <summary>
		/// The flag is set only after LogInit returns, so IsInitialized stays false if the native call throws.
		/// </summary>
		public static void Init(string path)
		{
			// The two flags and the level are always passed as false, false and 0; only the path
			// comes from the caller.
			NativeLog.LogInit(path, false, false, 0);
			NativeLog.initialized = true;
		}
		public static void Write(string message)
		{
			NativeLog.WriteLog(message);
		}
		public static bool IsInitialized
		{
			get
			{
				return NativeLog.initialized;
			}
		}
	}
}
