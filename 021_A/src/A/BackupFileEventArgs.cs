/*
 * Describes one file handled during a backup as cancelable event arguments: its domain, relative
 * and local paths, a kind, an entry, and a key computed once from the relative path. Code that
 * receives the arguments can change the local path, kind and entry, mark the file as skipped, or
 * set a result.
 */
namespace A {
    public class BackupFileEventArgs : ZALRELIN.Device.CancelableEventArgs {
        private string key;
        private string domain;
        private string localPath;
        private string relativePath;
        private BAF kind;
        private IJL entry;
        private bool skip;
        private YZE result;
        /// <summary>
        /// Uses BAF.I and EHF.I as the kind and entry when only the three paths are given.
        /// </summary>
        public BackupFileEventArgs(string domain, string relativePath, string localPath) : this(domain, relativePath, localPath, BAF.I, EHF.I) {
        }
        public BackupFileEventArgs(string domain, string relativePath, string localPath, BAF kind, IJL entry) {
            // The key is computed only here, and the relative path has no setter, so EB stays
            // consistent with HB for the object's whole life.
            this.key = RPK.I(relativePath);
            this.domain = domain;
            this.relativePath = relativePath;
            this.localPath = localPath;
            this.kind = kind;
            this.entry = entry;
        }
        public string EB {
            get {
                return key;
            }
        }
        public string FB {
            get {
                return domain;
            }
        }
        public string GB {
            get {
                return localPath;
            }
            set {
                localPath = value;
            }
        }
        public BAF Kind {
            get {
                return kind;
            }
            set {
                kind = value;
            }
        }
        public string HB {
            get {
                return relativePath;
            }
        }
        public IJL Entry {
            get {
                return entry;
            }
            set {
                entry = value;
            }
        }
        /// <summary>
        /// Skip and Process read and write the same field, so setting Process to false is the same
        /// as setting Skip to true.
        /// </summary>
        public bool Skip {
            get {
                return skip;
            }
            set {
                if (value != skip) {
                    skip = value;
                }
            }
        }
        public bool Process {
            get {
                return !skip;
            }
            set {
                skip = !value;
            }
        }
        public YZE Result {
            get {
                return result;
            }
            set {
                if (value != result) {
                    result = value;
                }
            }
        }
    }
}
