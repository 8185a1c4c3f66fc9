/*
 * Runs a password change on the device's backup service inside one session. It first writes the
 * info file when that file does not yet exist. Then, if the session check passes and the
 * change-password message is accepted, it finishes through VF and returns VF's result.
 */
namespace A {
    public class BackupPasswordTask : AAF {
        private string oldPassword;
        private string newPassword;
        private static FNK GetDeviceFolder(XYE device) {
            return new FNK(ZOK.I(GMK.Z.Z.DB, device.I));
        }
        protected override bool I(object state) {
            bool result = false;
            using (BackupServiceSession session = new BackupServiceSession(hk)) {
                string infoPath = XDF.I(9553);
                IJL infoFile = hl.IF(infoPath);
                if (!((JJL)infoFile).FJ) {
                    using (System.IO.Stream stream = ((IDataTarget)infoFile).FF(System.IO.FileOptions.RandomAccess)) {
                        VQK info = BackupServiceSession.DB(hk);
                        PropertyListHelper.I(info, stream);
                    }
                }
                // The info file is written before BB is checked, so it is created even when the
                // session check then fails.
                if (session.BB()) {
                    if (session.DB(oldPassword, newPassword)) {
                        result = VF(session);
                    }
                }
            }
            return result;
        }
    }
}
