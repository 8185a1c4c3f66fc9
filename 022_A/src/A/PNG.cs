/*
 * Converts bitmaps into packed 16-bit RGB565 pixel blocks, appends each block to a per-format
 * file, and records its offset and size through a database object; the same records later let
 * stored blocks be found, read back and written out as BMP. Names from GetArtworkFileNames drive
 * AddArtwork, and the ING records built by GetArtworks feed FindClosestArtwork and ExtractArtwork.
 * The byte offset that AppendToFile returns is the value later used to seek back to that block. A
 * width padded to an even number ties storing, sizing and reading together. Alongside sit a
 * progress check, a playlist value holder and a sort-name comparer.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace A {
	internal static partial class ArtworkHelper {
		public static void WriteImage(byte[] data, string path) {
		}

		/// <summary>
		/// Builds a white-backed RGB565 bitmap of width by height and draws the source into it,
		/// with YOG.I adjusting the source and draw rectangles. It then copies the locked pixel
		/// rows out as Stride times Height bytes. Callers pass an even width, so each row is
		/// exactly width*2 bytes. For example, width 42 and height 42 give stride 84 and 3528
		/// bytes, matching the 1031 size in GetFormatSize.
		/// </summary>
		private static byte[] ConvertToRgb565(Bitmap source, int width, int height, int sourceWidth, int sourceHeight) {
			Rectangle sourceRect = new Rectangle(0, 0, source.Width, source.Height);
			Rectangle targetRect = new Rectangle(0, 0, width, height);
			Bitmap target = new Bitmap(targetRect.Width, targetRect.Height, PixelFormat.Format16bppRgb565);
			Rectangle drawRect = new Rectangle(0, 0, width, height);
			// The YOG.I mode is chosen only by whether the target is square.
			if (drawRect.Width == drawRect.Height) {
				YOG.I(ref sourceRect, ref drawRect, ZOG.Z);
			} else {
				YOG.I(ref sourceRect, ref drawRect, ZOG.I);
			}
			using (Graphics graphics = Graphics.FromImage(target)) {
				graphics.InterpolationMode = InterpolationMode.High;
				// Any part of the target that the adjusted draw rectangle leaves uncovered stays
				// white.
				graphics.FillRectangle(Brushes.White, targetRect);
				graphics.DrawImage(source, drawRect, sourceRect, GraphicsUnit.Pixel);
			}
			BitmapData bitmapData = target.LockBits(targetRect, ImageLockMode.ReadOnly, target.PixelFormat);
			// GDI+ rounds each row up to a multiple of 4 bytes; with an even width, width*2
			// already is one, so no padding bytes enter the buffer.
			int length = bitmapData.Stride * bitmapData.Height;
			byte[] buffer = new byte[length];
			Marshal.Copy(bitmapData.Scan0, buffer, 0, length);
			target.UnlockBits(bitmapData);
			return buffer;
		}

		/// <summary>
		/// Append mode creates the file if it is missing. The length before writing is where the
		/// new block starts, so a 3528-byte file gets a new block at offset 3528. The int cast
		/// limits offsets to files under 2 GB.
		/// </summary>
		private static bool AppendToFile(byte[] data, string path, out int offset) {
			offset = 0;
			FileStream stream = new FileStream(path, FileMode.Append);
			offset = (int)stream.Length;
			stream.Write(data, 0, data.Length);
			stream.Close();
			return true;
		}

		/// <summary>
		/// Builds one name per format entry reported by the database: LB gives the count, and MB
		/// gives each entry's format id. The version from DB decides whether the MRG.I(13256)
		/// suffix is added. A null database yields false and a null array.
		/// </summary>
		public static bool GetArtworkFileNames(ELG database, out string[] fileNames) {
			if (database == null) {
				fileNames = null;
				return false;
			}
			int version = 0;
			database.DB(out version);
			int count = 0;
			database.LB(out count);
			fileNames = new string[count];
			int formatId = 0;
			int extra = 0;
			for (int index = 0; index < count; index++) {
				database.MB(index, out formatId, out extra);
				if (version > 0) {
					fileNames[index] = MRG.I(13253) + formatId.ToString();
				} else {
					fileNames[index] = MRG.I(13253) + formatId.ToString() + MRG.I(13256);
				}
			}
			return true;
		}

		/// <summary>
		/// A stored last id of 0 is replaced by 100, so the first id handed out is 101; otherwise
		/// the next id is one more, e.g. 205 becomes 206.
		/// </summary>
		public static int GetNextArtworkId(ELG database) {
			if (database == null) {
				return 0;
			}
			int lastId = 0;
			database.EB(out lastId);
			if (lastId == 0) {
				lastId = 100;
			}
			lastId++;
			return lastId;
		}

		/// <summary>
		/// For each usable name, this resolves the format's size, converts the image to that size,
		/// appends the pixels to the named file in folder and records the entry with its offset. KB
		/// runs once after the loop. Any exception is logged and turns into false.
		/// </summary>
		public static bool AddArtwork(string[] fileNames, ELG database, Bitmap image, long pid, int artworkId, string folder) {
			try {
				if (database == null || fileNames == null || fileNames.Length < 1) {
					return false;
				}
				if (!Directory.Exists(folder)) {
					Directory.CreateDirectory(folder);
				}
				int height = image.Height;
				int width = image.Width;
				int area = height * width;
				database.GB(pid, artworkId, area);
				int formatId = 0;
				int offset = 0;
				int heightPadding = 0;
				int widthPadding = 0;
				string[] separators = new string[] { MRG.I(13253), MRG.I(13273) };
				foreach (string fileName in fileNames) {
					// Only names of exactly 13 characters are processed. If none qualify, KB still
					// runs and true is returned.
					if (string.IsNullOrEmpty(fileName) || fileName.Length != 13) {
						continue;
					}
					// The text after a separator must be numeric; otherwise Convert.ToInt32 throws
					// and the catch returns false. When the split yields one part, formatId keeps
					// the previous name's value, which starts at 0.
					string[] parts = fileName.Split(separators, StringSplitOptions.None);
					if (parts.Length > 1) {
						formatId = Convert.ToInt32(parts[1]);
					}
					int formatWidth = 0;
					int formatHeight = 0;
					int formatSize = 0;
					ArtworkHelper.GetFormatSize(formatId, ref formatWidth, ref formatHeight, ref formatSize);
					if (formatHeight == 0 || formatWidth == 0) {
						formatWidth = width;
						formatHeight = height;
					}
					// Size 0 comes back for format 1078 and for unknown ids. Here it is rebuilt as
					// height times even width times 2, e.g. 80x80 gives 12800 and the default 1x1
					// gives 1*2*2=4.
					if (formatSize == 0) {
						formatSize = formatHeight * (formatWidth % 2 + formatWidth) * 2;
					}
					string path = Path.Combine(folder, fileName);
					// The odd width is padded to even so the block length equals formatSize; 55
					// becomes 56, and 55*56*2=6160.
					byte[] data = ArtworkHelper.ConvertToRgb565(image, formatWidth % 2 + formatWidth, formatHeight, width, height);
					ArtworkHelper.AppendToFile(data, path, out offset);
					// The offset recorded here is what GetArtworks returns and ExtractArtwork
					// seeks to. Both padding values are always 0 on this path.
					database.JB(artworkId, formatId, offset, formatSize, heightPadding, widthPadding, formatHeight, formatWidth, formatSize, fileName);
				}
				database.KB(artworkId);
				return true;
			} catch (Exception ex) {
				VPK.I(MRG.I(13276) + ex.Message, UPK.EB);
				return false;
			}
		}

		/// <summary>
		/// Reads the whole file and rewrites it without the length bytes at offset. For example, a
		/// 10000-byte file with offset 3528 and length 3528 keeps bytes 0 to 3527 and 7056 to 9999,
		/// so 6472 bytes remain.
		/// </summary>
		private static bool RemoveFromFile(int offset, string path, int length) {
			try {
				if (!File.Exists(path)) {
					return false;
				}
				FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read);
				// A file no longer than the cut, or an offset past its end, is truncated to empty
				// and false is returned; a zero-count Write adds nothing after Create truncates.
				if (input.Length <= 0L || input.Length <= length || input.Length < offset) {
					input.Close();
					FileStream emptied = new FileStream(path, FileMode.Create);
					emptied.Write(new byte[1], 0, 0);
					emptied.Close();
					return false;
				}
				byte[] content = new byte[input.Length];
				input.Read(content, 0, (int)input.Length);
				byte[] remaining = new byte[input.Length - length];
				Array.Copy(content, 0, remaining, 0, offset);
				// If offset plus length runs past the end, Array.Copy throws and the catch logs it
				// and returns false.
				Array.Copy(content, offset + length, remaining, offset, remaining.Length - offset);
				input.Close();
				FileStream output = new FileStream(path, FileMode.Create);
				output.Write(remaining, 0, remaining.Length);
				output.Close();
				return true;
			} catch (Exception ex) {
				VPK.I(MRG.I(13359) + ex.Message, UPK.EB);
				return false;
			}
		}

		/// <summary>
		/// At least two names are required. When artworkId is 0, the id is looked up from pid
		/// through QB, with -1 meaning no match. The resolved id is then passed to HB.
		/// </summary>
		public static bool RemoveArtwork(string[] fileNames, ELG database, long pid, int artworkId, string folder) {
			try {
				if (database == null || fileNames == null || fileNames.Length < 2) {
					return false;
				}
				int id = 0;
				if (artworkId == 0) {
					database.QB(pid, out id);
					if (id == -1) {
						return false;
					}
				} else {
					id = artworkId;
				}
				database.HB(id);
				return true;
			} catch (Exception ex) {
				VPK.I(MRG.I(13460) + ex.Message, UPK.EB);
				return false;
			}
		}

		/// <summary>
		/// Works in two phases: CB reports the serialized size, then BB fills a buffer of that
		/// size. A non-zero return from either call ends with false before anything is written.
		/// </summary>
		public static bool SaveDatabase(ELG database, Stream output) {
			try {
				if (database == null) {
					return false;
				}
				int size = 0;
				if (database.CB(out size) != 0) {
					return false;
				}
				byte[] buffer = new byte[size];
				if (database.BB(buffer, size) != 0) {
					return false;
				}
				// A reported size of 0 gives an empty buffer, so nothing is written and false is
				// returned.
				if (buffer.Length != 0) {
					output.Write(buffer, 0, size);
					return true;
				}
				return false;
			} catch (Exception ex) {
				VPK.I(MRG.I(13547) + ex.Message, UPK.EB);
				return false;
			}
		}

		/// <summary>
		/// For each format entry, this fetches the stored record by pid through NB when artworkId
		/// is 0, otherwise by artworkId through IB. Records with a non-zero result are skipped, and
		/// the dimensions come from the format table or else the stored ones. The count output is
		/// the total number of format entries, not the length of the returned array.
		/// </summary>
		public static ING[] GetArtworks(int maxWidth, ELG database, long pid, int artworkId, string folder, out int count) {
			count = 0;
			if (database == null) {
				return null;
			}
			if (database.LB(out count) != 0) {
				return null;
			}
			List<ING> list = new List<ING>();
			for (int i = 0; i < count; i++) {
				int formatId;
				int extra;
				database.MB(i, out formatId, out extra);
				int offset;
				int imageSize;
				int heightPadding;
				int widthPadding;
				int storedHeight;
				int storedWidth;
				int reserved;
				string fileName;
				int result = (artworkId == 0) ? database.NB(pid, formatId, out offset, out imageSize, out heightPadding, out widthPadding, out storedHeight, out storedWidth, out reserved, out fileName) : database.IB(artworkId, formatId, out offset, out imageSize, out heightPadding, out widthPadding, out storedHeight, out storedWidth, out reserved, out fileName);
				if (result == 0) {
					int width = 0;
					int height = 0;
					int size = 0;
					ArtworkHelper.GetFormatSize(formatId, ref width, ref height, ref size);
					if (height == 0 || width == 0) {
						width = storedWidth;
						height = storedHeight;
					}
					// Entries wider than maxWidth are left out, so a small maxWidth can return an
					// empty array.
					if (width <= maxWidth) {
						fileName = fileName.Replace(MRG.I(13630), BSG.I);
						list.Add(new ING {
							ArtworkFilePath = Path.Combine(folder, fileName),
							Artworkpid = ((artworkId == 0) ? pid : ((long)artworkId)),
							HeigthPading = heightPadding,
							WidthPading = widthPadding,
							CollerationID = formatId,
							Width = width,
							Height = height,
							ImageSize = imageSize,
							Offset = offset
						});
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Seeks to the record's offset, reads ImageSize bytes and writes them to destination as a
		/// BMP. When LKG.I(task, 80) reports true, task.OC() is called and false is returned, both
		/// for an empty source and after writing.
		/// </summary>
		public static bool ExtractArtwork(ING artwork, Stream source, Stream destination, JKG task) {
			if (source == Stream.Null || source.Length <= 0L) {
				if (LKG.I(task, 80)) {
					task.OC();
				}
				return false;
			}
			source.Seek((long)artwork.Offset, SeekOrigin.Begin);
			byte[] buffer = new byte[artwork.ImageSize];
			source.Read(buffer, 0, buffer.Length);
			int reserved = 0;
			// The width is padded exactly as in AddArtwork, so the row stride matches the stored
			// block.
			ArtworkHelper.WriteBitmap(reserved, buffer, artwork.Width % 2 + artwork.Width, artwork.Height, artwork.WidthPading, artwork.HeigthPading, artwork.CollerationID, destination);
			if (LKG.I(task, 80)) {
				task.OC();
				return false;
			}
			return true;
		}

		/// <summary>
		/// The returned bitmap wraps the source's pixel memory through Scan0 instead of copying it.
		/// It stays usable only while that memory lives, which is why WriteBitmap saves it at once.
		/// </summary>
		private static Bitmap Crop(Bitmap source, Rectangle area) {
			BitmapData bitmapData = source.LockBits(area, ImageLockMode.ReadOnly, source.PixelFormat);
			Bitmap result = new Bitmap(area.Width, area.Height, bitmapData.Stride, bitmapData.PixelFormat, bitmapData.Scan0);
			source.UnlockBits(bitmapData);
			return result;
		}

		/// <summary>
		/// Picks the artwork whose area is nearest to width*height, stopping at the first exact
		/// match. Because of the &lt;= test, a tie goes to the later candidate. For a 100x100
		/// target, 42x42 differs by 8236 and 128x128 by 6384, so 128x128 wins. A null array gives
		/// null, and an empty one gives MTG.I.
		/// </summary>
		public static ING FindClosestArtwork(int width, int height, ING[] artworks) {
			long smallestDifference = long.MaxValue;
			long targetArea = (long)((double)width * (double)height);
			ING best = MTG.I;
			if (artworks == null) {
				return null;
			}
			ING[] items = artworks;
			int index = 0;
			while (index < items.Length) {
				ING candidate = items[index];
				long difference = Math.Abs(candidate.Height * candidate.Width - targetArea);
				if (difference == 0L) {
					best = candidate;
					break;
				}
				if (difference <= smallestDifference) {
					best = candidate;
					smallestDifference = difference;
				}
				index++;
			}
			return best;
		}

		/// <summary>
		/// Copies the pixels into a CoTaskMem block, wraps it as an RGB565 bitmap with stride
		/// width*2, and crops the padding off every side before saving a BMP to output. For
		/// example, width 56 with padding 3 leaves 50 columns. Errors are logged rather than
		/// thrown, and the finally frees the block only after the using blocks have disposed the
		/// bitmap.
		/// </summary>
		private unsafe static void WriteBitmap(int reserved, byte[] pixels, int width, int height, int widthPadding, int heightPadding, int formatId, Stream output) {
			IntPtr intPtr = Marshal.AllocCoTaskMem(pixels.Length);
			try {
				byte* ptr = (byte*)((void*)intPtr);
				using (UnmanagedMemoryStream unmanagedMemoryStream = new UnmanagedMemoryStream(ptr, (long)pixels.Length, (long)pixels.Length, FileAccess.ReadWrite)) {
					unmanagedMemoryStream.Write(pixels, 0, pixels.Length);
					// GDI+ requires the stride to be a multiple of 4, which an even width
					// guarantees.
					using (Bitmap bitmap = new Bitmap(width, height, width * 2, PixelFormat.Format16bppRgb565, intPtr)) {
						try {
							ArtworkHelper.Crop(bitmap, new Rectangle(widthPadding, heightPadding, width - 2 * widthPadding, height - 2 * heightPadding)).Save(output, ImageFormat.Bmp);
						} catch (Exception ex) {
							VPK.I(MRG.I(13633) + ex.Message, UPK.EB);
						}
					}
				}
			} catch (Exception ex2) {
				VPK.I(MRG.I(13678) + ex2.Message, UPK.EB);
			} finally {
				Marshal.FreeCoTaskMem(intPtr);
			}
		}

		/// <summary>
		/// Creates the folder through fileSystem if needed. When the MRG.I(13753) file is missing
		/// or empty, it initializes a new database with formatCount and saves it into a stream from
		/// fileSystem.Z. False comes back only when initialization fails.
		/// </summary>
		public static bool EnsureDatabase(ELG database, string folder, NMG fileSystem, int formatCount) {
			if (!Directory.Exists(folder)) {
				fileSystem.EB(folder);
			}
			long size = 0L;
			string path = Path.Combine(folder, MRG.I(13753));
			if (fileSystem.IB(path)) {
				FileInfo fileInfo = new FileInfo(path);
				size = fileInfo.Length;
			}
			if (!fileSystem.IB(path) || size <= 0L) {
				// A fresh COM object builds the file and is released once done; the caller's
				// object stays usable.
				database = LTG.I(MLG.I(Type.GetTypeFromHandle(WRG.I())));
				if (!ArtworkHelper.InitializeDatabase(database, formatCount)) {
					VPK.I(MRG.I(13813), UPK.EB);
					Marshal.ReleaseComObject(database);
					return false;
				}
				VPK.I(MRG.I(13772), UPK.IB);
				using (Stream stream = fileSystem.Z(path, MMG.BB)) {
					ArtworkHelper.SaveDatabase(database, stream);
					stream.Close();
				}
				Marshal.ReleaseComObject(database);
			}
			return true;
		}

		/// <summary>
		/// Maps a device family to a fixed list of format ids. Family 6 and any unlisted family
		/// leave the array null.
		/// </summary>
		private static void GetFormatIds(int deviceFamily, out int[] formatIds) {
			int count = 0;
			formatIds = null;
			switch (deviceFamily) {
			case 6:
				break;
			case 7:
			case 9:
				count = 2;
				formatIds = new int[count];
				formatIds[0] = 1027;
				formatIds[1] = 1031;
				break;
			case 11:
			case 12:
				count = 3;
				formatIds = new int[count];
				formatIds[0] = 1055;
				formatIds[1] = 1060;
				formatIds[2] = 1061;
				break;
			case 15:
				count = 5;
				formatIds = new int[count];
				formatIds[0] = 1055;
				formatIds[1] = 1071;
				formatIds[2] = 1074;
				formatIds[3] = 1078;
				formatIds[4] = 1084;
				break;
			case 16:
				count = 4;
				formatIds = new int[count];
				formatIds[0] = 1056;
				formatIds[1] = 1073;
				formatIds[2] = 1074;
				formatIds[3] = 1078;
				break;
			case 17:
				count = 4;
				formatIds = new int[count];
				formatIds[0] = 1073;
				formatIds[1] = 1074;
				formatIds[2] = 1085;
				formatIds[3] = 1089;
				break;
			case 18:
				count = 5;
				formatIds = new int[count];
				formatIds[0] = 1010;
				formatIds[1] = 1011;
				formatIds[2] = 1013;
				formatIds[3] = 1015;
				formatIds[4] = 1016;
				break;
			}
		}

		/// <summary>
		/// Looks up width and height for a format id and overwrites both in every case, including
		/// the 1x1 default. Every listed size equals height times even width times 2, e.g. 3106
		/// gives 110*112*2=24640. Format 1078 and the default leave size 0 for the caller to
		/// compute.
		/// </summary>
		public static void GetFormatSize(int formatId, ref int width, ref int height, ref int size) {
			size = 0;
			switch (formatId) {
			case 1010:
			case 1011:
			case 1071:
			case 1073:
			case 1084:
				height = 240;
				width = 240;
				size = 115200;
				break;
			case 1013:
			case 1074:
				height = 50;
				width = 50;
				size = 5000;
				break;
			case 1015:
			case 1089:
				height = 58;
				width = 58;
				size = 6728;
				break;
			case 1016:
				height = 57;
				width = 58;
				size = 6612;
				break;
			case 1027:
			case 1028:
				height = 100;
				width = 100;
				size = 20000;
				break;
			case 1029:
				height = 200;
				width = 200;
				size = 80000;
				break;
			case 1031:
				height = 42;
				width = 42;
				size = 3528;
				break;
			case 1055:
			case 1056:
			case 1068:
				height = 128;
				width = 128;
				size = 32768;
				break;
			case 1060:
				height = 320;
				width = 320;
				size = 204800;
				break;
			case 1061:
				height = 55;
				width = 55;
				size = 6160;
				break;
			case 1078:
				height = 80;
				width = 80;
				break;
			case 1085:
				height = 88;
				width = 88;
				size = 15488;
				break;
			case 3101:
				height = 512;
				width = 512;
				size = 524288;
				break;
			case 3102:
				height = 256;
				width = 256;
				size = 131072;
				break;
			case 3105:
				height = 640;
				width = 640;
				size = 819200;
				break;
			case 3106:
				height = 110;
				width = 112;
				size = 24640;
				break;
			case 3107:
				height = 176;
				width = 176;
				size = 61952;
				break;
			default:
				height = 1;
				width = 1;
				break;
			}
		}
	}

	internal class ProgressReporter
	{
		public ProgressReporter()
		{
		}

		/// <summary>
		/// Draws a random value in [minimum, maximum), or minimum when the two are equal, and
		/// passes it to LKG.I. When LKG.I reports true, this calls VF on ISG.I(task) if that is
		/// non-null, otherwise task.OC(), and returns false. A null task or a maximum below minimum
		/// returns true.
		/// </summary>
		public static bool Report(JKG task, int minimum, int maximum) {
			if (task != null && maximum >= minimum) {
				if (LKG.I(task, new Random(Guid.NewGuid().GetHashCode()).Next(minimum, maximum))) {
					if (ISG.I(task) != null) {
						ISG.I(task).VF();
					} else {
						task.OC();
					}
					return false;
				}
			}
			return true;
		}
	}

	internal class Playlist : UMG {
		/// <summary>
		/// Only seven fields are set here; every other field keeps its default until set through
		/// its property.
		/// </summary>
		public Playlist(long id, string name, string description, DateTime dateCreated, bool isHidden, bool isSmart, int kind, bool isFolder, bool isReadOnly) {
			this.id = id;
			this.name = name;
			this.description = description;
			this.dateCreated = dateCreated;
			this.isHidden = isHidden;
			this.kind = kind;
			this.isFolder = isFolder;
			this.isSmart = isSmart;
		}

		public long Id {
			get {
				return this.id;
			}
			set {
				this.id = value;
			}
		}

		public long ParentId {
			get {
				return this.parentId;
			}
			set {
				this.parentId = value;
			}
		}

		public long SourceId {
			get {
				return this.sourceId;
			}
			set {
				this.sourceId = value;
			}
		}

		public string Name {
			get {
				return this.name;
			}
			set {
				this.name = value;
			}
		}

		public string Description {
			get {
				return this.description;
			}
			set {
				this.description = value;
			}
		}

		public DateTime DateCreated {
			get {
				return this.dateCreated;
			}
			set {
				this.dateCreated = value;
			}
		}

		public DateTime DateModified {
			get {
				return this.dateModified;
			}
			set {
				this.dateModified = value;
			}
		}

		public bool IsHidden {
			get {
				return this.isHidden;
			}
			set {
				this.isHidden = value;
			}
		}

		public bool IsFolder {
			get {
				return this.isFolder;
			}
			set {
				this.isFolder = value;
			}
		}

		public bool IsMarked {
			get {
				return this.isMarked;
			}
			set {
				this.isMarked = value;
			}
		}

		public int NameOrder {
			get {
				return this.nameOrder;
			}
			set {
				this.nameOrder = value;
			}
		}

		/// <summary>
		/// Only raw values 34 and 11 map to TMG.HB and TMG.FB; any other stored value reads back as
		/// TMG.I. The setter stores the enum's integer value unchanged.
		/// </summary>
		public TMG Kind {
			get {
				TMG result = TMG.I;
				int value = this.kind;
				if (value == 34) {
					result = TMG.HB;
				} else if (value == 11) {
					result = TMG.FB;
				}
				return result;
			}
			set {
				this.kind = (int)value;
			}
		}

		public byte[] SmartRules {
			get {
				return this.smartRules;
			}
			set {
				this.smartRules = value;
			}
		}

		/// <summary>
		/// Always null, whatever else is set.
		/// </summary>
		public byte[] ExtraData {
			get {
				return null;
			}
		}

		public int MediaKind {
			get {
				return this.mediaKind;
			}
			set {
				this.mediaKind = value;
			}
		}

		public bool IsFlagged {
			get {
				return this.isFlagged;
			}
			set {
				this.isFlagged = value;
			}
		}

		/// <summary>
		/// Read-only, so the value given to the constructor cannot change.
		/// </summary>
		public bool IsSmart {
			get {
				return this.isSmart;
			}
		}

		public int PlayOrder {
			get {
				return this.playOrder;
			}
			set {
				this.playOrder = value;
			}
		}

		public bool Shuffled {
			get {
				return this.shuffled;
			}
			set {
				this.shuffled = value;
			}
		}

		public bool ShuffleItems {
			get {
				return this.shuffleItems;
			}
			set {
				this.shuffleItems = value;
			}
		}

		private long id;

		private string name;

		private string description;

		private DateTime dateCreated;

		private DateTime dateModified;

		private bool isHidden;

		private bool isFolder;

		private bool isSmart;

		private long parentId;

		private bool isMarked;

		private bool isFlagged;

		private byte[] smartRules;

		private int kind;

		private long sourceId;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int nameOrder;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int mediaKind;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int playOrder;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool shuffled;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool shuffleItems;
	}

	internal class PlaylistEntry {
		public PlaylistEntry() {
		}
	}

	internal class SortItem : NNG {
		public SortItem(string sortName) {
			this.sortName = sortName;
		}

		public string SortName {
			get {
				return this.sortName;
			}
			set {
				this.sortName = value;
			}
		}

		private string sortName;
	}

	internal class SortNameComparer : IComparer<NNG> {
		public SortNameComparer() {
			// The pattern is built once per comparer and is consulted only for characters above
			// U+00FF.
			this.pattern = new Regex(MRG.I(13939));
		}

		/// <summary>
		/// Ranks a character: 0 for a Latin-1 letter, 1 or 2 for a character above U+00FF that
		/// fails or matches the pattern, 3 for a Latin-1 digit, and 4 for punctuation, separators,
		/// symbols and other Latin-1 characters. Punctuation is tested first, whatever the range.
		/// </summary>
		private int GetCharacterClass(char c) {
			if (char.IsPunctuation(c) || char.IsSeparator(c) || char.IsSymbol(c)) {
				return 4;
			}
			if (c > 'ÿ') {
				string input = c.ToString();
				if (!this.pattern.IsMatch(input)) {
					return 1;
				}
				return 2;
			} else if (c <= 'ÿ') {
				if (char.IsLetter(c)) {
					return 0;
				}
				if (char.IsNumber(c)) {
					return 3;
				}
				return 4;
			} else {
				throw new ArgumentException(c.ToString());
			}
		}

		/// <summary>
		/// Blank names sort after non-blank ones, and names ZSG.I treats as equal compare as 0.
		/// Otherwise characters are compared one by one: a lower class sorts first, classes 0 and 2
		/// use a culture-aware comparison, and other ties fall back to ordinal order. For example,
		/// "a1" sorts before "a!" because a digit (3) ranks before punctuation (4).
		/// </summary>
		public int Compare(NNG x, NNG y) {
			string first = !string.IsNullOrEmpty(x.SortName) ? x.SortName.Trim() : string.Empty;
			string second = !string.IsNullOrEmpty(y.SortName) ? y.SortName.Trim() : string.Empty;
			if (string.IsNullOrEmpty(first.Trim()) && !string.IsNullOrEmpty(second.Trim())) {
				return 1;
			}
			if (!string.IsNullOrEmpty(first.Trim()) && string.IsNullOrEmpty(second.Trim())) {
				return -1;
			}
			if (string.IsNullOrEmpty(first.Trim()) && string.IsNullOrEmpty(second.Trim())) {
				return 0;
			}
			if (ZSG.I(first, second)) {
				return 0;
			}
			int maxLength = (first.Length < second.Length) ? second.Length : first.Length;
			// A string that runs out first sorts earlier: "ab" against "abc" reaches i=2 and
			// returns -1.
			for (int i = 0; i < maxLength; i++) {
				if (first.Length < i + 1) {
					return -1;
				}
				if (second.Length < i + 1) {
					return 1;
				}
				string firstChar = first[i].ToString();
				string secondChar = second[i].ToString();
				// Compared against MRG.I(681), a first character passing ZSG.I while the second
				// passes OTG.I sorts earlier, and the mirror case sorts later, before any class is
				// checked.
				if (ZSG.I(firstChar, MRG.I(681)) && OTG.I(secondChar, MRG.I(681))) {
					return -1;
				}
				if (OTG.I(firstChar, MRG.I(681)) && ZSG.I(secondChar, MRG.I(681))) {
					return 1;
				}
				int firstClass = this.GetCharacterClass(first[i]);
				int secondClass = this.GetCharacterClass(second[i]);
				// Letters of classes 0 and 2 are compared with each other by culture-aware
				// comparison, so they interleave rather than grouping by class.
				if ((firstClass == 0 || firstClass == 2) && (secondClass == 0 || secondClass == 2)) {
					int result = string.Compare(firstChar, secondChar);
					if (result != 0) {
						return result;
					}
				} else {
					if (firstClass > secondClass) {
						return 1;
					}
					if (firstClass < secondClass) {
						return -1;
					}
					int ordinalResult = string.CompareOrdinal(firstChar, secondChar);
					if (ordinalResult != 0) {
						return ordinalResult;
					}
				}
			}
			return 0;
		}

		private Regex pattern;
	}
}
