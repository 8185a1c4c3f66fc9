/*
 * Holds the background work behind BB10BackupManager. Two tasks decrypt a package through
 * DecryptHelper, one with a password and one with a secret key, and GetPacketsTask rebuilds the
 * manager's package list. Each task does its work in OnWork, which calls base.OnWork only after
 * success, and Cancel forwards to the helper when one exists. GetPacketsTask first keeps the
 * packages already decompressed. It then scans the legacy backup folder, the BlackBerry folder
 * under Documents and its subfolders, and the folder named in the desktop settings file, adding
 * each .bbb file once and reporting progress through LoadPacketState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.BlackBerry.Archive;
using ZALRELIN.Device.Tools;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device.BlackBerry
{
    internal class DecryptByPswTask : AsyncTask
    {
        private BB10BackupFileInfo bb10File;
        private string password;
        private DecryptHelper helper;
        private EventHandler getSecretKeyFinish;

        public DecryptByPswTask(IBBBackupFileInfo bb10File, string password, EventHandler getSecretKeyFinish, SyncCompletedHandler handler,
            object userState)
            : base(handler, userState)
        {
            this.bb10File = (BB10BackupFileInfo)bb10File;
            this.password = password;
            this.getSecretKeyFinish = getSecretKeyFinish;
        }

        #region AsyncTask 成员

        /// <summary>
        /// DoDecrypt returns 0 on success; any other value is kept as ErrorCode, and the text it
        /// fills in becomes Result either way. Because &amp;&amp; short-circuits, base.OnWork runs
        /// only when decryption succeeded.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            bool result = false;

            Trace.WriteLine("<MT_BB>have psw, start decrypt, package name: " + bb10File.FilePath);

            helper = new DecryptHelper();
            string resultStr = string.Empty;

            int ret = helper.DoDecrypt(bb10File, password, ref resultStr, getSecretKeyFinish);
            result = (ret == 0);

            Trace.WriteLine("<MT_BB> end decrypt...");
            Trace.Flush();

            Result = resultStr;
            ErrorCode = ret;
            return result && (base.OnWork(workUserState));
        }

        /// <summary>
        /// The helper exists only once OnWork has started, so a Cancel before that reaches only the
        /// base class.
        /// </summary>
        public override void Cancel()
        {
            if (helper != null)
            {
                helper.CancelDecrypt();
            }
            base.Cancel();
        }
        #endregion
    }

    internal class DecryptBySTKTask : AsyncTask
    {
        private BB10BackupFileInfo bb10File;
        private string secretKey;
        private DecryptHelper helper;

        public DecryptBySTKTask(IBBBackupFileInfo bb10File, string secretKey, SyncCompletedHandler handler,
            object userState)
            : base(handler, userState)
        {
            this.bb10File = (BB10BackupFileInfo)bb10File;
            this.secretKey = secretKey;
        }

        #region AsyncTask 成员

        /// <summary>
        /// Unlike the password task, this one sets ErrorCode only on failure and leaves Result
        /// untouched.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            bool result = false;

            Trace.WriteLine("<MT_BB> no psw, start decrypt, package name: " + bb10File.FilePath);

            helper = new DecryptHelper();

            int ret = helper.DoDecrypt(bb10File, secretKey);
            if (ret == 0)
            {   //成功
                result = true;
            }
            else
            {
                base.ErrorCode = ret;
            }

            Trace.WriteLine("<MT_BB> end decrypt...");
            Trace.Flush();
            return result && (base.OnWork(workUserState));
        }

        public override void Cancel()
        {
            if (helper != null)
            {
                helper.CancelDecrypt();
            }
            base.Cancel();
        }

        #endregion
    }


    internal class GetPacketsTask : AsyncTask
    {
        private BB10BackupManager owner;
        private List<string> pathList;

        /// <summary>
        /// pathList belongs to this task and holds the file paths of owner.packetList, so that
        /// AddItem can detect duplicates.
        /// </summary>
        public GetPacketsTask(BB10BackupManager manager, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = manager;
            pathList = new List<string>();
        }

        /// <summary>
        /// 开始任务
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            System.Diagnostics.Trace.WriteLine("<MT_BB> start load packageList....");
            // The state is Syncing before any scan and is set to Aborted or Success at the end,
            // never to a failure value; OnWork itself always returns true.
            owner.LoadPacketState = SyncState.Syncing;
            if (owner.packetList == null)
            {
                owner.packetList = new List<IBBBackupFileInfo>();
            }
            else
            {
                int tmpCnt = owner.packetList.Count;
                // Walks backward so that removing an entry does not shift the ones still to be
                // visited. Kept entries are inserted at the front of pathList, which leaves it in
                // the same order as the kept packages. Example: [A decompressed, B not, C
                // decompressed] gives packetList [A, C] and pathList [A, C].
                for (int i = tmpCnt - 1; i >= 0; i--)
                {
                    IBBBackupFileInfo info = owner.packetList[i];
                    if (!info.Decompressed)
                    {
                        owner.packetList.Remove(info);
                    }
                    else
                    {
                        pathList.Insert(0, info.FilePath);
                    }
                }
            }

            GetBB7Files();

            GetBB10Files();

            if (this.IsCancelled)
            {
                owner.LoadPacketState = SyncState.Aborted;
            }
            else
            {
                owner.LoadPacketState = SyncState.Success;
            }

            Trace.WriteLine("<MT_BB> end load packagelist....");
            Trace.Flush();

            return true;
        }

        private void AddItem(IBBBackupFileInfo file)
        {
            if (file != null)
            {
                // Matching uses the exact FilePath string. A new path appends both the path and
                // the package. For a known path, the package already listed is moved to the end
                // and the freshly parsed object is dropped.
                int index = pathList.IndexOf(file.FilePath);
                if (index < 0)
                {
                    pathList.Add(file.FilePath);
                    owner.packetList.Add(file);
                }
                else
                {
                    // 加到最后
                    file = owner.packetList[index];
                    owner.packetList.RemoveAt(index);
                    owner.packetList.Add(file);
                }
            }
        }

        public override void Cancel()
        {
            base.Cancel();
        }

        #region 备份文件处理

        /// <summary>
        /// 删除字符串中的不可见字符
        /// </summary>
        /// <param name="surStr">原字符串</param>
        /// <returns>处理后字符串</returns>
        private static string DeleteUnVisibleChar(string surStr)
        {
            // Drops every character whose code is below 16, then trims surrounding whitespace;
            // codes 16 and above are kept. Example: a path ending in a NUL and a space comes back
            // without either.
            StringBuilder sb = new StringBuilder(surStr.Length);
            for (int i = 0; i < surStr.Length; i++)
            {
                int charValue = surStr[i];
                if (charValue >= 16)
                {
                    sb.Append(surStr[i].ToString());
                }
            }
            string resultStr = sb.ToString();

            return resultStr.Trim();
        }

        public void GetBB7Files()
        {
            if (this.IsCancelled)
            {
                return;
            }
            string bakPath = string.Empty;
            // Outside Windows, the path comes from BBS10Util. On Windows it is the FilePath value
            // of the current user's registry key, defaulting to empty when the value is missing;
            // if the key is missing, bakPath stays empty.
            if (!OSUtils.IsWindows)
            {
                BBS10Util.GetBerryBackupPath(out bakPath);
            }
            else
            {
                string regName = @"Software\Research In Motion\Blackberry\BackupRestore";
                RegistryKey key = Registry.CurrentUser.OpenSubKey(regName);
                if (key != null)
                {
                    bakPath = key.GetValue("FilePath", string.Empty).ToString();
                }
            }
            // Invisible characters are stripped before the existence check.
            if (!string.IsNullOrEmpty(bakPath))
            {
                bakPath = DeleteUnVisibleChar(bakPath);
            }
            if (!string.IsNullOrEmpty(bakPath) && Directory.Exists(bakPath))
            {
                FilterBBPacket(bakPath);
            }
            //从配置文件中查看
            if (BaseConfig.Instance != null && !string.IsNullOrEmpty(BaseConfig.Instance.Backup.BlackBerryBackupPath) && bakPath != BaseConfig.Instance.Backup.BlackBerryBackupPath)
            {
                // The configured folder is skipped when it equals the cleaned path, which has
                // already been scanned. FilterBBPacket itself ignores a folder that does not
                // exist.
                string path = BaseConfig.Instance.Backup.BlackBerryBackupPath;
                FilterBBPacket(path);
            }
        }

        private void GetBB10Files()
        {
            if (this.IsCancelled)
            {
                return;
            }
            // Scans Documents\BlackBerry and each of its direct subfolders; FilterBBPacket lists
            // only one level, so deeper folders are not visited.
            string defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                "BlackBerry");
            if (Directory.Exists(defaultPath))
            {
                FilterBBPacket(defaultPath);
                string[] subDirs = Directory.GetDirectories(defaultPath);
                foreach (string dir in subDirs)
                {
                    FilterBBPacket(dir);
                }
            }

            GetBB10FilesFromConfig(defaultPath);
        }

        private void GetBB10FilesFromConfig(string defaultPath)
        {
            if (this.IsCancelled)
            {
                return;
            }

            try
            {
                // Reads Settings.config from the roaming application data folder, falling back to
                // Settings.config.backup when the main file is absent.
                string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Research In Motion\BlackBerry 10 Desktop");
                string file = Path.Combine(path, "Settings.config");
                if (!File.Exists(file))
                {
                    file = Path.Combine(path, "Settings.config.backup");
                }
                if (File.Exists(file))
                {
                    XmlDocument doc = new XmlDocument();
                    // With XmlResolver set to null, external DTDs and entities referenced in the
                    // file are not fetched.
                    doc.XmlResolver = null;
                    doc.Load(file);
                    // The expected nesting is Configuration, then a ConfigurationSection named
                    // User, then a ConfigurationSection named ApplicationOptions, then a
                    // Configuration named BackupFolderLocation whose Value attribute holds the
                    // folder. A node whose element name matches but which lacks the Name attribute
                    // raises NullReferenceException; the catch below logs it and the search ends.
                    foreach (XmlNode root in doc.ChildNodes)
                    {
                        if (root.Name == "Configuration")
                        {
                            foreach (XmlNode node in root.ChildNodes)
                            {
                                if (node.Name == "ConfigurationSection" && node.Attributes["Name"].Value == "User") //查找User节点
                                {
                                    foreach (XmlNode innerNode in node.ChildNodes)
                                    {
                                        if (innerNode.Name == "ConfigurationSection" && innerNode.Attributes["Name"].Value == "ApplicationOptions") //查找ApplicationOptions节点
                                        {
                                            foreach (XmlNode appNode in innerNode.ChildNodes)
                                            {
                                                if (appNode.Name == "Configuration" && appNode.Attributes["Name"].Value == "BackupFolderLocation")
                                                    //获取备份文件默认路径
                                                {
                                                    //默认路径的备份文件在之前已经查找,所以此处不用重复查找
                                                    string backupPath = appNode.Attributes["Value"].Value;
                                                    // Contains, rather than equality, also skips folders
                                                    // whose path includes the Documents\BlackBerry path,
                                                    // such as the subfolders scanned earlier. The method
                                                    // returns after the first BackupFolderLocation
                                                    // entry, whether or not that folder was scanned.
                                                    if (Directory.Exists(backupPath) && !backupPath.Contains(defaultPath))
                                                    {
                                                        FilterBBPacket(backupPath);
                                                    }
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error while reading or walking the file is only traced, so the package scan
                // still finishes.
                System.Diagnostics.Trace.WriteLine("<MT_BB> GetBB10FilesFromConfig Error: " + ex.Message);
            }
        }

        private void FilterBBPacket(string backupDirPath)
        {
            if (this.IsCancelled)
            {
                return;
            }
            if (Directory.Exists(backupDirPath))
            {
                // The extra EndsWith check is needed because on Windows a three-letter pattern
                // such as *.bbb also matches longer extensions like .bbbx.
                string[] fileList = Directory.GetFiles(backupDirPath, "*.bbb");
                if (fileList.Length > 0)
                {
                    foreach (string file in fileList)
                    {
                        if (file.ToLower().EndsWith(".bbb"))
                        {
                            // A result of 1 marks a BB10 package, and 2 a package read as
                            // BackupFileInfo; any other result skips the file.
                            int res = DecryptHelper.IsBlackBerry10(file);
                            if (res == 1)
                            {
                                IBBBackupFileInfo info = DecryptHelper.ParseBB10Packet(file);
                                AddItem(info);
                            }
                            else if (res == 2)
                            {
                                BackupFileInfo archiveFile = new BackupFileInfo(file);
                                AddItem(archiveFile);
                            }

                        }
                    }
                }
            }

        }
        #endregion //备份文件处理
    }
}
