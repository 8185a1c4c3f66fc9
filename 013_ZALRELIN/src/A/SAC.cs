/*
 * Locates the PIM database inside a backup for a given device version and opens it lazily through
 * ZKK. Version V10_3_1 reads from one folder and every other version from the other, the same two
 * folders that CalendarDB tries.
 */
using System;
using System.IO;

namespace A
{
    internal class SAC
    {
        private const string UserDatabaseFolder = @"S/settings/accounts/1000/sysdata/pim/db";

        private const string StartupDatabaseFolder = @"S/settings/accounts/1000/_startup_data/sysdata/pim/db";

        private const string DatabaseFileName = @"8-pim.db";

        private ZKK database;

        private VersionKind deviceType;

        private string databasePath;

        public SAC(VersionKind deviceType, string backupRoot)
        {
            this.deviceType = deviceType;
            string folder = string.Empty;
            if (deviceType == VersionKind.V10_3_1)
            {
                folder = LFC.I(4440);
            }
            else
            {
                folder = LFC.I(4344);
            }
            this.databasePath = Path.Combine(backupRoot, Path.Combine(folder, LFC.I(5129)));
            // Applies the same SOK.BB-dependent LFC.I substitution as CalendarDB, here to the full
            // path.
            if (!SOK.BB)
            {
                this.databasePath = this.databasePath.Replace(LFC.I(987), LFC.I(990));
            }
        }

        /// <summary>
        /// Created on first access and reused after that. The constructor only builds the path and
        /// does not open the database.
        /// </summary>
        private ZKK Database
        {
            get
            {
                if (this.database == null)
                {
                    this.database = new ZKK(this.databasePath);
                }
                return this.database;
            }
        }

        private class Queries
        {
            public static string First = LFC.I(5146);

            public static string Second = LFC.I(5584);
        }
    }
}
