namespace A {
	/// <summary>
	/// Category record adding a string to BaseNoteFolderRecord.
	/// </summary>
	public class IOSNoteFolderRecord: BaseNoteFolderRecord {
		public string I;
		public IOSNoteFolderRecord() {
		}
	}
}
