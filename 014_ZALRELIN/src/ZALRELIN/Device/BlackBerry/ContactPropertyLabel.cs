/*
 * Keeps an in-memory catalog of property labels, each with a numeric id, an internal label name, a
 * display name, a type and a kind. Lookups work by id with an exact type, by name with type and
 * kind treated as bit masks, or by a string that is tried as an id first. GetLabels lists a type's
 * labels for display and drops a label whose display name repeats the one kept just before it.
 * Loading and saving report success without touching storage.
 */
using System.Collections.Generic;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry
{
	internal class ContactPropertyLabelList : ReadWriteSyncList<IContactPropertyLabel>, IContactPropertyLabelList
	{
        private const string LabelListName = "Labels.list";
        private ContactManager owner;

        public ContactPropertyLabelList(ContactManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind)
        {
            ContactPropertyLabel p = new ContactPropertyLabel(id, labelName, dispName, type, kind);
            this.Add(p);
            return p;
        }

        /// <summary>
        /// Requires the label's type to equal type exactly, whereas the name lookup accepts any
        /// shared bit.
        /// </summary>
        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            foreach (IContactPropertyLabel it in this)
            {
                if (it.Id == id && it.LabelType == type)
                {
                    return it;
                }
            }
            return null;
        }

        /// <summary>
        /// For example, "12" is looked up as id 12 with an exact type match, while "Home" is
        /// matched by label name across both the System and User kinds.
        /// </summary>
        public IContactPropertyLabel Find(string idName, PropertyLabelType type)
        {
            int id;
            if (int.TryParse(idName, out id))
                return Find(id, type);
            else
                return Find(idName, type, PropertyLabelKind.System | PropertyLabelKind.User);
        }

        public IContactPropertyLabel Find(string name, PropertyLabelType type, PropertyLabelKind kind)
        {
            foreach (IContactPropertyLabel it in this)
            {
                // A label matches when it shares at least one type bit and at least one kind bit
                // with the arguments and its label name equals name, ignoring case.
                if ((it.LabelType & type) != 0 && (it.Kind & kind) != 0 &&
                    string.Compare(name, it.LabelName, true) == 0)
                {
                    return it;
                }
            }
            return null;
        }

        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            List<IContactPropertyLabel> labels = new List<IContactPropertyLabel>();
            string last = string.Empty;
            foreach (IContactPropertyLabel label in this)
            {
                // The label must carry every bit of type, and only consecutive duplicates are
                // dropped: display names A, A, B, A yield A, B, A.
                if ((label.LabelType & type) == type && label.Name != last)
                {
                    last = label.Name;
                    labels.Add(label);
                }
            }
            return labels.ToArray();
        }

        #region IContactPropertyLabelList
        IContactPropertyLabel IContactPropertyLabelList.this[int index]
        {
            get { return this[index]; }
        }
        #endregion
    }

    /// <summary>
    /// Fixed at construction. Name and ToString return the display name, while LabelName returns
    /// the internal name that the name lookups compare against.
    /// </summary>
    internal class ContactPropertyLabel : IContactPropertyLabel
    {
        private int id;
        private string labelName;
        private string dispName;
        private PropertyLabelType labelType;
        private PropertyLabelKind kind;


        public ContactPropertyLabel(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            this.id = id;
            this.labelName = labelName;
            this.dispName = dispName;
            this.labelType = labelType;
            this.kind = kind;
        }

        #region IContactPropertyLabel
        public override string ToString()
        {
            return dispName;
        }

        public int Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return dispName; }
        }

        public string LabelName
        {
            get { return labelName; }
        }

        public PropertyLabelType LabelType
        {
            get { return labelType; }
        }

        public PropertyLabelKind Kind
        {
            get { return kind; }
        }
        #endregion
    }
}
