namespace MTPDevice
{
	using System.Text.RegularExpressions;

	internal class MtpPath
	{
		#region Construct

		public MtpPath()
		{
		}

		#endregion

		#region Methods

		public static string Combine(string root, string name)
		{
			if (!string.IsNullOrEmpty(root) && !string.IsNullOrEmpty(name))
			{
				// Root D: with name Video gives D:\Video, and root D:\ is joined as it is; if only
				// one part is non-empty, that part is returned.
				if (root[root.Length - 1] != '\\' && name[0] != '\\')
				{
					// '\' + name
					return root + @"\" + name;
				}
				else
				{
					return root + name;
				}
			}
			if (!string.IsNullOrEmpty(root))
			{
				return root;
			}
			return name;
		}

		private static readonly Regex FsFromension = new Regex("mtp://(.+?)/.*");

		public static bool EqualsPath(string path1, string path2)
		{
			if (path1 == path2)
			{
				return true;
			}
			Match result1 = FsFromension.Match(path1);
			if (result1 != null)
			{
				if (result1.Success)
				{
					path1 = result1.Groups[1].Value;

					Match result2 = FsFromension.Match(path2);
					if (result2 != null)
					{
						if (result2.Success)
							path2 = result2.Groups[1].Value;
					}
					if (path1 == path2)
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion
	}
}
