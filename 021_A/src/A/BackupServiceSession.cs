/*
 * Builds and sends the property-list messages for a device's backup service session. The
 * constructor names the service, and AB performs a version exchange once the base connection is
 * up. The DB overloads then send backup, restore or change-password requests; each request is an
 * array holding the same leading string and a content dictionary. Other overloads build replies
 * carrying a numeric code, a description and a payload. A static overload assembles the device
 * info dictionary that the backup and password tasks write to disk, and wl derives the file ids
 * used by BackupFileIndex.
 */
namespace A {
    public class BackupServiceSession : JBF {
        public BackupServiceSession(XYE device) : base(device, BackupServiceSession.I) {
            lr = 300;
        }
        public static readonly string I = XDF.I(16500);
        protected override void AB() {
            base.AB();
            if (base.EB) {
                // && short-circuits, so the second message is sent only after the version exchange
                // succeeds; if either send fails, CB is called.
                bool connected = base.DB(CreateVersionExchangeMessage()) && base.DB(XDF.I(11039));
                if (!connected) {
                    CB();
                }
            }
        }
        public bool DB(SZE options) {
            VQK message = CreateBackupMessage(base.DB.Z, options);
            return base.DB(message);
        }
        public bool DB(string password, TZE options) {
            VQK message = CreateRestoreMessage(base.DB.Z, password, options);
            return base.DB(message);
        }
        public bool DB(string oldPassword, string newPassword) {
            VQK message = CreateChangePasswordMessage(mg.Z, oldPassword, newPassword);
            return base.DB(message);
        }
        public bool DB(string newPassword) {
            // With an empty old password, CreateChangePasswordMessage leaves the old-password key
            // out and sends only the new one.
            return DB(string.Empty, newPassword);
        }
        /// <summary>
        /// Joins domain and relative path with a separator string through QEF.I and converts the
        /// result with OOK.Z using UTF-8. BackupFileIndex stores rows under this id, so changing
        /// the derivation would stop existing rows from matching.
        /// </summary>
        public static string wl(string domain, string relativePath) {
            return OOK.Z(QEF.I(domain, XDF.I(2226), relativePath), System.Text.Encoding.UTF8, false);
        }
        private VQK CreateVersionExchangeMessage() {
            RQK versions = new RQK();
            versions.Add(2d);
            versions.Add(2.1);
            TQK content = new TQK();
            content.I(XDF.I(11086), XDF.I(11109));
            content.Add(XDF.I(11120), versions);
            RQK message = new RQK();
            message.Add(XDF.I(11039));
            message.Add(content);
            return new VQK(message);
        }
        private VQK CreateBackupMessage(string targetId, SZE options) {
            TQK settings = new TQK();
            // settings gets an entry only when AB is set, and that entry's value is then always
            // true; with no options, the settings key is left out of the content.
            if ((options & SZE.AB) == SZE.AB) {
                settings[XDF.I(11171)] = (options & SZE.AB) == SZE.AB;
            }
            TQK content = new TQK();
            content.I(XDF.I(11086), XDF.I(11202));
            if (settings.Count > 0) {
                content.Add(XDF.I(11215), settings);
            }
            content.I(XDF.I(11230), targetId);
            RQK message = new RQK();
            message.Add(XDF.I(11039));
            message.Add(content);
            return new VQK(message);
        }
        /// <summary>
        /// BB and EB work the opposite way to the other flags: leaving them out writes an explicit
        /// false, while AB, CB, DB and FB write true only when present. For example, options
        /// holding AB and sharing no bits with BB or EB produce three settings, two false and one
        /// true.
        /// </summary>
        private VQK CreateRestoreMessage(string targetId, string password, TZE options) {
            TQK settings = new TQK();
            if (!string.IsNullOrEmpty(password)) {
                settings.I(XDF.I(11263), password);
            }
            if ((options & TZE.BB) != TZE.BB) {
                settings.Add(XDF.I(11280), false);
            }
            if ((options & TZE.EB) != TZE.EB) {
                settings.Add(XDF.I(11319), false);
            }
            if ((options & TZE.AB) == TZE.AB) {
                settings.Add(XDF.I(11364), true);
            }
            if ((options & TZE.CB) == TZE.CB) {
                settings.Add(XDF.I(11401), true);
            }
            if ((options & TZE.DB) == TZE.DB) {
                settings.Add(XDF.I(11444), true);
            }
            if ((options & TZE.FB) == TZE.FB) {
                settings.Add(XDF.I(11491), true);
            }
            TQK content = new TQK();
            content.I(XDF.I(11086), XDF.I(11542));
            if (settings.Count > 0) {
                content.Add(XDF.I(11215), settings);
            }
            // The same target id is written under two different keys.
            content.I(XDF.I(11557), targetId);
            content.I(XDF.I(11230), targetId);
            RQK message = new RQK();
            message.Add(XDF.I(11039));
            message.Add(content);
            return new VQK(message);
        }
        private VQK CreateChangePasswordMessage(string targetId, string oldPassword, string newPassword) {
            TQK content = new TQK();
            content.I(XDF.I(11086), XDF.I(11590));
            if (!string.IsNullOrEmpty(newPassword)) {
                content.I(XDF.I(11619), newPassword);
            }
            if (!string.IsNullOrEmpty(oldPassword)) {
                content.I(XDF.I(11642), oldPassword);
            }
            content.I(XDF.I(11230), targetId);
            RQK message = new RQK();
            message.Add(XDF.I(11039));
            message.Add(content);
            return new VQK(message);
        }
        public VQK DB(System.Collections.Generic.ICollection<string> files, int errorCode, string errorDescription) {
            TQK error = new TQK();
            // One error dictionary instance is added under every file name, so all files report
            // the same code and description. A zero code becomes -6, and a null or empty
            // description becomes a default text.
            error.Add(XDF.I(11787), errorCode != 0 ? errorCode : -6);
            error.I(XDF.I(11818), string.IsNullOrEmpty(errorDescription) ? XDF.I(11853) : errorDescription);
            TQK errors = new TQK();
            foreach (string file in files) {
                errors.Add(file, error);
            }
            return DB(-13, XDF.I(11904), errors);
        }
        /// <summary>
        /// A reply is an array of four items: a leading string, the code, the description (a
        /// default when null or empty) and the payload.
        /// </summary>
        public VQK DB(int code, string description, object payload) {
            RQK message = new RQK();
            message.Add(XDF.I(11929));
            message.Add(code);
            if (string.IsNullOrEmpty(description)) {
                description = XDF.I(11976);
            }
            message.Add(description);
            message.Add(payload);
            return new VQK(message);
        }
        /// <summary>
        /// true gives code 0 with an empty dictionary through EB; false gives code -1 with a fixed
        /// description and an empty dictionary.
        /// </summary>
        public VQK DB(bool success) {
            if (success) {
                return EB();
            }
            return DB(-1, XDF.I(8207), new TQK());
        }
        public VQK DB(object payload) {
            return DB(0, XDF.I(11976), payload);
        }
        public VQK EB() {
            // The cast selects the DB(object) overload.
            return DB((object)new TQK());
        }
        /// <summary>
        /// Builds the info dictionary from the device. It holds the version text, several device
        /// fields, nested dictionaries of false values and empty arrays, and a byte array decoded
        /// from a base64 constant. It also holds the local current time and two strings chosen by
        /// the major version.
        /// </summary>
        public static VQK DB(XYE device) {
            System.Version version = device.I.I;
            string versionText = version.ToString();
            TQK disabledFeatures = new TQK();
            disabledFeatures.Add(XDF.I(12029), false);
            disabledFeatures.Add(XDF.I(12092), false);
            disabledFeatures.Add(XDF.I(12149), false);
            disabledFeatures.Add(XDF.I(12198), false);
            disabledFeatures.Add(XDF.I(12269), false);
            disabledFeatures.Add(XDF.I(12328), false);
            TQK secondLists = new TQK();
            secondLists.Add(XDF.I(12377), new RQK());
            secondLists.Add(XDF.I(12402), new RQK());
            TQK firstLists = new TQK();
            firstLists.Add(XDF.I(12377), new RQK());
            firstLists.Add(XDF.I(12402), new RQK());
            TQK lists = new TQK();
            lists.Add(XDF.I(8031), firstLists);
            lists.Add(XDF.I(8050), secondLists);
            TQK properties = new TQK();
            properties.I(XDF.I(7287), device.I.I);
            properties.I(XDF.I(7266), device.I.EB);
            properties.I(XDF.I(7195), device.I.Z);
            properties.I(XDF.I(7115), versionText);
            properties.I(XDF.I(7241), device.I.CB);
            properties.I(XDF.I(7086), device.I.BB);
            properties.Add(XDF.I(12417), disabledFeatures);
            properties.Add(XDF.I(12464), new TQK());
            properties.Add(XDF.I(12527), new TQK());
            properties.Add(XDF.I(7906), lists);
            properties.Add(XDF.I(12576), new TQK());
            TQK options = new TQK();
            options.Add(XDF.I(12647), true);
            properties.Add(XDF.I(12690), options);
            string encodedData = XDF.I(12759);
            TQK info = new TQK();
            info.Add(XDF.I(16329), System.Convert.FromBase64String(encodedData));
            // DateTime.Now is local time, so the stored timestamp depends on the machine's time
            // zone.
            info.Add(XDF.I(16354), System.DateTime.Now);
            info.Add(XDF.I(9637), false);
            info.Add(XDF.I(16363), properties);
            // There are three version bands: major 10 and above, 6 to 9, and below 6. For example,
            // 9.3 takes the middle branch and 5.1 the last.
            if (version.Major >= 10) {
                info.I(XDF.I(16380), XDF.I(16421));
                info.I(XDF.I(5169), XDF.I(16430));
            } else if (version.Major >= 6) {
                info.I(XDF.I(16380), XDF.I(16439));
                info.I(XDF.I(5169), XDF.I(16448));
            } else {
                info.I(XDF.I(16380), XDF.I(16455));
                info.I(XDF.I(5169), XDF.I(16464));
            }
            info.Add(XDF.I(16471), device.I.DB);
            return new VQK(info);
        }
    }
}
