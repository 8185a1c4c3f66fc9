/*
 * Maps a key made of a provider prefix followed by numbers to a query or format text. Resolve
 * splits the key at its first digit, parses two comma-separated numbers, and asks GetTemplate for
 * a built-in template for that provider and number pair. On a hit, the template is joined to the
 * provider through a format string that GetTemplate may replace. On a miss, it refreshes a lookup
 * database file and registers it through the settings until registration succeeds. It then tries
 * three lookup keys in turn and falls back to the bare provider prefix. The static
 * lookupRegistered flag is shared by every call.
 */
namespace A
{
    using GMK.Z;
    using System;
    using System.Data.SQLite;
    using System.IO;

    public static class QueryTemplates
    {
        /// <summary>
        /// Holds the last result of registering the lookup file, so registration is retried on each
        /// miss until it reports true, and after that only the file copy is refreshed.
        /// </summary>
        private static bool lookupRegistered;

        /// <summary>
        /// Same as the three-argument form, with the alternative text discarded.
        /// </summary>
        public static string Resolve(KGK settings, string key)
        {
            string alternative;
            return Resolve(settings, key, out alternative);
        }

        /// <summary>
        /// Returns the key unchanged when it is null or empty, or when no character before the last
        /// one is a digit. For example, "SQLite12" splits at index 6, but "SQLite7" is returned as
        /// is, because its only digit is in the final position.
        /// </summary>
        public static string Resolve(KGK settings, string key, out string alternative)
        {
            alternative = string.Empty;
            if (!string.IsNullOrEmpty(key))
            {
                // The first digit found decides the split, and both branches inside return, so the
                // loop never looks past that digit.
                for (int i = 0; i < (key.Length - 1); i++)
                {
                    char ch = key[i];
                    if (char.IsNumber(ch))
                    {
                        string provider = key.Substring(0, i);
                        string template = string.Empty;
                        string numbers = key.Substring(i);
                        // Only the first two comma-separated parts are read. With fewer than two
                        // parts, or with text that TryParse rejects, the numbers stay 0. For
                        // example, "SQLite12" gives the single part "12" and so group 0 and
                        // variant 0, which no SQLite case matches, so the lookup path runs.
                        string[] parts = numbers.Split(new char[] { ',' });
                        int majorVersion = 0;
                        int minorVersion = 0;
                        string strFormat = "{0}-{1}";
                        if (parts.Length >= 2)
                        {
                            int.TryParse(parts[0], out majorVersion);
                            int.TryParse(parts[1], out minorVersion);
                        }
                        // The format and alternative are passed by reference because several cases
                        // fill the alternative, and some Odbc groups replace the default "{0}-{1}"
                        // format.
                        template = GetTemplate(provider, majorVersion, minorVersion, ref strFormat, ref alternative);
                        if (!string.IsNullOrEmpty(template))
                        {
                            // Worked example: "SQLite3,2" gives provider "SQLite", group 3 and
                            // variant 2, so GetTemplate returns "SELECT {0} FROM {1}" and sets the
                            // alternative to "SELECT * FROM {0}". The result is "SQLite-SELECT {0}
                            // FROM {1}" and the alternative becomes "SQLite-SELECT * FROM {0}".
                            // The braces survive because the template is a format argument, not
                            // the format itself.
                            if (string.IsNullOrEmpty(alternative))
                            {
                                alternative = string.Format(strFormat, provider, template);
                            }
                            else
                            {
                                alternative = string.Format(strFormat, provider, alternative);
                            }
                            return string.Format(strFormat, provider, template);
                        }
                        string lookedUp = string.Empty;
                        try
                        {
                            // The same GMK.Z.Z.VB path is checked here and then opened as a TQK
                            // with mode (XQK)1.
                            string lookupPath = GMK.Z.Z.VB;
                            if (EnsureLookupDatabase(settings, lookupPath))
                            {
                                TQK lookup = TQK.I(GMK.Z.Z.VB, (XQK)1);
                                // Three keys are tried in order, each formatted from an XDF.I
                                // text: one from the provider and the whole key, one from the
                                // provider twice and the major number, and one from the provider
                                // twice. The first non-empty value is kept.
                                lookedUp = lookup.GB(string.Format(XDF.I(29517), provider, key), string.Empty);
                                if (string.IsNullOrEmpty(lookedUp))
                                {
                                    lookedUp = lookup.GB(string.Format(XDF.I(29532), provider, provider, majorVersion), string.Empty);
                                    if (string.IsNullOrEmpty(lookedUp))
                                    {
                                        lookedUp = lookup.GB(string.Format(XDF.I(29517), provider, provider), string.Empty);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Any failure while copying, registering or reading the lookup is
                            // logged through VPK.I and treated as no match, so Resolve itself does
                            // not throw here.
                            VPK.I(exception);
                        }
                        // Without a lookup hit, the bare provider is returned, for example
                        // "SQLite" for "SQLite12". The alternative is set to the same value
                        // whether or not the lookup found something.
                        if (string.IsNullOrEmpty(lookedUp))
                        {
                            lookedUp = provider;
                        }
                        alternative = lookedUp;
                        return lookedUp;
                    }
                }
            }
            // Reached only when no split point was found; the key is returned as is and the
            // alternative stays empty.
            return key;
        }

        /// <summary>
        /// Copies the file at GMK.Z.Z.UB over the path whenever the source exists and the target is
        /// missing or its last-write time differs in either direction. Registration uses the given
        /// settings, or a new ITK when settings is null. The return value reports only whether the
        /// file at the path exists, not whether registration succeeded.
        /// </summary>
        private static bool EnsureLookupDatabase(KGK settings, string path)
        {
            FileInfo info = new FileInfo(GMK.Z.Z.UB);
            FileInfo info2 = new FileInfo(path);
            if (info.Exists && (!info2.Exists || (info.LastWriteTime != info2.LastWriteTime)))
            {
                info.CopyTo(path, true);
            }
            if (!lookupRegistered)
            {
                lookupRegistered = (settings ?? new ITK()).UE(new OTK(path, GMK.Z.Z.WB, string.Empty, (QGK)1, JFF.I), 1.0);
            }
            return File.Exists(path);
        }

        /// <summary>
        /// Returns an empty string for an unknown provider or an unmatched group and variant, which
        /// sends Resolve to the lookup path. The format and alternative are changed only by the
        /// cases that assign them; otherwise their incoming values pass through.
        /// </summary>
        private static string GetTemplate(string provider, int group, int variant, ref string format, ref string alternative)
        {
            string str = string.Empty;
            if (provider != null)
            {
                if (provider == "SQLite")
                {
                    // For SQLite, the group picks the kind of text and the variant picks among
                    // forms; group 0 and groups above 9 fall through with an empty result.
                    switch (group)
                    {
                        case 1:
                            switch (variant)
                            {
                                case 1:
                                    str = "PRAGMA table_info({0})";
                                    break;

                                case 2:
                                    str = "PRAGMA foreign_key_list({0})";
                                    break;
                            }
                            break;

                        case 2:
                            str = "sqlite_master";
                            break;

                        case 3:
                            switch (variant)
                            {
                                case 2:
                                    str = "SELECT {0} FROM {1}";
                                    break;

                                case 3:
                                    str = "SELECT {0} FROM {1} WHERE {2}";
                                    break;

                                default:
                                    str = "SELECT * FROM {0}";
                                    break;
                            }
                            // Every group 3 variant sets this alternative, including the default
                            // variant, whose main text is the same.
                            alternative = "SELECT * FROM {0}";
                            break;

                        case 4:
                            str = "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = '{0}'";
                            break;

                        case 5:
                            switch (variant)
                            {
                                // Only variant 3 sets an alternative; variant 4 returns that same
                                // numeric text as the main result instead.
                                case 3:
                                    str = "{0} ~ {1} == 0";
                                    alternative = "-9876543210";
                                    break;

                                case 4:
                                    str = "-9876543210";
                                    break;

                                default:
                                    str = "{0} ~ {1} == 0";
                                    break;
                            }
                            break;

                        case 6:
                            // The condition holds for every variant except 1, so only variant 1
                            // gets the "!=" form together with a LIKE alternative.
                            if ((variant == 2) || (variant != 1))
                            {
                                str = "{0} LIKE '{1}'";
                                break;
                            }
                            str = "{0} != '{1}'";
                            alternative = "{0} LIKE '{1}'";
                            break;

                        case 7:
                            switch (variant)
                            {
                                case 1:
                                    str = "RANDOM() BETWEEN '{0}' AND '{1}'";
                                    break;

                                case 2:
                                    str = "RANDOM() > {0}";
                                    break;

                                default:
                                    str = "RANDOM() > {0}";
                                    break;
                            }
                            break;

                        case 8:
                            switch (variant)
                            {
                                case 1:
                                    str = "strftime('%Y-%m-%d %H:%M:%f','now')";
                                    break;

                                case 2:
                                    str = "DATE('now')";
                                    break;

                                // Variants 3 and 4 share a "~" comparison with a LIKE alternative,
                                // while the other variants give a current-timestamp or
                                // current-date expression.
                                case 3:
                                case 4:
                                    str = "{0} ~ {1}";
                                    alternative = "{0} LIKE '{1}'";
                                    break;

                                default:
                                    str = "strftime('%Y-%m-%d %H:%M:%f','now')";
                                    break;
                            }
                            break;

                        case 9:
                            switch (variant)
                            {
                                // Variants 1 and 3, and any unlisted variant, compare without
                                // regard to case through COLLATE NOCASE; variants 2 and 4 compare
                                // upper-cased values instead.
                                case 1:
                                case 3:
                                    str = "([{0}] = '{1}' COLLATE NOCASE)";
                                    break;

                                case 2:
                                case 4:
                                    str = "(UPPER([{0}]) = UPPER('{1}'))";
                                    break;

                                default:
                                    str = "([{0}] = '{1}' COLLATE NOCASE)";
                                    break;
                            }
                            break;
                    }
                }
                else if (provider == "System.Data.SQLite")
                {
                    // The variant is ignored and every group yields a non-empty text, so this
                    // provider never reaches the lookup. For example, group 3 gives "3Master" and
                    // group 0 gives "0Master", while group 7 gives a fixed SELECT.
                    str = string.Format("{0}Master", group);
                    if (group == 7)
                    {
                        str = "SELECT Random()";
                    }
                }
                else if (provider == "Odbc")
                {
                    switch (group)
                    {
                        // Group 1, and any group without a case, returns empty and sends Resolve
                        // to the lookup.
                        case 1:
                            str = string.Empty;
                            break;

                        case 2:
                            switch (variant)
                            {
                                // Variants 4 and 6, and any other unlisted variant of group 2,
                                // leave the result empty.
                                case 1:
                                    str = "SELECT * FROM {0} WHERE TABLE_NAME LIKE '{1}%'";
                                    alternative = "TABLE_NAME";
                                    break;

                                case 2:
                                    str = "SELECT COLUMN_NAME AS 'Name'FROM INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_NAME = '{0}')";
                                    alternative = "TABLE_NAME";
                                    break;

                                case 3:
                                    str = "SELECT COLUMN_NAME AS 'Name', (COLUMN_NAME = COLUMNPROPERTY(OBJECT_ID(TABLE_NAME), COLUMN_NAME, 'IsIdentity')) AS 'IsIdentity' FROM INFORMATION_SCHEMA.COLUMNS WHERE (TABLE_NAME = '{0}')";
                                    alternative = "TABLE_NAME";
                                    break;

                                case 5:
                                    str = "SELECT * FROM {0}.dbo.sysobjects WHERE (type = 'U')";
                                    break;
                            }
                            break;

                        // Variant 4 keeps the default format. Every other variant sets the format
                        // to "[{0}]", which uses only the provider, so Resolve returns "[Odbc]"
                        // and the CREATE TABLE text does not appear in the result.
                        case 3:
                            if (variant == 4)
                            {
                                str = "SELECT * FROM {0}";
                                break;
                            }
                            format = "[{0}]";
                            str = "CREATE TABLE {0}({1})";
                            break;

                        // Groups 4 and 5 set the format to the same "{0}-{1}" value that Resolve
                        // starts with, so their results are joined in the usual way.
                        case 4:
                            switch (variant)
                            {
                                case 4:
                                    format = "{0}-{1}";
                                    str = "SELECT @id = IDENT_CURRENT('{1}')";
                                    alternative = "SELECT @id = IDENT_CURRENT('{1}')";
                                    break;

                                case 8:
                                    format = "{0}-{1}";
                                    str = "select @id = SCOPE_IDENTITY()";
                                    alternative = "select @id = SCOPE_IDENTITY()";
                                    break;

                                default:
                                    format = "{0}-{1}";
                                    str = "SELECT * FROM {1}";
                                    break;
                            }
                            break;

                        case 5:
                            switch (variant)
                            {
                                case 1:
                                case 2:
                                    format = "{0}-{1}";
                                    str = "SELECT * FROM {2}.{1}";
                                    alternative = "SELECT * FROM {2}.{1}";
                                    break;

                                default:
                                    format = "{0}-{1}";
                                    str = "SELECT * FROM {1}.{0}";
                                    alternative = "SELECT * FROM {1}.{0}";
                                    break;
                            }
                            break;

                        // Only variants 3, 4, 7 and 8 give an identity assignment; all other
                        // variants of group 6 return empty.
                        case 6:
                            switch (variant)
                            {
                                case 3:
                                case 4:
                                case 7:
                                case 8:
                                    str = "@id = @@IDENTITY";
                                    break;
                            }
                            break;
                    }
                }
                else if (provider == "OleDb")
                {
                    // Groups 1 and 4, and any other unlisted group, return empty, and the variant
                    // is never consulted for this provider.
                    switch (group)
                    {
                        case 1:
                            str = string.Empty;
                            break;

                        case 2:
                            str = "SELECT Name as [TABLE_NAME] FROM MSysObjects WHERE ((Type = 1) AND (Flags = 0))";
                            break;

                        case 3:
                            str = "PRAGMA foreign_key_list({0})";
                            break;

                        case 5:
                            str = "SELECT [TABLE_NAME] FROM [INFORMATION_SCHEMA.TABLES]";
                            break;
                    }
                }
                else if (provider == XDF.I(29599))
                {
                    switch (group)
                    {
                        case 1:
                            switch (variant)
                            {
                                case 1:
                                    str = XDF.I(29995);
                                    break;

                                case 2:
                                    str = XDF.I(30004);
                                    break;
                            }
                            break;

                        case 2:
                            switch (variant)
                            {
                                case 3:
                                    str = XDF.I(30013);
                                    break;

                                case 4:
                                    str = XDF.I(30040);
                                    break;

                                case 6:
                                    str = XDF.I(30067);
                                    break;

                                case 7:
                                    str = XDF.I(30094);
                                    break;
                            }
                            break;
                    }
                }
            }
            return str;
        }
    }
}
