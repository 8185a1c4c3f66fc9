namespace System.IO
{
	/// <summary>Path helpers beside System.IO.Path.</summary>
	public static class PathUtils
	{
		public static string Combine(params string[] paths)
		{
			return Path.Combine(paths);
		}

		public static string ReplaceFileNameInvalidChars(string fileName)
		{
			return ReplaceFileNameInvalidChars(fileName, '_');
		}

		/// <summary>Each character a file name may not hold, path separators included, becomes c.</summary>
		public static string ReplaceFileNameInvalidChars(string fileName, char c)
		{
			return Replace(fileName, Path.GetInvalidFileNameChars(), c);
		}

		/// <summary>Each character a path may not hold becomes c; the separators stay.</summary>
		public static string ReplacePathInvalidChars(string path, char c)
		{
			return Replace(path, Path.GetInvalidPathChars(), c);
		}

		/// <summary>
		/// True when the file's extension (without the dot, any case) is one of extensions, given
		/// in lower case; "*" among them takes every file.
		/// </summary>
		public static bool IsSupportFile(string[] extensions, string fileName)
		{
			if (Array.IndexOf(extensions, "*") >= 0)
				return true;
			string ext = Path.GetExtension(fileName).TrimStart('.').ToLowerInvariant();
			return ext.Length > 0 && Array.IndexOf(extensions, ext) >= 0;
		}

		private static string Replace(string s, char[] invalid, char c)
		{
			if (string.IsNullOrEmpty(s))
				return s;
			char[] chars = s.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (Array.IndexOf(invalid, chars[i]) >= 0)
					chars[i] = c;
			}
			return new string(chars);
		}
	}
}
