/*
 * Translates between LabelKind values and localized label strings through dictionaries that static
 * constructors fill once. StringLabelConvert maps phone-style labels in both directions and social
 * labels in one direction. It also holds a second set whose reverse map is built from its forward
 * map. ABLabelConvert does the same for relationship labels, merging a main and an extra set into
 * one reverse map. Every reverse map needs distinct strings, because Dictionary.Add throws on a
 * duplicate key and the class would then fail to initialize. A miss returns Unknown, null or the
 * Assistant entry, depending on the method.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Device.iTunesBackup
{
    static class StringLabelConvert
    {
        /// <summary>
        /// Reverse of g_labelstring but filled by hand with the same ten pairs, so the two maps
        /// must be edited together.
        /// </summary>
        private static Dictionary<string, LabelKind> g_labels = new Dictionary<string, LabelKind>();
        private static Dictionary<LabelKind, string> g_labelstring = new Dictionary<LabelKind, string>();
        /// <summary>
        /// Eight kinds share one text and only Work and Pager differ; no reverse map is built from
        /// this one, so the repeated value is allowed.
        /// </summary>
        private static Dictionary<LabelKind, string> g_sociallabelstring = new Dictionary<LabelKind, string>();
        private static Dictionary<string, LabelKind> g_relatednames = new Dictionary<string, LabelKind>();
        private static Dictionary<LabelKind, string> g_relatedBytelabel = new Dictionary<LabelKind, string>();
        
        static StringLabelConvert()
        {
            g_labels.Add(Localization.L.Base.Misc19693, LabelKind.Mobile);
            g_labels.Add(Localization.L.Base.IPhone, LabelKind.IPhone);
            g_labels.Add(Localization.L.Base.Misc11966, LabelKind.Main);
            g_labels.Add(Localization.L.Base.Misc19727, LabelKind.HomeFax);
            g_labels.Add(Localization.L.Default.Acols22992, LabelKind.WorkFax);
            g_labels.Add(Localization.L.Default.Acols11908, LabelKind.Home);
            g_labels.Add(Localization.L.Base.Misc10957, LabelKind.Work);
            g_labels.Add(Localization.L.Default.Acols17793, LabelKind.Pager);
            g_labels.Add(Localization.L.Base.Misc11013, LabelKind.Other);
            g_labels.Add(Localization.L.Base.Misc13415, LabelKind.HomePage);

            g_labelstring.Add(LabelKind.Mobile, Localization.L.Base.Misc19693);
            g_labelstring.Add(LabelKind.IPhone, Localization.L.Base.IPhone);
            g_labelstring.Add(LabelKind.Main, Localization.L.Base.Misc11966);
            g_labelstring.Add(LabelKind.HomeFax, Localization.L.Base.Misc19727);
            g_labelstring.Add(LabelKind.WorkFax, Localization.L.Default.Acols22992);
            g_labelstring.Add(LabelKind.Home, Localization.L.Default.Acols11908);
            g_labelstring.Add(LabelKind.Work, Localization.L.Base.Misc10957);
            g_labelstring.Add(LabelKind.Pager, Localization.L.Default.Acols17793);
            g_labelstring.Add(LabelKind.Other, Localization.L.Base.Misc11013);
            g_labelstring.Add(LabelKind.HomePage, Localization.L.Base.Misc13415);

            g_sociallabelstring.Add(LabelKind.Mobile, Localization.L.Base.Misc13362);
            g_sociallabelstring.Add(LabelKind.IPhone, Localization.L.Base.Misc13362);
            g_sociallabelstring.Add(LabelKind.Main, Localization.L.Base.Misc13362);
            g_sociallabelstring.Add(LabelKind.HomeFax, Localization.L.Base.Misc13362);
            g_sociallabelstring.Add(LabelKind.WorkFax, Localization.L.Base.Misc13362);
            g_sociallabelstring.Add(LabelKind.Home, Localization.L.Base.Misc13362);
            g_sociallabelstring.Add(LabelKind.Other, Localization.L.Base.Misc13362);
            g_sociallabelstring.Add(LabelKind.HomePage, Localization.L.Base.Misc13362);
            g_sociallabelstring.Add(LabelKind.Work, Localization.L.Default.Base2596);
            g_sociallabelstring.Add(LabelKind.Pager, Localization.L.Default.Base2464);

            g_relatedBytelabel.Add(LabelKind.Assistant, Localization.L.Base.Misc11952);
            g_relatedBytelabel.Add(LabelKind.Brother, Localization.L.Base.Misc17065);
            g_relatedBytelabel.Add(LabelKind.Child, Localization.L.Base.Misc21137);
            g_relatedBytelabel.Add(LabelKind.Mobile, Localization.L.Default.Base2276);
            g_relatedBytelabel.Add(LabelKind.IPhone, Localization.L.Base.Misc13362);
            g_relatedBytelabel.Add(LabelKind.Main, Localization.L.Default.Base2347);
            g_relatedBytelabel.Add(LabelKind.HomeFax, Localization.L.Default.Base2408);
            g_relatedBytelabel.Add(LabelKind.Work, Localization.L.Default.Base2596);
            g_relatedBytelabel.Add(LabelKind.HomePage, Localization.L.Default.Base2430);
            g_relatedBytelabel.Add(LabelKind.Pager, Localization.L.Default.Base2464);
            g_relatedBytelabel.Add(LabelKind.WorkFax, Localization.L.Default.Base9142);
            g_relatedBytelabel.Add(LabelKind.Home, Localization.L.Base.Misc3089);
            g_relatedBytelabel.Add(LabelKind.Other, Localization.L.Default.Base9163);
            g_relatedBytelabel.Add(LabelKind.Blog, Localization.L.Default.Base2258);

            // Builds the reverse map from g_relatedBytelabel, so a new entry there becomes
            // resolvable by LabelKindByText automatically, provided its text is not already used.
            foreach (KeyValuePair<LabelKind, string> item in g_relatedBytelabel)
            {
                g_relatednames.Add(item.Value, item.Key);
            }

        }

        /// <summary>
        /// 格式定义需要对照,
        /// </summary>
        public static LabelKind String2LabelKind(string label)
        {
            LabelKind kind;
            // Matching uses the dictionary's default comparer, so it is exact and case-sensitive;
            // a null label makes TryGetValue throw ArgumentNullException.
            if (g_labels.TryGetValue(label, out kind))
            {
                return kind;
            }
            return LabelKind.Unknown;
        }

        public static string LabelKindString(LabelKind kind)
        {
            string d;
            if (g_labelstring.TryGetValue(kind, out d))
            {
                return d;
            }
            // Kinds outside the ten phone labels, such as Blog or Assistant, give null rather than
            // a fallback text.
            return null;
        }

        public static string LabelKindSocialString(LabelKind kind)
        {
            string d;
            if (g_sociallabelstring.TryGetValue(kind, out d))
            {
                return d;
            }
            return null;
        }

        public static LabelKind LabelKindByText(string text)
        {
            LabelKind k;
            if (g_relatednames.TryGetValue(text, out k))
            {
                return k;
            }
            // A miss gives Unknown here, unlike LabelKindText, which substitutes the Assistant
            // text.
            return LabelKind.Unknown;
        }

        public static string LabelKindText(LabelKind kind)
        {
            string str;
            if (g_relatedBytelabel.TryGetValue(kind, out str))
            {
                return str;
            }
            // Any kind missing from the map, such as Father, gets the Assistant text, so
            // LabelKindByText(LabelKindText(LabelKind.Father)) returns Assistant, not Father.
            return g_relatedBytelabel[LabelKind.Assistant];
        }
    }

    static class ABLabelConvert
    {
        private static Dictionary<LabelKind, string> g_labelstring = new Dictionary<LabelKind, string>();
        private static Dictionary<LabelKind, string> g_extralabelstring = new Dictionary<LabelKind, string>();
        private static Dictionary<string, LabelKind> g_labelnames = new Dictionary<string, LabelKind>();
        private static Dictionary<LabelKind, string> g_relatedstring = new Dictionary<LabelKind, string>();
        private static Dictionary<string, LabelKind> g_relatednames = new Dictionary<string, LabelKind>();

        static ABLabelConvert()
        {
            g_labelstring.Add(LabelKind.Assistant, Localization.L.Base.Misc11952);
            g_labelstring.Add(LabelKind.Brother, Localization.L.Base.Misc17065);
            g_labelstring.Add(LabelKind.Child, Localization.L.Base.Misc21137);
            g_labelstring.Add(LabelKind.Father, Localization.L.Default.Acols24432);
            g_labelstring.Add(LabelKind.Friend, Localization.L.Default.Acols16729);
            g_labelstring.Add(LabelKind.Manager, Localization.L.Default.Base9202);
            g_labelstring.Add(LabelKind.Mother, Localization.L.Default.Acols22254);
            g_labelstring.Add(LabelKind.Sister, Localization.L.Base.Misc17007);
            g_labelstring.Add(LabelKind.Partner, Localization.L.Base.Misc22841);
            g_labelstring.Add(LabelKind.Spouse, Localization.L.Base.Misc22880);

            g_extralabelstring.Add(LabelKind.Husband, Localization.L.Default.Base1988);
            g_extralabelstring.Add(LabelKind.Parent, Localization.L.Base.Misc10013);
            g_extralabelstring.Add(LabelKind.Wife, Localization.L.Base.Misc26479);
            g_extralabelstring.Add(LabelKind.OtherRelated, Localization.L.Default.Base2022);

            // g_labelnames merges the main and extra sets, so LabelKindByName resolves all
            // fourteen relationship kinds; a text shared between the two sets would make Add
            // throw.
            foreach (KeyValuePair<LabelKind, string> item in g_labelstring)
            {
                g_labelnames.Add(item.Value, item.Key);
            }
            foreach (KeyValuePair<LabelKind, string> item in g_extralabelstring)
            {
                g_labelnames.Add(item.Value, item.Key);
            }

            // A second naming of the same fourteen kinds, with its own reverse map used only by
            // String2LabelKind; Husband and OtherRelated reuse the same texts as in the extra set.
            g_relatedstring.Add(LabelKind.Assistant, Localization.L.Default.Base1932);
            g_relatedstring.Add(LabelKind.Brother, Localization.L.Default.Base1692);
            g_relatedstring.Add(LabelKind.Child, Localization.L.Default.Base1752);
            g_relatedstring.Add(LabelKind.Father, Localization.L.Default.Base1718);
            g_relatedstring.Add(LabelKind.Friend, Localization.L.Default.Base1962);
            g_relatedstring.Add(LabelKind.Husband, Localization.L.Default.Base1988);
            g_relatedstring.Add(LabelKind.Manager, Localization.L.Default.Acols11584);
            g_relatedstring.Add(LabelKind.Mother, Localization.L.Default.Acols12233);
            g_relatedstring.Add(LabelKind.Parent, Localization.L.Base.Misc16026);
            g_relatedstring.Add(LabelKind.Sister, Localization.L.Default.Base1902);
            g_relatedstring.Add(LabelKind.Partner, Localization.L.Default.Acols13025);
            g_relatedstring.Add(LabelKind.Spouse, Localization.L.Default.Acols22895);
            g_relatedstring.Add(LabelKind.Wife, Localization.L.Base.Misc26322);
            g_relatedstring.Add(LabelKind.OtherRelated, Localization.L.Default.Base2022);

            foreach (KeyValuePair<LabelKind,string> item in g_relatedstring)
            {
                g_relatednames.Add(item.Value, item.Key);
            }
        }

        public static LabelKind LabelKindByName(string text)
        {
            LabelKind k;
            if (g_labelnames.TryGetValue(text, out k))
            {
                return k;
            }
            // Returns Unknown on a miss, whereas String2LabelKind below falls back to Assistant.
            return LabelKind.Unknown;
        }

        public static LabelKind String2LabelKind(string text)
        {
            LabelKind k;
            if (g_relatednames.TryGetValue(text, out k))
            {
                return k;
            }
            // An unrecognized text maps to Assistant, so callers cannot tell a real Assistant
            // label from a miss.
            return LabelKind.Assistant;
        }

        public static string LabelKindString(LabelKind kind)
        {
            string str;
            if (g_labelstring.TryGetValue(kind, out str))
            {
                return str;
            }
            // The extra set is tried only after the main set; a kind in neither, such as Mobile,
            // gets the Assistant text.
            if (g_extralabelstring.TryGetValue(kind, out str))
            {
                return str;
            }
            return g_labelstring[LabelKind.Assistant];
        }

        public static bool IsLabelKind(LabelKind kind)
        {
            // Only the main ten count, so Husband, Parent, Wife and OtherRelated return false here
            // even though LabelKindString and LabelKindByName handle them.
            return g_labelstring.ContainsKey(kind);
        }
    }
}
