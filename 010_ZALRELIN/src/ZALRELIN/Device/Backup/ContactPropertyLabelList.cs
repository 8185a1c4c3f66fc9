namespace ZALRELIN.Device.Backup {
	using System.Collections.Generic;
	using ZALRELIN.Device;
	using ZALRELIN.Device.Backup.Serialization;

	/// <summary>
	/// The labels of contact properties ("home", "work"...) of the backup, kept in their own
	/// property list file.
	/// </summary>
	internal class ContactPropertyLabelList : ReadWriteSyncList<IContactPropertyLabel>, IContactPropertyLabelList {
		private const string LabelListName = "Labels.list";

		private ContactManager owner;

		public ContactPropertyLabelList(ContactManager owner) {
			this.owner = owner;
		}

		protected override bool OnLoad(AsyncTask task, object userState) {
			this.Clear();
			LabelContent content = this.owner.Device.FileManager.LoadPList<LabelContent>(LabelListName);
			if (content != null && content.Labels != null) {
				foreach (ContactPropertyLabelRecord record in content.Labels) {
					this.Add(new ContactPropertyLabel(record));
				}
			}
			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState) {
			LabelContent content = new LabelContent();
			content.Labels = new ContactPropertyLabelRecord[this.Count];
			for (int i = 0; i < this.Count; i++) {
				content.Labels[i] = new ContactPropertyLabel(this[i]).Record;
			}
			return this.owner.Device.FileManager.SavePList(LabelListName, content);
		}

		public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind) {
			ContactPropertyLabelRecord record = new ContactPropertyLabelRecord();
			record.Id = id;
			record.LabelName = labelName;
			record.Name = dispName;
			record.LabelType = labelType;
			record.Kind = kind;
			ContactPropertyLabel label = new ContactPropertyLabel(record);
			this.Add(label);
			return label;
		}

		public IContactPropertyLabel Find(int id, PropertyLabelType type) {
			foreach (IContactPropertyLabel label in this) {
				if (label.Id == id && (label.LabelType & type) == type) {
					return label;
				}
			}
			return null;
		}

		public IContactPropertyLabel Find(string idName, PropertyLabelType type) {
			foreach (IContactPropertyLabel label in this) {
				if ((label.LabelType & type) == type && string.Compare(idName, label.LabelName, true) == 0) {
					return label;
				}
			}
			return null;
		}

		/// <summary>
		/// The labels of the given type, one for each display name.
		/// </summary>
		public IContactPropertyLabel[] GetLabels(PropertyLabelType type) {
			List<IContactPropertyLabel> labels = new List<IContactPropertyLabel>();
			List<string> names = new List<string>();
			foreach (IContactPropertyLabel label in this) {
				if ((label.LabelType & type) == type && !names.Contains(label.Name)) {
					names.Add(label.Name);
					labels.Add(label);
				}
			}
			return labels.ToArray();
		}
	}

	internal class ContactPropertyLabel : IContactPropertyLabel, IAssignable<IContactPropertyLabel> {
		private ContactPropertyLabelRecord record;

		public ContactPropertyLabel(ContactPropertyLabelRecord record) {
			this.record = record;
		}

		public ContactPropertyLabel(IContactPropertyLabel source)
			: this(new ContactPropertyLabelRecord()) {
			this.Assign(source);
		}

		internal ContactPropertyLabelRecord Record {
			get { return this.record; }
		}

		public int Id {
			get { return this.record.Id; }
		}

		public string LabelName {
			get { return this.record.LabelName; }
		}

		public string Name {
			get { return this.record.Name; }
		}

		public PropertyLabelType LabelType {
			get { return this.record.LabelType; }
		}

		public PropertyLabelKind Kind {
			get { return this.record.Kind; }
		}

		public void Assign(IContactPropertyLabel source) {
			this.record.Id = source.Id;
			this.record.LabelName = source.LabelName;
			this.record.Name = source.Name;
			this.record.LabelType = source.LabelType;
			this.record.Kind = source.Kind;
		}
	}
}
