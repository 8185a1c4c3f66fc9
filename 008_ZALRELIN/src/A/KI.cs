/*
 * Holds the list of contact groups used to resolve group ids and names for each category (ALH).
 * The constructor fills it with fixed LI entries, all with source ZKH.DI. Lookups go by id with an
 * exact category match, or by name with bit-mask tests on category and source. The GZ overloads
 * that take a name either find a group or append a new one with id 0 and source ZKH.EI, so the
 * list grows at run time. QH lists the groups of one category, filtered by display name.
 */
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
    /// <summary>
    /// 联系人数据安卓系统数据组
    /// </summary>
    public class KI : List<YKH>, XKH
    {
        /// <summary>
        /// 创建内置联系人分组实体
        /// </summary>
        public KI()
        {
            // Each entry gets an id, a name and a display name built by AWM.I from two strings.
            // Ids repeat across categories, and within one category too: id 2 appears twice for
            // ALH.XH. That is why id lookups also take a category and return the first match.
            this.JB(1, UN.I(1892), AWM.I(UN.I(1901), UN.I(1892)), ALH.XH);
            this.JB(2, UN.I(1918), AWM.I(UN.I(1931), UN.I(1918)), ALH.XH);
            this.JB(2, UN.I(1952), AWM.I(UN.I(1931), UN.I(1952)), ALH.XH);
            this.JB(3, UN.I(1961), AWM.I(UN.I(1970), UN.I(1961)), ALH.XH);
            this.JB(4, UN.I(1987), AWM.I(UN.I(2004), UN.I(1987)), ALH.XH);
            this.JB(5, UN.I(2027), AWM.I(UN.I(2044), UN.I(2027)), ALH.XH);
            this.JB(6, UN.I(2067), AWM.I(UN.I(2078), UN.I(2067)), ALH.XH);
            this.JB(7, UN.I(2097), AWM.I(UN.I(2108), UN.I(2097)), ALH.XH);
            this.JB(8, UN.I(2127), AWM.I(UN.I(2144), UN.I(2127)), ALH.XH);
            this.JB(9, UN.I(2169), AWM.I(UN.I(2176), UN.I(2169)), ALH.XH);
            this.JB(10, UN.I(2191), AWM.I(UN.I(2216), UN.I(2191)), ALH.XH);
            this.JB(11, UN.I(2247), AWM.I(UN.I(2256), UN.I(2247)), ALH.XH);
            this.JB(12, UN.I(2273), AWM.I(UN.I(2282), UN.I(2273)), ALH.XH);
            this.JB(13, UN.I(2299), AWM.I(UN.I(2318), UN.I(2299)), ALH.XH);
            this.JB(14, UN.I(2343), AWM.I(UN.I(2354), UN.I(2343)), ALH.XH);
            this.JB(15, UN.I(2373), AWM.I(UN.I(2384), UN.I(2373)), ALH.XH);
            this.JB(16, UN.I(2403), AWM.I(UN.I(2418), UN.I(2403)), ALH.XH);
            this.JB(17, UN.I(2439), AWM.I(UN.I(2462), UN.I(2439)), ALH.XH);
            this.JB(18, UN.I(2491), AWM.I(UN.I(2512), UN.I(2491)), ALH.XH);
            this.JB(19, UN.I(2539), AWM.I(UN.I(2558), UN.I(2539)), ALH.XH);
            this.JB(20, UN.I(2585), AWM.I(UN.I(2592), UN.I(2585)), ALH.XH);
            this.JB(1, UN.I(1892), AWM.I(UN.I(1901), UN.I(1892)), ALH.UH);
            this.JB(2, UN.I(1961), AWM.I(UN.I(1970), UN.I(1961)), ALH.UH);
            this.JB(3, UN.I(2097), AWM.I(UN.I(2108), UN.I(2097)), ALH.UH);
            this.JB(4, UN.I(1918), AWM.I(UN.I(1931), UN.I(1918)), ALH.UH);
            this.JB(0, UN.I(2607), AWM.I(UN.I(2614), UN.I(2607)), ALH.fm);
            this.JB(1, UN.I(2629), AWM.I(UN.I(2636), UN.I(2629)), ALH.fm);
            this.JB(2, UN.I(2651), AWM.I(UN.I(2662), UN.I(2651)), ALH.fm);
            this.JB(3, UN.I(2681), AWM.I(UN.I(2692), UN.I(2681)), ALH.fm);
            this.JB(4, UN.I(2711), AWM.I(UN.I(2716), UN.I(2711)), ALH.fm);
            this.JB(5, UN.I(2729), AWM.I(UN.I(2752), UN.I(2729)), ALH.fm);
            this.JB(6, UN.I(2781), AWM.I(UN.I(2788), UN.I(2781)), ALH.fm);
            this.JB(7, UN.I(2803), AWM.I(UN.I(2816), UN.I(2803)), ALH.fm);
            this.JB(8, UN.I(2837), AWM.I(UN.I(2858), UN.I(2837)), ALH.fm);
            this.JB(1, UN.I(2887), AWM.I(UN.I(2910), UN.I(2887)), ALH.fcb);
            this.JB(3, UN.I(2941), AWM.I(UN.I(2958), UN.I(2941)), ALH.fcb);
            this.JB(2, UN.I(2097), AWM.I(UN.I(2108), UN.I(2097)), ALH.fcb);
            this.JB(1, UN.I(1892), AWM.I(UN.I(1901), UN.I(1892)), ALH.HF);
            this.JB(2, UN.I(1961), AWM.I(UN.I(1970), UN.I(1961)), ALH.HF);
            this.JB(3, UN.I(2097), AWM.I(UN.I(2108), UN.I(2097)), ALH.HF);
            this.JB(1, UN.I(1961), AWM.I(UN.I(1970), UN.I(1961)), ALH.IF);
            this.JB(2, UN.I(2097), AWM.I(UN.I(2108), UN.I(2097)), ALH.IF);
            this.JB(1, UN.I(1892), AWM.I(UN.I(1901), UN.I(1892)), ALH.JF);
            this.JB(2, UN.I(1961), AWM.I(UN.I(1970), UN.I(1961)), ALH.JF);
            this.JB(3, UN.I(2097), AWM.I(UN.I(2108), UN.I(2097)), ALH.JF);
        }
        /// <summary>
        /// Appends with no duplicate check, so the same id or name can be present more than once.
        /// </summary>
        internal LI JB(int id, string name, string displayName, ALH category, ZKH source)
        {
            LI group = new LI(id, name, displayName, category, source);
            base.Add(group);
            return group;
        }
        YKH XKH.JB(int id, string name, string displayName, ALH category, ZKH source)
        {
            return this.JB(id, name, displayName, category, source);
        }
        /// <summary>
        /// Built-in entries use ZKH.DI as their source; the groups created at run time by the GZ
        /// overloads use ZKH.EI.
        /// </summary>
        internal LI JB(int id, string name, string displayName, ALH category)
        {
            return this.JB(id, name, displayName, category, ZKH.DI);
        }

        /// <summary>
        /// 通过编号索引
        /// </summary>
        public YKH UD(int id, ALH category)
        {
            // The category must be equal, not just share bits, and the first match in insertion
            // order wins. For example, UD(2, ALH.XH) returns the entry added second in the
            // constructor, not the one added after it. Returns null when nothing matches.
            foreach (YKH group in this)
            {
                if (group.WC == id)
                {
                    if (group.TH == category)
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A numeric key such as "3" goes to the id lookup; any other key becomes a name lookup
        /// among groups with source ZKH.FI.
        /// </summary>
        public YKH UD(string key, ALH category)
        {
            int id;
            if (int.TryParse(key, out id))
            {
                return this.UD(id, category);
            }
            return this.UD(key, category, ZKH.FI);
        }
        /// <summary>
        /// 通过名称索引
        /// </summary>
        public YKH UD(string name, ALH category, ZKH source)
        {
            // Category and source are tested as bit masks, so any shared bit matches. The name is
            // compared case-insensitively against SH (the name), not against the display name.
            foreach (YKH group in this)
            {
                if ((group.TH & category) != ALH.I)
                {
                    if (((group.NH & source) != ZKH.I) && (0 == string.Compare(name, group.SH, true)))
                    {
                        return group;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 通过群组
        /// </summary>
        public YKH GZ(ULH membership, ALH category)
        {
            // An empty or numeric membership name returns null; a parsed id is not used. A name
            // found among ZKH.FI groups is rewritten to that group's id as a string, so later
            // calls with the same membership see a number and return null. A name not found
            // creates a group with id 0, since the failed parse leaves id at 0, using the name as
            // both name and display name.
            int id = 0;
            string name = membership.GE;
            if (!string.IsNullOrEmpty(name))
            {
                if (!int.TryParse(name, out id))
                {
                    YKH found = this.UD(name, category, ZKH.FI);
                    if (null != found)
                    {
                        membership.GE = found.WC.ToString();
                    }
                    else
                    {
                        found = this.JB(id, name, name, category, ZKH.EI);
                    }
                    return found;
                }
            }
            return null;
        }
        /// <summary>
        /// The search and any new group use ALH.All and ZKH.EI whatever category is passed; as
        /// above, empty or numeric names return null.
        /// </summary>
        public YKH GZ(string name, ALH category)
        {
            int id = 0;
            if (!string.IsNullOrEmpty(name))
            {
                if (!int.TryParse(name, out id))
                {
                    YKH found = this.UD(name, ALH.All, ZKH.EI);
                    if (null == found)
                    {
                        found = this.JB(id, name, name, ALH.All, ZKH.EI);
                    }
                    return found;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the display name (GE) of the first group with this exact id and category, or an
        /// empty string when there is none.
        /// </summary>
        public string GZ(int id, ALH category)
        {
            foreach (YKH group in this)
            {
                if (group.WC == id)
                {
                    if (group.TH == category)
                    {
                        return group.GE;
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Same as GZ(int, ALH) after parsing the key; a non-numeric key gives an empty string.
        /// </summary>
        public string sb(string key, ALH category)
        {
            int id;
            if (int.TryParse(key, out id))
            {
                foreach (YKH group in this)
                {
                    if (group.WC == id)
                    {
                        if (group.TH == category)
                        {
                            return group.GE;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// A group qualifies only when its category has every bit of the requested one.
        /// </summary>
        public YKH[] QH(ALH category)
        {
            List<YKH> groups = new List<YKH>();
            string lastName = string.Empty;
            foreach (YKH group in this)
            {
                if ((group.TH & category) == category)
                {
                    // A group is kept only when CR.I accepts its display name against the last
                    // name kept, which starts as an empty string.
                    if (CR.I(group.GE, lastName))
                    {
                        lastName = group.GE;
                        groups.Add(group);
                    }
                }
            }
            return groups.ToArray();
        }
        /// <summary>
        /// Forwards to List&lt;T&gt;'s indexer, so an index out of range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        YKH XKH.this[int index]
        {
            get
            {
                return this[index];
            }
        }
    }
}
