/*
 * Keeps the catalogue of contact field labels and converts between label enum values and their
 * text forms. Static tables, built once in the static constructor, map PropertyLabelId values to
 * and from two different spellings: GetLabelType uses one and DBGetLabelType the other, and each
 * falls back to Other. Each instance starts with a fixed set of labels grouped by field type.
 * Find, CheckAdd, GetLabelName and GetLabels search that list linearly, and CheckAdd appends a new
 * system label when a non-numeric name is not found, so the list grows as unknown labels arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ContactLabelType = ZALRELIN.Device.iTunesBackup.Common.PropertyLabelId;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class ContactPropertyLabelList : List<IContactPropertyLabel>, IContactPropertyLabelList
    {
        #region Fields

        /// <summary>
        /// The strings in each forward map must be distinct, because the reverse maps are filled
        /// with Dictionary.Add, which throws ArgumentException on a duplicate key and would abort
        /// the static constructor.
        /// </summary>
        private static Dictionary<ContactLabelType, String> s_labelType2String = new Dictionary<ContactLabelType, String>();
        private static Dictionary<String, ContactLabelType> s_string2LabelType = new Dictionary<String, ContactLabelType>();
        private static Dictionary<ContactLabelType, String> db_labelType2String = new Dictionary<ContactLabelType, String>();
        private static Dictionary<String, ContactLabelType> db_string2LabelType = new Dictionary<String, ContactLabelType>();

        #endregion

        #region Constructors

        static ContactPropertyLabelList()
        {
            s_labelType2String.Add(ContactLabelType.Other, "other");
            s_labelType2String.Add(ContactLabelType.Home, "home");
            s_labelType2String.Add(ContactLabelType.Work, "work");
            s_labelType2String.Add(ContactLabelType.Mobile, "mobile");
            s_labelType2String.Add(ContactLabelType.Main, "main");
            // Spellings here differ from the second table, for example "home fax" here versus
            // "HomeFAX" there, so the two sets of lookups are not interchangeable.
            s_labelType2String.Add(ContactLabelType.Homefax, "home fax");
            s_labelType2String.Add(ContactLabelType.Workfax, "work fax");
            s_labelType2String.Add(ContactLabelType.Otherfax, "_$!<OtherFAX>!$_");
            s_labelType2String.Add(ContactLabelType.Pager, "pager");
            s_labelType2String.Add(ContactLabelType.HomePage, "home page");
            s_labelType2String.Add(ContactLabelType.Anniversary, "anniversary");
            s_labelType2String.Add(ContactLabelType.AIM, "aim");
            s_labelType2String.Add(ContactLabelType.MSN, "msn");
            s_labelType2String.Add(ContactLabelType.Yahoo, "yahoo");
            s_labelType2String.Add(ContactLabelType.ICQ, "icq");
            s_labelType2String.Add(ContactLabelType.Jabber, "jabber");
            s_labelType2String.Add(ContactLabelType.iPhone, "iPhone");
            s_labelType2String.Add(ContactLabelType.AssistantPhone, "_$!<AssistantPhone>!$_");

            // The reverse map is built from the forward map so both stay in step; this loop must
            // run after all of the Add calls above.
            foreach (KeyValuePair<ContactLabelType, String> item in s_labelType2String)
            {
                s_string2LabelType.Add(item.Value, item.Key);
            }

            // This second table covers a different set of values: it has Radio but no iPhone or
            // instant-messaging entries, so DBGetLabelType("Radio") gives Radio while
            // GetLabelType(Radio) falls back to "other".
            db_labelType2String.Add(ContactLabelType.Other, "Other");
            db_labelType2String.Add(ContactLabelType.Home, "Home");
            db_labelType2String.Add(ContactLabelType.Work, "Work");
            db_labelType2String.Add(ContactLabelType.Mobile, "Mobile");
            db_labelType2String.Add(ContactLabelType.Main, "Main");
            db_labelType2String.Add(ContactLabelType.Homefax, "HomeFAX");
            db_labelType2String.Add(ContactLabelType.Workfax, "WorkFAX");
            db_labelType2String.Add(ContactLabelType.Otherfax, "OtherFAX");
            db_labelType2String.Add(ContactLabelType.Pager, "Pager");
            db_labelType2String.Add(ContactLabelType.HomePage, "HomePage");
            db_labelType2String.Add(ContactLabelType.Anniversary, "Anniversary");
            db_labelType2String.Add(ContactLabelType.AssistantPhone, "AssistantPhone");
            db_labelType2String.Add(ContactLabelType.Radio, "Radio");

            foreach (KeyValuePair<ContactLabelType, String> item in db_labelType2String)
            {
                db_string2LabelType.Add(item.Value, item.Key);
            }
        }
        #endregion

        /// <summary>
        /// Ids repeat across field types (1 is Home for phone, address, email, ringtone and IM), so
        /// an id identifies a label only together with its PropertyLabelType. Display names come
        /// from the localization lookup, with the English text passed as the second argument.
        /// Entries without an explicit kind are User labels.
        /// </summary>
        public ContactPropertyLabelList()
        {
            #region PhoneNo
            Add(1, "Home", DORLAVIO.Localization.ML.GetText("INF_Home","Home"), PropertyLabelType.PhoneNumber);
            Add(3, "Mobile", DORLAVIO.Localization.ML.GetText("INF_Mobile","Mobile"), PropertyLabelType.PhoneNumber);
            Add(2, "Work", DORLAVIO.Localization.ML.GetText("INF_Work","Work"), PropertyLabelType.PhoneNumber);
            Add(6, "Work Fax", DORLAVIO.Localization.ML.GetText("INF_WorkFax","Work Fax"), PropertyLabelType.PhoneNumber);
            Add(5, "Home Fax", DORLAVIO.Localization.ML.GetText("INF_HomeFax","Home Fax"), PropertyLabelType.PhoneNumber);
            Add(7, "Other Fax", DORLAVIO.Localization.ML.GetText("INF_OtherFax","Other Fax"), PropertyLabelType.PhoneNumber);
            Add(8, "Pager", DORLAVIO.Localization.ML.GetText("INF_Pager","Pager"), PropertyLabelType.PhoneNumber);
            Add(0, "Other", DORLAVIO.Localization.ML.GetText("INF_Other","Other"), PropertyLabelType.PhoneNumber);
            Add(4, "Main", DORLAVIO.Localization.ML.GetText("INF_Main","Main"), PropertyLabelType.PhoneNumber);
            // iPhone, Radio and AssistantPhone are registered as System labels, unlike the User
            // phone labels above.
            Add(12, "iPhone", DORLAVIO.Localization.ML.GetText("INF_iPhone","iPhone"), PropertyLabelType.PhoneNumber, PropertyLabelKind.System);
            Add(14, "Radio", DORLAVIO.Localization.ML.GetText("INF_Radio","Radio"), PropertyLabelType.PhoneNumber, PropertyLabelKind.System);
            Add(13, "AssistantPhone", DORLAVIO.Localization.ML.GetText("INF_AssistantPhone","AssistantPhone"), PropertyLabelType.PhoneNumber, PropertyLabelKind.System);
            #endregion

            #region Address
            Add(1, "Home", DORLAVIO.Localization.ML.GetText("INF_Home", "Home"), PropertyLabelType.Address);
            Add(2, "Work", DORLAVIO.Localization.ML.GetText("INF_Work", "Work"), PropertyLabelType.Address);
            Add(0, "Other", DORLAVIO.Localization.ML.GetText("INF_Other","Other"), PropertyLabelType.Address);
            Add(13, "AssistantPhone", DORLAVIO.Localization.ML.GetText("INF_AssistantPhone","AssistantPhone"), PropertyLabelType.Address, PropertyLabelKind.System);
            #endregion

            #region Email
            Add(1, "Home", DORLAVIO.Localization.ML.GetText("INF_Home","Home"), PropertyLabelType.Email);
            Add(2, "Work", DORLAVIO.Localization.ML.GetText("INF_Work","Work"), PropertyLabelType.Email);
            Add(9, "Home Page", DORLAVIO.Localization.ML.GetText("INF_HomePage","Home Page"), PropertyLabelType.Email);
            Add(0, "Other", DORLAVIO.Localization.ML.GetText("INF_Other","Other"), PropertyLabelType.Email);
            Add(13, "AssistantPhone", DORLAVIO.Localization.ML.GetText("INF_AssistantPhone","AssistantPhone"), PropertyLabelType.Email, PropertyLabelKind.System);
            #endregion

            #region Birthday
            Add(10, "Anniversary", DORLAVIO.Localization.ML.GetText("INF_Anniversary","Anniversary"), PropertyLabelType.Da);
            Add(11, "Birthday", DORLAVIO.Localization.ML.GetText("INF_Birthday","Birthday"), PropertyLabelType.Da);
            Add(0, "Other", DORLAVIO.Localization.ML.GetText("INF_Other","Other"), PropertyLabelType.Da);
            Add(13, "AssistantPhone", DORLAVIO.Localization.ML.GetText("INF_AssistantPhone","AssistantPhone"), PropertyLabelType.Da, PropertyLabelKind.System);
            #endregion

            #region Ringtone
            Add(1, "Home", DORLAVIO.Localization.ML.GetText("INF_Home","Home"), PropertyLabelType.Ringtone);
            Add(2, "Work", DORLAVIO.Localization.ML.GetText("INF_Work","Work"), PropertyLabelType.Ringtone);
            Add(0, "Other", DORLAVIO.Localization.ML.GetText("INF_Other","Other"), PropertyLabelType.Ringtone);
            Add(13, "AssistantPhone", DORLAVIO.Localization.ML.GetText("INF_AssistantPhone","AssistantPhone"), PropertyLabelType.Ringtone, PropertyLabelKind.System);
            #endregion

            #region IM
            // Instant-messaging labels are filed under PropertyLabelType.Other.
            Add(1, "Home", DORLAVIO.Localization.ML.GetText("INF_Home","Home"), PropertyLabelType.Other);
            Add(2, "Work", DORLAVIO.Localization.ML.GetText("INF_Work","Work"), PropertyLabelType.Other);
            Add(0, "Other", DORLAVIO.Localization.ML.GetText("INF_Other","Other"), PropertyLabelType.Other);
            Add(13, "AssistantPhone", DORLAVIO.Localization.ML.GetText("INF_AssistantPhone","AssistantPhone"), PropertyLabelType.Other);
            Add(25, "IM", DORLAVIO.Localization.ML.GetText("INF_IM","IM"), PropertyLabelType.Other);
            Add(15, "AIM", DORLAVIO.Localization.ML.GetText("INF_AIM","AIM"), PropertyLabelType.Other);
            Add(16, "MSN", DORLAVIO.Localization.ML.GetText("INF_MSN","MSN Messenger"), PropertyLabelType.Other);
            Add(17, "Yahoo", DORLAVIO.Localization.ML.GetText("INF_Yahoo","Yahoo Messenger"), PropertyLabelType.Other);
            Add(18, "ICQ", DORLAVIO.Localization.ML.GetText("INF_ICQ","ICQ"), PropertyLabelType.Other);
            Add(19, "Jabber", DORLAVIO.Localization.ML.GetText("INF_Jabber","Jabber"), PropertyLabelType.Other);
            Add(20, "QQ", DORLAVIO.Localization.ML.GetText("INF_QQ","QQ"), PropertyLabelType.Other);
            Add(22, "Google Talk", DORLAVIO.Localization.ML.GetText("INF_GoogleTalk","Google Talk"), PropertyLabelType.Other);
            Add(23, "Facebook Messenger", DORLAVIO.Localization.ML.GetText("INF_Facebook","Facebook Messenger"), PropertyLabelType.Other);
            Add(21, "Skype", DORLAVIO.Localization.ML.GetText("INF_Skype","Skype"), PropertyLabelType.Other);
            Add(24, "Gadu-Gadu", DORLAVIO.Localization.ML.GetText("INF_Gadu","Gadu-Gadu"), PropertyLabelType.Other);
            #endregion

            #region Title
            Add(2, "Work", DORLAVIO.Localization.ML.GetText("INF_Work","Work"), PropertyLabelType.Title);
            #endregion
        }

        /// <summary>
        /// Case-sensitive lookup in the first table: "home" maps to Home, but "Home" is not found
        /// and yields Other. A null argument makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static ContactLabelType GetLabelType(String type)
        {
            ContactLabelType value;
            if (s_string2LabelType.TryGetValue(type, out value))
            {
                return value;
            }
            return ContactLabelType.Other;
        }

        /// <summary>
        /// Same as GetLabelType(String) but against the second table, where "Home" maps to Home and
        /// "home" falls back to Other.
        /// </summary>
        public static ContactLabelType DBGetLabelType(String type)
        {
            ContactLabelType value;
            if (db_string2LabelType.TryGetValue(type, out value))
            {
                return value;
            }
            return ContactLabelType.Other;
        }

        /// <summary>
        /// Reverse direction; a value without an entry, such as Radio, returns the text stored for
        /// Other instead of throwing.
        /// </summary>
        public static String GetLabelType(ContactLabelType type)
        {
            String value;
            if (s_labelType2String.TryGetValue(type, out value))
            {
                return value;
            }
            return s_labelType2String[ContactLabelType.Other];
        }

        /// <summary>
        /// Appends without checking for an existing label with the same id, name or type; CheckAdd
        /// is the path that searches with Find before adding.
        /// </summary>
        public ContactPropertyLabel Add(int id, String labelName, String dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            ContactPropertyLabel label = new ContactPropertyLabel(id, labelName, dispName, labelType, kind);

            this.Add(label);
            return label;
        }
        #region IContactPropertyLabelList
        IContactPropertyLabel IContactPropertyLabelList.Add(int id, String labelName, String dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            return this.Add(id, labelName, dispName, labelType, kind);
        }

        /// <summary>
        /// Registers a User label; the constructor uses this overload for every entry that has no
        /// explicit kind.
        /// </summary>
        public ContactPropertyLabel Add(int id, String labelName, String dispName, PropertyLabelType labelType)
        {
            return Add(id, labelName, dispName, labelType, PropertyLabelKind.User);
        }

        /// <summary>
        /// Returns the first label, in insertion order, whose type and kind each share at least one
        /// flag with the arguments and whose LabelName equals name, ignoring case and all spaces.
        /// Example: "work fax", "WorkFax" and "Work Fax" all match the "Work Fax" label when the
        /// flags overlap. Returns null when nothing matches.
        /// </summary>
        public IContactPropertyLabel Find(String name, PropertyLabelType type, PropertyLabelKind kind)
        {
            //搜索时去掉“label名里面的空格”这个特性如下(和iphone保持一致)：
            //1.添加 中文+空格（字母+空格+数字）+（字母+空格+数组+空格+中文）
            //2.同步后查询
            //（1）  创建面板上pc显示 中文+空格，iphone显示中文
            //（2）  创建面板上pc显示 英文+空格+数字，iphone显示英文数字
            //（3）  创建面板上pc显示 英文+空格+数字+空格+中文，iphone显示英文数字中文
            name = !String.IsNullOrEmpty(name) ? name.Replace(" ", String.Empty) : name;
            foreach (IContactPropertyLabel itr in this)
            {
                String labelName = !String.IsNullOrEmpty(itr.LabelName) ? itr.LabelName.Replace(" ", String.Empty) : itr.LabelName;
                // Uses flag tests rather than equality, so a combined type or kind value matches
                // any label that shares one of its bits.
                if ((itr.LabelType & type) != PropertyLabelType.None
                    && (itr.Kind & kind) != PropertyLabelKind.None
                    && String.Compare(name, labelName, true) == 0)
                {
                    return itr;
                }
            }
            return null;
        }

        public IContactPropertyLabel CheckAdd(String idName)
        {
            return CheckAdd(idName, PropertyLabelType.All);
        }

        /// <summary>
        /// Null, empty and numeric strings return null. Only a non-numeric name is searched among
        /// System labels and, if it is absent, appended as a new System label of type All with id 0
        /// and the name as both label and display text. Example: CheckAdd("Gym") adds the label on
        /// the first call, and later calls with "gym" find that same object through Find.
        /// </summary>
        public IContactPropertyLabel CheckAdd(String idName, PropertyLabelType labelType)
        {
            int id = 0;//ID always is zero, because devicelabes don't like our label
            if (!String.IsNullOrEmpty(idName))
            {
                // TryParse leaves id at 0 when it fails, and that is the id the new label
                // receives.
                if (!int.TryParse(idName, out id))
                {
                    IContactPropertyLabel label = Find(idName, PropertyLabelType.All, PropertyLabelKind.System); // custom labels are matched ignoring case
                    if (label == null)
                    {
                        label = Add(id, idName, idName, PropertyLabelType.All, PropertyLabelKind.System);
                    }
                    return label;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the name from record.labelName and skips the numeric check, so a name such as "12"
        /// is also added as a System label. An empty or null labelName returns null, and a null
        /// record throws NullReferenceException.
        /// </summary>
        public IContactPropertyLabel CheckAdd(ZALRELIN.Device.iTunesBackupDevice.Common.ContactAckRecordBase record, PropertyLabelType labelType)
        {
            int id = 0;//ID always is zero, because devicelabes don't like our label
            if (!String.IsNullOrEmpty(record.labelName))
            {
                IContactPropertyLabel label = Find(record.labelName, PropertyLabelType.All, PropertyLabelKind.System); // custom labels are matched ignoring case
                if (label == null)
                {
                    label = Add(id, record.labelName, record.labelName, PropertyLabelType.All, PropertyLabelKind.System);
                }
                return label;
            }
            return null;
        }

        /// <summary>
        /// Matches on exact LabelType equality, unlike the name search, so labels added by CheckAdd
        /// with type All are found here only when type is All.
        /// </summary>
        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            foreach (IContactPropertyLabel itr in this)
            {
                if (itr.Id == id && itr.LabelType == type)
                {
                    return itr;
                }
            }
            return null;
        }

        /// <summary>
        /// Numeric text goes to the id lookup with the given type; any other text, including null,
        /// searches System labels by name across all types, and the type argument is not used in
        /// that case.
        /// </summary>
        public IContactPropertyLabel Find(String idName, PropertyLabelType type)
        {
            int id;
            if (int.TryParse(idName, out id))
            {
                return Find(id, type);
            }
            else
            {
                return Find(idName, PropertyLabelType.All, PropertyLabelKind.System);
            }
        }

        /// <summary>
        /// Returns the display text, not LabelName, and String.Empty rather than null when no label
        /// has that id and exactly that type. Example: GetLabelName(6, PhoneNumber) gives the text
        /// for "Work Fax".
        /// </summary>
        public String GetLabelName(int id, PropertyLabelType type)
        {
            foreach (IContactPropertyLabel itr in this)
            {
                if (itr.Id == id && itr.LabelType == type)
                {
                    return itr.Name;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Collects, in list order, every label whose type shares a flag with the requested type.
        /// </summary>
        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            List<IContactPropertyLabel> list = new List<IContactPropertyLabel>();

            foreach (IContactPropertyLabel itr in this)
            {
                if ((itr.LabelType & type) != PropertyLabelType.None)
                {
                    list.Add(itr);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Explicit interface indexer that delegates to the List indexer; an index outside
        /// 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        IContactPropertyLabel IContactPropertyLabelList.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        #endregion
    }
}
