/*
 * Backs up a device into a target: it opens a backup service session, sends the backup request
 * with the stored options, prepares the status, info and manifest files, and lets VF transfer the
 * data. The ht flag is chosen from the AB option and from whether two files exist. It decides
 * which status message is written, and after a successful transfer it is stored into the status
 * file.
 */
namespace A {
    public class BackupTask : AAF {
        private SZE backupOptions;
        public BackupTask(XYE device, EJL target, SZE options, ZALRELIN.Device.SyncCompletedHandler handler, object state) : base(device, target, handler, state) {
            backupOptions = options;
        }
        private void PrepareBackupFiles() {
            if (base.AE) {
                // ht is true when the AB option is set or when neither checked path exists in hl;
                // when it is true, ISK.Z is applied to five paths, the same five the status check
                // below may also pass to ISK.Z.
                ht = (backupOptions & SZE.AB) == SZE.AB || !URK.Z((AJL)hl, XDF.I(16547)) && !URK.Z((AJL)hl, XDF.I(16574));
                if (ht) {
                    ISK.Z(hl, XDF.I(16666));
                    ISK.Z(hl, XDF.I(16597));
                    ISK.Z(hl, XDF.I(9553));
                    ISK.Z(hl, XDF.I(16547));
                    ISK.Z(hl, XDF.I(16574));
                }
                {
                    string path = XDF.I(16597);
                    IJL file = hl.IF(path);
                    // An existing status file is read only when ht is false; if its value under
                    // one key matches a fixed string per ZFF.I, the five paths go through ISK.Z. A
                    // file that cannot be read or parsed is logged and passed to WRK.I, and the
                    // backup carries on.
                    if (!ht && ((JJL)file).FJ) {
                        try {
                            TQK status;
                            using (System.IO.Stream stream = ((IDataSource)file).QF(System.IO.FileOptions.RandomAccess)) {
                                status = TQK.I(stream);
                            }
                            if (status != null) {
                                if (ZFF.I(status.I(XDF.I(16622)), XDF.I(16649))) {
                                    ISK.Z(hl, XDF.I(16666));
                                    ISK.Z(hl, XDF.I(16597));
                                    ISK.Z(hl, XDF.I(9553));
                                    ISK.Z(hl, XDF.I(16547));
                                    ISK.Z(hl, XDF.I(16574));
                                }
                            }
                        } catch (System.Exception ex) {
                            VPK.I(ex);
                            WRK.I(file);
                        }
                    }
                    // The status file is written only when it does not exist: from XF when ht is
                    // true, and from WF otherwise.
                    if (!((JJL)file).FJ) {
                        using (System.IO.Stream stream = ((IDataTarget)file).FF(System.IO.FileOptions.RandomAccess)) {
                            VQK status;
                            if (ht) {
                                status = XF();
                            } else {
                                status = WF();
                            }
                            PropertyListHelper.I(status, stream);
                        }
                    }
                    path = XDF.I(9553);
                    file = hl.IF(path);
                    if (!((JJL)file).FJ) {
                        using (System.IO.Stream stream = ((IDataTarget)file).FF(System.IO.FileOptions.RandomAccess)) {
                            VQK info = BackupServiceSession.DB(hk);
                            PropertyListHelper.I(info, stream);
                        }
                    }
                    path = XDF.I(16666);
                    file = hl.IF(path);
                    // The manifest is serialized as XML in UTF-8 without a byte order mark.
                    if (!((JJL)file).FJ) {
                        using (System.IO.Stream stream = ((IDataTarget)file).FF(System.IO.FileOptions.RandomAccess)) {
                            VQK manifest = base.VF();
                            manifest.I(stream, XQK.Xml, new System.Text.UTF8Encoding(false), true, false);
                        }
                    }
                }
            }
        }
        protected override bool I(object state) {
            bool result = false;
            MZE progressSource = new MZE(hk, null, JFF.I);
            // Nothing else runs unless UE accepts the progress source. hm is assigned the session
            // before BB and the backup request are sent.
            if (base.UE((IDeviceTask)progressSource, 0d)) {
                base.XE(base.XD, NHK.None);
                using (BackupServiceSession session = new BackupServiceSession(hk)) {
                    hm = session;
                    if (session.BB()) {
                        if (session.DB(backupOptions)) {
                            PrepareBackupFiles();
                            result = VF(session);
                        }
                    }
                }
                // This log line is written whether or not the backup succeeded.
                VPK.I(string.Format(XDF.I(16687), hr), UPK.Info);
                if (result) {
                    string path = XDF.I(16666);
                    // After success, the manifest is written again only if its path is missing,
                    // and an existing status file gets ht stored under a key. Rewinding and
                    // truncating before the binary write keeps bytes of the old content from
                    // trailing after shorter new data.
                    if (!URK.Z((AJL)hl, path)) {
                        using (System.IO.Stream stream = ISK.I(hl, path, System.IO.FileOptions.RandomAccess)) {
                            VQK manifest = base.VF();
                            manifest.I(stream, XQK.Xml, new System.Text.UTF8Encoding(false), true, false);
                        }
                    }
                    path = XDF.I(16597);
                    IJL statusFile = hl.IF(path);
                    if (((JJL)statusFile).FJ) {
                        using (System.IO.Stream stream = VRK.I((IDataTarget)statusFile)) {
                            TQK status = TQK.I(stream);
                            status[XDF.I(16738)] = ht;
                            stream.Position = 0L;
                            stream.SetLength(0L);
                            status.I(stream, XQK.Binary);
                        }
                    }
                }
            }
            return result;
        }
    }
}
