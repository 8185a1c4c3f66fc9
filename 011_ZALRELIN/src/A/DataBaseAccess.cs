/*
 * Resolves USB devices to model, connection and bootloader details by querying two SQLite
 * databases through ZKK: a local USBDevices file of saved resolutions, and a profile database
 * opened through ProfileDatabase. Lookups try the saved resolution first, then the profile rows,
 * and fall back to defaults built from the device itself. A background worker compares the profile
 * database version with a remote one, downloads a newer copy and moves it into place.
 * InstallProfileDatabase runs before every profile connection, and syncRoot serializes queries
 * against those file copies. Unknown devices and completed profiles are also sent to web endpoints
 * as form-encoded POSTs on the thread pool.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Fenletec.Test_Control;

    public partial class DataBaseAccess
    {
        /// <summary>
        /// Every ZKK opened in this class passes these flags, so each database object opens its own
        /// connection instead of sharing a pooled one.
        /// </summary>
        private const SQLiteConnectionFlags ConnectionFlags = SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoConnectionPool;

        /// <summary>
        /// Becomes true when the worker finds the profile database current, gets no remote version,
        /// or downloads a newer copy. Once it is true, CheckForProfileUpdate queues no further
        /// checks.
        /// </summary>
        static bool profilesUpToDate = false;
        /// <summary>
        /// Set before the worker is queued and cleared as the worker's last step, so at most one
        /// check is pending at a time from CheckForProfileUpdate's point of view.
        /// </summary>
        static bool updateCheckRunning = false;
        /// <summary>
        /// Tells InstallProfileDatabase that the USBDevicesNewCopy path holds a download still
        /// waiting to be copied over the profile file. It stays true until that copy succeeds, so a
        /// failed copy is retried on the next ProfileDatabase access.
        /// </summary>
        static bool newCopyDownloaded = false;
        /// <summary>
        /// Holds the TB value of the last device queued for reporting. Only the most recent value
        /// is kept, so the sequence A, B, A reports A twice, but A, A reports it once.
        /// </summary>
        static string lastReportedDevice;
        /// <summary>
        /// The three callbacks are created on first use and reused for every later queue call.
        /// </summary>
        static WaitCallback reportCallback;
        static WaitCallback uploadCallback;
        static WaitCallback updateCallback;
        /// <summary>
        /// Serializes database queries against the copying and replacing of the profile file in
        /// InstallProfileDatabase. Monitor locks are reentrant, so methods that lock here and then
        /// open ProfileDatabase, whose install step locks again, do not block themselves.
        /// </summary>
        static Object syncRoot = new Object();

        /// <summary>
        /// Chooses the lookup by device.KU. Android and Streaming use the descriptor-based lookup,
        /// and Unknown and IoT use the profile-based lookup. Every other value falls through to the
        /// integer overload, which uses the WB and XB values read from device.KBB; those values are
        /// only used on that path.
        /// </summary>
        public static TNB GetModelDetails(LVD device, CWD capabilities, XNB options)
        {
            int vendorId = device.KBB.WB;
            int productId = device.KBB.XB;
            switch (device.KU)
            {
                case TUD.Android:
                case TUD.Streaming:
                    return DataBaseAccess.GetModelDetailsFromDescriptor(device, capabilities, options);
                case TUD.Unknown:
                case TUD.IoT:
                    return DataBaseAccess.GetModelDetailsFromProfile(device, capabilities, options);
            }
            return DataBaseAccess.GetModelDetails(vendorId, productId, capabilities, options);
        }

        /// <summary>
        /// Returns null when the table has no Flag column or when no row qualifies. Otherwise it
        /// returns the qualifying row with the smallest QNK.PC(flag) value. Because the comparison
        /// is a strict less-than, the first such row in DefaultView order wins a tie.
        /// </summary>
        private static TNB SelectBestModel(DataTable models, ZKK database, int productId, int vendorId, CWD capabilities)
        {
            if (models.Columns.Contains(@"Flag"))
            {
                int bestScore = Int32.MaxValue;
                DataRowView bestRow = null;
                int count = models.Rows.Count;
                for (int index = 0; index < count; index++)
                {
                    DataRowView row = models.DefaultView[index];
                    // VendorID is read as hex text. A failed parse leaves 0, which is treated like
                    // 0xffff as a wildcard. For example, "" gives 0 and matches, "FFFF" matches,
                    // and "1A2B" matches only when vendorId is 0x1A2B.
                    string vendorText = row[@"VendorID"].ToString().Trim();
                    int rowVendorId = 0;
                    Int32.TryParse(vendorText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rowVendorId);
                    if (rowVendorId == 0xffff || rowVendorId == 0 || rowVendorId == vendorId)
                    {
                        int flag = (int)row[@"Flag"];
                        // A zero flag is widened to 0xf, so that row satisfies any capability
                        // requirement.
                        if (flag == 0)
                        {
                            flag = 0xf;
                        }
                        // The required bits are the low four bits not set in capabilities. For
                        // capabilities 0b0101, required is 0b1010; a row flag of 0b1110 passes
                        // because 0b1010 & 0b1110 equals 0b1010, while a flag of 0b0010 fails.
                        int required = (~(int)capabilities) & 0xf;
                        if ((required & flag) == required)
                        {
                            int score = QNK.PC(flag);
                            if (score < bestScore)
                            {
                                bestScore = score;
                                bestRow = row;
                            }
                        }
                    }
                }
                if (bestRow != null)
                {
                    return DataBaseAccess.BuildModel(bestRow, database, productId, 0);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a TNB from one model row plus that model's command rows, read from
        /// ModelCommandMap in the same database. The direct (int) casts on column values throw
        /// InvalidCastException unless the column holds a boxed int.
        /// </summary>
        private static TNB BuildModel(DataRowView model, ZKK database, int productId, int vendorId)
        {
            int modelCode = (int)model[@"ModelCode"];
            string aliasOf = model[@"AliasOfID"].ToString();
            // ConnectionMethod is parsed from its text form as an invariant integer before the
            // cast to WNB. Non-numeric text throws FormatException.
            WNB connectionMethod = (WNB)int.Parse(model[@"ConnectionMethod"].ToString(), CultureInfo.InvariantCulture);
            List<VNB> commands = new List<VNB>();
            string query = String.Format(NumberFormatInfo.InvariantInfo, "SELECT * FROM ModelCommandMap WHERE ModelCode = {0}", modelCode);
            using (DataTable commandTable = database.ExecuteQuery(query))
            {
                int commandCount = commandTable.Rows.Count;
                for (int index = 0; index < commandTable.Rows.Count; index++)
                {
                    DataRowView commandRow = commandTable.DefaultView[index];
                    // UseStringEncoding is parsed as an integer, and any nonzero value means true.
                    // For example, "1" gives true and "0" gives false.
                    VNB command = new VNB(modelCode, (int)commandRow[@"CommandCode"], commandRow[@"CommandValueRegex"].ToString(), commandRow[@"CommandDelay"].ToString(), Int32.Parse(commandRow[@"UseStringEncoding"].ToString(), CultureInfo.InvariantCulture) != 0);
                    command.I = (index == (commandCount - 1));
                    commands.Add(command);
                }
            }
            int baudRate = (int)model[@"BaudRate"];
            int flowControl = (int)model[@"FlowControl"];
            string uutGeneric = String.Empty;
            // UUT_Generic is optional. A missing column or a DBNull value leaves it as the empty
            // string.
            if (model.DataView.Table.Columns.Contains(@"UUT_Generic"))
            {
                object value = model[@"UUT_Generic"];
                if (!(value is DBNull))
                {
                    uutGeneric = Convert.ToString(value);
                }
            }
            TNB details = new TNB(modelCode, productId, vendorId, uutGeneric, aliasOf, connectionMethod, baudRate, flowControl, commands.ToArray());
            return details;
        }

        /// <summary>
        /// Returns AliasOfID from the first ModelName row whose Code matches, or the empty string
        /// when there is no row or the query returns null.
        /// </summary>
        public static string GetAliasOf(int modelCode)
        {
            lock (syncRoot)
            {
                using (ZKK profiles = DataBaseAccess.ProfileDatabase)
                {
                    // ToString("X") gives unpadded upper-case hex, so 255 becomes "FF" and 10
                    // becomes "A". Only a Code stored in that form is compared equal.
                    string query = String.Format(@"SELECT * FROM ModelName WHERE Code='{0}'", modelCode.ToString(@"X"));
                    using (DataTable table = profiles.ExecuteQuery(query))
                        if (table != null)
                            if (table.Rows.Count > 0)
                                return table.Rows[0][@"AliasOfID"].ToString();
                }
            }
            return String.Empty;
        }

        public static GNB GetConnectionDetails(string deviceId)
        {
            ENB device = new ENB(deviceId);
            return DataBaseAccess.GetConnectionDetails(device);
        }

        /// <summary>
        /// Resolution order: a saved row in the local USBDevices file, then profile rows matched on
        /// product and vendor, then profile rows matched on product only, then defaults built from
        /// the device. Any exception skips the remaining steps and returns defaults with empty
        /// platform name, model id and line.
        /// </summary>
        public static GNB GetConnectionDetails(ENB device)
        {
            // The update check only queues background work, so this lookup can still read the
            // profile file that is in place before the update.
            CheckForProfileUpdate();
            string deviceKey = device.EB;
            // An empty EB returns null rather than default details.
            if (String.IsNullOrEmpty(deviceKey))
                return null;
            try
            {
                lock (syncRoot)
                {
                    // When the local file is absent, the lookup goes straight to the profile
                    // database.
                    if (File.Exists(Settings.Default.USBDevices))
                    {
                        using (ZKK database = new ZKK(Settings.Default.USBDevices, Settings.Default.DBPassword, false, ConnectionFlags))
                        {
                            string key = deviceKey;
                            // The key must be built the same way as in SaveNewDeviceResolution and
                            // HasDeviceTypeChangeOccurred, or saved rows are never found. When
                            // SOK.BB is false, "VendorID" and device.KB are appended, and the
                            // result is lower-cased before the query; for example, "12AB" with KB
                            // "x1" becomes "12abvendoridx1".
                            if (!SOK.BB)
                                key = key + @"VendorID" + device.KB;
                            string query = "SELECT * FROM USBDevices WHERE ProductId = @ProductID";
                            using (DataTable saved = database.ExecuteQuery(query, new SQLiteParameter(@"ProductID", key.ToLower())))
                            {
                                if (saved != null)
                                {
                                    if (saved.Rows.Count > 0)
                                    {
                                        DataRow row = saved.Rows[0];
                                        // These columns may be absent from files that
                                        // EnsureColumns has not yet extended, so each read is
                                        // guarded.
                                        string productModelId = String.Empty;
                                        if (saved.Columns.Contains(@"ProductModelID"))
                                            productModelId = row[@"ProductModelID"].ToString();
                                        string productModelName = String.Empty;
                                        if (saved.Columns.Contains(@"ProductModelName"))
                                            productModelName = row[@"ProductModelName"].ToString();
                                        string productModelCode = String.Empty;
                                        if (saved.Columns.Contains(@"ProductModelCode"))
                                            productModelCode = row[@"ProductModelCode"].ToString();
                                        UNB platform = (UNB)row[@"Platform"];
                                        // A saved row whose Platform is Unknown is ignored, and
                                        // resolution continues with the profile database.
                                        if (platform != UNB.Unknown)
                                        {
                                            // The final argument is false here and in the profile
                                            // matches, while GetDefaultConnectionDetails passes
                                            // true.
                                            GNB details = new GNB(device, productModelCode, row[@"PlatformName"].ToString(), productModelName, row[@"ConnectionVendorId"].ToString(), DataBaseAccess.ToDeviceType(platform), productModelId, row[@"PlatformLine"].ToString(), false);
                                            // The UUT_Generic column is copied in only when the
                                            // constructed details leave ZX empty.
                                            if (String.IsNullOrEmpty(details.ZX))
                                                if (saved.Columns.Contains(@"UUT_Generic"))
                                                    details.ZX = row[@"UUT_Generic"].ToString();
                                            return details;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    using (ZKK profiles = DataBaseAccess.ProfileDatabase)
                    {
                        string vendorIdMask = String.Empty;
                        // WB is written as the ProductId and XB as the VendorID, both as unpadded
                        // upper-case hex.
                        string query = String.Format("SELECT * FROM USBDevices WHERE ProductId = '{0}' AND VendorID = '{1}'", device.WB.ToString(@"X"), device.XB.ToString(@"X"));
                        DataTable devices = profiles.ExecuteQuery(query);
                        using (devices)
                            if (devices != null)
                            {
                                if (devices.Rows.Count > 0)
                                {
                                    // Both passes below walk DefaultView, so they see rows in
                                    // ascending UsageSortOrder.
                                    devices.DefaultView.Sort = @"UsageSortOrder ASC";
                                    int count = devices.Rows.Count;
                                    string vendorKey = device.KB;
                                    // The first pass counts rows whose ConnectionVendorId equals
                                    // QB, JB or NB, ignoring case, and keeps the index of the last
                                    // such row.
                                    int matchCount = 0;
                                    int matchIndex = -1;
                                    for (int index = 0; index < count; index++)
                                    {
                                        DataRowView row = devices.DefaultView[index];
                                        string connectionVendorId = row[@"ConnectionVendorId"].ToString();
                                        if (String.Equals(connectionVendorId, device.QB, StringComparison.InvariantCultureIgnoreCase) || String.Equals(connectionVendorId, device.JB, StringComparison.InvariantCultureIgnoreCase) || String.Equals(connectionVendorId, device.NB, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            matchCount++;
                                            matchIndex = index;
                                        }
                                    }
                                    // The second pass takes the first row whose VendorIdMask is
                                    // blank or regex-matches KB. The match is unanchored unless
                                    // the mask anchors itself, so the mask "12" matches "a12b".
                                    for (int index = 0; index < count; index++)
                                    {
                                        DataRowView row = devices.DefaultView[index];
                                        vendorIdMask = row[@"VendorIdMask"].ToString();
                                        if ((vendorIdMask.Trim().Length > 0 && Regex.IsMatch(vendorKey, vendorIdMask, RegexOptions.IgnoreCase)) || (vendorIdMask.Trim().Length == 0))
                                        {
                                            string connectionVendorId = row[@"ConnectionVendorId"].ToString();
                                            // When exactly one row matched in the first pass, that
                                            // row is returned in place of the mask-matched row.
                                            // For rows A (mask matches) and B (the only
                                            // ConnectionVendorId match), B is returned. With two
                                            // or more matches the mask-matched row itself is used.
                                            // If no row passes the mask, even a unique match is
                                            // not returned.
                                            if (matchCount == 1 && matchIndex >= 0)
                                            {
                                                row = devices.DefaultView[matchIndex];
                                                connectionVendorId = row[@"ConnectionVendorId"].ToString();
                                            }
                                            GNB details = new GNB(device, row[@"ProductModelCode"].ToString(), row[@"PlatformName"].ToString(), String.Empty, connectionVendorId, DataBaseAccess.ToDeviceType((UNB)row[@"Platform"]), row[@"ProductModelID"].ToString(), row[@"PlatformLine"].ToString(), false);
                                            return details;
                                        }
                                    }
                                }
                            }
                        // Reached when the query returned null or no rows, or when no row passed
                        // the mask test.
                        return DataBaseAccess.GetConnectionDetailsByProductId(device, profiles);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(@"Get Connection Details For Device Failed: " + ex.ToString());
            }
            return DataBaseAccess.GetDefaultConnectionDetails(device, String.Empty, String.Empty, String.Empty);
        }

        /// <summary>
        /// An empty platformName is replaced by the UNB member name for device.WB; Enum.GetName
        /// gives null when no member has that value.
        /// </summary>
        private static GNB GetDefaultConnectionDetails(ENB device, string platformName, string productModelId, string platformLine)
        {
            if (String.IsNullOrEmpty(platformName))
                platformName = Enum.GetName(typeof(UNB), device.WB);
            string connectionVendorId = String.Empty;
            if (!String.IsNullOrEmpty(device.JB))
                connectionVendorId = device.JB;
            TUD deviceType = TUD.Unknown;
            // Only a WB equal to 0x5ac marks the device as Android here; every other value stays
            // Unknown.
            if (device.WB == 0x5ac)
                deviceType = TUD.Android;
            GNB details = new GNB(device, String.Empty, platformName, String.Empty, connectionVendorId, deviceType, productModelId, platformLine, true);
            return details;
        }

        /// <summary>
        /// Takes names from the first row with this product id, ignoring vendor. Without ORDER BY,
        /// which row comes first is up to SQLite. The connection vendor still comes from the
        /// device, in GetDefaultConnectionDetails.
        /// </summary>
        private static GNB GetConnectionDetailsByProductId(ENB device, ZKK profiles)
        {
            string platformName = String.Empty;
            string productModelId = String.Empty;
            string platformLine = String.Empty;
            string query = String.Format("SELECT * FROM USBDevices WHERE ProductId = '{0}'", device.WB.ToString(@"X"));
            using (DataTable devices = profiles.ExecuteQuery(query))
                if (devices != null)
                {
                    if (devices.Rows.Count > 0)
                    {
                        DataRow row = devices.Rows[0];
                        platformName = row[@"PlatformName"].ToString();
                        productModelId = row[@"ProductModelID"].ToString();
                        platformLine = row[@"PlatformLine"].ToString();
                    }
                }
            return DataBaseAccess.GetDefaultConnectionDetails(device, platformName, productModelId, platformLine);
        }

        /// <summary>
        /// Maps eight platform members to the device type of the same name and everything else to
        /// Unknown. ToPlatform must mirror it so round trips hold; for example, TUD.Control becomes
        /// UNB.Control and then TUD.Control again.
        /// </summary>
        internal static TUD ToDeviceType(UNB platform)
        {
            switch (platform)
            {
                case UNB.IoT: return TUD.IoT;
                case UNB.Android: return TUD.Android;
                case UNB.Control: return TUD.Control;
                case UNB.Music: return TUD.Music;
                case UNB.Switch: return TUD.Switch;
                case UNB.Communication: return TUD.Communication;
                case UNB.Automotive: return TUD.Automotive;
                case UNB.Streaming: return TUD.Streaming;
            }
            return TUD.Unknown;
        }

        /// <summary>
        /// Its result is what SaveNewDeviceResolution stores in Platform and what the POST methods
        /// send as PlatformId, so a change here changes stored and uploaded data.
        /// </summary>
        internal static UNB ToPlatform(TUD deviceType)
        {
            switch (deviceType)
            {
                case TUD.IoT: return UNB.IoT;
                case TUD.Android: return UNB.Android;
                case TUD.Control: return UNB.Control;
                case TUD.Music: return UNB.Music;
                case TUD.Switch: return UNB.Switch;
                case TUD.Communication: return UNB.Communication;
                case TUD.Automotive: return UNB.Automotive;
                case TUD.Streaming: return UNB.Streaming;
            }
            return UNB.Unknown;
        }

        /// <summary>
        /// Runs on every SaveNewDeviceResolution, inside the lock. An exception from opening the
        /// database is raised before the try and reaches the caller, while query errors are only
        /// logged.
        /// </summary>
        public static void UpdateDeviceTypes()
        {
            using (ZKK database = new ZKK(Settings.Default.USBDevices, Settings.Default.DBPassword, false, ConnectionFlags))
            {
                try
                {
                    // The rewrite and the setting change happen only when database.Z is false.
                    if (!database.Z)
                    {
                        string query = @"Update USBDevices set PlatformName = 'Android', Platform=2 Where ProductId IN (0x0DF2, 0x0DAD, 0x1452, 0x1007, 0x0DAD, 0x138b, 0x138c, 0x385b, 0x385c, 0x0F0B)";
                        database.ExecuteNonQuery(query);
                        Settings.Default.DeviceTypeChangeMade = true;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Adds any of the four optional columns that the fetched table lacks. The insert and
        /// update in SaveNewDeviceResolution write UUT_Generic, so this step must run before them.
        /// </summary>
        private static void EnsureColumns(ZKK database, DataTable table, string tableName)
        {
            if (!table.Columns.Contains(@"ProductModelID"))
                DataBaseAccess.AddColumn(database, tableName, @"ProductModelID");
            if (!table.Columns.Contains(@"ProductModelName"))
                DataBaseAccess.AddColumn(database, tableName, @"ProductModelName");
            if (!table.Columns.Contains(@"ProductModelCode"))
                DataBaseAccess.AddColumn(database, tableName, @"ProductModelCode");
            if (!table.Columns.Contains(@"UUT_Generic"))
                DataBaseAccess.AddColumn(database, tableName, @"UUT_Generic");
        }

        /// <summary>
        /// A failure, such as the column already existing, is logged and returns false.
        /// EnsureColumns ignores the result either way.
        /// </summary>
        private static bool AddColumn(ZKK database, string tableName, string columnName)
        {
            try
            {
                string query = String.Format("ALTER TABLE {0} ADD COLUMN '{1}' TEXT", tableName, columnName);
                return database.ExecuteNonQuery(query) > 0;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when BOK.I, called with the USBDevices path and 2, completes without
        /// throwing. Its only caller here is the failure path of SaveNewDeviceResolution.
        /// </summary>
        private static bool ClosePreviousConnection()
        {
            bool closed = false;
            try
            {
                string path = Settings.Default.USBDevices;
                BOK.I(path, 2);
                closed = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(@"DataBaseCore.ClosePreviousSqLiteDataBaseConnectionAndOpenNewOne -> " + ex.Message);
            }
            return closed;
        }

        /// <summary>
        /// Returns true only when a saved row exists for the device key. A missing file, a null
        /// table, no match or any query error gives false.
        /// </summary>
        public static bool HasDeviceTypeChangeOccurred(SUD device)
        {
            if (File.Exists(Settings.Default.USBDevices))
            {
                using (ZKK database = new ZKK(Settings.Default.USBDevices, Settings.Default.DBPassword, false, ConnectionFlags))
                {
                    string key = device.TB;
                    if (!SOK.BB)
                    {
                        key = key + @"VendorID" + device.XX;
                    }
                    string query = @"SELECT * FROM USBDevices WHERE ProductId = @ProductID";
                    try
                    {
                        DataTable devices = database.ExecuteQuery(query, new SQLiteParameter(@"ProductID", key.ToLower()));
                        if (devices != null)
                        {
                            // The rows are filtered again with the same lower-case key. Single
                            // quotes are doubled for the DataTable filter syntax, so a key of a'b
                            // becomes 'a''b'.
                            DataRow[] matches = devices.Select(String.Format("ProductId = '{0}'", key.ToLower().Replace("'", "''")));
                            return matches.Length > 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(@"DataBaseAccessProfileRetrieval.HasDeviceTypeChangeOccurred -> " + ex.Message);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Saves nothing unless TB, CY and DY are all non-empty. Otherwise it inserts or updates
        /// the device's row, under the lock, keyed the same way as GetConnectionDetails.
        /// </summary>
        public static void SaveNewDeviceResolution(SUD device)
        {
            string productId = device.TB;
            string productName = device.CY;
            string usbVendorId = device.BY;
            string usageSortOrder = device.DY;
            string dateCreated = device.AY;
            TUD deviceType = device.KU;
            string platformName = device.GY;
            string platformLine = device.FY;
            string uutGeneric = device.XC;
            if (!String.IsNullOrEmpty(productId))
            {
                if (!String.IsNullOrEmpty(productName))
                {
                    if (!String.IsNullOrEmpty(usageSortOrder))
                    {
                        lock (syncRoot)
                        {
                            UNB platform = DataBaseAccess.ToPlatform(deviceType);
                            // The fixed device-type rewrite runs before every save, under the same
                            // lock.
                            DataBaseAccess.UpdateDeviceTypes();
                            try
                            {
                                using (ZKK database = new ZKK(Settings.Default.USBDevices, Settings.Default.DBPassword, false, ConnectionFlags))
                                {
                                    string key = productId;
                                    if (!SOK.BB)
                                    {
                                        key = key + @"VendorID" + device.XX;
                                    }
                                    // The same parameter object is passed to whichever of the
                                    // insert or update runs.
                                    SQLiteParameter productIdParameter = new SQLiteParameter(@"ProductID", key.ToLower());
                                    string query = "SELECT * FROM USBDevices WHERE ProductId = @ProductID";
                                    DataTable existing = database.ExecuteQuery(query, productIdParameter);
                                    if (existing != null)
                                        DataBaseAccess.EnsureColumns(database, existing, "USBDevices");
                                    // A null query result is handled like no row and leads to an
                                    // insert.
                                    if (existing == null || existing.Rows.Count == 0)
                                    {
                                        string insert = "INSERT INTO USBDevices(" + "ProductId, ProductName," + "'ConnectionVendorId'," + "UsageSortOrder, Platform, PlatformName, PlatformLine," + "'UUT_Generic') VALUES(" + "@ProductID, @ProductName," + "@UsbVendorID," + "@UsageSortOrder, @PlatformID, @PlatformName, @PlatformLine," + "@UUT_Generic)";
                                        database.ExecuteNonQuery(insert, productIdParameter, new SQLiteParameter(@"ProductName", productName), new SQLiteParameter(@"UsbVendorID", usbVendorId), new SQLiteParameter(@"UsageSortOrder", usageSortOrder), new SQLiteParameter(@"PlatformID", (int)platform), new SQLiteParameter(@"PlatformName", platformName), new SQLiteParameter(@"PlatformLine", platformLine), new SQLiteParameter(@"DateCreated", dateCreated), new SQLiteParameter(@"UUT_Generic", uutGeneric));
                                    }
                                    else
                                    {
                                        string update = "UPDATE USBDevices SET ProductName = @ProductName," + "'ConnectionVendorId' = @UsbVendorID," + "UsageSortOrder = @UsageSortOrder, " + "Platform = @PlatformID, PlatformName = @PlatformName, PlatformLine = @PlatformLine," + "DateCreated = @DateCreated," + "'UUT_Generic' = @UUT_Generic " + "WHERE ProductId = @ProductID";
                                        database.ExecuteNonQuery(update, new SQLiteParameter(@"ProductName", productName), new SQLiteParameter(@"UsbVendorID", usbVendorId), new SQLiteParameter(@"UsageSortOrder", usageSortOrder), new SQLiteParameter(@"PlatformID", (int)platform), new SQLiteParameter(@"PlatformName", platformName), new SQLiteParameter(@"PlatformLine", platformLine), new SQLiteParameter(@"DateCreated", dateCreated), new SQLiteParameter(@"UUT_Generic", uutGeneric), productIdParameter);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // After any failure the error is logged, and
                                // ClosePreviousConnection is called on the USBDevices path.
                                Trace.WriteLine(@"DataBaseAccess.SaveNewDeviceResolution -> " + ex.Message);
                                DataBaseAccess.ClosePreviousConnection();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A device is queued only when its descriptor exists, its TB differs from the last one
        /// queued, it is unknown, and both descriptor ids are positive. lastReportedDevice is
        /// updated before queueing, so a failed POST is not retried for that device until a
        /// different one has been reported.
        /// </summary>
        public static void ReportUnknownDevice(LVD device)
        {
            EVD descriptor = device.KBB;
            if (descriptor != null)
                if (!String.Equals(device.TB, DataBaseAccess.lastReportedDevice))
                    if (device.IsUnknown && descriptor.WB > 0)
                        if (descriptor.XB > 0)
                        {
                            DataBaseAccess.lastReportedDevice = device.TB;
                            if (DataBaseAccess.reportCallback == null)
                                DataBaseAccess.reportCallback = new WaitCallback(DataBaseAccess.ReportUnknownDeviceWorker);
                            ThreadPool.QueueUserWorkItem(DataBaseAccess.reportCallback, device);
                        }
        }

        /// <summary>
        /// Each id in the descriptor's YB array is posted separately, so one device can produce
        /// several POSTs. An id is skipped when either derived value is empty.
        /// </summary>
        private static void ReportUnknownDeviceWorker(Object state)
        {
            LVD device = (LVD)state;
            EVD descriptor = device.KBB;
            string deviceId;
            string[] deviceIds = descriptor.YB;
            for (int index = 0; index < deviceIds.Length; index++)
            {
                deviceId = deviceIds[index];
                string productId = CVK.Z(RXD.Z(deviceId));
                string productName = CVK.Z(RXD.I(deviceId));
                if (!String.IsNullOrEmpty(productId))
                {
                    if (!String.IsNullOrEmpty(productName))
                    {
                        DataBaseAccess.PostNewDevice(deviceId, productId, productName, device.CY, device.DY, device.KU);
                    }
                }
            }
        }

        /// <summary>
        /// On a 200 response the body is logged in place of a name; other success codes are
        /// ignored. GetResponse throws WebException for error statuses, and that exception, like
        /// any other, is only logged.
        /// </summary>
        private static void PostNewDevice(string deviceId, string productId, string productName, string manufacturerName, string friendlyProductName, TUD deviceType)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Settings.Default.USBDevicesURLPost);
                request.Method = @"POST";
                request.ContentType = @"application/x-www-form-urlencoded";
                // The writer must be disposed, which closes the request stream, before GetResponse
                // is called; the finally block ensures this even if writing throws.
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), System.Text.Encoding.UTF8);
                try
                {
                    string format = "ProductId={0}&ProductName={1}&FriendlyManufacturerName={2}&FriendlyProductName={3}&PlatformId={4}";
                    object[] values = new object[5];
                    values[0] = productId;
                    values[1] = productName;
                    // Only the manufacturer and friendly names are percent-encoded; the product id
                    // and name are written as they are.
                    values[2] = Uri.EscapeDataString(manufacturerName);
                    values[3] = Uri.EscapeDataString(friendlyProductName);
                    values[4] = (int)DataBaseAccess.ToPlatform(deviceType);
                    writer.Write(format, values);
                    writer.Flush();
                }
                finally
                {
                    if (writer != null)
                    {
                        ((IDisposable)writer).Dispose();
                    }
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                        {
                            string result = reader.ReadToEnd();
                            TraceHelper.Write(String.Format("New device with id of: {0} and name {1} sent for review.", deviceId, result), TraceLogType.Debug);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceHelper.Write("There was a problem sending and retrieving the details of the new device.", ex);
            }
        }

        /// <summary>
        /// With waitForResult set, it returns the upload result. Otherwise it queues the upload and
        /// returns false at once, and the background result is discarded. The object array order
        /// (device, line, key) must match the unpacking in the worker.
        /// </summary>
        public static bool UploadDeviceProfile(SUD device, string friendlyPlatformLine, string updateKey, bool waitForResult)
        {
            if (waitForResult)
                return DataBaseAccess.DoCompleteDeviceProfileUpload(device, friendlyPlatformLine, updateKey);
            if (DataBaseAccess.uploadCallback == null)
                DataBaseAccess.uploadCallback = new WaitCallback(DataBaseAccess.UploadDeviceProfileWorker);
            ThreadPool.QueueUserWorkItem(DataBaseAccess.uploadCallback, new object[] { device, friendlyPlatformLine, updateKey });
            return false;
        }

        private static void UploadDeviceProfileWorker(Object state)
        {
            object[] args = (object[])state;
            SUD device = (SUD)args[0];
            DataBaseAccess.DoCompleteDeviceProfileUpload(device, (string)args[1], (string)args[2]);
        }

        /// <summary>
        /// The cast to LVD throws for any other SUD; that exception is caught and gives false. The
        /// upload succeeds only on a 200 whose body contains the lower-case substring "ok".
        /// </summary>
        private static bool DoCompleteDeviceProfileUpload(SUD device, string friendlyPlatformLine, string updateKey)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Settings.Default.USBDevicesURLPOSTProfileDetails);
                request.Method = @"POST";
                request.ContentType = @"application/x-www-form-urlencoded";
                using (StreamWriter writer = new StreamWriter(request.GetRequestStream(), System.Text.Encoding.UTF8))
                {
                    LVD profile = (LVD)device;
                    EVD descriptor = profile.KBB;
                    // Placeholders 0 to 4 and 5 are written unescaped. Placeholder 10 is
                    // ToPlatform(device.KU) as an integer, 11 is always empty, and 12 is the text
                    // of profile.RY.
                    writer.Write("VendorID={0}" + "&ProductID={1}" + "&FriendlyProductName={2}" + "&FriendlyManufacturerName={3}" + "&PlatformID={4}" + "&PlatformName={5}" + "&PlatformLine={6}" + "&FriendlyPlatformName={7}" + "&FriendlyPlatformLine={8}" + "&UpdateKey={9}" + "&PlatformId={10}" + "&PlatformName={11}" + "&PlatformLine={12}",
                        descriptor.WB,
                        descriptor.XB,
                        Uri.EscapeDataString(device.XX),
                        profile.KBB.ZB,
                        descriptor.AC,
                        descriptor.CC,
                        Uri.EscapeDataString(device.CY),
                        Uri.EscapeDataString(device.DY),
                        Uri.EscapeDataString(friendlyPlatformLine),
                        Uri.EscapeDataString(updateKey),
                        (int)DataBaseAccess.ToPlatform(device.KU),
                        Uri.EscapeDataString(String.Empty),
                        Uri.EscapeDataString(profile.RY.ToString()));
                    writer.Flush();
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                        {
                            string result = reader.ReadToEnd();
                            return result.Contains("ok");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DataBaseAccess.DoCompleteDeviceProfileUpload -> " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Searches DfuDevices in order: VendorID equal to connectionMethod, then ConnectionMethod
        /// equal to it, then rows for productId whose ConnectionVendorId regex-matches
        /// connectionMethod, followed by a query on that row's PlatformLine. It returns the row
        /// with the lowest UsageSortOrder from the last query run, or null.
        /// </summary>
        public static DNB GetBootloaderDetails(string productId, string connectionMethod)
        {
            lock (syncRoot)
            {
                using (ZKK profiles = DataBaseAccess.ProfileDatabase)
                {
                    DataTable table;
                    string query = "SELECT * FROM DfuDevices WHERE VendorID = @ConnectionMethod";
                    table = profiles.ExecuteQuery(query, new SQLiteParameter(@"ConnectionMethod", connectionMethod));
                    // A null connectionMethod binds as SQL NULL, and the equality tests never
                    // match NULL, so the search reaches the product-id step.
                    if (table == null || table.Rows.Count == 0)
                    {
                        query = "SELECT * FROM DfuDevices WHERE ConnectionMethod = @ConnectionMethod";
                        table = profiles.ExecuteQuery(query, new SQLiteParameter(@"ConnectionMethod", connectionMethod));
                        if (table == null || table.Rows.Count == 0)
                        {
                            query = "SELECT * FROM DfuDevices WHERE ProductID = @ProductID";
                            DataTable productDevices = profiles.ExecuteQuery(query, new SQLiteParameter(@"ProductID", productId));
                            if ((table == null || table.Rows.Count == 0) && productDevices != null)
                            {
                                foreach (DataRow row in productDevices.Rows)
                                {
                                    if (connectionMethod != null)
                                    {
                                        // The column value is inserted into the pattern unescaped,
                                        // so regex metacharacters in it take effect, and an
                                        // invalid pattern throws ArgumentException out of this
                                        // method. For ConnectionVendorId "ab", the pattern is
                                        // .*(ab.*){1,}, which matches any connectionMethod
                                        // containing "ab" in any case.
                                        if (Regex.IsMatch(connectionMethod, @".*(" + row[@"ConnectionVendorId"].ToString() + @".*){1,}", RegexOptions.IgnoreCase))
                                        {
                                            string platformLine = row[@"PlatformLine"].ToString();
                                            query = "SELECT * FROM DfuDevices WHERE PlatformName = @PlatformName";
                                            table = profiles.ExecuteQuery(query, new SQLiteParameter(@"PlatformName", platformLine));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (table != null)
                    {
                        if (table.Rows.Count > 0)
                        {
                            table.DefaultView.Sort = @"UsageSortOrder ASC";
                            int count = table.Rows.Count;
                            // The loop returns on its first pass, so the result is built from the
                            // first row in the sorted view.
                            for (int index = 0; index < count; index++)
                            {
                                DataRowView row = table.DefaultView[index];
                                DNB details = new DNB(String.Empty, String.Empty, row[@"ProductModelCode"].ToString(), row[@"PlatformName"].ToString(), String.Empty, row[@"ConnectionVendorId"].ToString(), DataBaseAccess.ToDeviceType((UNB)row[@"Platform"]), row[@"ProductModelID"].ToString(), row[@"PlatformLine"].ToString(), false);
                                return details;
                            }
                        }
                    }
                    if (table != null)
                        table.Dispose();
                }
            }
            return null;
        }

        public static DataTable GetFlaggedDevices()
        {
            lock (syncRoot)
            {
                using (ZKK profiles = DataBaseAccess.ProfileDatabase)
                {
                    // SQLite treats a nonzero Flag & 1 as true, so rows whose Flag has its lowest
                    // bit set are returned. The caller owns the returned table.
                    string query = "SELECT * FROM USBDevices WHERE Flag & 1";
                    return profiles.ExecuteQuery(query);
                }
            }
        }

        public static DataTable GetDfuDevices()
        {
            lock (syncRoot)
            {
                using (ZKK profiles = DataBaseAccess.ProfileDatabase)
                {
                    string query = "SELECT * FROM DfuDevices";
                    return profiles.ExecuteQuery(query);
                }
            }
        }

        /// <summary>
        /// Compares the installed profile version with DOK.I.I's result, downloads the newer file
        /// and installs it. The updateCheckRunning flag is cleared only when this method reaches
        /// its end.
        /// </summary>
        private static void CheckForProfileUpdateWorker(Object state)
        {
            string currentVersion = DataBaseAccess.ProfileDatabaseVersion;
            // An empty or null result is treated as "nothing newer", and the database is marked up
            // to date without a download.
            string latestVersion = DOK.I.I(Settings.Default.FileDecompressionTool, 10000);
            if (!String.IsNullOrEmpty(latestVersion))
            {
                int comparison = 0;
                try
                {
                    // An empty current version compares as Version() (0.0), so any parseable
                    // remote version triggers a download.
                    Version current;
                    if (!String.IsNullOrEmpty(currentVersion))
                    {
                        current = new Version(currentVersion);
                    }
                    else
                    {
                        current = new Version();
                    }
                    Version latest = new Version(latestVersion);
                    comparison = current.CompareTo(latest);
                }
                catch (Exception)
                {
                    // A parse failure falls back to culture-sensitive string comparison. For
                    // current "1.10" and latest "1.9b", Version parsing throws, and "1.10" sorts
                    // before "1.9b", so a download follows.
                    comparison = String.Compare(currentVersion, latestVersion);
                }
                if (comparison >= 0)
                {
                    DataBaseAccess.profilesUpToDate = true;
                }
                else
                {
                    using (WebClient client = new WebClient())
                    {
                        try
                        {
                            string newCopyPath = Settings.Default.USBDevicesNewCopy;
                            DirectoryInfo directory = new DirectoryInfo(Path.GetDirectoryName(newCopyPath));
                            if (!directory.Exists)
                            {
                                directory.Create();
                            }
                            client.DownloadFile(Settings.Default.FileDecompressionToolURL, newCopyPath);
                            Trace.WriteLine(String.Format("'{0}' has been downloaded to disk.", latestVersion));
                            // Both flags are set before installing. If the copy then fails, no new
                            // check is queued, but the pending copy is retried on the next
                            // ProfileDatabase access.
                            DataBaseAccess.newCopyDownloaded = true;
                            DataBaseAccess.profilesUpToDate = true;
                            DataBaseAccess.InstallProfileDatabase();
                        }
                        catch (Exception ex)
                        {
                            // Any failure from directory creation, download or installation is
                            // logged here. If the download itself failed, profilesUpToDate stays
                            // false, so a later CheckForProfileUpdate queues another attempt.
                            Trace.WriteLine("SHA1 Check failed, device profile unable to be updated, retaining original profile set.");
                            Trace.WriteLine(ex.Message);
                        }
                    }
                }
            }
            else
            {
                DataBaseAccess.profilesUpToDate = true;
            }
            DataBaseAccess.updateCheckRunning = false;
        }

        public static void CheckForProfileUpdate()
        {
            // A check is queued only when profiles are not yet current, no check is pending, and
            // Settings.Default.Online is true.
            if (!DataBaseAccess.profilesUpToDate)
                if (!DataBaseAccess.updateCheckRunning)
                    if (Settings.Default.Online)
                    {
                        DataBaseAccess.updateCheckRunning = true;
                        if (DataBaseAccess.updateCallback == null)
                            DataBaseAccess.updateCallback = new WaitCallback(DataBaseAccess.CheckForProfileUpdateWorker);
                        ThreadPool.QueueUserWorkItem(DataBaseAccess.updateCallback);
                    }
        }

        /// <summary>
        /// Runs before every profile connection. It moves a pending download over the profile file,
        /// and when the profile file is still missing it seeds it from LatestUSBDevices, provided
        /// that path is different.
        /// </summary>
        private static void InstallProfileDatabase()
        {
            string profilePath = Settings.Default.USBDeviceProfiles;
            DirectoryInfo directory = new DirectoryInfo(Path.GetDirectoryName(profilePath));
            if (!directory.Exists)
            {
                directory.Create();
            }
            if (DataBaseAccess.newCopyDownloaded)
            {
                string newCopyPath = Settings.Default.USBDevicesNewCopy;
                FileInfo newCopy = new FileInfo(newCopyPath);
                if (newCopy.Exists)
                {
                    try
                    {
                        lock (syncRoot)
                        {
                            // If the copy throws, the delete and the flag reset are skipped, so
                            // the next call tries again. If only the delete throws, the next call
                            // copies the same file again.
                            newCopy.CopyTo(profilePath, true);
                            newCopy.Delete();
                            DataBaseAccess.newCopyDownloaded = false;
                        }
                        Trace.WriteLine(@"Using new downloaded device profiles.");
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(@"Copying past previous device profile failed -> " + ex.Message);
                    }
                }
            }
            string latestPath = Settings.Default.LatestUSBDevices;
            if (!String.Equals(latestPath, profilePath))
            {
                // The seed copy happens only when no profile file exists, so it never overwrites
                // an installed or downloaded profile database.
                if ((!File.Exists(profilePath)) && File.Exists(latestPath))
                {
                    lock (syncRoot)
                    {
                        File.Copy(latestPath, profilePath, true);
                        // Resetting attributes to Normal clears a read-only bit inherited from the
                        // source, which would otherwise make the later overwrite with CopyTo
                        // throw.
                        File.SetAttributes(profilePath, FileAttributes.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Each access runs the install step and then returns a new ZKK, which the caller must
        /// dispose. Every use here wraps it in using.
        /// </summary>
        public static ZKK ProfileDatabase
        {
            get
            {
                DataBaseAccess.InstallProfileDatabase();
                return new ZKK(Settings.Default.USBDeviceProfiles, Settings.Default.DBPassword, false, ConnectionFlags);
            }
        }

        /// <summary>
        /// Reads the version from the ToolInformation row named USBDevices. Any error gives the
        /// empty string, which the update worker treats as version 0.0.
        /// </summary>
        public static string ProfileDatabaseVersion
        {
            get
            {
                lock (syncRoot)
                {
                    using (ZKK profiles = DataBaseAccess.ProfileDatabase)
                    {
                        try
                        {
                            string query = @"SELECT Version FROM ToolInformation WHERE Name = 'USBDevices'";
                            return profiles.ExecuteScalar(query);
                        }
                        catch { }
                        return String.Empty;
                    }
                }
            }
        }
    }
}
