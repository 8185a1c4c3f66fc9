namespace A {
	/// <summary>
	/// Item record built from a source with a path and an id.
	/// </summary>
	public class BaseIOSNoteAttachmentRecord: BaseNoteAttachmentRecord {
		public string I;
		public string Z;
		public int ew;
		public int ex;
		public string AB;
		public string BB;
		public string CB;
		public BaseIOSNoteAttachmentRecord() {
		}

		/// <summary>
		/// Name-derived fields are set only when KB is non-empty. Title, AB and ei are always set.
		/// </summary>
		public BaseIOSNoteAttachmentRecord(INoteAttachmentItem source, string path, int id) {
			base.I = id;
			this.Z = ((IMediaCache)source).KB;
			this.I = path;
			this.BB = path;
			if (!string.IsNullOrEmpty(((IMediaCache)source).KB)) {
				base.AB = RPK.EB(TWB.I(22408), this.I, ((IMediaCache)source).KB);
				((BaseFileMediaRecord)this).I = ((IMediaCache)source).KB;
				base.Z = RPK.CB(((IMediaCache)source).KB);
				base.BB = HQK.Z(((IMediaCache)source).MB);
			}

			((BaseObjectRecord)this).I = ((IEditableTitle)source).Title;
			this.AB = HQK.CB(((IMediaCache)source).MB);
			this.ei = GQK.Z(((IMediaCache)source).NB);
		}
	}
}
