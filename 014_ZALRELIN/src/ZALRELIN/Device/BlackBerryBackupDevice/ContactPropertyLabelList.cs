/*
 * Holds the labels that contact properties use, each with a numeric id, an internal label name, a
 * display name, type flags and kind flags. Loading and saving do nothing, so the labels come only
 * from Add. The lookups match either by id and exact type, or by internal name with the type and
 * kind flags tested bitwise. GetLabels returns the labels for a type, dropping repeated display
 * names that sit next to each other.
 */
using System.Collections.Generic;

using ZALRELIN.Device.BlackBerryBackupDevice.Properties;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	internal class ContactPropertyLabelList : ReadWriteSyncList<IContactPropertyLabel>, IContactPropertyLabelList {
		private ContactManager owner;
		private const string LabelListName = "Labels.list";
	
		public ContactPropertyLabelList(ContactManager owner) {
			this.owner = owner;
		}

		protected override bool OnLoad(AsyncTask task, object userState) {
			
			return true;

		}

		protected override bool OnSave(AsyncTask task, object userState) {

			return true;

		}

		public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind) {
			ContactPropertyLabel label = new ContactPropertyLabel(id, labelName, dispName, type, kind);
			base.Add(label);
			return label;
		}

		/// <summary>
		/// Requires exact equality of both id and type, unlike the bitwise flag test in the name
		/// overload.
		/// </summary>
		public IContactPropertyLabel Find(int id, PropertyLabelType type) {
			foreach (IContactPropertyLabel label in this) {
				if (label.Id == id && label.LabelType == type)
					return label;
			}
			return null;
		}

		/// <summary>
		/// A numeric string such as "3" goes only to the id lookup, so it never matches a label
		/// whose name is "3". Any other string is matched by name with kind Any.
		/// </summary>
		public IContactPropertyLabel Find(string idName, PropertyLabelType type) {
			int id;
			if (int.TryParse(idName, out id)) {
				return Find(id, type);
			}

			return Find(idName, type, PropertyLabelKind.Any);
		}

		public IContactPropertyLabel Find(string name, PropertyLabelType type, PropertyLabelKind kind) {
			foreach (IContactPropertyLabel label in this) {
				// The label matches when its type shares at least one bit with type and its kind
				// shares at least one bit with kind. The name is then compared ignoring case
				// against LabelName, not the display Name.
				if ((label.LabelType & type) != 0 && (label.Kind & kind) != 0) {
					if (string.Compare(name, label.LabelName, true) == 0)
						return label;
				}
			}
			return null;
		}

		public IContactPropertyLabel[] GetLabels(PropertyLabelType type) {
			List<IContactPropertyLabel> labels = new List<IContactPropertyLabel>();
			string lastName = string.Empty;

			foreach (IContactPropertyLabel label in this) {
				// The label must carry every bit of type, which is stricter than Find. Duplicates
				// are dropped only against the last kept display name: the names Home, Home, Work,
				// Home yield Home, Work, Home. A first label with an empty display name is skipped
				// because lastName starts empty.
				if ((label.LabelType & type) == type) {
					if (label.Name != lastName) {
						lastName = label.Name;
						labels.Add(label);
					}
				}
			}
			return labels.ToArray();
		}

		IContactPropertyLabel IContactPropertyLabelList.this[int index] {
			get { return base[index]; }
		}		

	}


	/// <summary>
	/// Immutable after construction. Name and ToString return the display name, and LabelName
	/// returns the internal name used by the name lookup.
	/// </summary>
	internal class ContactPropertyLabel : IContactPropertyLabel {
		private int				id;
		private string			labelName;
		private string			dispName;
		private PropertyLabelType 	labelType;
		private PropertyLabelKind	kind;

		public ContactPropertyLabel(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind) {
			this.id = id;
			this.labelName = labelName;
			this.dispName = dispName;
			this.labelType = labelType;
			this.kind = kind;
		}

		public int Id {
			get { return this.id; }
		}

		public string Name {
			get { return this.dispName; }
		}

		public string LabelName {
			get { return this.labelName; }
		}

		public PropertyLabelType LabelType {
			get { return this.labelType; }
		}

		public PropertyLabelKind Kind {
			get { return this.kind; }
		}

		public override string ToString() {
			return dispName;
		}
	}

}
