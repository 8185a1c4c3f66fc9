namespace System.IO
{
	/// <summary>
	/// Path helpers like System.IO.Path for paths inside a backup archive, whose separator is always
	/// '/' whatever the host's is.
	/// </summary>
	public static class UnixPath
	{
		public const char DirectorySeparatorChar = '/';

		/// <summary>Joins the parts with '/'; a part that starts with '/' starts the path again, and empty parts are skipped.</summary>
		public static string Combine(params string[] paths)
		{
			string result = string.Empty;
			foreach (string path in paths)
			{
				if (string.IsNullOrEmpty(path))
					continue;
				if (path[0] == DirectorySeparatorChar || result.Length == 0)
					result = path;
				else if (result[result.Length - 1] == DirectorySeparatorChar)
					result += path;
				else
					result += DirectorySeparatorChar + path;
			}
			return result;
		}

		/// <summary>The part before the last '/': "" when there is none, "/" for a name under the root, null for null or the root itself.</summary>
		public static string GetDirectoryName(string path)
		{
			if (path == null || path == "/")
				return null;
			int i = path.LastIndexOf(DirectorySeparatorChar);
			if (i < 0)
				return string.Empty;
			if (i == 0)
				return "/";
			return path.Substring(0, i);
		}

		public static string GetFileName(this string path)
		{
			if (path == null)
				return null;
			return path.Substring(path.LastIndexOf(DirectorySeparatorChar) + 1);
		}

		public static string GetFileNameWithoutExtension(this string path)
		{
			string name = GetFileName(path);
			if (name == null)
				return null;
			int i = name.LastIndexOf('.');
			return i < 0 ? name : name.Substring(0, i);
		}

		/// <summary>The extension with its dot ("" when the name has none), as Path.GetExtension gives it.</summary>
		public static string GetExtension(string path)
		{
			string name = GetFileName(path);
			if (name == null)
				return null;
			int i = name.LastIndexOf('.');
			return i < 0 || i == name.Length - 1 ? string.Empty : name.Substring(i);
		}

		public static string GetExtensionWithoutDot(this string path)
		{
			string extension = GetExtension(path);
			return string.IsNullOrEmpty(extension) ? extension : extension.Substring(1);
		}

		/// <summary>Host separators ('\') become '/'.</summary>
		public static string PathRepaceDirectorySeperatorChars(string path)
		{
			return path == null ? null : path.Replace('\\', DirectorySeparatorChar);
		}
	}
}
