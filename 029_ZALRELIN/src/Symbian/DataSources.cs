/*
 * Builds a fixed table of data sources in the constructor and offers lookups by id and type. Each
 * entry pairs a numeric id with a name, a display name built by BJN.I from two string-table
 * entries, and one KZH type flag; entries added through the four-argument Add get mode 1. The same
 * name recurs under several types with different ids. The exact-match lookups OD and NHB need both
 * id and type to match, while YI selects by flag overlap.
 */
using System.Collections.Generic;
using A;

namespace Symbian
{
    internal class DataSources : List<IZH>, HZH
    {
        /// <summary>
        /// The table holds 34 entries with distinct ids: 19 of type 2, three each of types 32, 4,
        /// 256 and 128, one of type 64 and two of type 1024. Table order is the order YI returns.
        /// </summary>
        public DataSources()
        {
            Add(33, StringTable.Get(482), BJN.I(StringTable.Get(491), StringTable.Get(482)), (KZH)2);
            Add(34, StringTable.Get(289), BJN.I(StringTable.Get(272), StringTable.Get(289)), (KZH)2);
            Add(64, StringTable.Get(508), BJN.I(StringTable.Get(521), StringTable.Get(508)), (KZH)2);
            Add(35, StringTable.Get(542), BJN.I(StringTable.Get(551), StringTable.Get(542)), (KZH)2);
            Add(36, StringTable.Get(568), BJN.I(StringTable.Get(575), StringTable.Get(568)), (KZH)2);
            Add(32, StringTable.Get(590), BJN.I(StringTable.Get(601), StringTable.Get(590)), (KZH)2);
            Add(96, StringTable.Get(620), BJN.I(StringTable.Get(631), StringTable.Get(620)), (KZH)2);
            Add(37, StringTable.Get(650), BJN.I(StringTable.Get(659), StringTable.Get(650)), (KZH)2);
            Add(80, StringTable.Get(676), BJN.I(StringTable.Get(683), StringTable.Get(676)), (KZH)2);
            Add(112, StringTable.Get(698), BJN.I(StringTable.Get(707), StringTable.Get(698)), (KZH)2);
            Add(48, StringTable.Get(724), BJN.I(StringTable.Get(735), StringTable.Get(724)), (KZH)2);
            Add(65, StringTable.Get(754), BJN.I(StringTable.Get(777), StringTable.Get(754)), (KZH)2);
            Add(81, StringTable.Get(806), BJN.I(StringTable.Get(823), StringTable.Get(806)), (KZH)2);
            Add(97, StringTable.Get(846), BJN.I(StringTable.Get(867), StringTable.Get(846)), (KZH)2);
            Add(113, StringTable.Get(894), BJN.I(StringTable.Get(913), StringTable.Get(894)), (KZH)2);
            Add(66, StringTable.Get(938), BJN.I(StringTable.Get(961), StringTable.Get(938)), (KZH)2);
            Add(82, StringTable.Get(990), BJN.I(StringTable.Get(1007), StringTable.Get(990)), (KZH)2);
            Add(98, StringTable.Get(1030), BJN.I(StringTable.Get(1051), StringTable.Get(1030)), (KZH)2);
            Add(114, StringTable.Get(1078), BJN.I(StringTable.Get(1097), StringTable.Get(1078)), (KZH)2);

            // These groups reuse the names of ids 33, 34 and 32 under new ids and types, so an id
            // with the wrong type finds nothing in OD.
            Add(258, StringTable.Get(482), BJN.I(StringTable.Get(491), StringTable.Get(482)), (KZH)32);
            Add(257, StringTable.Get(289), BJN.I(StringTable.Get(272), StringTable.Get(289)), (KZH)32);
            Add(256, StringTable.Get(590), BJN.I(StringTable.Get(601), StringTable.Get(590)), (KZH)32);

            Add(260, StringTable.Get(482), BJN.I(StringTable.Get(491), StringTable.Get(482)), (KZH)4);
            Add(261, StringTable.Get(289), BJN.I(StringTable.Get(272), StringTable.Get(289)), (KZH)4);
            Add(259, StringTable.Get(590), BJN.I(StringTable.Get(601), StringTable.Get(590)), (KZH)4);

            Add(273, StringTable.Get(482), BJN.I(StringTable.Get(491), StringTable.Get(482)), (KZH)256);
            Add(274, StringTable.Get(289), BJN.I(StringTable.Get(272), StringTable.Get(289)), (KZH)256);
            Add(272, StringTable.Get(590), BJN.I(StringTable.Get(601), StringTable.Get(590)), (KZH)256);

            Add(288, StringTable.Get(1122), BJN.I(StringTable.Get(1129), StringTable.Get(1122)), (KZH)128);
            Add(289, StringTable.Get(1144), BJN.I(StringTable.Get(1151), StringTable.Get(1144)), (KZH)128);
            Add(304, StringTable.Get(1166), BJN.I(StringTable.Get(1175), StringTable.Get(1166)), (KZH)128);

            Add(1, StringTable.Get(289), BJN.I(StringTable.Get(272), StringTable.Get(289)), (KZH)64);

            Add(9, StringTable.Get(1192), BJN.I(StringTable.Get(1209), StringTable.Get(1192)), (KZH)1024);
            Add(19, StringTable.Get(1234), BJN.I(StringTable.Get(1257), StringTable.Get(1234)), (KZH)1024);
        }

        /// <summary>
        /// Creates, appends and returns the entry without checking for duplicates, so a repeated id
        /// and type adds a second entry that the lookups never reach, because they return the
        /// first.
        /// </summary>
        public DataSourceInfo Add(int id, string name, string displayName, KZH sourceTypes, JZH mode)
        {
            DataSourceInfo dataSource = new DataSourceInfo(id, name, displayName, sourceTypes, mode);
            base.Add(dataSource);
            return dataSource;
        }

        IZH HZH.I(int id, string name, string displayName, KZH sourceTypes, JZH mode)
        {
            return this.Add(id, name, displayName, sourceTypes, mode);
        }

        /// <summary>
        /// Defaults the mode to 1.
        /// </summary>
        public DataSourceInfo Add(int id, string name, string displayName, KZH sourceTypes)
        {
            return this.Add(id, name, displayName, sourceTypes, (JZH)1);
        }

        /// <summary>
        /// Both id and type must match exactly. A combined type such as 2|32 matches none of the
        /// constructor's entries, since each of them carries a single flag.
        /// </summary>
        public IZH OD(int id, KZH sourceTypes)
        {
            foreach (IZH dataSource in this)
            {
                if (dataSource.TB == id)
                {
                    if (dataSource.BJ == sourceTypes)
                    {
                        return dataSource;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Text that does not parse as an int gives null instead of throwing; "33" with type 2
        /// finds the first entry.
        /// </summary>
        public IZH OD(string id, KZH sourceTypes)
        {
            int iD;
            if (int.TryParse(id, out iD))
            {
                return OD(iD, sourceTypes);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Selects by overlap: passing 2|32 returns the 19 type-2 entries plus the 3 type-32 ones
        /// in table order, and passing 0 returns an empty array.
        /// </summary>
        public IZH[] YI(KZH sourceTypes)
        {
            List<IZH> targetDataSources = new List<IZH>();
            foreach (IZH dataSource in this)
            {
                if ((dataSource.BJ & sourceTypes) != (KZH)0)
                {
                    targetDataSources.Add(dataSource);
                }
            }

            return targetDataSources.ToArray();
        }

        /// <summary>
        /// Uses the same match as OD but returns the display name, or an empty string when nothing
        /// matches.
        /// </summary>
        public string NHB(int id, KZH sourceTypes)
        {
            foreach (IZH dataSource in this)
            {
                if (dataSource.TB == id)
                {
                    if (dataSource.BJ == sourceTypes)
                    {
                        return dataSource.BE;
                    }
                }
            }
            return string.Empty;
        }

        IZH HZH.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
