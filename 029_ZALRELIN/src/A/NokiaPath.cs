using System;

namespace A
{
	class NokiaPath
	{
		public string dm;
		public string Z;
		public string AB;
		public string BB;
		public string CB;
		public NokiaPath(string path)
		{
			// For "C:\Data\a.txt", AB is "a.txt", dm is "C:\Data\", Z is "C:\Data", BB is "Data"
			// and CB is "C:\".
			this.AB=path.Substring(path.LastIndexOf(@"\")+1);
			this.dm=path.Substring(0,path.LastIndexOf(@"\")+1);
			// A path without a backslash makes LastIndexOf return -1, so this Substring throws.
			this.Z = path.Substring(0,path.LastIndexOf(@"\"));
			this.BB=this.Z.Substring(this.Z.LastIndexOf(@"\")+1);
			this.CB=this.Z.Substring(0,this.Z.LastIndexOf(@"\")+1);
		}
		public string FullPath
		{
			get
			{
				return NDK.I(this.dm, this.AB);
			}
		}

		public bool I
		{
			get
			{
				// A trailing backslash leaves AB empty, which marks the path as a folder.
				return this.AB.Length == 0;
			}
		}
	}
}
