/*
 * Keeps the information shown for a connected iOS device and refreshes it from the device on a
 * background task. Load throttles refreshes: it starts a LoadAsyncTask only when none is running
 * and the last start is over 500 ms old. lastTask_Complete then clears the loading flag and
 * notifies callers that were queued meanwhile. The task reads four value domains from BaseDevice
 * inside one BeginCopyValue/EndCopyValue bracket. It writes typed properties and raw pairs into
 * the dict inherited from DeviceInfo, derives a model name from ProductType and rebuilds the large
 * icon path with a color suffix. Setting BaseDevice fills version, serial, jailbreak and screen
 * size at once, and once a BaseDevice is set, CustomName writes a new name to the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Globalization;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Ios设备信息
    /// </summary>
    class PodDeviceInfo : DeviceInfo, iPodDeviceInfo
    {
        //刷新时间间隔,过小会导致频繁刷新 
        private const int DEVICEINFO_DELAY_REFRESH_TIME = 500;
        //LoadAsync 上次加载时间
        private int lastLoadTime;
        //Load最后一个异步任务
        private LoadAsyncTask lastLoadTask;
        //加载完成事件
        private event SyncCompletedHandler LoadFinish;
        //是否正在加载
        private bool loading;

        /// <summary>
        /// Owning device; in this class it is used only to reach its connection's DeviceNode.
        /// </summary>
        private PodDevice device;
        //基本设备对象
        private IDevice baseDevice;

        /// <summary>
        /// LargeIcon path as first received, before any color suffix; each load rebuilds the icon
        /// from this value, so repeated loads start from the same path instead of editing an
        /// already rewritten one.
        /// </summary>
        private string orgLargeIcon;
        //用户自定义名称
        private string customName;
        //ECID
        private ulong ecid;
        //设备壳色
        private Color enclosureColor;


        //异步执行器
        IAsyncTaskScheduler synchronizer = new SingleAsyncTaskScheduler();

        /// <summary>
        /// The icon path is captured here, before LoadBaseInfo or a load can replace
        /// baseInfo.LargeIcon.
        /// </summary>
        public PodDeviceInfo(PodDevice device, IDeviceBaseInfo baseInfo)
            : base(baseInfo)
        {
            this.device = device;
            this.baseInfo = baseInfo;
            orgLargeIcon = baseInfo.LargeIcon;
        }
        protected override void InitDict()
        {
        }
        void ParseECID(string id)
        {
            string[] args = id.Split('_');
            foreach (string arg in args)
            {
                if (arg.StartsWith("ECID:", StringComparison.InvariantCultureIgnoreCase))
                {
                    UInt64.TryParse(
                        arg.Substring("ECID:".Length),
                        NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture,
                        out ecid);
                    break;
                }
            }
        }
        /// <summary>
        /// Merges another base-info snapshot. Each field is copied only when it carries a value, so
        /// an empty string or an Unspecified platform leaves the current value in place. The PSN
        /// feeds both SerialNumber and UniqueDeviceID. The icon is rewritten on the passed object
        /// itself, using the current SimpleModel, DeviceColor and enclosure color, so it only gains
        /// a suffix once DeviceColor is known.
        /// </summary>
        public override void LoadBaseInfo(IDeviceBaseInfo baseInfo)
        {
            if (!String.IsNullOrEmpty(baseInfo.Manufacturer))
            {
                Manufacturer = baseInfo.Manufacturer;
            }
            if (!String.IsNullOrEmpty(baseInfo.Model))
            {
                this.Model = baseInfo.Model;
            }
            if (baseInfo.OSPlatform != MobilePlatformID.Unspecified)
            {
                OSPlatform = baseInfo.OSPlatform;
            }
            if (!String.IsNullOrEmpty(baseInfo.PSN))
            {
                SerialNumber = baseInfo.PSN;
                // A later load replaces this with the device's own UniqueDeviceID when that key is
                // present.
                UniqueDeviceID = baseInfo.PSN;
            }
            if (!String.IsNullOrEmpty(baseInfo.LargeIcon))
            {
                baseInfo.LargeIcon =
                    AppendLargeIconWithColor(SimpleModel, baseInfo.LargeIcon, DeviceColor, DeviceEnclosureColor);
            }
        }
        /// <summary>
        /// Calls that arrive within 500 ms of the previous start, or while a load is running, start
        /// nothing new; they get back the running task, or the last one if none is running, and
        /// their callback goes to LoadFinish, or gets the last result at once if none is running.
        /// </summary>
        public override IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            //设置刷新时间间隔，避免连续刷新
            if ((lastLoadTask == null || Environment.TickCount - lastLoadTime > DEVICEINFO_DELAY_REFRESH_TIME) && !loading)
            {
                // The stamp is taken at start, not at completion, so the 500 ms window counts from
                // when the last load began. For example, a call 300 ms after a start that finished
                // within 100 ms is still throttled and gets the finished result at once.
                lastLoadTime = Environment.TickCount;
                // The starting caller's callback and userState go to the task itself, not to
                // LoadFinish.
                var loadTask = new LoadAsyncTask(this, callback, userState);
                //设置正在加载标志
                loading = true;
                //绑定加载完成事件
                loadTask.Complete += new EventHandler(lastTask_Complete);
                //记录上次加载的异步任务
                lastLoadTask = loadTask;
                //将加载任务排入任务队列
                synchronizer.Add(loadTask);
                //启动加载任务
                loadTask.Start();
                //返回正在加载的任务
                return loadTask;
            }

            // Reaching here with loading false implies lastLoadTask is non-null, because loading
            // is only set together with it, so the immediate callback below never sees a null
            // task. A queued callback is later invoked with the starting task's AsyncState, not
            // with the userState passed here.
            if (callback != null)
            {
                // Throttled callers are notified together when the current task completes; when
                // none is running, the callback gets the last task's result at once.
                if (!loading)
                    callback(lastLoadTask, new SyncCompletedEventArgs(userState, lastLoadTask.SyncResult, 0, lastLoadTask.ErrorText));
                else
                    LoadFinish += callback;
            }

            // This is the running task, or the last one started; the first call always starts a
            // new task.
            return lastLoadTask;
        }
        /// <summary>
        /// 触发最后一个异步任务完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lastTask_Complete(object sender, EventArgs e)
        {
            // If sender is not a LoadAsyncTask, no queued callback is invoked, yet the snapshot is
            // still removed below and loading is cleared.
            var task = sender as LoadAsyncTask;
            // Snapshot first, so the set of handlers invoked and the set removed afterwards are
            // the same delegate list.
            var theEvent = LoadFinish;
            if (task != null && theEvent != null)
            {
                theEvent(sender, new SyncCompletedEventArgs(
                                  task.AsyncState,
                                  task.SyncResult,
                                  0,
                                  task.ErrorText));
            }

            // Queued callbacks fire at most once; those parked since they were read stay queued
            // for the next task.
            LoadFinish -= theEvent;
            // Cleared last: while queued callbacks run, loading is still true, so a Load call made
            // from one of them is queued on LoadFinish instead of starting a task.
            loading = false;
        }
        /// <summary>
        /// 根据型号和设备壳色生成大图标路径
        /// </summary>
        /// <param name="simpleModel">简单型号</param>
        /// <param name="largeIcon">原始大图标路径</param>
        /// <param name="deviceColor">设备颜色</param>
        /// <param name="deviceEnclosureColor">设备壳色</param>
        /// <returns></returns>
        private static string AppendLargeIconWithColor(string simpleModel, string largeIcon, string deviceColor, Color deviceEnclosureColor)
        {
            // Nothing changes unless both the icon path and the DeviceColor text are present.
            // deviceColor only gates the rewrite; the suffix itself comes from the enclosure
            // color.
            if (!string.IsNullOrEmpty(largeIcon) && !string.IsNullOrEmpty(deviceColor))
            {
                string fileName = Path.GetFileName(largeIcon);
                // directory keeps its trailing separator, e.g. icons/phone.png splits into icons/
                // and phone.png, so the format below joins them by plain concatenation.
                string directory = largeIcon.Substring(0, largeIcon.Length - fileName.Length);
                if (!string.IsNullOrEmpty(simpleModel))
                {
                    // With a simple model, the file name becomes that model without spaces, e.g.
                    // iPhone 4 gives iPhone4, and the old name is dropped from fileName.
                    fileName = simpleModel.Replace(" ", string.Empty);
                }
                // Only the first # is removed, and only in that case is largeIcon rebuilt from the
                // edited name. For example, icons/ipad#.png with no simple model becomes
                // icons/ipad.png.
                if (fileName.Contains("#"))
                {
                    fileName = fileName.Remove(fileName.IndexOf('#'), 1);
                    largeIcon = Path.Combine(directory, fileName);
                }
                // The extension is read from largeIcon, which still holds the original name unless
                // the # case rebuilt it.
                string extension = Path.GetExtension(largeIcon);
                // ToHtml gives the name of a named color or #RRGGBB otherwise, so after trimming
                // and lowering this is e.g. white or e1e4e3. An empty Color gives empty text,
                // which leaves the path as it is.
                string colorText = ColorTranslator.ToHtml(deviceEnclosureColor).TrimStart('#').ToLower();
                if (!string.IsNullOrEmpty(colorText))
                {
                    // With no simple model, a path that already ends in the color text plus
                    // extension is kept, so repeated calls add the suffix once; with a simple
                    // model the name is always rebuilt. For example, simple model iPhone 4,
                    // icons/phone.png and color e1e4e3 give icons/iPhone4_e1e4e3.png.
                    if (!largeIcon.EndsWith(colorText + extension) || !string.IsNullOrEmpty(simpleModel))
                    {
                        largeIcon = string.Format("{0}{1}_{2}{3}",
                            directory,
                            Path.GetFileNameWithoutExtension(fileName),
                            colorText,
                            extension);
                    }
                }
            }
            return largeIcon;
        }
        /// <summary>
        /// Background task that performs one refresh of its PodDeviceInfo; every Load that is not
        /// throttled creates a new one.
        /// </summary>
        class LoadAsyncTask : AsyncExecuteTask
        {
            private PodDeviceInfo deviceInfo;

            public LoadAsyncTask(PodDeviceInfo deviceInfo, SyncCompletedHandler callback, object userState)
                : base(deviceInfo, userState, callback)
            {
                // OnExecute dereferences deviceInfo throughout, so a null one is rejected here
                // with ArgumentNullException.
                if (deviceInfo == null)
                {
                    throw new ArgumentNullException("deviceInfo");
                }

                this.deviceInfo = deviceInfo;
            }

            /// <summary>
            /// Runs one whole refresh. The state goes to Loading, the four value sets are copied
            /// from the device, and typed fields and raw pairs are written. The state then ends as
            /// Loaded or Failed, with Loaded and Changed raised and FireComplete called on each of
            /// the three end paths.
            /// </summary>
            protected override void OnExecute()
            {
                //将基本设备对象保存到一个局部变量
                IDevice baseDevice = deviceInfo.BaseDevice;
                // A null BaseDevice throws on its first use inside this try and lands in the catch
                // below, which marks the load Failed.
                try
                {
                    Loger.WriteLine("Begin Load DeviceInfo", LogLevel.Information);

                    // Stays Loading until one of the end paths below sets Loaded or Failed.
                    deviceInfo.SyncState = SyncState.Loading;
                    // Progress counter handed by reference to IProgressHelper.Async below.
                    int progress = 0;

                    //DeviceInformation
                    //从设备复制键值
                    NSDictionary dict;
                    NSDictionary dict1;
                    NSDictionary dict2;
                    NSDictionary dict3;
                    try
                    {
                        // All four reads share one Begin/End bracket. The finally closes it even
                        // when a read throws, and that exception then goes to the outer catch.
                        baseDevice.BeginCopyValue();
                        // The empty-string domain is the set that DeviceName, ProductType and the
                        // other top-level keys below are read from.
                        dict = baseDevice.CopyValue(string.Empty);
                        dict1 = baseDevice.CopyValue("com.apple.mobile.battery");
                        dict2 = baseDevice.CopyValue("com.apple.international");
                        dict3 = baseDevice.CopyValue("com.apple.mobile.iTunes");
                    }
                    finally
                    {
                        baseDevice.EndCopyValue();
                    }
                    //填充到Dictionary里
                    Dictionary<string, object> deviceInfoDict = deviceInfo.dict;

                    if (deviceInfo != null)
                    {
                        string tmp = NSDictionary.TryGetString(dict, "DeviceName");
                        // The device's current name goes into base.CustomName and the customName
                        // field directly. This bypasses the CustomName setter, so nothing is
                        // written back to the device.
                        deviceInfo.SaveBaseCustomName(tmp);
                        deviceInfo.customName = tmp;

                        object tmpValue;
                        // Each TryGetValue block sets a typed property only when the key exists,
                        // so a key missing in this load keeps the value from an earlier load.
                        if (dict.TryGetValue("PhoneNumber", out tmpValue))
                        {
                            deviceInfo.PhoneNumber = tmpValue.ToString();
                        }

                        if (dict.TryGetValue("WiFiAddress", out tmpValue))
                        {
                            deviceInfo.WiFiAddress = tmpValue.ToString();
                        }
                        if (dict.TryGetValue("InternationalMobileEquipmentIdentity", out tmpValue))
                        {
                            deviceInfo.IMEI = tmpValue.ToString();
                        }

                        if (dict.TryGetValue("MLBSerialNumber", out tmpValue))
                        {
                            deviceInfo.IMSI = tmpValue.ToString();
                        }
                        if (dict.TryGetValue("BasebandBootloaderVersion", out tmpValue))
                        {
                            deviceInfo.Bootloader = tmpValue.ToString();
                        }
                        if (dict.TryGetValue("BasebandVersion", out tmpValue))
                        {
                            deviceInfo.Baseband = tmpValue.ToString();
                        }
                        if (dict.TryGetValue("FirmwareVersion", out tmpValue))
                        {
                            deviceInfo.FirmwareVersion = tmpValue.ToString();
                        }

                        if (dict.TryGetValue("DeviceColor", out tmpValue))
                        {
                            deviceInfo.DeviceColor = tmpValue.ToString();
                        }

                        if (dict.TryGetValue("UniqueDeviceID", out tmpValue))
                        {
                            // Replaces the PSN that LoadBaseInfo stored when the device reports
                            // its own id.
                            deviceInfo.UniqueDeviceID = tmpValue.ToString();
                        }

                        if (dict.TryGetValue("DeviceClass", out tmpValue))
                        {
                            deviceInfo.DeviceClass = tmpValue.ToString();
                        }
                        if (dict.TryGetValue("DeviceClass", out tmpValue))
                        {
                            deviceInfo.DeviceClass = tmpValue.ToString();
                        }

                        if (dict.TryGetValue("ProductType", out tmpValue))
                        {
                            deviceInfo.ProductType = tmpValue.ToString();
                        }

                        if (dict.TryGetValue("ProductVersion", out tmpValue))
                        {
                            tmp = tmpValue.ToString();
                            deviceInfo.OSVersion = tmp;

                            try
                            {
                                // Version needs at least major.minor. For example, 7.1.2 parses,
                                // while a bare 7 throws; the error is swallowed and OSVersionCode
                                // keeps its earlier value, though OSVersion text is already
                                // updated.
                                deviceInfo.OSVersionCode = new Version(tmp);
                            }
                            catch { }
                        }

                        string model = string.Empty;
                        // The display model goes to Model and the short form comes back in model.
                        // For example, iPhone3,1 gives Model iPhone 4 and model iPhone 4, while
                        // iPad3,1 gives New iPad for both.
                        if (!string.IsNullOrEmpty(deviceInfo.ProductType))
                        {
                            deviceInfo.Model = ProductTypeToModel(
                                deviceInfo.ProductType, out model);
                        }

                        // An empty short form, e.g. from a ProductType with no digit, leaves the
                        // earlier SimpleModel in place.
                        if (!string.IsNullOrEmpty(model))
                        {
                            deviceInfo.SimpleModel = model;
                        }

                        object tmp0;
                        if (dict.TryGetValue("PasswordProtected", out tmp0))
                        {
                            // The cast throws when the value is not a boolean, which ends the load
                            // in the catch block.
                            deviceInfo.PasswordProtected = (bool)tmp0;
                        }

                        string findIcon = deviceInfo.orgLargeIcon;
                        // Rebuilt from orgLargeIcon rather than the current LargeIcon, using the
                        // short model just derived and the DeviceColor just read. With an empty
                        // model the original file name part is kept.
                        findIcon = AppendLargeIconWithColor(model, findIcon, deviceInfo.DeviceColor, deviceInfo.DeviceEnclosureColor);
                        deviceInfo.baseInfo.LargeIcon = findIcon;

#region 拷贝Dictionary字段
                        // Raw pairs go into deviceInfo.dict, the same dictionary the property
                        // getters read, under the same key. Absent keys are left untouched, so
                        // their old values remain. ProductType, UniqueDeviceID, DeviceColor,
                        // PhoneNumber and PasswordProtected were already written above and are
                        // written again here with the raw value.
                        SmartCopyPair(dict, deviceInfoDict, "Rotation");
                        SmartCopyPair(dict, deviceInfoDict, "ProductType");
                        SmartCopyPair(dict, deviceInfoDict, "UniqueDeviceID");
                        SmartCopyPair(dict, deviceInfoDict, "ModelNumber");
                        SmartCopyPair(dict, deviceInfoDict, "BuildVersion");
                        SmartCopyPair(dict, deviceInfoDict, "HardwareModel");
                        SmartCopyPair(dict, deviceInfoDict, "DeviceColor");
                        SmartCopyPair(dict, deviceInfoDict, "RegionInfo");
                        SmartCopyPair(dict, deviceInfoDict, "CPUArchitecture");
                        SmartCopyPair(dict, deviceInfoDict, "WiFiAddress");
                        SmartCopyPair(dict, deviceInfoDict, "BluetoothAddress");
                        SmartCopyPair(dict, deviceInfoDict, "FirmwareVersion");
                        SmartCopyPair(dict, deviceInfoDict, "ActivationState");
                        SmartCopyPair(dict, deviceInfoDict, "ActivationStateAcknowledged");
                        SmartCopyPair(dict, deviceInfoDict, "MLBSerialNumber");
                        SmartCopyPair(dict, deviceInfoDict, "MobileSubscriberCountryCode");
                        SmartCopyPair(dict, deviceInfoDict, "MobileSubscriberNetworkCode");
                        SmartCopyPair(dict, deviceInfoDict, "PhoneNumber");
                        SmartCopyPair(dict, deviceInfoDict, "PasswordProtected");
                        SmartCopyPair(dict, deviceInfoDict, "ProductionSOC");
                        SmartCopyPair(dict, deviceInfoDict, "ProtocolVersion");
                        SmartCopyPair(dict, deviceInfoDict, "SIMStatus");
                        SmartCopyPair(dict, deviceInfoDict, "TimeIntervalSince1970");
                        SmartCopyPair(dict, deviceInfoDict, "TimeZone");
                        SmartCopyPair(dict, deviceInfoDict, "TimeZoneOffsetFromUTC");
                        SmartCopyPair(dict, deviceInfoDict, "UniqueChipID");
                        SmartCopyPair(dict, deviceInfoDict, "Uses24HourClock");
                        SmartCopyPair(dict, deviceInfoDict, "iTunesHasConnected");
#endregion
                    }

                    //DeviceInformation.Locales
                    if (dict2 != null)
                    {
                        //<key>Locale</key><string>en_US</string>
                        //<key>Language</key><string>en</string>
                        deviceInfo.Country = NSDictionary.TryGetString(dict2, "Locale");
                        // Country holds the full locale value rather than only a region code.
                        deviceInfo.Language = NSDictionary.TryGetString(dict2, "Language");
                        SmartCopyPair(dict2, deviceInfoDict, "Keyboard");
                    }

                    //DeviceInformation.BatteryInfo
                    if (dict1 != null)
                    {
                        if (dict1.ContainsKey("BatteryCurrentCapacity"))
                        {
                            // String concatenation appends a percent sign to the boxed value, e.g.
                            // a capacity of 85 becomes 85%.
                            deviceInfo.BatteryLevel = dict1["BatteryCurrentCapacity"] + "%";
                        }

                        if (dict1.ContainsKey("BatteryIsCharging"))
                        {
                            deviceInfo.BatteryStatus = (bool)dict1["BatteryIsCharging"] ?
                                BatteryStatus.Charging : BatteryStatus.Discharging;

                        }

                        // Checked after the charging flag, so Full wins over Charging when both
                        // are true; a false FullyCharged keeps the status set above. Both casts
                        // throw on non-boolean values.
                        if (dict1.ContainsKey("FullyCharged"))
                        {
                            deviceInfo.BatteryStatus = (bool)dict1["FullyCharged"] ?
                                BatteryStatus.Full : deviceInfo.BatteryStatus;

                        }
                    }

                    //DeviceInformation.iTunes
                    object tmp1;
                    // With dict3 null or without the key, MinITunesVersion keeps its previous
                    // value.
                    if (dict3 != null && dict3.TryGetValue("MinITunesVersion", out tmp1))
                    {
                        deviceInfo.MinITunesVersion = tmp1.ToString();
                    }

                    // The helper may change result and progress by reference. A true return takes
                    // the failure path, which, unlike the success and exception paths, leaves
                    // SyncVersion unchanged and raises Loaded before Changed.
                    var result = SyncResult;
                    //上报进度
                    if (IProgressHelper.Async(this, ref result, ref progress, 50))
                    {
                        SyncResult = result;
                        deviceInfo.SyncState = SyncState.Failed;
                        deviceInfo.OnLoaded(new SyncCompletedEventArgs(AsyncState, result, 0, ErrorText));
                        deviceInfo.OnChanged(EventArgs.Empty);
                        FireComplete();
                        return;
                    }
                    // SyncVersion advances on the success and exception paths, so readers can tell
                    // that a load finished; on success Changed is raised before Loaded.
                    deviceInfo.SyncVersion ++;
                    SyncResult = SyncResult.Success;
                    deviceInfo.SyncState = SyncState.Loaded;
                    deviceInfo.OnChanged(EventArgs.Empty);
                    deviceInfo.OnLoaded(new SyncCompletedEventArgs(AsyncState, SyncResult, 0, ErrorText));
                    FireComplete();
                }
                catch
                {
                    // Any exception above ends here, whether from a null device, a failed read or
                    // a bad cast. The load counts as Failed, SyncVersion still advances, and
                    // FireComplete is called as on the other paths.
                    Loger.WriteLine("IOSDeviceInfo LoadAsyncTask Error", LogLevel.Error);
                    deviceInfo.SyncVersion ++;
                    deviceInfo.SyncState = SyncState.Failed;
                    deviceInfo.OnChanged(EventArgs.Empty);
                    SyncResult = SyncResult.Failed;
                    deviceInfo.OnLoaded(new SyncCompletedEventArgs(AsyncState, syncResult, 0, errorText));
                    FireComplete();
                }
            }
            void SmartCopyPair(NSDictionary source, Dictionary<string, object> target, string key)
            {
                SmartCopyPair(source, target, key, key);
            }
            /// <summary>
            /// Copies one value only when the source has the key, overwriting any earlier target
            /// entry; a missing key leaves the target as it was. The one-key overload passes the
            /// same name for both keys.
            /// </summary>
            void SmartCopyPair(NSDictionary source, Dictionary<string, object> target, string srcKey, string targetKey)
            {
                object value;
                if (source.TryGetValue(srcKey, out value))
                {
                    target[targetKey] = value;
                }
            }

            void SmartSetValue(Dictionary<string, object> dic, string key, string value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    dic[key] = value;
                }
            }

            /// <summary>
            /// Writes the end log line before the base completion handling runs.
            /// </summary>
            protected override void OnComplete(EventArgs e)
            {
                Loger.WriteLine("End Load DeviceInfo", LogLevel.Information);
                base.OnComplete(e);
            }

            /// <summary>
            /// Splits ProductType at its first digit into a family and a number pair. It maps the
            /// pair to a display model and, through simpleModel, to a shorter form used for icon
            /// names. For example, iPhone5,3 gives iPhone 5c (GSM) with simpleModel iPhone 5c.
            /// Unparsable numbers count as 0, and an unlisted family or pair leaves model empty,
            /// e.g. AppleTV2,1 gives AppleTV with a trailing space. With no digit before the last
            /// character, the input is returned unchanged and simpleModel stays empty.
            /// </summary>
            private string ProductTypeToModel(string productType, out string simpleModel)
            {
                simpleModel = string.Empty;

                // The last character is never tested, so a digit only there, as in Foo1, finds no
                // split.
                for (int i = 0; i < productType.Length - 1; i++)
                {
                    char c = productType[i];

                    if (char.IsNumber(c))
                    {
                        string deviceType = productType.Substring(0, i);
                        string model = string.Empty;
                        // The remainder after the family is split on commas, e.g. 3,1 gives 3 and
                        // 1. With fewer than two parts no mapping runs and model stays empty.
                        string[] tmpArray = productType.Substring(i).Split(',');
                        int iAry = 0; //第一位版本号
                        int iBey = 0; //第二位版本号
                        string format = "{0} {1}";

                        if (tmpArray.Length >= 2)
                        {
                            int.TryParse(tmpArray[0], out iAry);
                            int.TryParse(tmpArray[1], out iBey);

                            switch (deviceType)
                            {
                                case "iPhone":
                                    switch (iAry)
                                    {
                                        case 1:
                                            switch (iBey)
                                            {
                                                case 1:
                                                    model = "1G";
                                                    break;
                                                case 2:
                                                    model = "3G";
                                                    break;
                                            }
                                            break;
                                        case 2:
                                            model = "3GS";
                                            break;
                                        // All iPhone3 variants share simpleModel 4, so they
                                        // resolve to the same icon name, iPhone4.
                                        case 3:
                                            switch (iBey)
                                            {
                                                default:
                                                    model = "4";
                                                    break;
                                                case 2:
                                                    model = "4 Verizon";
                                                    break;
                                                case 3:
                                                    model = "4 CDMA";
                                                    break;
                                            }
                                            simpleModel = "4";
                                            break;
                                        case 4:
                                            model = "4s";
                                            break;
                                        case 5:
                                            switch (iBey)
                                            {
                                                default:
                                                    model = "5";
                                                    break;
                                                case 3:
                                                    model = "5c (GSM)";
                                                    simpleModel = "5c";
                                                    break;
                                                case 4:
                                                    model = "5c";
                                                    break;
                                            }
                                            break;
                                        case 6:
                                            switch (iBey)
                                            {
                                                default:
                                                    model = "5s";
                                                    break;
                                                case 1:
                                                    model = "5s (GSM)";
                                                    simpleModel = "5s";
                                                    break;
                                            }
                                            break;
                                        default:
                                            model = string.Format("{0}", iAry);
                                            break;
                                    }
                                    break;
                                case "iPod":
                                    // Any iPod maps by its first number alone, e.g. iPod5,1 gives
                                    // iPod Touch 5G.
                                    model = string.Format("Touch {0}G", iAry);
                                    break;
                                case "iPad":
                                    switch (iAry)
                                    {
                                        // iPad1 yields no model word, so both results are iPad
                                        // followed by a space.
                                        case 1:
                                            model = string.Empty;
                                            break;
                                        case 2:
                                            switch (iBey)
                                            {
                                                case 1:
                                                    model = "2 (WiFi)";
                                                    simpleModel = "2";
                                                    break;
                                                case 2:
                                                    model = "2 (GSM)";
                                                    simpleModel = "2";
                                                    break;
                                                case 3:
                                                    model = "2 (CDMA)";
                                                    simpleModel = "2";
                                                    break;
                                                case 5:
                                                    model = "mini";
                                                    break;
                                            }
                                            break;
                                        case 3:
                                            if (iBey == 4)
                                            {
                                                model = "4";
                                            }
                                            else
                                            {
                                                // The swapped format puts the word before the
                                                // family: iPad3,1 gives New iPad, while iPad3,4
                                                // gives iPad 4.
                                                format = "{1} {0}";
                                                model = "New";
                                            }
                                            break;
                                        case 4:
                                            switch (iBey)
                                            {
                                                default:
                                                    format = "{0} {1}";
                                                    model = "Air";
                                                    break;
                                                case 4:
                                                    format = "{0} {1}";
                                                    model = "mini2";
                                                    simpleModel = "mini2";
                                                    break;
                                                case 8:
                                                    format = "{0} {1}";
                                                    model = "mini 3";
                                                    simpleModel = "mini 3";
                                                    break;
                                            }
                                            break;
                                        case 5:
                                            switch (iBey)
                                            {
                                                default:
                                                    format = "{0} {1}";
                                                    model = "Air 2";
                                                    simpleModel = "Air 2";
                                                    break;
                                            }
                                            break;
                                        default:
                                            model = string.Format("{0}", iAry);
                                            break;
                                    }
                                    break;
                            }
                        }
                        // Without a short form set in the switch, simpleModel repeats the full
                        // model in the same format; otherwise the short form is formatted with the
                        // family, e.g. iPad2,2 gives iPad 2 (GSM) and simpleModel iPad 2.
                        if (string.IsNullOrEmpty(simpleModel))
                        {
                            simpleModel = string.Format(format, deviceType, model);
                        }
                        else
                        {
                            simpleModel = string.Format(format, deviceType, simpleModel);
                        }
                        return string.Format(format, deviceType, model);
                    }
                }
                return productType;
            }
        }

        #region iPodDeviceInfo Members
        public IDeviceNodeInfo DeviceNode
        {
            get
            {
                // Taken from the owning device's connection, not from this object's dict.
                return device.Connection.DeviceInfo.DeviceNode;
            }
        }
        //本机基本设备对象
        public IDevice BaseDevice
        {
            get
            {
                return baseDevice;
            }
            // Every assignment, even of the same device, reloads the base fields at once. A null
            // device stores null and changes no field, since LoadBaseDeviceInfo skips it.
            set
            {
                baseDevice = value;
                LoadBaseDeviceInfo();
            }
        }
        /// <summary>
        /// Copies fields that the device object already holds, without waiting for Load.
        /// OSVersionCode is taken as is, even null, while OSVersion text is set only for a non-null
        /// version. Jailbreaked is copied only when the device reports that capability. ScreenSize
        /// is kept unless either side is 0, as for an iPod shuffle or an unlisted product.
        /// </summary>
        private void LoadBaseDeviceInfo()
        {
            if (baseDevice != null)
            {
                OSVersionCode = baseDevice.OSVersion;
                if (baseDevice.OSVersion != null)
                {
                    OSVersion = baseDevice.OSVersion.ToString();
                }
                SerialNumber = baseDevice.SerialNumber;            

                if ((baseDevice.Capacitabilities & Capacitabilities.Jailbreaked) == Capacitabilities.Jailbreaked)
                {
                    Jailbreaked = baseDevice.Jailbreaked;
                }
                Size size = GetScreenSize(baseDevice);
                if (size.Width != 0 && size.Height != 0)
                {
                    ScreenSize = size;
                }
            }
        }
        /// <summary>
        /// Chooses a portrait size from Product and ProductMajor; Product must be non-null or
        /// StartsWith throws. iPod only needs the prefix, while iPhone and iPad must match exactly;
        /// any other product gives an empty size. For example, iPhone with major 5 gives 640x1136,
        /// major 3 gives 640x960, and iPad with major 3 gives 1536x2048.
        /// </summary>
        public static Size GetScreenSize(IDevice baseDevice)
        {
            if (baseDevice.Product.StartsWith("iPod_Shuffle"))
            {
                //ipod shuffle
                return new Size(); 
            }
            else if (baseDevice.Product.StartsWith("iPod"))
            {
                //ipod
                return new Size(240, 320); //portrait
            }
            Size portraitSize = new Size();
            int major = baseDevice.ProductMajor;
            int minor = baseDevice.ProductMinor;

            //iphone
            Size iphoneSize = new Size(320, 480); //portrait
            Size iphone4Size = new Size(640, 960); //portrait
            Size iphone4sSize = new Size(640, 1136); //portrait            
            //ipad
            Size ipadSize = new Size(768, 1024); //portrait            
            Size ipad3Size = new Size(1536, 2048); //portrait
            switch (baseDevice.Product)
            {
                case "iPhone":
                    switch (major)
                    {
                        case 1:
                        case 2:
                            portraitSize = iphoneSize; //portrait
                            break;
                        case 5:
                        case 6:
                            portraitSize = iphone4sSize; //portrait
                            break;
                        // Any iPhone major other than 1, 2, 5 and 6 gets 640x960.
                        default:
                            portraitSize = iphone4Size; //portrait
                            break;
                    } 
                    break;                                                            
                case "iPad":
                    switch (major)
                    {
                        case 1:
                        case 2:
                            portraitSize = ipadSize; //portrait
                            break;
                        case 3:
                        case 4:
                            portraitSize = ipad3Size; //portrait
                            break;
                        // iPad majors outside 1 to 4 get the 768x1024 size.
                        default:
                            portraitSize = ipadSize; //portrait
                            break;
                    } 
                    break;
            }
            return portraitSize;
        }
        /// <summary>
        /// Get returns the stored name, falling back to base.CustomName when that is empty. Set
        /// ignores empty values and values equal to the stored field, not to the getter's fallback.
        /// Without a BaseDevice, only the field changes and no Changed event fires. With one,
        /// base.CustomName is set first, and the name is written to the device and read back; only
        /// a matching read-back updates the field and raises Changed.
        /// </summary>
        public override string CustomName
        {
            get
            {
                string customName = this.customName;
                if (string.IsNullOrEmpty(customName))
                    customName = base.CustomName;
                return customName;
            }
            set
            {
                if (string.IsNullOrEmpty(value) || String.Equals(value, customName))
                    return;
                if (baseDevice == null)
                    customName = value;
                else
                {
                    base.CustomName = value;
                    //修改机器名称
                    try
                    {
                        // The write and the read-back share one Begin/End bracket, closed in
                        // finally; an exception from the write still reaches the caller.
                        baseDevice.BeginCopyValue();
                        baseDevice.DeviceName = value;
                        if (string.Equals(baseDevice.DeviceName, value))
                        {
                            customName = value;
                            OnChanged(EventArgs.Empty);
                        }
                    }
                    finally
                    {
                        baseDevice.EndCopyValue();
                    }
                }
            }
        }
        /// <summary>
        /// 保存设备原始的名称(非用户自定义名称)
        /// </summary>
        /// <param name="value">DeviceName</param>
        internal void SaveBaseCustomName(string value)
        {
            // Writes only base.CustomName, which the CustomName getter uses just while the
            // customName field is empty.
            base.CustomName = value;
        }
        /// <summary>
        /// 是否越狱
        /// </summary>
        public bool Jailbreaked
        {
            get
            {
                    // Backed by the shared dict key Jailbreaked, with false passed as the
                    // fallback.
                    return GetDictBool("Jailbreaked", false);
            }
            set
            {
                this.dict["Jailbreaked"] = value;
            }
        }

        /// <summary>
        /// 是否设置安装密码或锁屏密码
        /// </summary>
        public bool PasswordProtected
        {
            get
            {
                // OnExecute writes this key both through this setter and by the raw copy from the
                // device.
                return GetDictBool("PasswordProtected", false);
            }
            set
            {
                this.dict["PasswordProtected"] = value;
            }
        }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string ProductType
        {
            get
            {
                // During a load, ProductTypeToModel derives Model and SimpleModel from this value.
                return GetDictString("ProductType", string.Empty);
            }
            set
            {
                this.dict["ProductType"] = value;
            }
        }

        /// <summary>
        /// 设备类型(ipad,iphone)
        /// </summary>
        public string DeviceClass
        {
            get
            {
                return GetDictString("DeviceClass", string.Empty);
            }
            set
            {
                this.dict["DeviceClass"] = value;
            }
        }
        /// <summary>
        /// 设备壳色
        /// </summary>
        public Color DeviceEnclosureColor
        {
            get
            {
                // An empty Color here yields empty color text, so AppendLargeIconWithColor adds no
                // suffix.
                return enclosureColor;
            }
            private set
            {
                enclosureColor = value;
            }
        }
        /// <summary>
        /// 设备唯一ID
        /// </summary>
        public string UniqueDeviceID
        {
            get
            {
                return GetDictString("UniqueDeviceID", string.Empty);
            }
            set
            {
                this.dict["UniqueDeviceID"] = value;
            }
        }

        /// <summary>
        /// 设备颜色
        /// </summary>
        public string DeviceColor
        {
            get
            {
                // Also gates the icon rewrite: while this is empty, AppendLargeIconWithColor
                // returns the path unchanged.
                return GetDictString("DeviceColor", string.Empty);
            }
            set
            {
                this.dict["DeviceColor"] = value;
            }
        }
        /// <summary>
        /// 需要的Itunes最低版本
        /// </summary>
        public string MinITunesVersion
        {
            get
            {
                return GetDictString("MinITunesVersion", string.Empty);
            }
            set
            {
                this.dict["MinITunesVersion"] = value;
            }
        }
        /// <summary>
        /// 简单型号
        /// </summary>
        public string SimpleModel
        {
            get
            {
                // Supplies the file name for the icon rewrite in LoadBaseInfo; a load replaces it
                // only with a non-empty derived value.
                return GetDictString("SimpleModel", string.Empty);
            }
            set
            {
                this.dict["SimpleModel"] = value;
            }
        }
        /// <summary>
        /// Electronic Chip ID
        /// </summary>
        public ulong ECID
        {
            get
            {
                return ecid;
            }
        }
        #endregion
    }
}
