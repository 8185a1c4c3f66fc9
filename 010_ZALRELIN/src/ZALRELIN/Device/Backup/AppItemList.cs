/*
 * Holds every app item of a backup and stores them, with their data entries, as one property list,
 * Apps.list, through the device's file manager. A new app gets a path in the card's Apps folder
 * and an id one above the highest used so far, and loading raises that counter to the highest
 * stored id. Saving accepts changes, gathers app records and nests data records only for apps that
 * have any; loading clears the list and rebuilds apps and their data as accepted. IsInstalled
 * checks the device archive for a file of the given name in the Apps folder, and Find returns the
 * last app with a package name.
 */
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class AppItemList : ReadWriteSyncItemList<AppItem, IDeviceAppItem>, IAppItemList
    {
        private const string AppsListName = "Apps.list";

        /// <summary>
        /// 应用文件夹名
        /// </summary>
        private const string appsFolder = "Apps";

        private AppManager owner;
        /// <summary>
        /// Highest id given out so far, used to link documents to apps; it is raised on load to the
        /// highest id among the loaded apps.
        /// </summary>
        private int maxId;//用于文档关联应用使用，当前最大Id值

        /// <summary>
        /// Initilizes a new instance of the AppItemList class.
        /// </summary>
        public AppItemList(AppManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            AppContent content = new AppContent();

            // App data records are attached only for apps that have any; an app without data
            // has its record's Appdatas cleared.
            this.AcceptChanges();
            content.Applications = this.GetRecords<AppRecord>();
            foreach (AppItem app in this)
            {
                if (app.HasAppdatas)
                {
                    AppRecord record = app.Record;
                    app.Appdatas.AcceptChanges();
                    record.Appdatas = app.Appdatas.GetRecords<AppDataItemRecord>();
                }
                else
                {
                    app.Record.Appdatas = null;
                }
            }

            owner.Device.FileManager.SavePList(AppItemList.AppsListName, content);
            // The list is marked synced only after SavePList returns.
            syncState = Device.SyncState.Sycned;
            return true;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // maxId is not reset here, so the counter only rises: if earlier adds reached 7 and
            // the stored ids top out at 5, the next Add still gives 8.
            ListClear();

            AppContent content = owner.Device.FileManager.LoadPList<AppContent>(AppItemList.AppsListName);
            if (content != null && content.Applications != null)
            {
                foreach (AppRecord apps in content.Applications)
                {
                    AppItem app = new AppItem(owner, apps);
                    ListAdd(app);
                    if (app.Id > maxId)
                        maxId = app.Id;
                    app.AcceptChanges();
                    // Data entries are attached to the app just added, each accepted right away so
                    // it starts with no pending changes.
                    if (apps.Appdatas != null)
                    {
                        foreach (AppDataItemRecord appdataRecord in apps.Appdatas)
                        {
                            AppDataItem data = new AppDataItem(app, appdataRecord);
                            app.Appdatas.ListAdd(data);
                            data.AcceptChanges();
                        }
                    }
                }
            }

            return true;
        }

        #region IAppList 成员

        public IDeviceAppItem Add(string fileName)
        {
            // Only the last segment of the given name is kept before the characters are replaced.
            fileName = PathUtils.ReplaceFileNameInvalidChars(UnixPath.GetFileName(fileName));//去掉Windows文件名中不合法的字符
            // For card root R and "game.apk" the path is R combined with Apps and game.apk.
            AppItem app = new AppItem(owner, UnixPath.Combine(owner.Device.StorageInfos.Card.RootPath, UnixPath.Combine(appsFolder, fileName)));
            base.Add(app);
            // The id is set after the item joins the list; on a fresh empty list maxId starts at
            // 0, so ids run 1, 2, 3.
            app.Id = ++maxId;
            return app;
        }

        public bool IsInstalled(IFileProvider source)
        {
            // Providers that are not IFileSystemInfo, and those with an empty name, report false.
            IFileSystemInfo provider = source as IFileSystemInfo;
            if (provider != null)
            {
                string path = provider.Name;
                if (!string.IsNullOrEmpty(path))
                {
                    // The archive is asked for Apps plus the provider's name as given, without the
                    // character replacement Add applies.
                    return owner.Device.Archive.GetFileInfo(UnixPath.Combine(appsFolder, path)).Exists;
                }
            }
            return false;
        }

        public IDeviceAppItem Find(string packageName)
        {
            //与时序增量推送相关
            //应用按照pkgName查找时，可能出现多个时序号的app，需要考虑，要取时序号最大的那一个
            IDeviceAppItem curApp = null;
            foreach (IDeviceAppItem app in this)
            {
                // The loop keeps going after a match, so the result is the last app in list order
                // with this package name, or null if none.
                if (app.PackageName == packageName)
                    curApp = app;
            }
            return curApp;
        }

        void IAppItemList.Clear()
        {
            base.Clear();
        }

        bool IAppItemList.Remove(IDeviceAppItem value)
        {
            return base.Remove(value);
        }

        void IAppItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IDeviceAppItem IAppItemList.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        #endregion
    }
}
