namespace A {
	/// <summary>
	/// Payload adding an integer id.
	/// </summary>
	public class BaseNoteAttachmentRecord: GUB {
		public int I;
		public BaseNoteAttachmentRecord() {
		}
	}
}
