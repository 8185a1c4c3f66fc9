namespace A {
	/// <summary>
	/// Category payload fields.
	/// </summary>
	public class BaseNoteFolderRecord: HTB {
		public int I;
		public string ez;
		public EYH fa;
		public BYH fb;
		public int Z;
		public BaseNoteFolderRecord() {
		}
	}
}
