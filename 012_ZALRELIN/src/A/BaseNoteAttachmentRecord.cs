namespace A {
	/// <summary>
	/// Payload adding an integer id.
	/// </summary>
	public class BaseNoteAttachmentRecord: BaseFileMediaRecord {
		public int I;
		public BaseNoteAttachmentRecord() {
		}
	}
}
