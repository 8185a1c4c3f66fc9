/*
 * Builds the fixed table of contact property labels for phone, e-mail, IM, event, address,
 * relation and website entries and answers lookups on it by id, by internal name or by type. The
 * constructor adds every built-in label as a System label with an internal name and a display name
 * taken from g.GetText, and nothing is loaded later. Lookups scan in insertion order and return
 * the first match. This matters because ids repeat across types and, for phone labels, within a
 * type. ContactPropertyLabel holds one entry, with the display name as Name and the internal name
 * as LabelName.
 */
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device.Backup;
using g=WUL.Localization.ML;

namespace ZALRELIN.Device.WinPhone
{
    class ContactPropertyLabelList
        : ReadSyncList<IContactPropertyLabel>,
          IContactPropertyLabelList
    {
        private const string LabelListName = "Labels.list";
        private ContactManager owner;

        public ContactPropertyLabelList(ContactManager owner)
        {
            this.owner = owner;

            //Phone
            Add(1, "Home", g.GetText("INF_Home", "Home"), PropertyLabelType.Phone);
            // An id identifies a label only together with its type: id 1 is Home for phones but
            // Anniversary for events.
            Add(2, "Mobile", g.GetText("INF_Mobile", "Mobile"), PropertyLabelType.Phone);
            // Cell repeats Mobile's id and text key, so Find(2, Phone) always returns Mobile.
            // Find("cell", Phone, System) still reaches this entry by its internal name.
            Add(2, "Cell", g.GetText("INF_Mobile", "Cell"), PropertyLabelType.Phone);
            Add(3, "Work", g.GetText("INF_Work", "Work"), PropertyLabelType.Phone);
            Add(4, "Work Fax", g.GetText("INF_WorkFax", "Work Fax"), PropertyLabelType.Phone);
            Add(5, "Home Fax", g.GetText("INF_HomeFax", "Home Fax"), PropertyLabelType.Phone);
            Add(6, "Pager", g.GetText("INF_Pager", "Pager"), PropertyLabelType.Phone);
            Add(7, "Other", g.GetText("INF_Other", "Other"), PropertyLabelType.Phone);
            Add(8, "Callback", g.GetText("INF_CallBack", "Callback"), PropertyLabelType.Phone);
            Add(9, "Car", g.GetText("INF_Car", "Car"), PropertyLabelType.Phone);
            Add(10, "Company Main", g.GetText("INF_CompanyMain", "Company Main"), PropertyLabelType.Phone);
            Add(11, "Isdn", g.GetText("INF_Isdn", "Isdn"), PropertyLabelType.Phone);
            Add(12, "Main", g.GetText("INF_Main", "Main"), PropertyLabelType.Phone);
            Add(13, "Other Fax", g.GetText("INF_OtherFax", "Other Fax"), PropertyLabelType.Phone);
            Add(14, "Radio", g.GetText("INF_Radio", "Radio"), PropertyLabelType.Phone);
            Add(15, "Telex", g.GetText("INF_Telex", "Telex"), PropertyLabelType.Phone);
            Add(16, "TTY TDD", g.GetText("INF_TTYTDD", "TTY TDD"), PropertyLabelType.Phone);
            Add(17, "Work Mobile", g.GetText("INF_WorkMobile", "Work Mobile"), PropertyLabelType.Phone);
            Add(18, "Work Pager", g.GetText("INF_WorkPager", "Work Pager"), PropertyLabelType.Phone);
            Add(19, "Assistant", g.GetText("INF_Assistant", "Assistant"), PropertyLabelType.Phone);
            Add(20, "MMS", g.GetText("INF_MMS", "MMS"), PropertyLabelType.Phone);
            // These two reuse the Work and Mobile text keys under their own ids, so several phone
            // ids can show the same display text.
            Add(21, "business", g.GetText("INF_Work", "Work"), PropertyLabelType.Phone);
            Add(22, "personal", g.GetText("INF_Mobile", "Mobile"), PropertyLabelType.Phone);

            //Email
            Add(1, "Home", g.GetText("INF_Home", "Home"), PropertyLabelType.Email);
            Add(2, "Work", g.GetText("INF_Work", "Work"), PropertyLabelType.Email);
            Add(3, "Other", g.GetText("INF_Other", "Other"), PropertyLabelType.Email);
            Add(4, "Mobile", g.GetText("INF_Mobile", "Mobile"), PropertyLabelType.Email);
            Add(5, "preferred", g.GetText("INF_Other", "Other"), PropertyLabelType.Email);
            Add(6, "account", g.GetText("INF_Other", "Other"), PropertyLabelType.Email);
            Add(7, "business", g.GetText("INF_Work", "Work"), PropertyLabelType.Email);

            //IM
            Add(0, "AIM", g.GetText("INF_AIM", "AIM"), PropertyLabelType.IM);
            // IM ids start at 0 with AIM above, while the other types start at 1.
            Add(1, "MSN", g.GetText("INF_MSN", "MSN"), PropertyLabelType.IM);
            Add(2, "Yahoo", g.GetText("INF_Yahoo", "Yahoo"), PropertyLabelType.IM);
            Add(3, "Skype", g.GetText("INF_Skype", "Skype"), PropertyLabelType.IM);
            Add(4, "QQ", g.GetText("INF_QQ", "QQ"), PropertyLabelType.IM);
            Add(5, "Google Talk", g.GetText("INF_GoogleTalk", "Google Talk"), PropertyLabelType.IM);
            Add(6, "ICQ", g.GetText("INF_ICQ", "ICQ"), PropertyLabelType.IM);
            Add(7, "Jabber", g.GetText("INF_Jabber", "Jabber"), PropertyLabelType.IM);
            Add(8, "Netmeeting", g.GetText("INF_Netmeeting", "Netmeeting"), PropertyLabelType.IM);

            //Event
            Add(1, "Anniversary", g.GetText("INF_Anniversary", "Anniversary"), PropertyLabelType.Event);
            // Events are added as 1, 3, 2, and GetLabels returns them in that insertion order
            // rather than by id.
            Add(3, "Birthday", g.GetText("INF_Birthday", "Birthday"), PropertyLabelType.Event);
            Add(2, "Other", g.GetText("INF_Other", "Other"), PropertyLabelType.Event);

            //Address
            Add(1, "Home", g.GetText("INF_Home", "Home"), PropertyLabelType.Address);
            Add(2, "Work", g.GetText("INF_Work", "Work"), PropertyLabelType.Address);
            Add(3, "Other", g.GetText("INF_Other", "Other"), PropertyLabelType.Address);

            //Relation
            Add(1, "Work", g.GetText("INF_Work", "Work"), PropertyLabelType.Relation);
            Add(2, "Other", g.GetText("INF_Other", "Other"), PropertyLabelType.Relation);

            //Website
            Add(1, "Home", g.GetText("INF_Home", "Home"), PropertyLabelType.Web);
            Add(2, "Work", g.GetText("INF_Work", "Work"), PropertyLabelType.Web);
            Add(3, "Other", g.GetText("INF_Other", "Other"), PropertyLabelType.Web);
        }

        /// <summary>
        /// Reads nothing; the list holds only what the constructor and later Add calls put in.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType type, PropertyLabelKind kind)
        {
            ContactPropertyLabel label = new ContactPropertyLabel(id, labelName, dispName, type, kind);

            Add(label);

            return label;
        }

        /// <summary>
        /// Shorthand that marks the label as System; the public overload lets callers choose the
        /// kind.
        /// </summary>
        internal IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType)
        {
            return Add(id, labelName, dispName, labelType, PropertyLabelKind.System);
        }

        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            foreach (var label in this)
            {
                // Both id and type must be equal exactly, so a label whose type combines several
                // flags is not found through a single flag here.
                if (label.Id == id && label.LabelType == type)
                {
                    return label;
                }
            }
            return null;
        }

        public IContactPropertyLabel Find(string idName, PropertyLabelType type)
        {
            int id;
            // Numeric text is taken as an id, so "4" with Phone gives Work Fax. Any other text is
            // matched against the internal names of System or Custom labels, so "work fax" finds
            // the same label.
            if (int.TryParse(idName, out id))
            {
                return Find(id, type);
            }
            else
            {
                return Find(idName, type, PropertyLabelKind.System | PropertyLabelKind.Custom);
            }
        }

        public IContactPropertyLabel Find(string name, PropertyLabelType type, PropertyLabelKind kind)
        {
            foreach (var label in this)
            {
                // Type and kind only need to share one flag with the arguments. The name is
                // compared case-insensitively with LabelName, not with the display name.
                if ((label.LabelType & type) != 0 &&
                    (label.Kind & kind) != 0 &&
                    string.Compare(name, label.LabelName, true) == 0)
                {
                    return label;
                }
            }
            return null;
        }

        /// <summary>
        /// 返回指定的标签列表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            List<IContactPropertyLabel> labels = new List<IContactPropertyLabel>();
            string lastName = string.Empty;
            foreach (var label in this)
            {
                // The label must carry every flag in type, a stricter test than the overlap check
                // in Find.
                if ((label.LabelType & type) == type)
                {
                    // Only a repeat of the display name kept just before is skipped: Work, Work
                    // becomes one entry, but Work, Mobile, Work keeps all three.
                    if (label.Name != lastName)
                    {
                        lastName = label.Name;
                        labels.Add(label);
                    }
                }
            }
            return labels.ToArray();
        }

        #region IContactPropertyLabelList 成员

        IContactPropertyLabel IContactPropertyLabelList.this[int index]
        {
          get { return this[index]; }
        }

        #endregion
    }

    /// <summary>
    /// Fixed once built; Name and ToString give the display text, and LabelName keeps the internal
    /// name used by the name lookups.
    /// </summary>
    class ContactPropertyLabel : IContactPropertyLabel
    {
        private int id;
        private string labelName;
        private string dispName;
        private PropertyLabelType labelType;
        private PropertyLabelKind kind;
        public ContactPropertyLabel(int id, string labelName, string dispName, PropertyLabelType labelType,
            PropertyLabelKind kind)
        {
            this.id = id;
            this.labelName = labelName;
            this.dispName = dispName;
            this.labelType = labelType;
            this.kind = kind;
        }
        #region IContactPropertyLabel 成员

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

        public override string ToString()
        {
            return dispName;
        }
    }
}
