/*
 * Restores an encrypted, multi-part backup package into a working folder. Restore checks the
 * package and the credentials, derives a key from the password through the shared cipher when one
 * is given, and extracts the outer archive. It then queues three thread-pool jobs; each job
 * decrypts one part file, deletes it and unpacks the resulting tar into its own subfolder. Restore
 * polls pendingTasks and maps the two failure counters to a return code. The cancelled flag is set
 * by CancelDecrypt and checked between steps and inside the copy loops. Static helpers sniff a
 * file's header bytes and read a manifest entry to choose the backup-info type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.ComponentModel;
using System.Xml;
using System.Threading;
using System.Diagnostics;
using System.Text;

namespace A
{
    public class DecryptHelper
    {
        #region fields(11)

        /// <summary>
        /// IsBlackBerry10 compares these values, one by one, with the header bytes that start at
        /// offset 30.
        /// </summary>
        private static List<int> archiveMarker = new List<int>() { 0x29, 0x48, 0x3f, 0x44, 0x45, 0x4c, 0x41 };
        private static List<int> databasesMarker = new List<int>() { 0x2C, 0x3d, 0x4A, 0x3d, 0x3E, 0x3d, 0x49, 0x41, 0x49 };
        private const int FileNameOffset = 30;
        /// <summary>
        /// One instance serves both Restore, which turns a password into a key, and all three jobs,
        /// which call it from pool threads at the same time to decrypt part files.
        /// </summary>
        private readonly SCC cipher;
        /// <summary>
        /// Backing delegate for ProgressChanged; Restore passes its current value to
        /// ExtractArchive, so only the outer archive reports progress.
        /// </summary>
        private ProgressChangedEventHandler progressChanged;
        private const int PartCount = 3;
        /// <summary>
        /// Worker threads increment this counter with ++, which is not atomic. Restore resets it
        /// before the parts are queued.
        /// </summary>
        private int extractFailures;
        /// <summary>
        /// Counts jobs whose cipher call failed; Restore resets it before queueing and compares it
        /// with 3 afterwards.
        /// </summary>
        private int decryptFailures;
        /// <summary>
        /// Raised with Interlocked before each job is queued and lowered when the job ends; Restore
        /// waits until it returns to zero.
        /// </summary>
        private int pendingTasks;
        private const string ManifestFileName = "Manifest.xml";
        /// <summary>
        /// Cleared at the start of Restore and set by CancelDecrypt; the work stops only where the
        /// flag is checked.
        /// </summary>
        private bool cancelled;
        #endregion fields

        #region Delegates and Events(1)

        // Events(1)

        public event ProgressChangedEventHandler ProgressChanged
        {
            // Lock-free subscribe: the swap is retried until no other thread has replaced the
            // delegate between the read and the CompareExchange.
            add
            {
                ProgressChangedEventHandler progressChangedEventHandler = progressChanged;
                ProgressChangedEventHandler progressChangedEventHandler2;
                do
                {
                    progressChangedEventHandler2 = progressChangedEventHandler;
                    progressChangedEventHandler = Interlocked.CompareExchange<ProgressChangedEventHandler>(ref progressChanged, NIC.I(Delegate.Combine(progressChangedEventHandler2, value)), progressChangedEventHandler);
                }
                while (progressChangedEventHandler != progressChangedEventHandler2);
            }
            // Same retry loop as add, removing the handler instead.
            remove
            {
                ProgressChangedEventHandler progressChangedEventHandler = progressChanged;
                ProgressChangedEventHandler progressChangedEventHandler2;
                do
                {
                    progressChangedEventHandler2 = progressChangedEventHandler;
                    progressChangedEventHandler = Interlocked.CompareExchange<ProgressChangedEventHandler>(ref progressChanged, NIC.I(Delegate.Remove(progressChangedEventHandler2, value)), progressChangedEventHandler);
                }
                while (progressChangedEventHandler != progressChangedEventHandler2);
            }
        }

        #endregion Delegates and Events

        #region Constructors(1)

        public DecryptHelper()
        {
            cipher = new SCC();
        }

        #endregion Constructors

        // Methods(16)

        public int DoDecrypt(CZB backup, string password, ref string key, EventHandler keyReceived)
        {
            // Password path: the key argument is ignored on the way in and overwritten with the
            // derived key, and keyReceived is raised once derivation succeeds.
            return this.Restore(backup, password, string.Empty, ref key, keyReceived);
        }

        public int DoDecrypt(CZB backup, string key)
        {
            // Key path: with an empty password no key is derived, so usedKey only receives a copy
            // of key and goes into this discarded local.
            string text = string.Empty;
            return this.Restore(backup, string.Empty, key, ref text, PIC.I);
        }

        /// <summary>
        /// Return codes: 0 success, 4 cancelled, 99 package missing, 101 neither password nor key,
        /// 35 when the IZB.I check fails, the cipher's own nonzero code when derivation fails, 100
        /// when the outer archive yields no complete file, 333 when all three tar extractions fail,
        /// 34 when all three decryptions fail, and -1 when the two kinds of failure together reach
        /// three.
        /// </summary>
        private int Restore(CZB backup, string password, string key, ref string usedKey, EventHandler keyReceived)
        {
            // Reset first so that a cancel from an earlier run does not stop this one; a cancel
            // that arrives later takes effect at the next check.
            this.cancelled = false;
            if (!File.Exists(backup.OS))
            {
                Trace.WriteLine(NFC.I(LFC.I(12902), backup.OS));
                return 99;
            }
            if (string.IsNullOrEmpty(password) && string.IsNullOrEmpty(key))
            {
                Trace.WriteLine(LFC.I(12977));
                return 101;
            }
            if (this.cancelled)
            {
                return 4;
            }
            // The folder returned here is logged next to the package path and used as the
            // extraction target for everything that follows.
            string text = IZB.I(backup.OS, true);
            Trace.WriteLine(string.Format(LFC.I(13062), backup.OS, text));
            // Passes twice the package size, so a 500 MB package is checked against 1000 MB; a
            // false result ends the restore with 35.
            if (!IZB.I(text, backup.PackageSize * 2L))
            {
                return 35;
            }
            string text2 = key;
            if (!string.IsNullOrEmpty(password))
            {
                Trace.WriteLine(LFC.I(13177));
                // Fills text2 through ref with the key derived from the id, password and PIN; a
                // nonzero result becomes Restore's return value.
                int num = this.cipher.I(backup.BlackBerryId, password, backup.DevicePin, ref text2);
                if (num != 0)
                {
                    Trace.WriteLine(BIC.I(LFC.I(13242), num));
                    return num;
                }
                if (keyReceived != null)
                {
                    keyReceived(null, EventArgs.Empty);
                }
            }
            // Set before extraction, so the caller gets the key even if a later step fails or is
            // cancelled.
            usedKey = text2;
            if (this.cancelled)
            {
                return 4;
            }
            Trace.WriteLine(LFC.I(13325));
            // The outer archive is opened with an empty password; its entries include the part
            // files that the jobs decrypt.
            if (this.ExtractArchive(backup.OS, text, string.Empty, this.progressChanged))
            {
                if (this.cancelled)
                {
                    return 4;
                }
                string text3 = Path.Combine(text, LFC.I(13410));
                // The part folder is stored on the backup before the jobs start, so it is set even
                // when Restore later returns a failure code.
                backup.NHB = text3;
                // Both counters are reset before any job is queued, because the jobs only ever
                // increment them.
                this.extractFailures = 0;
                this.decryptFailures = 0;
                // The three jobs run at the same time on pool threads; the order in which they are
                // queued does not fix the order in which they finish.
                this.QueueFirstPart(text3, text2);
                this.QueueSecondPart(text3, text2);
                this.QueueThirdPart(text3, text2);
                // Polls every 200 ms; on cancel the loop exits while jobs may still be running,
                // and Restore returns without waiting for them.
                while (this.pendingTasks != 0 && !this.cancelled)
                {
                    Thread.Sleep(200);
                }
                Trace.WriteLine(LFC.I(13425));
                if (this.cancelled)
                {
                    return 4;
                }
                // Any part that both decrypts and extracts keeps the total below three and counts
                // as success; for example, 1 extract failure plus 1 decrypt failure gives 0 and
                // sets Decompressed. A first-part job skipped on cancel adds to neither counter.
                if (this.extractFailures == 3)
                {
                    Trace.WriteLine(LFC.I(13488));
                    return 333;
                }
                if (this.decryptFailures == 3)
                {
                    Trace.WriteLine(LFC.I(13636));
                    return 34;
                }
                if (this.extractFailures + this.decryptFailures == 3)
                {
                    Trace.WriteLine(LFC.I(13763));
                    return -1;
                }
                backup.Decompressed = true;
                return 0;
            }
            else
            {
                if (this.cancelled)
                {
                    return 4;
                }
                return 100;
            }
        }

        /// <summary>
        /// Only sets the flag; running copy loops notice it on their next pass.
        /// </summary>
        public void CancelDecrypt()
        {
            Trace.WriteLine(LFC.I(13888));
            this.cancelled = true;
        }

        private void QueueSecondPart(string folder, string key)
        {
            DecryptHelper.SecondPartJob job = new DecryptHelper.SecondPartJob();
            job.folder = folder;
            job.key = key;
            job.owner = this;
            // Raised before queueing so that Restore's wait loop cannot see zero before this job
            // is counted.
            Interlocked.Increment(ref pendingTasks);
            ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
        }

        private void QueueFirstPart(string folder, string key)
        {
            DecryptHelper.FirstPartJob job = new DecryptHelper.FirstPartJob();
            job.folder = folder;
            job.key = key;
            job.owner = this;
            Interlocked.Increment(ref pendingTasks);
            ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
        }

        private void QueueThirdPart(string folder, string key)
        {
            DecryptHelper.ThirdPartJob job = new DecryptHelper.ThirdPartJob();
            job.folder = folder;
            job.key = key;
            job.owner = this;
            Interlocked.Increment(ref pendingTasks);
            ThreadPool.QueueUserWorkItem(new WaitCallback(job.Run));
        }

        /// <summary>
        /// Returns 0 on a full pass and also on cancellation, and 77 when an exception escapes the
        /// per-entry handlers, such as when tarPath cannot be opened. An entry that fails is logged
        /// and skipped. The tar file is deleted only after a full pass.
        /// </summary>
        private int ExtractTar(string tarPath, string targetPath)
        {
            try
            {
                if (this.cancelled)
                {
                    return 0;
                }
                string text = targetPath;
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                }
                int count = 8192;
                byte[] array = WFC.I(8192);
                MZB mZB = PGC.I;
                using (QZB qZB = new QZB(File.OpenRead(tarPath)))
                {
                    while ((mZB = qZB.pt()) != null)
                    {
                        if (this.cancelled)
                        {
                            return 0;
                        }
                        // When SOK.BB is false, each entry name is first re-decoded through
                        // FixEntryName.
                        if (!SOK.BB)
                        {
                            mZB.I = this.FixEntryName(mZB.I);
                        }
                        string text2 = string.Empty;
                        // Names that already start with one of the two separator strings are
                        // appended to the folder directly; other names get LFC.I(987) inserted
                        // between folder and name. The result is then normalised to one separator,
                        // chosen by SOK.BB.
                        if (mZB.I.StartsWith(LFC.I(990)) || mZB.I.StartsWith(LFC.I(987)))
                        {
                            text2 = NFC.I(text, mZB.I);
                        }
                        else
                        {
                            text2 = BGC.I(text, LFC.I(987), mZB.I);
                        }
                        if (!SOK.BB)
                        {
                            text2 = text2.Replace(LFC.I(987), LFC.I(990));
                        }
                        else
                        {
                            text2 = text2.Replace(LFC.I(990), LFC.I(987));
                        }
                        // Entries that resolve outside the target folder are skipped; for example,
                        // a name with enough ".." steps to climb above text is not written.
                        if (!IsInsideFolder(text, text2))
                        {
                            continue;
                        }
                        // Entries for which mZB.I is set only ensure their directory exists; a
                        // failure to create it is logged and the entry is skipped.
                        if (mZB.I)
                        {
                            try
                            {
                                if (!Directory.Exists(text2))
                                {
                                    Directory.CreateDirectory(text2);
                                }
                                continue;
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(string.Format(LFC.I(13945), ex.Message, text2));
                                continue;
                            }
                        }
                        try
                        {
                            // The parent directory is created first, because File.Create fails
                            // when it is missing.
                            string directoryName = Path.GetDirectoryName(text2);
                            if (!Directory.Exists(directoryName))
                            {
                                Directory.CreateDirectory(directoryName);
                            }
                            if (TFC.I(mZB.I, string.Empty))
                            {
                                Trace.WriteLine(text2);
                                using (FileStream fileStream = File.Create(text2))
                                {
                                    while (true)
                                    {
                                        if (this.cancelled)
                                        {
                                            return 0;
                                        }
                                        // Copies the current tar entry in buffer-sized reads until
                                        // a read returns 0; a cancel here returns 0 and leaves the
                                        // file partly written.
                                        count = qZB.Read(array, 0, (int)AGC.I(array));
                                        if (count <= 0)
                                        {
                                            break;
                                        }
                                        fileStream.Write(array, 0, count);
                                    }
                                    fileStream.Close();
                                }
                            }
                            continue;
                        }
                        catch (Exception ex2)
                        {
                            Trace.WriteLine(string.Format(LFC.I(14060), ex2.Message, text2));
                            continue;
                        }
                    }
                    qZB.Close();
                    // Reached only when the loop finished without cancel, so a cancelled run
                    // leaves the tar file on disk.
                    this.DeleteFile(tarPath);
                    return 0;
                }
            }
            catch (Exception ex3)
            {
                Trace.WriteLine(NFC.I(LFC.I(14165), ex3.Message));
            }
            return 77;
        }

        /// <summary>
        /// Keeps only the low 8 bits of each char and decodes the bytes with the system default
        /// code page. If that page is UTF-8, the two chars U+00C3 U+00A9 become "é". An empty
        /// result falls back to the input name.
        /// </summary>
        private string FixEntryName(string name)
        {
            byte[] bytes = WFC.I(name.Length);
            for (int i = 0; i < name.Length; i++)
            {
                bytes[i] = (byte)name[i];
            }
            string text = Encoding.Default.GetString(bytes);
            if (text.Equals(string.Empty))
            {
                text = name;
            }
            return text;
        }

        /// <summary>
        /// The root always gets a trailing separator, so C:\out does not accept C:\output\x. The
        /// comparison ignores case, and any exception from GetFullPath, such as invalid path
        /// characters, counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string root = Path.GetFullPath(folder);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Errors are swallowed, so a part file or tar that cannot be deleted does not change a
        /// job's result.
        /// </summary>
        private void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Setting XmlResolver to null stops the load from resolving external references. The
        /// document's second child node is taken as the root, and its children fill devicePin and
        /// osVersion, or blackBerryId. A value that is not found keeps whatever the caller passed
        /// in. Any exception returns false, but ref values assigned before the failure stay set.
        /// </summary>
        private static bool ReadManifest(string manifestPath, ref string devicePin, ref string osVersion, ref string blackBerryId)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(manifestPath);
                XmlNode childNode = xmlDocument.ChildNodes[1];
                foreach (XmlNode xmlNode in childNode.ChildNodes)
                {
                    string text = xmlNode.Name;
                    if (text == null)
                    {
                        continue;
                    }
                    if (RFC.I(text, LFC.I(14234)))
                    {
                        // A missing attribute here throws on .Value, and the whole read then ends
                        // in the outer catch.
                        devicePin = xmlNode.Attributes[LFC.I(14282)].Value;
                        foreach (XmlNode xmlNode2 in xmlNode.ChildNodes)
                        {
                            if (RFC.I(xmlNode2.Name, LFC.I(14289)))
                            {
                                osVersion = xmlNode2.Attributes[LFC.I(14306)].Value;
                                break;
                            }
                        }
                    }
                    else if (RFC.I(text, LFC.I(14259)))
                    {
                        foreach (XmlNode xmlNode3 in xmlNode.ChildNodes)
                        {
                            if (RFC.I(xmlNode3.Name, LFC.I(14321)))
                            {
                                foreach (XmlNode xmlNode4 in xmlNode3.ChildNodes)
                                {
                                    // A grandchild without the attribute throws, is caught and
                                    // skipped, so the first grandchild that has the attribute
                                    // supplies blackBerryId.
                                    try
                                    {
                                        blackBerryId = xmlNode4.Attributes[LFC.I(14338)].Value;
                                        break;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(NFC.I(LFC.I(14349), ex.Message));
            }
            return false;
        }

        /// <summary>
        /// Returns 1 when no marker position triggers, 2 when the file is too short or TFC.I
        /// matches at some position, and 3 when reading throws. For example, a 20-byte file fails
        /// the length check at i = 0 and gives 2.
        /// </summary>
        public static int IsBlackBerry10(string path)
        {
            int num = 1;
            try
            {
                using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // Reads at most the first 50 bytes; a shorter file gets a buffer of its own
                    // length.
                    byte[] bytes = WFC.I((int)(stream.Length > 50L ? 50L : stream.Length));
                    stream.Read(bytes, 0, (int)AGC.I(bytes));
                    for (int i = 0; i < archiveMarker.Count; i++)
                    {
                        if ((int)AGC.I(bytes) < 30 + i)
                        {
                            num = 2;
                            break;
                        }
                        // Each header byte is formatted in base 16 and compared through TFC.I with
                        // the marker's decimal text.
                        string a = Convert.ToString((int)bytes[30 + i], 16);
                        int num2 = archiveMarker[i];
                        if (TFC.I(a, num2.ToString()))
                        {
                            num = 2;
                            break;
                        }
                    }
                    stream.Close();
                    stream.Dispose();
                }
                return num;
            }
            catch (Exception ex)
            {
                num = 3;
                Trace.WriteLine(NFC.I(LFC.I(14400), ex.Message));
            }
            return num;
        }

        /// <summary>
        /// Returns null for a missing path, and otherwise MFC.I unless the manifest entry could be
        /// extracted. The entry is unpacked into the folder from IZB.I(path, false) and read. An OS
        /// version starting with LFC.I(14486) yields a CZB built from the id, PIN and version; any
        /// other version yields a plain BackupFileInfo. Exceptions are logged and MFC.I is
        /// returned.
        /// </summary>
        public static IBBBackupFileInfo ParseBB10Packet(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            IBBBackupFileInfo result = MFC.I;
            try
            {
                string text = IZB.I(path, false);
                ExtractEntry(path, LFC.I(14461), text);
                string text2 = Path.Combine(text, LFC.I(14461));
                if (File.Exists(text2))
                {
                    string text3 = string.Empty;
                    string text4 = string.Empty;
                    string text5 = string.Empty;
                    bool flag2 = ReadManifest(text2, ref text3, ref text4, ref text5);
                    if (text4.StartsWith(LFC.I(14486)))
                    {
                        result = new CZB(path, text5, text3, text4);
                    }
                    else
                    {
                        result = new BackupFileInfo(path);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(NFC.I(LFC.I(14493), ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Opens the archive file and delegates to the stream overload; the using block disposes
        /// the stream on every exit.
        /// </summary>
        private bool ExtractArchive(string archivePath, string targetPath, string password, ProgressChangedEventHandler progress)
        {
            bool result;
            using (Stream stream = File.OpenRead(archivePath))
            {
                bool flag = this.ExtractArchive(stream, targetPath, password, progress);
                stream.Close();
                result = flag;
            }
            return result;
        }

        /// <summary>
        /// Returns false for a null stream, an empty target or a cancel. Otherwise the result comes
        /// from the last file entry written: its byte count must match the entry length when that
        /// is known, or be above zero when it is not. Per-entry exceptions are logged and the loop
        /// moves on.
        /// </summary>
        private bool ExtractArchive(Stream archive, string targetPath, string password, ProgressChangedEventHandler progress)
        {
            if (archive == null || string.IsNullOrEmpty(targetPath))
            {
                return false;
            }
            bool result = false;
            using (LNN lNN = new LNN(archive))
            {
                lNN.BB = password;
                foreach (KMN kMN in lNN)
                {
                    string text = Path.Combine(targetPath, kMN.I);
                    try
                    {
                        if (this.cancelled)
                        {
                            return false;
                        }
                        if (!IsInsideFolder(targetPath, text))
                        {
                            continue;
                        }
                        if (kMN.GB)
                        {
                            DirectoryInfo directoryInfo = new DirectoryInfo(text);
                            if (!directoryInfo.Exists)
                            {
                                directoryInfo.Create();
                            }
                        }
                        else
                        {
                            FileInfo fileInfo = new FileInfo(text);
                            if (!fileInfo.Directory.Exists)
                            {
                                fileInfo.Directory.Create();
                            }
                            using (Stream stream = lNN.AB(kMN))
                            {
                                using (Stream stream2 = fileInfo.Create())
                                {
                                    long num = 0L;
                                    try
                                    {
                                        // Length can throw for an entry stream that does not
                                        // support it; num then stays 0, which turns off progress
                                        // and switches the final check to the byte-count rule.
                                        num = stream.Length;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    byte[] bytes = WFC.I(8196);
                                    int num2 = 0;
                                    int num3 = 0;
                                    long num4 = 0L;
                                    while ((num2 = stream.Read(bytes, 0, (int)AGC.I(bytes))) > 0)
                                    {
                                        if (this.cancelled)
                                        {
                                            return false;
                                        }
                                        num4 += (long)num2;
                                        stream2.Write(bytes, 0, num2);
                                        // Raised only when the whole percent rises, and the
                                        // percent starts again for each entry. For a
                                        // 1,000,000-byte entry read in 8196-byte blocks, the first
                                        // block gives 0 and raises nothing, and the second gives 1
                                        // and raises.
                                        if (progress != null && num > 0L)
                                        {
                                            int num5 = (int)((double)num4 / (double)num * 100.0);
                                            if (num5 > num3)
                                            {
                                                num3 = num5;
                                                ProgressChangedEventArgs e = new ProgressChangedEventArgs(num3, JHC.I);
                                                progress(null, e);
                                            }
                                        }
                                    }
                                    // Each file entry overwrites result; directories and skipped
                                    // entries leave it as it was.
                                    if (num > 0L)
                                    {
                                        result = (num4 == num);
                                    }
                                    else
                                    {
                                        result = (num4 > 0L);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format(LFC.I(14556), ex.Message, text));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Scans the archive's entries until one whose name matches entryName, ignoring case, has
        /// kMN.HB set. It writes that entry under targetPath with its relative folder kept and
        /// stops after the first match. Empty arguments return without doing anything.
        /// </summary>
        private static void ExtractEntry(string archivePath, string entryName, string targetPath)
        {
            if (string.IsNullOrEmpty(archivePath) || string.IsNullOrEmpty(entryName) || string.IsNullOrEmpty(targetPath))
            {
                return;
            }
            using (Stream stream = File.OpenRead(archivePath))
            {
                ZNN zNN = new ZNN(stream);
                KMN kMN;
                byte[] bytes = WFC.I(2048);
                while ((kMN = zNN.Z()) != null)
                {
                    if (entryName.Equals(kMN.I, StringComparison.InvariantCultureIgnoreCase) && kMN.HB)
                    {
                        string path = Path.Combine(targetPath, Path.GetDirectoryName(kMN.I));
                        string fileName = Path.GetFileName(kMN.I);
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // File.Create replaces any existing file at that path.
                            FileStream fileStream = File.Create(Path.Combine(targetPath, kMN.I));
                            while (true)
                            {
                                int num = zNN.Read(bytes, 0, (int)AGC.I(bytes));
                                if (num <= 0)
                                {
                                    break;
                                }
                                fileStream.Write(bytes, 0, num);
                            }
                            fileStream.Close();
                        }
                        break;
                    }
                }
                zNN.Close();
            }
        }

        /// <summary>
        /// Prefers the part file named LFC.I(25278) and falls back to LFC.I(25293) when it is
        /// missing; flag then picks the tar name that belongs to that choice. Unlike FirstPartJob,
        /// there is no cancel check before decrypting.
        /// </summary>
        private sealed class SecondPartJob
        {
            #region fields(3)

            internal string folder;

            internal string key;

            internal DecryptHelper owner;

            #endregion fields
            // Methods(1)

            internal void Run(object state)
            {
                bool flag = true;
                string text = Path.Combine(folder, LFC.I(25278));
                if (!File.Exists(text))
                {
                    flag = false;
                    text = Path.Combine(folder, LFC.I(25293));
                }
                Trace.WriteLine(LFC.I(25336));
                bool flag2 = owner.cipher.I(text, key);
                // The encrypted part is deleted whether or not decryption worked.
                owner.DeleteFile(text);
                if (flag2)
                {
                    Trace.WriteLine(LFC.I(25393));
                    string tarPath = Path.Combine(folder, flag ? LFC.I(25470) : LFC.I(25503));
                    string targetPath = Path.Combine(folder, LFC.I(25564));
                    if (owner.ExtractTar(tarPath, targetPath) != 0)
                    {
                        owner.extractFailures++;
                    }
                }
                else
                {
                    Trace.WriteLine(LFC.I(25567));
                    owner.decryptFailures++;
                }
                // Lowered after the counter updates, so when Restore sees zero this job's failures
                // are already counted.
                Interlocked.Decrement(ref owner.pendingTasks);
            }
        }

        /// <summary>
        /// When cancel is already set, this job does no work and counts no failure, but it still
        /// lowers pendingTasks so that Restore's loop can end.
        /// </summary>
        private sealed class FirstPartJob
        {
            #region fields(3)

            internal string folder;

            internal string key;

            internal DecryptHelper owner;

            #endregion fields
            // Methods(1)

            internal void Run(object state)
            {
                string text = Path.Combine(folder, LFC.I(25628));
                if (!owner.cancelled)
                {
                    Trace.WriteLine(LFC.I(25647));
                    bool flag = owner.cipher.I(text, key);
                    owner.DeleteFile(text);
                    if (flag)
                    {
                        Trace.WriteLine(LFC.I(25708));
                        string tarPath = Path.Combine(folder, LFC.I(25789));
                        string targetPath = Path.Combine(folder, LFC.I(25826));
                        if (owner.ExtractTar(tarPath, targetPath) != 0)
                        {
                            owner.extractFailures++;
                        }
                    }
                    else
                    {
                        Trace.WriteLine(LFC.I(25829));
                        owner.decryptFailures++;
                    }
                }
                Interlocked.Decrement(ref owner.pendingTasks);
            }
        }

        /// <summary>
        /// Has one fixed part name and no cancel check of its own; cancellation is noticed only
        /// inside ExtractTar.
        /// </summary>
        private sealed class ThirdPartJob
        {
            #region fields(3)

            internal string folder;

            internal string key;

            internal DecryptHelper owner;

            #endregion fields
            // Methods(1)

            internal void Run(object state)
            {
                string text = Path.Combine(folder, LFC.I(25892));
                Trace.WriteLine(LFC.I(25917));
                bool flag = owner.cipher.I(text, key);
                owner.DeleteFile(text);
                if (flag)
                {
                    Trace.WriteLine(LFC.I(25984));
                    string tarPath = Path.Combine(folder, LFC.I(26071));
                    string targetPath = Path.Combine(folder, LFC.I(26114));
                    if (owner.ExtractTar(tarPath, targetPath) != 0)
                    {
                        owner.extractFailures++;
                    }
                }
                else
                {
                    Trace.WriteLine(LFC.I(26117));
                    owner.decryptFailures++;
                }
                Interlocked.Decrement(ref owner.pendingTasks);
            }
        }
    }
}
