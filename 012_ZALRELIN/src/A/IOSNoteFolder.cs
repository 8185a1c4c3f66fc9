namespace A {
	/// <summary>
	/// Adds MT over the IOSNoteFolderRecord payload.
	/// </summary>
	public class IOSNoteFolder<I>: BaseNoteFolder<I> where I: IOSNoteFolderRecord, new() {
		public string MT {
			get {
				return ((IOSNoteFolderRecord)this.BT).I;
			}
			set {
				((IOSNoteFolderRecord)this.BT).I = value;
			}
		}

		public IOSNoteFolder() {
		}
	}
}
