/*
 * Reads and writes Windows Media header attributes through Windows Media Format COM objects. A
 * file name opens a metadata editor, and an IStream opens a synchronous reader. Both paths obtain
 * the IWMHeaderInfo view that the Get and Set methods use, and a failed open disposes the
 * instance, so the getters then return null or empty values. Attribute bytes are decoded as UTF-16
 * text, or parsed as picture and binary blobs that carry two null-terminated strings ahead of
 * their data.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Drawing;
using System.Text;
using System.IO;

namespace A
{
	public class WindowsMediaTags : IDisposable
	{
		/// <summary>
		/// Set only by the file-name constructor; it is null when the stream constructor was used.
		/// </summary>
		private IWMMetadataEditor editor;
		
		private IWMSyncReader syncReader;
		
		private IWMHeaderInfo headerInfo;
		
		/// <summary>
		/// True only while the editor or reader opened successfully; disposal clears it.
		/// </summary>
		private bool isOpen;
		
		/// <summary>
		/// Attribute names passed as name to the Get and Set methods.
		/// </summary>
		public const string Title = "title";
		
		public const string Author = "author";
		
		public const string Copyright = "copyright";
		
		public const string AlbumTitle = "WM/AlbumTitle";
		
		public const string Track = "WM/Track";
		
		public const string Genre = "WM/Genre";
		
		public const string Year = "WM/Year";
		
		public const string Duration = "Duration";
		
		public const string Picture = "WM/Picture";
		
		public const string Composer = "WM/Composer";
		
		public const string Publisher = "WM/Publisher";
		
		/// <summary>
		/// If WMCreateEditor fails, editor stays null and the instance stays unopened; a failed
		/// open call releases the editor at once. Casting the editor to IWMHeaderInfo asks the COM
		/// object for that interface.
		/// </summary>
		public WindowsMediaTags(string fileName)
		{
			int iResult = WMVCore.WMCreateEditor(out this.editor);
			if (this.editor != null)
			{
				iResult = this.editor.I(fileName);
				this.isOpen = iResult == 0;
				if (this.isOpen)
				{
					this.headerInfo = PIN.I(this.editor);
				}
				else
				{
					this.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Follows the same flow as the file constructor, but over a synchronous reader created
		/// with a zero certificate pointer and WMT_RIGHTS.I.
		/// </summary>
		public WindowsMediaTags(IStream stream)
		{
			int iResult = WMVCore.WMCreateSyncReader(IntPtr.Zero, WMT_RIGHTS.I, out this.syncReader);
			if (this.syncReader != null)
			{
				iResult = this.syncReader.SB(stream);
				this.isOpen = iResult == 0;
				if (this.isOpen)
				{
					this.headerInfo = PIN.I(this.syncReader);
				}
				else
				{
					this.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Finalization releases the COM objects without making the closing call that an explicit
		/// Dispose makes.
		/// </summary>
		~WindowsMediaTags()
		{
			this.I(false);
		}
		
		public void Dispose()
		{
			this.I(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Handles both paths. The closing call on the editor or reader is made only when the
		/// object was open and disposal is explicit, and its result or exception is ignored. Each
		/// COM object is then fully released.
		/// </summary>
		protected virtual void I(bool disposing)
		{
			if (this.editor != null)
			{
				if (this.isOpen)
				{
					if (disposing)
					{
						int iResult = this.editor.Z();
					}
				}
				this.isOpen = false;
				Marshal.FinalReleaseComObject(this.editor);
				this.editor = NIN.I;
			}
			if (this.syncReader != null)
			{
				if (this.isOpen)
				{
					if (disposing)
					{
						try
						{
							this.syncReader.Z();
						}
						catch
						{
						}
					}
				}
				this.isOpen = false;
				Marshal.FinalReleaseComObject(this.syncReader);
				this.syncReader = OIN.I;
			}
		}
		
		/// <summary>
		/// Returns true only when an editor exists and its AB call returns 0; instances opened from
		/// a stream always return false.
		/// </summary>
		public bool Flush()
		{
			if (this.editor != null)
			{
				return this.editor.AB() == 0;
			}
			return false;
		}
		
		/// <summary>
		/// Uses a two-call pattern: the first call, with an empty buffer and length 0, asks for the
		/// size, and the second fills a buffer of exactly that size. Stream number 0 selects
		/// file-level attributes in the Windows Media Format SDK. If the first call fails, or
		/// anything throws, DFN.I is returned.
		/// </summary>
		public byte[] GetBytes(string name)
		{
			if (this.headerInfo == null)
			{
				return null;
			}
			try
			{
				ushort streamNumber = 0;
				WMT_ATTR_DATATYPE dataType;
				byte[] array = DFN.I;
				ushort length = 0;
				int hresult = this.headerInfo.GetAttributeByName(ref streamNumber, name, out dataType, array, ref length);
				if (hresult == 0)
				{
					array = JFN.I(length);
					hresult = this.headerInfo.GetAttributeByName(ref streamNumber, name, out dataType, array, ref length);
				}
				return array;
			}
			catch
			{
				return DFN.I;
			}
		}
		
		/// <summary>
		/// Skips 17 leading bytes and two null-terminated UTF-16 strings, then decodes the
		/// remaining bytes as an image. Blobs of 17 bytes or less, blobs whose strings run to the
		/// end, and data that fails to decode all give null.
		/// </summary>
		public Image GetPicture(string name)
		{
			byte[] array = this.GetBytes(name);
			if (array != null)
			{
				if ((int)ZEN.I(array) > 17)
				{
					int offset = 17;
					this.SkipString(array, ref offset);
					this.SkipString(array, ref offset);
					if (offset < (int)ZEN.I(array) - 1)
					{
						// The stream is not closed, because an Image created with Image.FromStream
						// needs its source stream for as long as the image is used.
						Stream loadStream = new MemoryStream(array, offset, (int)ZEN.I(array) - offset);
						try
						{
							return Image.FromStream(loadStream);
						}
						catch (Exception)
						{
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Uses the same layout as GetPicture, but returns the first string as mimeType and copies
		/// out the remaining bytes; for example, a 30-byte blob whose strings end at offset 26
		/// yields 4 data bytes. Every failure path returns null with an empty mimeType.
		/// </summary>
		public byte[] GetBinary(string name, out string mimeType)
		{
			byte[] array = this.GetBytes(name);
			if (array != null)
			{
				if ((int)ZEN.I(array) > 17)
				{
					int offset = 17;
					mimeType = this.ReadString(array, ref offset);
					this.SkipString(array, ref offset);
					if (offset < (int)ZEN.I(array) - 1)
					{
						byte[] array2 = JFN.I((int)ZEN.I(array) - offset);
						Array.Copy(array, offset, array2, 0, array2.Length);
						return array2;
					}
				}
			}
			mimeType = string.Empty;
			return null;
		}
		
		/// <summary>
		/// Scans 2-byte units from offset for a zero unit and decodes the bytes before it as
		/// UTF-16. For bytes 61 00 62 00 00 00 at offset 17, it returns "ab" and moves offset to
		/// 23. With no terminator, offset becomes length - 1, so the caller's offset &lt; length -
		/// 1 check fails.
		/// </summary>
		private string ReadString(byte[] bytes, ref int offset)
		{
			int start = offset;
			for (int i = offset; i < (int)ZEN.I(bytes); i += 2)
			{
				if (BitConverter.ToInt16(bytes, i) == 0)
				{
					offset = i + 2;
					return Encoding.Unicode.GetString(bytes, start, i - start);
				}
			}
			offset = (int)ZEN.I(bytes) - 1;
			return string.Empty;
		}
		
		/// <summary>
		/// Moves offset past the next zero 16-bit unit without decoding anything, using the same
		/// end-of-array rule as ReadString.
		/// </summary>
		private void SkipString(byte[] bytes, ref int offset)
		{
			int position = offset;
			while (position < (int)ZEN.I(bytes))
			{
				if (BitConverter.ToInt16(bytes, position) == 0)
				{
					offset = position + 2;
					return;
				}
				position += 2;
			}
			offset = (int)ZEN.I(bytes) - 1;
		}
		
		/// <summary>
		/// Decodes the whole attribute buffer; when headerInfo is null, GetBytes returns null and
		/// this returns an empty string.
		/// </summary>
		public string GetString(string name)
		{
			byte[] array = this.GetBytes(name);
			if (array != null)
			{
				return this.DecodeString(array, (int)ZEN.I(array));
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Writes value as a null-terminated UTF-16 string at stream 0. Returns false when
		/// unopened, when the call's HRESULT is nonzero, or when the call throws.
		/// </summary>
		public bool SetString(string name, string value)
		{
			if (this.headerInfo == null)
			{
				return false;
			}
			bool result;
			try
			{
				ushort streamNumber = 0;
				byte[] array = DFN.I;
				ushort length = 0;
				// For example, "ab" becomes 6 bytes: two characters plus the terminator, 2 bytes
				// each.
				array = this.ToUnicodeBytes(value);
				length = (ushort)ZEN.I(array);
				int hresult = this.headerInfo.SetAttribute(streamNumber, name, WMT_ATTR_DATATYPE.WMT_TYPE_STRING, array, length);
				result = (hresult == 0);
			}
			catch
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Writes value as an 8-byte QWORD in machine byte order. With no headerInfo, the call
		/// throws inside the try and the method returns false.
		/// </summary>
		public bool SetLong(string name, long value)
		{
			bool result;
			try
			{
				ushort streamNumber = 0;
				byte[] array = DFN.I;
				ushort length = 0;
				array = BitConverter.GetBytes(value);
				length = (ushort)ZEN.I(array);
				int hresult = this.headerInfo.SetAttribute(streamNumber, name, WMT_ATTR_DATATYPE.WMT_TYPE_QWORD, array, length);
				result = (hresult == 0);
			}
			catch
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Null or empty input becomes a zero-length array rather than a lone terminator.
		/// </summary>
		private byte[] ToUnicodeBytes(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				byte[] bytes = Encoding.Unicode.GetBytes(value + "\0");
				return bytes;
			}
			return JFN.I(0);
		}
		
		/// <summary>
		/// Reads 2-byte characters from index 0 up to the last 2 bytes of the array, so a trailing
		/// terminator is dropped: 61 00 62 00 00 00 gives "ab". The first two bytes are compared
		/// with FE FF and FF FE only to choose the minimum length, which is 4 for those markers and
		/// 2 otherwise; shorter input yields an empty string.
		/// </summary>
		private string DecodeString(byte[] bytes, int length)
		{
			string result = string.Empty;
			if (length == 0)
			{
				result = string.Empty;
			}
			else if (Convert.ToInt16(bytes[0]) == 254 && Convert.ToInt16(bytes[1]) == 255)
			{
				result = string.Empty;
				if (4 <= length)
				{
					for (int i = 0; i < (int)ZEN.I(bytes) - 2; i += 2)
					{
						result = result + Convert.ToString(BitConverter.ToChar(bytes, i));
					}
				}
			}
			else if (Convert.ToInt16(bytes[0]) == 255 && Convert.ToInt16(bytes[1]) == 254)
			{
				result = string.Empty;
				if (4 <= length)
				{
					for (int i = 0; i < (int)ZEN.I(bytes) - 2; i += 2)
					{
						result = result + Convert.ToString(BitConverter.ToChar(bytes, i));
					}
				}
			}
			else
			{
				result = string.Empty;
				if (length >= 2)
				{
					for (int i = 0; i < (int)ZEN.I(bytes) - 2; i += 2)
					{
						result = result + Convert.ToString(BitConverter.ToChar(bytes, i));
					}
				}
			}
			return result;
		}
	}
}
