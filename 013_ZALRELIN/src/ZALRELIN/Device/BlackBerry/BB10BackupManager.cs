/*
 * Keeps the process-wide list of backup packages and their load state behind a lazily created
 * single instance. GetBackupPackets starts a GetPacketsTask that fills packetList and updates
 * LoadPacketState, and AddPacket appends one file directly. The StartDecrypt overloads start
 * decryption tasks for a chosen package. BackupFileArray reads packetList, so one of those two
 * paths must have created the list first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.BlackBerry.Archive;
using ZALRELIN.Device.Tools;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device.BlackBerry
{
    public class BB10BackupManager
    {
        private static BB10BackupManager manager;
        internal List<IBBBackupFileInfo> packetList;
        private SyncState packetSyncState;

        private BB10BackupManager()
        {
        }


        /// <summary>
        /// 获取实例
        /// </summary>
        public static BB10BackupManager Instance
        {
            get
            {
                if (null == manager)
                {
                    manager = new BB10BackupManager();
                }

                return manager;
            }
        }

        public IAsyncTask GetBackupPackets(SyncCompletedHandler handler, object userState)
        {
            // Passes the static instance to the task, which rewrites packetList and
            // LoadPacketState when it runs.
            GetPacketsTask task = new GetPacketsTask(manager, handler, userState);
            task.Start();

            return task;
        }

        /// <summary>
        /// fileInfo must be a BB10BackupFileInfo, in both overloads: each task constructor casts it
        /// and throws InvalidCastException otherwise. getSecretKeyFinish is passed on to
        /// DecryptHelper.DoDecrypt.
        /// </summary>
        public IAsyncTask StartDecrypt(string password, IBBBackupFileInfo fileInfo, EventHandler getSecretKeyFinish, SyncCompletedHandler handler,
            object userState)
        {
            DecryptByPswTask task = new DecryptByPswTask(fileInfo, password, getSecretKeyFinish, handler, userState);
            task.Start();
            return task;
        }

        public IAsyncTask StartDecrypt(IBBBackupFileInfo fileInfo, string secretKey, SyncCompletedHandler handler, object userState)
        {
            DecryptBySTKTask task = new DecryptBySTKTask(fileInfo, secretKey, handler, userState);
            task.Start();
            return task;
        }

        public IBBBackupFileInfo AddPacket(string bbbFilePath)
        {
            // The extension test is a substring match, so ".bbb" passes and so does ".bbbx";
            // ToLower makes it ignore case.
            string ext = System.IO.Path.GetExtension(bbbFilePath).ToLower();
            if (!ext.Contains("bbb"))
            {
                return null;
            }

            if (!File.Exists(bbbFilePath))
            {
                return null;
            }

            IBBBackupFileInfo file = null;
            // A result of 1 means a BB10 package parsed by DecryptHelper, and 2 means a package
            // read as BackupFileInfo. Any other result returns null and adds nothing.
            int res = DecryptHelper.IsBlackBerry10(bbbFilePath);
            if (res == 1)
            {
                file = DecryptHelper.ParseBB10Packet(bbbFilePath);
            }
            else if (res == 2)
            {
                file = new BackupFileInfo(bbbFilePath);
            }

            if (file != null)
            {
                // packetList is created here if GetBackupPackets has not run yet.
                // Duplicates are not filtered here, unlike in GetPacketsTask.AddItem.
                if (packetList == null)
                {
                    packetList = new List<IBBBackupFileInfo>();
                }
                packetList.Add(file);
            }
            return file;
        }

        /// <summary>
        /// 获取备份文件列表
        /// </summary>
        public IBBBackupFileInfo[] BackupFileArray
        {
            // Returns a new array holding the current entries; later changes to the list do not
            // alter it.
            get { return packetList.ToArray(); }
        }

        public SyncState LoadPacketState
        {
            get { return packetSyncState; }
            internal set { packetSyncState = value; }
        }
    }
}
