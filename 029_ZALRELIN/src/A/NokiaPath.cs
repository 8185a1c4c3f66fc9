using System;

namespace A
{
	class NokiaPath
	{
		public string Folder;
		public string FolderWithoutBackslash;
		public string File;
		public string Foldername;
		public string FolderPath;
		public NokiaPath(string path)
		{
			// For "C:\Data\a.txt", File is "a.txt", Folder is "C:\Data\", FolderWithoutBackslash is
			// "C:\Data", Foldername is "Data" and FolderPath is "C:\".
			this.File=path.Substring(path.LastIndexOf(@"\")+1);
			this.Folder=path.Substring(0,path.LastIndexOf(@"\")+1);
			// A path without a backslash makes LastIndexOf return -1, so this Substring throws.
			this.FolderWithoutBackslash = path.Substring(0,path.LastIndexOf(@"\"));
			this.Foldername=this.FolderWithoutBackslash.Substring(this.FolderWithoutBackslash.LastIndexOf(@"\")+1);
			this.FolderPath=this.FolderWithoutBackslash.Substring(0,this.FolderWithoutBackslash.LastIndexOf(@"\")+1);
		}
		public string FullPath
		{
			get
			{
				return NDK.I(this.Folder, this.File);
			}
		}

		public bool IsFolder
		{
			get
			{
				// A trailing backslash leaves File empty, which marks the path as a folder.
				return this.File.Length == 0;
			}
		}
	}
}
