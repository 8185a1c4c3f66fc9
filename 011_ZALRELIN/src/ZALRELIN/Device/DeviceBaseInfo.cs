/*
 * Holds the descriptive data of one mobile device (ids, serial numbers, maker, brand, model,
 * icons, platform, OS version and working mode) and raises Changed when a property setter alters
 * any of it. Changes can be batched. BeginUpdate and EndUpdate keep a nesting counter, OnChanged
 * only records a change while that counter is above zero, and the last EndUpdate raises a single
 * Changed. Assign merges another device's data into fields that are still empty. DisplayName
 * builds a readable name from maker, brand, model, alias and working mode. LoadLargeImage runs one
 * shared background task that downloads the large icon into the image cache, trying the alternate
 * images, then the icon URL, then a URL built from the model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Tasks;
using ZALRELIN.Tasks.Download;
using ZALRELIN.Device.Interop;
using ZALRELIN.Configuration;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device
{
    /// <summary>
    /// 设备基本信息
    /// </summary>
    public class DeviceBaseInfo : IDeviceBaseInfo, IMobileAssignable, IDisposable
    {
        private string id;
        /// <summary>
        /// Keeps the first non-empty serial number the device got, even after PSN later changes;
        /// the constructor and the PSN setter are the only places it is written.
        /// </summary>
        private string originalPSN;
        private string psn;
        private string brand;
        private string manufacturer;
        private string model;
        private string friendlyName;
        private string alias;
        private string smallIcon;
        private string largeIcon;
        private string[] alternateImages;
        private string cachedFilePath;
        private string address;
        private Version osVersion;
        private IDeviceNodeInfo deviceNode;

        /// <summary>
        /// Set only by the Model setter when the value actually changes. A model given only to the
        /// constructor leaves it false, so the model-based image fallback in LoadLargeImageWorker
        /// is not tried for it.
        /// </summary>
        private bool modelSeted;
        /// <summary>
        /// True when a change happened inside a BeginUpdate/EndUpdate batch and Changed has not
        /// been raised for it yet; OnChanged resets it to false once it raises the event.
        /// </summary>
        private bool ischanged;
        /// <summary>
        /// Nesting depth of open update batches; Changed is raised only while it is zero.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// True while largeIcon holds the model-based URL found by LoadLargeImageWorker. The
        /// LargeIcon setter clears it, and the Model setter uses it to drop that URL when the model
        /// changes.
        /// </summary>
        private bool largeIconByModel;
        private MobilePlatformID platform;
        private DeviceWorkingMode workingMode;

        /// <summary>
        /// The image load now running, shared by every caller of LoadLargeImage until
        /// OnLoadCompleted sets it back to null.
        /// </summary>
        private AsyncTask loadingTask;
        private readonly SingleAsyncTaskScheduler LoadScheduler = new SingleAsyncTaskScheduler();

        //手机，众所周知的名称
        private static Dictionary<string, string> manufacturerDict = new Dictionary<string, string>
            { 
                {"apple inc.", "Apple" },
                {"samsung electronics co., ltd.", "SAMSUNG"},
                {"samsung electronics co. ltd.", "SAMSUNG"},
                {"huawei incorporated", "HUAWEI"},
                {"lg electronics inc.", "LG"}
            };

        /// <summary>
        /// 初始化<see cref="DeviceBaseInfo"/>类的新实例。
        /// </summary>
        /// <param name="id">设备ID</param>
        /// <param name="psn">序列号</param>
        /// <param name="alias">别名</param>
        /// <param name="manufacturer">OEM</param>
        /// <param name="brand">品牌</param>
        /// <param name="model">型号</param>
        /// <param name="osplatform">平台标识</param>
        /// <param name="smallIcon">设备小图标</param>
        /// <param name="largeIcon">设备大图标</param>
        /// <param name="isUnknown">是否是未知硬件设备</param>
        public DeviceBaseInfo(string id, string psn, string alias, string manufacturer, string brand, string model, MobilePlatformID osplatform, string smallIcon, string largeIcon, bool isUnknown)
        {
            // The counter is raised while the setters below run, so none of them raises Changed
            // during construction; it is lowered again before Refresh.
            this.updateCount++;
            this.id = id;
            this.originalPSN = psn;
            this.psn = psn;
            this.alias = alias;
            this.manufacturer = manufacturer;
            this.brand = brand;
            if (model != null)
            {
                // Removes underscores, dashes and spaces from both ends, for example "-X100 _"
                // becomes "X100", the same rule the Model setter applies.
                model = model.Trim(new char[] { '_', '-', ' ' });
            }
            this.model = model;

            this.OSPlatform = osplatform;
            this.SmallIcon = smallIcon;
            this.LargeIcon = largeIcon;
            this.IsUnknown = isUnknown;
            this.workingMode = DeviceWorkingMode.Normal;
            this.osVersion = new Version();

            this.updateCount--;
            // Refresh is virtual, so an override runs here before the derived class's own
            // constructor body has run.
            Refresh();
        }

        /// <summary>
        /// 初始化<see cref="DeviceBaseInfo"/>类的新实例，ID和序列号取自设备结点（无结点时为空）。
        /// </summary>
        public DeviceBaseInfo(IDeviceNodeInfo usbInfo, string alias, string manufacturer, string model, MobilePlatformID osplatform, string smallIcon, string largeIcon, bool isUnknown)
            : this(usbInfo == null ? string.Empty : usbInfo.Id, usbInfo == null ? string.Empty : usbInfo.SerialNumber, alias, manufacturer, string.Empty, model, osplatform, smallIcon, largeIcon, isUnknown)
        {
            this.deviceNode = usbInfo;
        }

        /// <summary>The device node the information was made from (none for other devices).</summary>
        IDeviceNodeInfo IDeviceBaseInfo.DeviceNode
        {
            get { return this.deviceNode; }
        }

        /// <summary>
        /// 释放由<see cref="DeviceBaseInfo"/>占用的非托管资源，并在必要时释放托管资源。
        /// </summary>
        ~DeviceBaseInfo()
        {
            // The finalizer passes false and Dispose true, so an override leaves managed objects
            // alone when they may already be finalized.
            Dispose(false);
        }

        /// <summary>
        /// 释放由 <see cref="DeviceBaseInfo"/> 类型的实例使用的所有资源。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放由<see cref="DeviceBaseInfo"/>占用的非托管资源，并在必要时释放托管资源。
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// 开始数据更新。
        /// </summary>
        public void BeginUpdate()
        {
            // Batches may nest. Each BeginUpdate needs a matching EndUpdate, usually in a finally
            // block as Assign and AlternateImages do.
            updateCount++;
        }

        /// <summary>
        /// 结束数据更新。
        /// </summary>
        public void EndUpdate()
        {
            updateCount--;
            // Only the outermost EndUpdate raises Changed, and only if a setter reported a change
            // during the batch. An extra EndUpdate drives the count below zero, and OnChanged then
            // stops raising the event.
            if (updateCount == 0 && ischanged)
            {
                OnChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// 重新加载设备信息。
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// 初始化设备信息名称。
        /// </summary>
        protected virtual void InitNames()
        {
        }

        /// <summary>
        /// 返回表示当前 <see cref="Object"/> 的 <see cref="String"/>。
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// 比较当前对象是否与指定的对象相等。
        /// </summary>
        public override bool Equals(object obj)
        {
            IDeviceBaseInfo d = obj as IDeviceBaseInfo;
            if (d != null)
            {
                // Any IDeviceBaseInfo counts as equal when the ids match ignoring case, so infos
                // of different concrete types can be equal; other objects fall back to reference
                // equality.
                return string.Equals(d.Id, id, StringComparison.OrdinalIgnoreCase);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// 获取当前对象的哈希代码。
        /// </summary>
        public override int GetHashCode()
        {
            // The hash ignores case just as Equals does, so ids differing only in case land in
            // the same hash bucket; infos without an id, which Equals counts equal, share hash 0.
            if (!string.IsNullOrEmpty(id))
                return StringComparer.OrdinalIgnoreCase.GetHashCode(id);

            return 0;
        }

        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="source">源对象</param>
        public virtual void Assign(object source)
        {
            IDeviceBaseInfo i = source as IDeviceBaseInfo;
            if (i != null)
            {
                // Every setter below reports through OnChanged, and the batch makes the whole
                // merge raise at most one Changed.
                BeginUpdate();
                try
                {
                    // The id is written to the field directly, so filling it in does not by itself
                    // mark the object changed.
                    if (string.IsNullOrEmpty(this.Id))
                        this.id = i.Id;

                    if (!string.IsNullOrEmpty(i.Manufacturer) && string.IsNullOrEmpty(this.Manufacturer))
                        this.Manufacturer = i.Manufacturer;

                    if (!string.IsNullOrEmpty(i.Brand) && string.IsNullOrEmpty(this.Brand))
                        this.Brand = i.Brand;

                    if (!string.IsNullOrEmpty(i.Model) && string.IsNullOrEmpty(this.Model))
                        this.Model = i.Model;

                    // Unlike the text fields, the platform is overwritten whenever the source has
                    // one, even if this object already holds a different one.
                    if (i.OSPlatform != MobilePlatformID.None)
                        this.OSPlatform = i.OSPlatform;

                    if (!string.IsNullOrEmpty(i.SmallIcon) && string.IsNullOrEmpty(smallIcon))
                        this.SmallIcon = i.SmallIcon;

                    if (!string.IsNullOrEmpty(i.LargeIcon) && string.IsNullOrEmpty(largeIcon))
                        this.LargeIcon = i.LargeIcon;

                    if (string.IsNullOrEmpty(this.Alias) && string.IsNullOrEmpty(alias))
                        this.Alias = i.Alias;

                    if (!string.IsNullOrEmpty(i.PSN) && string.IsNullOrEmpty(psn))
                        this.PSN = i.PSN;

                    // Always copied from the source; IsUnknown is an auto-property, so this raises
                    // no Changed.
                    this.IsUnknown = i.IsUnknown;

                    // Strips a leading brand, then a leading manufacturer, from the model,
                    // ignoring case. The Model setter then trims separators, so with brand "Acme"
                    // the model "Acme_X1" becomes "_X1" and then "X1".
                    string model = this.Model;
                    if (!StringUtils.IsNullOrWhiteSpace(model))
                    {
                        model = model.Trim();
                        string brand = this.Brand;
                        if (!string.IsNullOrEmpty(brand)
                            && model.StartsWith(brand, StringComparison.CurrentCultureIgnoreCase))
                        {
                            model = model.Substring(brand.Length);
                        }
                        string manufacturer = this.Manufacturer;
                        if (!string.IsNullOrEmpty(manufacturer)
                            && model.StartsWith(manufacturer, StringComparison.CurrentCultureIgnoreCase))
                        {
                            model = model.Substring(manufacturer.Length);
                        }
                        this.Model = model;
                    }
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// 加载大图标。
        /// </summary>
        public IAsyncTask LoadLargeImage(SyncCompletedHandler completed, object userState)
        {
            // A second caller that arrives while a load is running gets the same task, and its
            // callback is attached instead of starting another download.
            AsyncTask t = loadingTask;
            if (t != null)
            {
                t.AddCompleteEvent(completed, userState);
                return t;
            }

            // OnLoadCompleted is combined ahead of the caller's handler, so loadingTask is cleared
            // before that handler runs and a call made from inside it starts a fresh load.
            t = new AsyncTask(LoadLargeImageWorker, null, OnLoadCompleted + completed, userState);
            loadingTask = t;
            LoadScheduler.Add(t);
            t.Start();
            return t;
        }

        private void OnLoadCompleted(object sender, SyncCompletedEventArgs e)
        {
            // Clearing the field lets the next LoadLargeImage start a new download, whatever the
            // result of this one.
            loadingTask = null;
        }

        private bool LoadLargeImageWorker(AsyncTask task, object userState)
        {
            bool r = false;
            // When alternate images exist, they alone are tried, and the largeIcon URL and the
            // model fallback are skipped.
            if (this.alternateImages != null && alternateImages.Length > 0)
            {
                r = this.LoadAlternateImages(task, ref this.cachedFilePath);
            }
            else
            {
                // Each attempt writes the downloaded file's path into cachedFilePath only when it
                // succeeds, so a failed attempt leaves the previous path in place.
                r = this.LoadImage(task, this.largeIcon, ref this.cachedFilePath);
                if (!r)
                {
                    string model = Model;
                    // The model fallback needs a model set through the property and not a
                    // placeholder such as "android device" (see ModelDetected).
                    if (modelSeted && !string.IsNullOrEmpty(model) && ModelDetected)
                    {
                        Uri u = new Uri(BaseConfig.Instance.Drivers.DriversDBUrl);
                        // Uses only the scheme and host of the configured drivers database URL;
                        // for model "X 100" the path is /DeviceImages/X100.png, with spaces
                        // removed.
                        string url = string.Format("{0}://{1}/DeviceImages/{2}.png", u.Scheme, u.Host, model.Replace(" ", string.Empty));
                        r = LoadImage(task, url, ref this.cachedFilePath);
                        if (r)
                        {
                            // LargeIcon's setter clears largeIconByModel, so the flag has to be
                            // set after it, or a later model change would keep this URL.
                            LargeIcon = url;
                            largeIconByModel = true;
                        }
                    }
                }
            }
            if (r)
            {
                // On success the task's result is the local cached file path, not the URL.
                task.Result = this.cachedFilePath;
            }
            return r;
        }

        private bool LoadAlternateImages(AsyncTask task, ref string cachedFilePath)
        {
            bool r = false;
            foreach (string largeIcon in this.alternateImages)
            {
                r = this.LoadImage(task, largeIcon, ref cachedFilePath);
                if (r)
                    break;
            }
            return r;
        }

        private bool LoadImage(AsyncTask task, string iconUrl, ref string cachedFilePath)
        {
            bool r = false;
            // An empty URL counts as a failed attempt, and no download is made for it.
            if (!string.IsNullOrEmpty(iconUrl))
            {
                // Downloads into the device image cache folder; the task runs nested inside the
                // loading task through ExecuteTask, and its success decides the result.
                IDownloadFileTask download = DownloadImageFileTask.Get(
                    BaseConfig.Instance.WorkingDirectory.DeviceImageCachePath,
                    iconUrl, DownloadFileExistBehavior.CompareLastWriteTime, null);

                r = task.ExecuteTask(download);
                if (r)
                {
                    cachedFilePath = download.DestFileName;
                }
            }
            return r;
        }

        #region IDeviceBaseInfo Members

        /// <summary>
        /// 当对象数据发生变化时发生。
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// 引发<see cref="Changed"/>事件。
        /// </summary>
        /// <param name="e">事件数据。</param>
        public void OnChanged(EventArgs e)
        {
            // Outside a batch the event fires at once; inside one it is only recorded for
            // EndUpdate.
            if (updateCount == 0)
            {
                EventHandler eh = this.Changed;
                if (eh != null)
                {
                    eh(this, e);
                }
            }
            // With the counter at zero this clears the pending flag after raising; inside a batch
            // it marks a pending change.
            this.ischanged = updateCount != 0;
        }

        /// <summary>
        /// 获取或设置设备的唯一标识。
        /// </summary>
        public string Id
        {
            get { return this.id; }
            set
            {
                if (value != this.id)
                {
                    this.id = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备的序列号。
        /// </summary>
        public virtual string PSN
        {
            get { return this.psn; }
            set
            {
                if (value != psn)
                {
                    this.psn = value;
                    // Example: built with an empty serial number, then PSN = "ABC" gives
                    // OriginalPSN "ABC"; a later PSN = "DEF" leaves it at "ABC".
                    if (string.IsNullOrEmpty(this.originalPSN))
                    {
                        this.originalPSN = value;
                    }
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取设备的原始序列号。
        /// </summary>
        public string OriginalPSN
        {
            get { return this.originalPSN; }
        }

        /// <summary>
        /// 获取或设置设备的别名。
        /// </summary>
        public string FriendlyName
        {
            get { return this.friendlyName; }
            set
            {
                if (value != friendlyName)
                {
                    this.friendlyName = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备的显示的名称
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                // A friendly name that is not blank is returned as it is, with no alias or
                // working-mode suffix.
                string r = this.FriendlyName;
                if (r.IsNullOrWhiteSpace())
                {
                    string model = this.Model;
                    string brand = this.Brand;
                    string manufacturer = this.Manufacturer;
                    string replace;
                    // Only the display name uses the short form of a well-known manufacturer
                    // string; the lookup lowercases and trims the stored value, which itself stays
                    // unchanged.
                    if (manufacturer != null && manufacturerDict.TryGetValue(StringUtils.SafeToLower(manufacturer).Trim(), out replace))
                    {
                        manufacturer = replace;
                    }
                    string alias = this.Alias;

                    //冗余去重
                    if (!string.IsNullOrEmpty(model))
                    {
                        model = model.Trim();
                        // This first strip is case-sensitive and removes a brand prefix in
                        // preference to a manufacturer prefix; at most one of the two is removed.
                        if (!string.IsNullOrEmpty(brand) && model.StartsWith(brand))
                        {
                            model = model.Substring(brand.Length);
                        }
                        else if (!string.IsNullOrEmpty(manufacturer) && model.StartsWith(manufacturer))
                        {
                            model = model.Substring(manufacturer.Length);
                        }
                    }

                    if (!string.IsNullOrEmpty(model))
                    {
                        // The maker goes in front only when the model does not already start with
                        // it, ignoring case. Otherwise the brand is tried the same way, and
                        // otherwise the model is used alone. With manufacturer "Acme", model "X1"
                        // and no brand, the result is "Acme X1".
                        if (!string.IsNullOrEmpty(manufacturer) && !model.StartsWith(manufacturer, StringComparison.CurrentCultureIgnoreCase))
                        {
                            r = manufacturer + " " + model;
                        }
                        else if (!string.IsNullOrEmpty(brand) && !model.StartsWith(brand, StringComparison.CurrentCultureIgnoreCase))
                        {
                            r = brand + " " + model;
                        }
                        else
                        {
                            r = model;
                        }
                    }
                    if (!string.IsNullOrEmpty(alias))
                    {
                        // The alias is appended in parentheses unless the model already starts
                        // with it; "Acme X1" with alias "Phone" becomes "Acme X1(Phone)".
                        if (model == null || !model.StartsWith(alias))
                        {
                            r = r + "(" + alias + ")";
                        }
                    }

                    // This placeholder is used only when there is neither a model nor an alias.
                    if (string.IsNullOrEmpty(r))
                    {
                        r = "Unknown Device";
                    }

                    //对设备的工作状态特别标注
                    string extra = string.Empty;
                    // In Normal mode extra stays empty, and since every string ends with the empty
                    // string, nothing is appended.
                    switch (this.WorkingMode)
                    {
                        case DeviceWorkingMode.Recovery:
                            extra = "(Recovery Mode)";
                            break;
                        case DeviceWorkingMode.DFU:
                            extra = "(DFU Mode)";
                            break;
                        case DeviceWorkingMode.Bootloader:
                            extra = "(Bootloader Mode)";
                            break;
                    }
                    // Prevents a doubled suffix when the name already ends with the mode tag; for
                    // example "Acme X1(Phone)" in Recovery becomes "Acme X1(Phone)(Recovery
                    // Mode)".
                    if (!r.EndsWith(extra, StringComparison.InvariantCultureIgnoreCase))
                    {
                        r += extra;
                    }
                }
                return r;
            }
        }

        /// <summary>
        /// 获取或设置设备的别名。
        /// </summary>
        public string Alias
        {
            get { return this.alias; }
            set
            {
                if (value != alias)
                {
                    this.alias = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备的品牌。
        /// </summary>
        public string Brand
        {
            get { return this.brand; }
            set
            {
                if (value != brand)
                {
                    this.brand = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备的制造商。
        /// </summary>
        public string Manufacturer
        {
            get { return this.manufacturer; }
            set
            {
                if (value != manufacturer)
                {
                    this.manufacturer = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备的型号。
        /// </summary>
        public string Model
        {
            get { return this.model; }
            set
            {
                // The value is trimmed before it is compared, so setting "X1_" when the model is
                // "X1" is no change and raises no event.
                if (value != null) value = value.Trim(new char[] { '_', '-', ' ' });
                if (value != model)
                {
                    modelSeted = true;
                    this.model = value;
                    // An image URL found through the old model no longer fits the new one, so it
                    // is dropped. The field is written directly, without raising a second Changed.
                    if (largeIconByModel)
                    {
                        largeIcon = string.Empty;
                    }
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备的物理地址。
        /// </summary>
        public string Address
        {
            get { return this.address; }
            set
            {
                if (value != this.address)
                {
                    this.address = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 操作系统平台。
        /// </summary>
        public MobilePlatformID OSPlatform
        {
            get { return this.platform; }
            set
            {
                if (value != this.platform)
                {
                    this.platform = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 操作系统版本。
        /// </summary>
        public Version OSVersion
        {
            get { return this.osVersion; }
            set
            {
                // Object.Equals handles null on either side and compares Version values, not
                // references.
                if (!Object.Equals(this.osVersion, value))
                {
                    this.osVersion = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备小图标。
        /// </summary>
        public string SmallIcon
        {
            get { return this.smallIcon; }
            set
            {
                if (value != this.smallIcon)
                {
                    this.smallIcon = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备大图标。
        /// </summary>
        public string LargeIcon
        {
            get { return this.largeIcon; }
            set
            {
                if (value != this.LargeIcon)
                {
                    this.largeIcon = value;
                    this.largeIconByModel = false;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置设备备用图片列表。
        /// </summary>
        public string[] AlternateImages
        {
            get { return this.alternateImages; }
            set
            {
                // Arrays are compared by reference, so passing the same array again after changing
                // its contents is ignored.
                if (value != this.alternateImages)
                {
                    BeginUpdate();
                    try
                    {
                        this.alternateImages = value;
                        string iconUrl = string.Empty;
                        // The first alternate image becomes LargeIcon, or an empty string when the
                        // list is null or empty. Inside the batch, both changes give one Changed.
                        if (value != null && value.Length > 0)
                        {
                            iconUrl = alternateImages[0];
                        }
                        LargeIcon = iconUrl;
                    }
                    finally
                    {
                        EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// 图片Url
        /// </summary>
        public string CachedLargeIcon
        {
            get
            {
                // The path of the last successful download takes precedence, even if LargeIcon has
                // changed since.
                if (!string.IsNullOrEmpty(cachedFilePath))
                {
                    return this.cachedFilePath;
                }

                // Otherwise the expected cache file for the current URL is used if it exists and
                // is not empty; this property never starts a download.
                if (!string.IsNullOrEmpty(this.largeIcon))
                {
                    string path = DownloadImageFileTask.GetImageCacheFilePath(
                        this.largeIcon, BaseConfig.Instance.WorkingDirectory.DeviceImageCachePath);
                    if (!string.IsNullOrEmpty(path))
                    {
                        FileInfo fi = new FileInfo(path);
                        if (fi.Exists && fi.Length > 0)
                        {
                            return path;
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取或设置设备的工作模式。
        /// </summary>
        public DeviceWorkingMode WorkingMode
        {
            get { return this.workingMode; }
            set
            {
                if (value != this.workingMode)
                {
                    this.workingMode = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取是否探测到设备的制造商信息。
        /// </summary>
        public bool ManufacturerDetected
        {
            // Treats the placeholder values "android" and "unknown" (any case) as no manufacturer.
            get { return !string.IsNullOrEmpty(manufacturer) && !string.Equals(manufacturer, "android", StringComparison.OrdinalIgnoreCase) && !string.Equals(manufacturer, "unknown", StringComparison.InvariantCultureIgnoreCase); }
        }

        /// <summary>
        /// 获取是否探测到设备的型号信息。
        /// </summary>
        public bool ModelDetected
        {
            // A model equal, ignoring case, to one of the placeholder names "android", "device",
            // "android device" or "unknown device" counts as not detected, which also turns off
            // the model-based image fallback.
            get { return !string.IsNullOrEmpty(model) && !string.Equals(model, "android", StringComparison.OrdinalIgnoreCase) && !string.Equals(model, "device", StringComparison.OrdinalIgnoreCase) && !string.Equals(model, "android device", StringComparison.OrdinalIgnoreCase) && !string.Equals(model, "unknown device", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// 是否是未知硬件设备
        /// </summary>
        public bool IsUnknown { get; set; }
        #endregion
    }
}
