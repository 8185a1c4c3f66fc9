using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using MonoMac.AppKit;
using MonoMac.Foundation;
using ZALRELIN.Configuration;
using ZALRELIN.Device;

namespace MobileTrans
{
	/// <summary>
	/// What the transfer and the controllers share: text and file-name rules, the cache and backup
	/// folders, the destination's folders and names, the product's web pages and the system's
	/// power saving.
	/// </summary>
	public static class TransferUtils
	{
		static uint powerAssertion = (uint) kIOPMAssertionID.kIOPMNullAssertionID;

		/// <summary>Whether two texts are the same, ignoring case; no text is the same as an empty one.</summary>
		public static bool SameText (string text1, string text2)
		{
			return string.Equals (text1 ?? string.Empty, text2 ?? string.Empty, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>Whether one text starts with the other, ignoring case; an empty text matches only an empty one.</summary>
		public static bool SameTextStart (string text1, string text2)
		{
			text1 = text1 ?? string.Empty;
			text2 = text2 ?? string.Empty;
			if (text1.Length == 0 || text2.Length == 0)
				return text1.Length == text2.Length;
			return text1.StartsWith (text2, StringComparison.CurrentCultureIgnoreCase)
				|| text2.StartsWith (text1, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>Opens the product's web page that AppResource.ini names under <paramref name="key"/> in its URL section.</summary>
		public static void OpenProductURL (string key)
		{
			string url = ZalrelinConfigAppResource.AppConfigAppResource.ReadValue ("URL", key, string.Empty);
			if (!string.IsNullOrEmpty (url))
				NSWorkspace.SharedWorkspace.OpenUrl (new NSUrl (url));
		}

		/// <summary>Whether a file can be written in the folder (made if missing).</summary>
		public static bool CheckDiretoryCanWrite (string path)
		{
			try {
				Directory.CreateDirectory (path);
				string probe = Path.Combine (path, Guid.NewGuid ().ToString ("N") + ".tmp");
				File.WriteAllBytes (probe, new byte [0]);
				File.Delete (probe);
				return true;
			} catch (Exception e) {
				Console.WriteLine ("Cannot write in {0}: {1}", path, e.Message);
				return false;
			}
		}

		/// <summary>A size for people: "0 B", "999 B", "1.5 KB", "2.25 GB", in units of <paramref name="unit"/> (1000 or 1024) bytes.</summary>
		public static string GetFileSizeStr (long size, int unit)
		{
			string [] names = { "B", "KB", "MB", "GB", "TB" };
			double value = size;
			int i = 0;
			while (value >= unit && i < names.Length - 1) {
				value /= unit;
				i++;
			}
			return (i == 0 ? size.ToString (CultureInfo.InvariantCulture) : Math.Round (value, 2).ToString (CultureInfo.InvariantCulture)) + " " + names [i];
		}

		/// <summary>The file in the cache folder that a download of <paramref name="fileName"/> goes to, with nothing left from an earlier one.</summary>
		public static string GetCacheFile (string cachePath, string fileName)
		{
			Directory.CreateDirectory (cachePath);
			string file = Path.Combine (cachePath, fileName);
			if (File.Exists (file))
				File.Delete (file);
			return file;
		}

		/// <summary>The next name for a file whose name is taken: "a.jpg" gives "a(1).jpg", "a(1).jpg" gives "a(2).jpg".</summary>
		public static string AutoIncreaceFileName (string fileName)
		{
			string ext = Path.GetExtension (fileName);
			string name = fileName.Substring (0, fileName.Length - ext.Length);
			int number = 1;
			if (name.EndsWith (")")) {
				int open = name.LastIndexOf ('(');
				int n;
				if (open >= 0 && int.TryParse (name.Substring (open + 1, name.Length - open - 2), NumberStyles.None, CultureInfo.InvariantCulture, out n)) {
					number = n + 1;
					name = name.Substring (0, open);
				}
			}
			return name + "(" + number + ")" + ext;
		}

		public static string ReplaceFileNameInvliadChars (string fileName)
		{
			return ReplaceFileNameInvliadChars (fileName, '_');
		}

		/// <summary>The name with each character a file name cannot hold (path separators, ':' and the like) replaced.</summary>
		public static string ReplaceFileNameInvliadChars (string fileName, char replace)
		{
			char [] name = fileName.ToCharArray ();
			char [] invalid = Path.GetInvalidFileNameChars ();
			for (int i = 0; i < name.Length; i++) {
				if (Array.IndexOf (invalid, name [i]) >= 0 || name [i] == ':' || name [i] == '\\')
					name [i] = replace;
			}
			return new string (name);
		}

		/// <summary>Whether the extensions a destination takes ("*" for any) include the file's.</summary>
		public static bool IsSupportFile (string [] extensions, string fileName)
		{
			if (extensions == null)
				return false;
			string ext = Path.GetExtension (fileName).TrimStart ('.');
			foreach (string supported in extensions) {
				if (supported == "*" || SameText (supported, ext))
					return true;
			}
			return false;
		}

		public static string CheckDestPhotoExistModifyFilename (IPhotoFolder destFolder, string fileName)
		{
			return CheckDestExistModifyFilename (destFolder.Items, fileName);
		}

		public static string CheckDestMovieExistModifyFilename (IVideoFolder destFolder, string fileName)
		{
			return CheckDestExistModifyFilename (destFolder.Items, fileName);
		}

		/// <summary>
		/// Renames on every case-insensitive clash during one pass over the folder's files, as the
		/// music transfer does.
		/// </summary>
		static string CheckDestExistModifyFilename (IEnumerable items, string fileName)
		{
			string newFileName = fileName;
			foreach (object item in items) {
				IFileMedia media = item as IFileMedia;
				if (media != null && string.Compare (media.FileName, newFileName, true) == 0)
					newFileName = AutoIncreaceFileName (newFileName);
			}
			return newFileName;
		}

		/// <summary>The destination's photo folder at <paramref name="path"/> or titled <paramref name="title"/>; null when it has none.</summary>
		public static IPhotoFolder IsPhotoFolderExist (IMobileDevice device, string title, string path)
		{
			foreach (IPhotoFolder folder in device.PhotoManager.Folders) {
				if (SameText (folder.Path, path) || SameText (folder.Title, title))
					return folder;
			}
			return null;
		}

		/// <summary>The destination's video folder at <paramref name="path"/> or titled <paramref name="title"/>; null when it has none.</summary>
		public static IVideoFolder IsMovieFolderExist (IMobileDevice device, string title, string path)
		{
			foreach (IVideoFolder folder in device.VideoManager.Folders) {
				if (SameText (folder.Path, path) || SameText (folder.Title, title))
					return folder;
			}
			return null;
		}

		const string IOKit = "/System/Library/Frameworks/IOKit.framework/IOKit";
		const string CoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

		[DllImport (IOKit)]
		static extern int IOPMAssertionCreateWithName (IntPtr assertionType, uint assertionLevel, IntPtr assertionName, out uint assertionID);

		[DllImport (IOKit)]
		static extern int IOPMAssertionRelease (uint assertionID);

		[DllImport (CoreFoundation)]
		static extern IntPtr CFStringCreateWithCString (IntPtr allocator, string text, uint encoding);

		[DllImport (CoreFoundation)]
		static extern void CFRelease (IntPtr cf);

		/// <summary>
		/// Turns the system's idle sleep off (<paramref name="enabled"/> false) for as long as a
		/// transfer runs, and on again. Where the system offers no power assertions, it keeps its
		/// own power saving.
		/// </summary>
		public static void EnabledPowersave (bool enabled)
		{
			try {
				if (enabled) {
					if (powerAssertion != (uint) kIOPMAssertionID.kIOPMNullAssertionID) {
						IOPMAssertionRelease (powerAssertion);
						powerAssertion = (uint) kIOPMAssertionID.kIOPMNullAssertionID;
					}
				} else if (powerAssertion == (uint) kIOPMAssertionID.kIOPMNullAssertionID) {
					const uint kCFStringEncodingUTF8 = 0x08000100, kIOPMAssertionLevelOn = 255;
					IntPtr type = CFStringCreateWithCString (IntPtr.Zero, "NoIdleSleepAssertion", kCFStringEncodingUTF8);
					IntPtr name = CFStringCreateWithCString (IntPtr.Zero, "Phone transfer", kCFStringEncodingUTF8);
					IOPMAssertionCreateWithName (type, kIOPMAssertionLevelOn, name, out powerAssertion);
					CFRelease (type);
					CFRelease (name);
				}
			} catch (DllNotFoundException) {
				Console.WriteLine ("The system offers no power assertions: its power saving stays as it is.");
			}
		}
	}
}
