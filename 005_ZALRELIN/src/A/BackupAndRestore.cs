/*
 * Drives backup and restore runs for one connected device, working in a per-device folder under a
 * backup root and a data root, both of which fall back to paths taken from the device when unset
 * or missing. Most instance methods wrap a device operation obtained from ZAB and run it with FE;
 * they log any exception through OUK and return false or -1 instead of throwing. Z(string, NFJ)
 * runs a backup: it resets the target folder, runs the operation while OnProgressChanged forwards
 * its progress events, checks a status file with GB, and then writes an info file and pulls extra
 * data. I(string, NFJ) runs a restore: it pushes two folders to the device and waits on a device
 * call. Static helpers choose a drive for storage, hash files and text with SHA-1, and patch a
 * file hash into a byte buffer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using ZALRELIN;
using ZALRELIN.Device;
using WUL.Localization;
using WUL.Zip;
using System.Security.Cryptography;

namespace A
{
    internal class BackupAndRestore
    {
        /// <summary>
        /// Created lazily by Z(string) on first use and reused after that. It stays null while
        /// CreateService keeps failing, so each later call tries again.
        /// </summary>
        private UCJ service;
        private string deviceId;

        /// <summary>
        /// Replaced with device.Z through BackupDirectory whenever it is empty or names a directory
        /// that does not exist.
        /// </summary>
        private string backupRoot;
        private PEJ device;
        /// <summary>
        /// BackupDirectory joined with device.HB. UpdateBackupPath recomputes it.
        /// </summary>
        private string backupPath;
        /// <summary>
        /// DataDirectory replaces this with device.AB when it is empty or the directory is missing.
        /// </summary>
        private string dataRoot;

        /// <summary>
        /// Starts as XIJ.I. The wipe and backup runs replace it with the NFJ they are given, and
        /// OnProgressChanged and I(int) then feed that object.
        /// </summary>
        private NFJ progress;
        /// <summary>
        /// backupRoot must be assigned before backupPath, because the BackupDirectory getter reads
        /// it and may overwrite it with device.Z.
        /// </summary>
        public BackupAndRestore(PEJ I)
        {
            this.backupRoot = I.Z;
            this.progress = XIJ.I;
            this.device = I;
            this.deviceId = this.device.HB;
            this.backupPath = System.IO.Path.Combine(BackupDirectory, this.deviceId);
            this.dataRoot = this.device.AB;
        }
        public int I()
        {
            int retval = 0;

            try
            {
                // Builds the per-device check folder the same way the backup run does and passes
                // it to NGJ.Z before the count query. That call's result does not affect the
                // return value.
                string devToCheck = PIJ.I(this.device.Z, YHJ.I(8490), this.device.HB);

                bool b = NGJ.Z(devToCheck);
                retval = la(YHJ.I(8493));
            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(8522), ex.Message), (NUK)16);
                retval = -1;
            }
            // A -1 from la and an exception both end up as -1 here and are returned as 0. For
            // example, la returning -1 gives 0, while la returning 3 gives 3.
            if (retval == -1)
                retval = 0;
            return retval;
        }
        
        /// <summary>
        /// Reports the larger of the current value MC and I, so progress never goes back. With MC
        /// at 40, I = 25 reports 40 and I = 55 reports 55. Does nothing when there is no progress
        /// object, and always returns 0.
        /// </summary>
        public int I(int I)
        {
            if (progress != null)
            {
                if (progress.MC > I)
                    progress.LC(progress.MC);
                else
                    progress.LC(I);
            }
            return 0;
        }

        public bool I(string I)
        {
            bool bOK = true;

            try
            {
                bOK = ZAB.AB(this.device.Z, I, (BKK)null, TIJ.I).FE();
            }
            catch (System.Exception ex)
            {
                bOK = false;
                OUK.I(ZHJ.I(YHJ.I(8585), ex.Message), (NUK)16);
            }

            return bOK;
        }
        /// <summary>
        /// Returns ZMK.I applied to the ZAB.Z result with -1 as its second argument, or -1 after
        /// logging if anything throws.
        /// </summary>
        public int la(string I)
        {
            int retVal = 0;

            try
            {
                retVal = ZMK.I(ZAB.Z(this.device.Z, I, (BKK)null, TIJ.I), -1);
            }
            catch (System.Exception e)
            {
                retVal = -1;
                OUK.I(ZHJ.I(YHJ.I(8626), e.Message), (NUK)16);
            }

            return retVal;
        }
        public bool I(string I, string Z)
        {
            bool bOK = true;

            try
            {
                bOK = ZAB.Z(this.device.Z, I, Z, (BKK)null, TIJ.I).FE();
            }
            catch (System.Exception ex)
            {
                bOK = false;
                OUK.I(ZHJ.I(YHJ.I(8671), ex.Message), (NUK)16);
            }

            return bOK;
        }
        /// <summary>
        /// Restore run that reports the fixed progress steps 10, 30, 90 and 100 to Z. When
        /// device.Z.Major is 5 or lower, nothing is pushed and the method still returns true with
        /// progress at 100.
        /// </summary>
        public bool I(string I, NFJ Z)
        {
            bool bOK = true;

            try
            {
                Z.LC(10);

                OUK.I(YHJ.I(8718), (NUK)16);
                
                if (this.device.Z.Major > 5)
                {
                    Z.LC(30);
                    bOK = CopyToDevice(I);
                    Z.LC(90);

                    if (bOK)
                    {
                        OUK.I(YHJ.I(8769), (NUK)16);
                        // Waits before the device call, then retries it once after a further 3
                        // seconds if the first attempt returns false. The second attempt's result
                        // decides what happens next.
                        Thread.Sleep(2000);

                        bOK = this.device.Z();
                        if (!bOK)
                        {
                            System.Threading.Thread.Sleep(3000);
                            bOK = this.device.Z();
                        }

                        if (bOK)
                        {
                            OUK.I(YHJ.I(8846), (NUK)16);
                            NGJ.Z(I);
                            OUK.I(YHJ.I(8895), (NUK)16);
                        }

                        OUK.I(YHJ.I(8950), (NUK)16);
                    }
                }

                Z.LC(100);
            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(8973), ex.Message), (NUK)16);

                // An exception skips every remaining step, including the report of 100. The
                // closing log line below still runs on every path.
                bOK = false;
            }
            OUK.I(YHJ.I(9030), (NUK)16);
            return bOK;
        }

        /// <summary>
        /// Runs the ZAB.I operation for Z and AB, forwarding progress to BB. The finally block
        /// passes BackupDirectory to NGJ.Z through BB() whether the run succeeds, fails or throws.
        /// </summary>
        public bool I(ZALRELIN.Device.BELVORIA.WipeType I, string Z, string AB, NFJ BB)
        {
            bool bOK = true;

            try
            {
                progress = BB;

                MMK mut = ZAB.I(this.device.Z, Z, AB, (BKK)null, TIJ.I);
                ((NMK)mut).ZE += new System.ComponentModel.ProgressChangedEventHandler(OnProgressChanged);
                bOK = mut.FE();
            }
            catch (System.Exception ex)
            {
                bOK = false;
                OUK.I(ZHJ.I(YHJ.I(9079), ex.Message), (NUK)16);
            }
            finally
            {
                this.BB();
            }

            return bOK;
        }

        /// <summary>
        /// Uses the same never-backwards rule as I(int). A 30 percent event arriving when the
        /// object already shows 45 reports 45 again.
        /// </summary>
        private void OnProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (progress != null)
            {
                if (progress.MC > e.ProgressPercentage)
                    progress.LC(progress.MC);
                else
                    progress.LC(e.ProgressPercentage);
            }
        }

        public bool Z(string I, NFJ Z)
        {
            bool bOK = true;

            try
            {
                progress = Z;
                RunDeviceCommand();
                bool ret = this.Z(false);

                bool ret1 = HB(I);

                // Per-device subfolder inside I, built the same way as in I(). GB later reads the
                // status file found in it.
                string devToCheck = PIJ.I(I, YHJ.I(8490), this.device.HB);

                NGJ.Z(devToCheck);

                MMK mut = ZAB.I(this.device.Z, I, (BKK)null, TIJ.I);
                ((NMK)mut).ZE += new System.ComponentModel.ProgressChangedEventHandler(OnProgressChanged);
                bOK = mut.FE();

                if (bOK == true)
                {
                    // A positive GB check turns a successful run into a failure: device.Z is set
                    // to -31, false is returned, and no info file is written.
                    if (GB(devToCheck))
                    {
                        OUK.I(YHJ.I(9112), (NUK)16);
                        this.device.Z = -31;
                        bOK = false;
                    }
                    else
                    {
                        string mdinfoPath = ZHJ.I(devToCheck, YHJ.I(9169));
                        // The info file is written only when it is absent, so a repeated run keeps
                        // the random id and timestamp from the first file.
                        bool res = EnsureInfoFile(mdinfoPath);

                        // Extra data is pulled only when device.Z.Major is above 5. It goes into
                        // DataDirectory joined with deviceId, and that folder is created first if
                        // needed.
                        if (this.device.Z.Major > 5)
                        {
                            string tempPath = System.IO.Path.Combine(DataDirectory, deviceId);
                            if (!System.IO.Directory.Exists(tempPath))
                                System.IO.Directory.CreateDirectory(tempPath);

                            CopyFromDevice(tempPath);
                        }
                    }
                }
                else
                {
                    OUK.I(YHJ.I(9192), (NUK)16);
                    // Failure here and an exception below both pass BackupDirectory to NGJ.Z
                    // through BB().
                    bool ret32 = BB();
                }
            }
            catch (System.Exception ex)
            {
                bOK = false;
                OUK.I(ZHJ.I(YHJ.I(9237), ex.Message), (NUK)16);

                bool ret32 = BB();
            }

            return bOK;
        }

        public bool Z(bool I = false)
        {
            bool bOK = true;

            try
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
                foreach (System.Diagnostics.Process p in processes)
                {
                    if (p.ProcessName.Contains(YHJ.I(9268)))
                    {
                        p.Kill();
                    }
                }

                if (I == false)
                {
                    System.Threading.Thread.Sleep(5 * 1000);
                }
            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(9303), ex.Message), (NUK)16);
                bOK = false;
            }

            return bOK;
        }

        /// <summary>
        /// Stops the processes without the wait and passes backupRoot to NGJ.Z. Returns true
        /// regardless of either result.
        /// </summary>
        public bool Z()
        {
            bool bOK = this.Z(true);
            bool delRez = NGJ.Z(backupRoot);
            return true;
        }

        /// <summary>
        /// Returns false when device.Z.Major is below 7, and otherwise returns device.Z.I.Z
        /// directly. The code after the try block runs only when reading that value throws, and it
        /// then returns false.
        /// </summary>
        public bool AB(string I, string Z)
        {
            bool bOK = false;

            string path = string.Empty;

            if (this.device.Z.Major < 7)
                return false;

            try
            {
                return this.device.Z.I.Z;
            }
            catch (Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(9374), ex.Message), (NUK)16);
                bOK = false;
            }

            bool delRez = NGJ.Z(path);
            return bOK;
        }

        public bool Z(string I)
        {
            bool bOK = true;            
            try
            {
                if (service == null)
                {
                    bOK = CreateService(out service);

                    if (bOK == false)
                        return false;
                }

                bOK = ZCJ.I(service, I);
            }
            catch (System.Exception e)
            {
                bOK = false;
                OUK.I(ZHJ.I(YHJ.I(9463), e.Message), (NUK)16);
            }

            return bOK;
        }

        /// <summary>
        /// Passes BackupDirectory, after its fallback to device.Z, to NGJ.Z and returns that
        /// result. There is no exception handling here, so errors reach the caller.
        /// </summary>
        public bool BB()
        {
            bool bOK = true;

            bOK = NGJ.Z(BackupDirectory);
            return bOK;
        }


        /// <summary>
        /// Stops the processes without waiting and records the outcome on I: RC becomes (AKK)4 on
        /// success and (AKK)2 on failure. IDJ.AB calls this method with itself as I.
        /// </summary>
        public bool I(NFJ I)
        {
            bool bOK = true;

            bOK = this.Z(true);
            if (bOK)
            {
                I.RC = (AKK)4;
            }
            else
            {
                I.RC = (AKK)2;
            }
            return bOK;
        }

        private bool FlattenSubfolder(string I)
        {
            bool bOK = true;
            try
            {
                string ffPath = System.IO.Path.Combine(I, YHJ.I(9510));
                if (System.IO.Directory.Exists(ffPath) == true)
                {
                    string filename, fpath;
                    string[] ffPathDirs = System.IO.Directory.GetFiles(ffPath);
                    foreach (string ffPathFile in ffPathDirs)
                    {
                        filename = System.IO.Path.GetFileName(ffPathFile);
                        fpath = System.IO.Path.Combine(I, filename);
                        bool ret = NGJ.AB(ffPathFile, fpath, true);
                    }

                    System.IO.Directory.Delete(ffPath, true);
                }
            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(9527), ex.Message), (NUK)16);
                bOK = false;
            }
            return bOK;
        }

        /// <summary>
        /// Calls KEJ.BB with one fixed string on a KEJ created for the device, then disposes it.
        /// Returns false on an exception.
        /// </summary>
        private bool RunDeviceCommand()
        {
            bool bOK = true;
            try
            {
                KEJ kej = new KEJ(this.device);
                bOK = kej.BB(YHJ.I(9574));
                kej.Dispose();
            }
            catch (System.Exception e)
            {
                OUK.I(ZHJ.I(YHJ.I(9599), e.Message), (NUK)16);
                bOK = false;
            }


            return bOK;
        }
        /// <summary>
        /// Calls KEJ.CB twice into folder I, once for each of the two device names that
        /// CopyToDevice pushes to. The second result overwrites the first, so only the second
        /// decides the return value.
        /// </summary>
        private bool CopyFromDevice(string I)
        {
            bool bOK = true;
            try
            {
                KEJ kej = new KEJ(this.device, LEJ.I);
                bOK = kej.CB(YHJ.I(7949), I);
                bOK = kej.CB(YHJ.I(7970), I);

                kej.Dispose();
            }
            catch (System.Exception e)
            {
                OUK.I(ZHJ.I(YHJ.I(9648), e.Message), (NUK)16);
                bOK = false;
            }

            return bOK;
        }

        private bool CopyToDevice(string I)
        {
            bool bOK = true;

            string manifestFile, snapshotUserPath;

            try
            {
                manifestFile = System.IO.Path.Combine(I, YHJ.I(9705));
                snapshotUserPath = System.IO.Path.Combine(I, YHJ.I(9724));

                if (!System.IO.Directory.Exists(manifestFile) || !System.IO.Directory.Exists(snapshotUserPath))
                {
                    return false;
                }

                KEJ kej = new KEJ(this.device, LEJ.I);

                OUK.I(YHJ.I(9737), (NUK)16);

                bOK = kej.BB(manifestFile, YHJ.I(7949));

                if (bOK)
                {
                    OUK.I(YHJ.I(9778), (NUK)16);
                    bOK = kej.BB(snapshotUserPath, YHJ.I(7970));
                }


                kej.Dispose();
            }
            catch (System.Exception e)
            {
                OUK.I(ZHJ.I(YHJ.I(9813), e.Message), (NUK)16);
                bOK = false;
            }
            return bOK;
        }

        private bool ExportDeviceFiles(string I)
        {
            bool bOK = true;
            try
            {
                string manifestFile = System.IO.Path.Combine(I, YHJ.I(9870));
                string snapshotUserPath = System.IO.Path.Combine(I, YHJ.I(9913));
                string spresentationUserPath = System.IO.Path.Combine(I, YHJ.I(9964));
                KEJ kej = new KEJ(this.device, LEJ.I);

                bOK = kej.AB(YHJ.I(10015), manifestFile);
                bOK = kej.AB(YHJ.I(10104), snapshotUserPath);
                bOK = kej.AB(YHJ.I(10201), spresentationUserPath);
            }
            catch (System.Exception e)
            {
                OUK.I(ZHJ.I(YHJ.I(10298), e.Message), (NUK)16);
                bOK = false;
            }

            return bOK;
        }
        
        private bool ImportDeviceFile(string I)
        {
            bool bOK = true;

            try
            {
                KEJ kej = new KEJ(this.device, LEJ.I);
                bOK = kej.Z(I, YHJ.I(10015));
            }
            catch (System.Exception e)
            {
                OUK.I(ZHJ.I(YHJ.I(10343), e.Message), (NUK)16);
                bOK = false;
            }

            return bOK;
        }


        /// <summary>
        /// Writes the device information file unless it already exists
        /// </summary>
        /// <param name="I">Path of the file to create</param>
        /// <returns>false if the file could not be written</returns>
        private bool EnsureInfoFile(string I)
        {
            // An existing file is left untouched and counts as success, so its values are fixed
            // when it is first created.
            if (File.Exists(I))
            {
                return true;
            }

            bool ret = true;

            string mdstr = string.Empty;

            // fixed header
            mdstr = ZHJ.I(mdstr, YHJ.I(10388));
            mdstr = ZHJ.I(mdstr, YHJ.I(10469));
            mdstr = ZHJ.I(mdstr, YHJ.I(10679));
            mdstr = ZHJ.I(mdstr, YHJ.I(10726));
            mdstr = ZHJ.I(mdstr, YHJ.I(10743));

            // device values, each wrapped in a value element
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.CB, YHJ.I(10796));
            mdstr = ZHJ.I(mdstr, YHJ.I(10819));
            // device.JB fills two consecutive value slots.
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.JB, YHJ.I(10796));
            mdstr = ZHJ.I(mdstr, YHJ.I(10868));
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.JB, YHJ.I(10796));
            mdstr = ZHJ.I(mdstr, YHJ.I(10919));

            // Each creation uses a new GUID, with the YHJ.I(10954) text removed and the rest
            // upper-cased.
            System.Guid guidId = System.Guid.NewGuid();
            string productId = guidId.ToString().Replace(YHJ.I(10954), string.Empty).ToUpper();
            mdstr = OIJ.I(mdstr, YHJ.I(1890), productId, YHJ.I(10796));
            mdstr = ZHJ.I(mdstr, YHJ.I(10957));
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.DB, YHJ.I(10796));

            // The local time, formatted with YHJ.I(10992), goes inside its own pair of elements
            // rather than the usual value wrapper.
            System.DateTime now = System.DateTime.Now;
            string strNow = String.Format(YHJ.I(10992), now);
            mdstr = ZHJ.I(mdstr, YHJ.I(11005));
            mdstr = OIJ.I(mdstr, YHJ.I(11064), strNow, YHJ.I(11077));

            mdstr = ZHJ.I(mdstr, YHJ.I(11096));
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.FB, YHJ.I(10796));
            mdstr = ZHJ.I(mdstr, YHJ.I(11147));
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.Z.ToString(), YHJ.I(10796));
            mdstr = ZHJ.I(mdstr, YHJ.I(11204));
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.IB, YHJ.I(10796));
            mdstr = ZHJ.I(mdstr, YHJ.I(11257));
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.HB, YHJ.I(10796));

            mdstr = ZHJ.I(mdstr, YHJ.I(11318));
            mdstr = ZHJ.I(mdstr, YHJ.I(11367));
            mdstr = ZHJ.I(mdstr, YHJ.I(11418));
            // device.HB is written twice: as is, higher up, and upper-cased here.
            mdstr = OIJ.I(mdstr, YHJ.I(1890), this.device.HB.ToUpper(), YHJ.I(10796));

            // closing part
            mdstr = ZHJ.I(mdstr, YHJ.I(11479));
            mdstr = ZHJ.I(mdstr, YHJ.I(11534));
            mdstr = ZHJ.I(mdstr, YHJ.I(11585));
            mdstr = ZHJ.I(mdstr, YHJ.I(2031));

            try
            {
                // FileMode.Create truncates any file that appeared in the meantime.
                // Encoding.UTF8.GetBytes emits no byte-order mark, so the file holds only the text
                // bytes.
                using (FileStream fs = new FileStream(I, FileMode.Create))
                {
                    byte[] content = System.Text.Encoding.UTF8.GetBytes(mdstr);
                    fs.Write(content, 0, content.Length);
                }
            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(11604), ex.Message), (NUK)16);
                ret = false;
            }

            return ret;
        }

        private bool CreateService(out UCJ I)
        {
            I = null;
            try
            {
                I = ZCJ.I();

                return true;
            }
            catch (System.Exception e)
            {
                OUK.I(ZHJ.I(YHJ.I(11655), e.Message), (NUK)16);
            }

            return false;
        }

        /// <summary>
        /// Recomputes backupPath from the current BackupDirectory and device.HB. Leaves it
        /// unchanged when BackupDirectory is empty, and always returns true.
        /// </summary>
        private bool UpdateBackupPath()
        {
            bool bOK = true;

            if (!string.IsNullOrEmpty(BackupDirectory))
            {
                backupPath = System.IO.Path.Combine(BackupDirectory, device.HB);
            }

            return bOK;
        }
        /// <summary>
        /// Reads the status file inside folder I, converts it with XFJ.I, decodes it using the
        /// system default code page and strips three fixed strings. It then looks for a begin
        /// marker followed closely by an end marker. A missing file, a missing begin marker
        /// (IndexOf(end, -1) throws) or any other exception gives false.
        /// </summary>
        public static bool GB(string I)
        {
            bool bOK = false;

            try
            {
                string status = System.IO.Path.Combine(I, YHJ.I(11708));
                if (!File.Exists(status))
                {
                    OUK.I(ZHJ.I(YHJ.I(11737), I), (NUK)16);
                    return bOK;
                }

                System.IO.FileInfo fi = new FileInfo(status);
                long fs = fi.Length;

                FileStream fStr = new FileStream(status, FileMode.Open);

                // The whole file is read in one call, with its length cast to int.
                byte[] b2 = RIJ.I((int)fs);
                fStr.Read(b2, 0, (int)fs);
                fStr.Close();

                byte[] buf2 = RIJ.I((int)fs);
                // buf2 is an out parameter, so XFJ.I replaces the buffer allocated just above. Its
                // bool result is not checked.
                bool tr = XFJ.I(b2, out buf2);

                string t = System.Text.Encoding.Default.GetString(buf2);
                t = t.Replace(YHJ.I(7321), string.Empty).Replace(YHJ.I(7324), string.Empty).Replace(YHJ.I(7327), string.Empty);

                string beg = YHJ.I(11796);
                string end = YHJ.I(11841);
                int fIdx = t.IndexOf(beg);
                // lIdx is the end marker's index minus the begin marker's length. For example, a
                // begin marker at 100 of length 20 with the end marker at 125 gives lIdx 105, a
                // gap of 5, so the result is true. An end marker at 140 gives 120, a gap of 20, so
                // false. A begin marker at index 0 fails the fIdx > 0 test.
                int lIdx = t.IndexOf(end, fIdx) - beg.Length;

                if (lIdx > 0 && fIdx > 0 && (lIdx - fIdx < 10))
                    bOK = true;

            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(11852), ex.Message), (NUK)16);
                bOK = false;
            }

            return bOK;
        }

        public static bool HB(string I)
        {
            bool ret = true;
            try
            {
                bool retTB = NGJ.Z(I);
                System.IO.Directory.CreateDirectory(I);
            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(11909), ex.Message), (NUK)16);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Picks the ready fixed drive with the most free space and returns a fixed folder on it,
        /// creating the folder if needed. Returns an empty string on an exception.
        /// </summary>
        public static string kz()
        {
            string path = string.Empty;
            long free = 0;
            string sys = string.Empty;

            try
            {
                string systemRoot = Path.GetPathRoot(Environment.SystemDirectory);
                System.IO.DriveInfo[] diarr = System.IO.DriveInfo.GetDrives();
                foreach (System.IO.DriveInfo di in diarr)
                {
                    if (di.IsReady && di.DriveType == System.IO.DriveType.Fixed && di.DriveType != System.IO.DriveType.Removable)
                    {
                        // only do this for fixed drives
                        if (di.AvailableFreeSpace > free)
                        {
                            // Strict greater-than keeps the first of two drives with equal free
                            // space. sys is updated at each new maximum, so it ends on the drive
                            // with the most space.
                            free = di.AvailableFreeSpace;
                            // On the system drive, the root comes from a registry value instead,
                            // falling back to the drive name when that value is empty.
                            if (MIJ.I(di.RootDirectory.Name, systemRoot))
                            {
                                sys = UIJ.I(Microsoft.Win32.Registry.GetValue(YHJ.I(11952), YHJ.I(12118), TIJ.I));
                                if (string.IsNullOrEmpty(sys))
                                {
                                    sys = di.Name;
                                }
                            }
                            else
                            {
                                sys = di.Name;
                            }
                        }
                    }
                }

                OUK.I(OIJ.I(YHJ.I(12133), sys, YHJ.I(12168), free.ToString()), (NUK)16);
                path = System.IO.Path.Combine(sys, YHJ.I(12219));

                if (System.IO.Directory.Exists(path) == false)
                {
                    System.IO.DirectoryInfo dInfo = System.IO.Directory.CreateDirectory(path);
                }
            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(12236), ex.Message), (NUK)16);
                path = string.Empty;
            }

            return path;
        }
        /// <summary>
        /// Finds pattern AB in Z, starting at offset 0, and overwrites the 20 bytes starting at the
        /// match with the SHA-1 of file I. Z is changed in place and returned. If the pattern is
        /// absent, Z is returned unchanged after a log entry.
        /// </summary>
        public static byte[] I(string I, byte[] Z, byte[] AB)
        {

            try
            {
                int index = NGJ.BB(Z, AB, 0);
                if (index == -1)
                {
                    OUK.I(ZHJ.I(I, YHJ.I(12275)), (NUK)16);
                    return Z;
                }

                string pcktData = string.Empty;
                // The loop below needs at least 40 characters here, two per hash byte. If hashing
                // fails, pcktData stays empty, indexing it throws, and the catch block returns Z.
                BackupAndRestore.I(I, out pcktData);


                byte[] bptok = RIJ.I(20);
                for (int i = 0; i < 20; ++i)
                {
                    // Characters 2i and 2i+1 are parsed as one hex byte and written to Z[index +
                    // i]; for example, "a1" becomes 0xA1.
                    string s = String.Format(YHJ.I(12310), pcktData[2 * i], pcktData[2 * i + 1]);
                    bptok[i] = byte.Parse(s, System.Globalization.NumberStyles.AllowHexSpecifier);
                    Z[index + i] = bptok[i];
                }
            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(12323), ex.Message), (NUK)16);
            }
            return Z;
        }
        /// <summary>
        /// Returns the SHA-1 of the UTF-8 bytes of the text PIJ.I builds from I, YHJ.I(10954) and
        /// Z, with each hash byte formatted using YHJ.I(12382). Returns an empty string on an
        /// exception.
        /// </summary>
        public static string Z(string I, string Z)
        {
            string retVal = string.Empty;

            try
            {
                string appURG = PIJ.I(I, YHJ.I(10954), Z);
                SHA1CryptoServiceProvider sec = new SHA1CryptoServiceProvider();

                StringBuilder sb = new StringBuilder();
                byte[] data = System.Text.Encoding.UTF8.GetBytes(appURG);
                byte[] restBuf = sec.ComputeHash(data);

                for (int i = 0; i < restBuf.Length; i++)
                {
                    sb.Append(restBuf[i].ToString(YHJ.I(12382)));
                }

                retVal = sb.ToString();

            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(YHJ.I(12387), ex.Message), (NUK)16);
                retVal = string.Empty;
            }

            return retVal;
        }
        public static byte[] lb(string I)
        {
            string data = string.Empty;
            bool ret = BackupAndRestore.I(I, out data);
            byte[] retData = RIJ.I(20);
            int j = 0;
            for (int i = 0; j < data.Length; ++i) 
            {
                retData[i] = System.Convert.ToByte(data.Substring(j, 2), 16);
                j += 2;
            }

            return retData;
        }
        public static bool I(string I, out string Z)
        {
            bool retVal = true;
            Z = string.Empty;

            try
            {
                using (FileStream fs = new FileStream(I, FileMode.Open))
                {
                    using (SHA1Managed sha = new SHA1Managed())
                    {
                        byte[] mdsum = sha.ComputeHash(fs);

                        StringBuilder sb = new StringBuilder((int)SIJ.I(mdsum));
                        byte b;
                        foreach (byte b2 in mdsum)
                        {
                            b = b2;
                            sb.AppendFormat(YHJ.I(12440), b);
                        }

                        Z = sb.ToString();
                    }
                }

            }
            catch (System.Exception ex)
            {
                OUK.I(ZHJ.I(string.Empty, ex.Message), (NUK)16);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Falls back to device.Z when backupRoot is empty or missing, and stores that value back
        /// into backupRoot, so reading this property can change the field. If the fallback
        /// directory is missing too, the check is repeated on every read.
        /// </summary>
        public string BackupDirectory
        {
            get
            {
                if (String.IsNullOrEmpty(backupRoot) || !System.IO.Directory.Exists(backupRoot))
                {
                    backupRoot = device.Z;
                }
                return backupRoot;
            }
        }

        /// <summary>
        /// Applies the same fallback to dataRoot, using device.AB.
        /// </summary>
        public string DataDirectory
        {
            get
            {
                if (String.IsNullOrEmpty(dataRoot) || !System.IO.Directory.Exists(dataRoot))
                {
                    dataRoot = device.AB;
                }
                return dataRoot;
            }
        }
    }
}
