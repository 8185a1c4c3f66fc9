/*
 * Holds the data of one package: codes, name, file path, source, two numbers and variants. It also
 * holds a folder, which is the file's directory when the source is WNB.I and otherwise stays null
 * until set, as MNB does after extraction.
 */
using System.IO;

namespace A {
	
	public class TNB
	{
		private int id;
		private int primaryCode;
		private int secondaryCode;
		private WNB source;
		private int firstNumber;
		private int secondNumber;
		private string filePath;
		private string folder;
		private string name;
		private VNB[] variants;
		
		public TNB(int I, int Z, int AB, string BB, string CB, WNB DB, int EB, int FB, VNB[] GB)
		{
			this.id = I;
			this.primaryCode = Z;
			this.secondaryCode = AB;
			this.name = BB;
			this.filePath = CB;
			this.source = DB;
			this.firstNumber = EB;
			this.secondNumber = FB;
			this.variants = GB;
			if (DB == WNB.I)
			{
				this.folder = Path.GetDirectoryName(CB);
			}
		}
		
		public bool WaitForFolder(KGK I)
		{
			for (int attempt = 0; attempt < 3; attempt++)
			{
				if (BOK.I(this.folder, true, 1))
				{
					return true;
				}
				if (I != null)
				{
					I.YE(3000);
				}
				else
				{
					System.Threading.Thread.Sleep(3000);
				}
			}
			return false;
		}
		
		public int Id
		{
			get
			{
				return this.id;
			}
		}
		
		public int PrimaryCode
		{
			get
			{
				return this.primaryCode;
			}
		}
		
		public string PrimaryCodeText
		{
			get
			{
				// Formatted with a fixed format string; MNB uses the result as a folder name.
				return this.primaryCode.ToString(NOB.I(556));
			}
		}
		
		public int SecondaryCode
		{
			get
			{
				return this.secondaryCode;
			}
		}
		
		public string SecondaryCodeText
		{
			get
			{
				return this.secondaryCode.ToString(NOB.I(556));
			}
		}
		
		public string FilePath
		{
			get
			{
				return this.filePath;
			}
		}
		
		public string Folder
		{
			get
			{
				return this.folder;
			}
			set
			{
				this.folder = value;
			}
		}
		
		public string FileName
		{
			get
			{
				return Path.GetFileName(this.filePath);
			}
		}
		
		public string Name
		{
			get
			{
				return this.name;
			}
		}
		
		public WNB Source
		{
			get
			{
				return this.source;
			}
		}
		
		public int FirstNumber
		{
			get
			{
				return this.firstNumber;
			}
		}
		
		public int SecondNumber
		{
			get
			{
				return this.secondNumber;
			}
		}
		
		public VNB[] Variants
		{
			get
			{
				return this.variants;
			}
		}
	}
}
