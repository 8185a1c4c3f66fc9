/*
 * Decides whether connected device nodes are excluded, supported or tied to a platform, using
 * numeric fields and class codes on a node and its direct children. The TryMark methods and
 * ResolvePlatform write a platform into the device's KU, and IsSupportedDevice checks that value
 * against the enabledPlatforms mask and the exclusion rules. Setting EnabledPlatforms calls
 * RefreshHandlers, which rewires the InstalledNodesRequested subscription and the Android entry in
 * the factory table used by CreateSync. The PCAT checks look up vendor and product keys in a
 * built-in Platform config that is loaded once, and IsInPcatList also looks in a user Platform
 * config.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public static class DevicePlatformClassifier
    {
        /// <summary>
        /// Built-in Platform config, created once by EnsurePlatformConfig under configLock and
        /// reused afterwards.
        /// </summary>
        private static MMK platformConfig;
        /// <summary>
        /// User Platform config, replaced with a new instance on every IsInPcatList call that
        /// misses both built-in keys.
        /// </summary>
        private static MMK userPlatformConfig;
        /// <summary>
        /// Both node handlers wrap ED.I; RefreshHandlers creates them lazily and keeps them so the
        /// same instances are reused.
        /// </summary>
        private static NVD detachedNodeHandler;
        private static NVD androidNodeHandler;
        private static OVD androidSyncFactory;
        /// <summary>
        /// Flag mask of allowed platforms; the default names five platforms and does not name
        /// Symbian.
        /// </summary>
        private static TUD enabledPlatforms = TUD.Android | TUD.iOS | TUD.WindowsMobile | TUD.WindowsPhone | TUD.iPod;
        /// <summary>
        /// Maps a platform to the factory that CreateSync calls; only RefreshHandlers fills it, so
        /// it stays empty until the first refresh.
        /// </summary>
        private static Dictionary<TUD, OVD> syncFactories = new Dictionary<TUD, OVD>();
        private static readonly object configLock = new object();

        /// <summary>
        /// For example, an LC of 0x4010 passes the 0x4000 bit test and 0x0010 fails it; XB, WB and
        /// JC must also be nonzero.
        /// </summary>
        internal static bool IsRemovableCandidate(EVD device)
        {
            if (device.XB != 0)
            {
                if (device.WB != 0)
                {
                    if (IsPossiblePhoneClass(device))
                    {
                        return (((((int) device.LC) & 0x4000) == 0x4000) && (device.JC != 0));
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Codes 6, 8, 10, 0, 2, 0xfe and 0xff count as possible phone classes, and every other
        /// code gives false.
        /// </summary>
        private static bool IsPossiblePhoneClass(EVD device)
        {
            bool result = false;
            switch (device.ZB)
            {
                case 6:
                case 8:
                case 10:
                    return true;

                case 0:
                case 2:
                case 0xfe:
                case 0xff:
                    return true;
            }
            return result;
        }

        /// <summary>
        /// Codes 1, 3, 7, 9 and 14 mark a non-phone node; none of these codes is also in the
        /// IsPossiblePhoneClass set.
        /// </summary>
        private static bool IsNonPhoneClass(EVD device)
        {
            switch (device.ZB)
            {
                case 1:
                case 3:
                case 7:
                case 9:
                case 14:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Scans only the direct children in NC and ignores children that match neither set, so an
        /// empty child list gives false.
        /// </summary>
        private static bool HasOnlyNonPhoneInterfaces(EVD device)
        {
            bool hasNonPhoneInterface = false;
            bool hasPhoneInterface = false;
            foreach (EVD child in device.NC)
            {
                if (IsNonPhoneClass(child))
                {
                    hasNonPhoneInterface = true;
                    continue;
                }
                if (IsPossiblePhoneClass(child))
                {
                    hasPhoneInterface = true;
                }
            }
            return (hasNonPhoneInterface && !hasPhoneInterface);
        }

        /// <summary>
        /// Rules are tried in order and the first match excludes the device: both IDs zero, WB
        /// 0xe0f, the RXD.Z(EB) name match, a non-phone class, non-phone-only children, the
        /// held-for-eject 0x5ac case, or the exact 0x12d1/8/0x1446 combination.
        /// </summary>
        internal static bool IsExcludedDevice(EVD device)
        {
            if (((device.XB == 0) && (device.WB == 0)) || (((device.WB == 0xe0f) || string.Equals(RXD.Z(device.EB), "Direct Computation Device", StringComparison.OrdinalIgnoreCase)) || IsNonPhoneClass(device)))
            {
                return true;
            }
            if (HasOnlyNonPhoneInterfaces(device))
            {
                return true;
            }
            // A null or empty KB skips this rule, and so does a KB of 40 or more characters.
            if ((device.WB == 0x5ac) && (!string.IsNullOrEmpty(device.KB) && ((device.KB.Length < 40) && IsHeldForEject(device))))
            {
                return true;
            }
            return (((device.WB == 0x12d1) && (device.ZB == 8)) && (device.XB == 0x1446));
        }

        /// <summary>
        /// A null device counts as held for eject; otherwise only the device and its direct
        /// children are checked, not deeper descendants.
        /// </summary>
        internal static bool IsHeldForEject(EVD device)
        {
            if (device == null)
            {
                return true;
            }
            if (device.GC == ZALRELIN.Device.DeviceNodeStatus.HeldForEject)
            {
                return true;
            }
            foreach (ENB child in device.NC)
            {
                if (child.GC == ZALRELIN.Device.DeviceNodeStatus.HeldForEject)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// KU must already hold an enabled platform, because this method only reads it.
        /// </summary>
        public static bool IsSupportedDevice(GNB device)
        {
            return ((IsPlatformEnabled(device.KU) && !IsExcludedDevice(device.KBB)) && !string.IsNullOrEmpty(device.KBB.KB));
        }

        /// <summary>
        /// Every flag in platform must be in the mask, so with the default mask iOS | iPod passes;
        /// None is rejected explicitly.
        /// </summary>
        public static bool IsPlatformEnabled(TUD platform)
        {
            return ((platform != TUD.None) && ((platform & enabledPlatforms) == platform));
        }

        /// <summary>
        /// KU stays unchanged unless KBB exists and QY(TUD.Android) succeeds.
        /// </summary>
        internal static bool TryMarkAndroid(GNB device)
        {
            if (device.KBB != null)
            {
                if (device.QY(TUD.Android))
                {
                    device.KU = TUD.Android;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when WB is defined in U1D, QY(TUD.WindowsPhone) succeeds and the
        /// package path matches a listed name. KU can still become WindowsPhone when the result is
        /// false, for example when only the path matches.
        /// </summary>
        internal static bool TryMarkWindowsPhone(GNB device)
        {
            if (device.KBB != null)
            {
                bool isKnownVendor = false;
                bool hasDriverPackage = false;
                bool isMarked = false;
                isKnownVendor = Enum.IsDefined(typeof(U1D), device.KBB.WB);
                if (isKnownVendor && device.QY(TUD.WindowsPhone))
                {
                    device.KU = TUD.WindowsPhone;
                    isMarked = true;
                }
                if (device.XC != null)
                {
                    // Builds "XC-DY&BY&CY", lowercases it and strips every ".\" sequence, so a
                    // part such as C:\Drv\.\Pkg becomes c:\drv\pkg before the substring tests.
                    string str = string.Format("{0}-{1}&{2}&{3}", new object[] { device.XC, device.DY, device.BY, device.CY });
                    str = str.ToLower().Replace(@".\", string.Empty);
                    if ((str.Contains(@"dellusbdriverinstallationmedia.msi") || str.Contains("dell_srimedia")) || str.Contains("broadcom_wiredlancontrollerfd"))
                    {
                        device.KU = TUD.WindowsPhone;
                        hasDriverPackage = true;
                    }
                    else
                    {
                        // An unmatched path is logged as a warning with the normalized string in
                        // quotes, and hasDriverPackage stays false.
                        string[] textArray1 = new string[] { "改性路径不存在于软件包名单里:\"", str, "\"" };
                        VPK.I(string.Concat(textArray1), UPK.Warning);
                    }
                }
                return ((isKnownVendor && isMarked) && hasDriverPackage);
            }
            return false;
        }

        /// <summary>
        /// Marks Symbian only from KBB.WB being defined in V1D, without calling QY.
        /// </summary>
        internal static bool TryMarkSymbian(GNB device)
        {
            if ((device.KBB != null) && Enum.IsDefined(typeof(V1D), device.KBB.WB))
            {
                device.KU = TUD.Symbian;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the Android subscription and the Android factory, then adds both back only if
        /// Android is enabled, so disabling Android leaves neither in place.
        /// </summary>
        internal static void RefreshHandlers()
        {
            if (detachedNodeHandler == null)
            {
                detachedNodeHandler = new NVD(ED.I);
            }
            // Both handlers wrap ED.I and delegates compare by method and target, so this drops
            // one earlier ED.I subscription and repeated refreshes do not stack handlers.
            InstalledNodesRequested -= detachedNodeHandler;
            // Removing first stops the Add below from throwing on a duplicate key when a refresh
            // runs again.
            syncFactories.Remove(TUD.Android);
            if (IsPlatformEnabled(TUD.Android))
            {
                if (androidNodeHandler == null)
                {
                    androidNodeHandler = new NVD(ED.I);
                }
                InstalledNodesRequested += androidNodeHandler;
                Dictionary<TUD, OVD> dictionary = syncFactories;
                TUD platform = TUD.Android;
                if (androidSyncFactory == null)
                {
                    androidSyncFactory = new OVD(ED.I);
                }
                dictionary.Add(platform, androidSyncFactory);
            }
        }

        /// <summary>
        /// Returns null for any platform without a factory; after RefreshHandlers only Android can
        /// have one, and only while Android is enabled.
        /// </summary>
        internal static JGK CreateSync(TUD platform, string source, string target, ZALRELIN.Device.SyncCompletedHandler syncCompletedHandler, object sender)
        {
            OVD factory;
            if (syncFactories.TryGetValue(platform, out factory))
            {
                return factory(platform, source, target, syncCompletedHandler, sender);
            }
            return null;
        }

        private static void OnInstalledNodesRequested(KGK kgk, List<MVD> lstNodeInstalled)
        {
            // Copying the event to a local before the null test keeps a concurrent unsubscribe
            // from nulling it between the test and the call.
            NVD handler = InstalledNodesRequested;
            if (handler != null)
            {
                handler(kgk, lstNodeInstalled);
            }
        }

        /// <summary>
        /// Subscribers fill the fresh list passed to them, so with no subscriber the caller gets an
        /// empty list, never null.
        /// </summary>
        internal static List<MVD> GetInstalledNodes(KGK kgk)
        {
            List<MVD> lstNodeInstalled = new List<MVD>();
            OnInstalledNodesRequested(kgk, lstNodeInstalled);
            return lstNodeInstalled;
        }

        public static event NVD InstalledNodesRequested;

        public static TUD EnabledPlatforms
        {
            get
            {
                return enabledPlatforms;
            }
            // Assigning the current value does nothing; a change rewires the handlers before IQC.Z
            // is called, if IQC.I holds.
            set
            {
                if (value != enabledPlatforms)
                {
                    enabledPlatforms = value;
                    RefreshHandlers();
                    if (IQC.I)
                    {
                        IQC.Z(null, RQC.I);
                    }
                }
            }
        }

        /// <summary>
        /// Maps productId by range: 0x1262 gives iPod, 0x12a0 gives iOS, 0x8250 gives None, and an
        /// unlisted ID such as 0x1400 keeps current.
        /// </summary>
        private static TUD ClassifyAppleProduct(int productId, TUD current)
        {
            if (((productId >= 0x1260) && (productId <= 0x1267)) || ((productId >= 0x1300) && (productId <= 0x1303)))
            {
                return TUD.iPod;
            }
            if ((productId >= 0x1290) && (productId <= 0x12ff))
            {
                return TUD.iOS;
            }
            if ((((productId >= 0x200) && (productId < 0x300)) || ((productId >= 0x1000) && (productId < 0x1006))) || (((productId == 0x1500) || ((productId >= 0x8200) && (productId <= 0x82ff))) || (((productId >= 0x8502) && (productId <= 0x8511)) || (productId == 0x8300))))
            {
                return TUD.None;
            }
            return current;
        }

        /// <summary>
        /// Returns true when KU moves to Android or WindowsPhone, or drops from WindowsPhone to
        /// None; a range-based change of an iOS or iPod device returns false.
        /// </summary>
        internal static bool ResolvePlatform(GNB device, ENB node)
        {
            if ((device.KU == TUD.iOS) || (device.KU == TUD.iPod))
            {
                if (node.WB == 0x5ac)
                {
                    device.KU = ClassifyAppleProduct(node.XB, device.KU);
                }
                else
                {
                    // A node whose WB is not 0x5ac replaces the iOS or iPod guess with Android at
                    // once.
                    device.KU = TUD.Android;
                    return true;
                }
            }
            if (device.KU == TUD.Android)
            {
                switch (node.WB)
                {
                    // Only WB 0x45e or 0x421 lets an Android device move to WindowsPhone.
                    case 0x45e:
                    case 0x421:
                        if (TryMarkWindowsPhone(device))
                        {
                            device.KU = TUD.WindowsPhone;
                            return true;
                        }
                        break;
                }
            }
            if (device.KU == TUD.None)
            {
                // For example, XB 0x9abc under WB 0x4dd promotes an unclassified device to
                // Android.
                if ((((node.WB == 0x4dd) && (node.XB >= 0x9000)) && (node.XB <= 0x9fff)) || ((node.WB == 0x482) && ((node.XB >= 0x500) && (node.XB <= 0xfff))))
                {
                    device.KU = TUD.Android;
                    return true;
                }
            }
            if (device.KU == TUD.WindowsPhone)
            {
                // A WindowsPhone label stays only if TryMarkWindowsPhone confirms it again, and
                // that call may log a warning.
                if (!TryMarkWindowsPhone(device))
                {
                    device.KU = TUD.None;
                    return true;
                }
            }
            return false;
        }

        private static void EnsurePlatformConfig()
        {
            lock (configLock)
            {
                // The null check runs inside configLock, so concurrent first calls create a single
                // built-in config.
                if (platformConfig == null)
                {
                    platformConfig = new MMK(Path.Combine(GMK.Z, "Platform"));
                }
            }
        }

        public static bool IsInPcatList(int vendorId, int productId)
        {
            // Keys are decimal: vendor 100 and product 7 give "100.ini" and "100-7.ini".
            string vendorFile = string.Format("{0}.ini", vendorId);
            string productFile = string.Format("{0}-{1}.ini", vendorId, productId);
            EnsurePlatformConfig();
            if (platformConfig.AB("PCAT_List", vendorFile, false) || platformConfig.AB("PCAT_List", productFile, false))
            {
                return true;
            }
            lock (configLock)
            {
                // A new user config object is built on every call that reaches this point; only
                // this assignment is under the lock and the reads below are not.
                userPlatformConfig = new MMK(Path.Combine(GMK.I, "Platform"));
            }
            return (userPlatformConfig.AB("PCAT_List", vendorFile, false) || userPlatformConfig.AB("PCAT_List", productFile, false));
        }

        /// <summary>
        /// Uses the same key format as IsInPcatList but reads only the built-in
        /// PCAT_forceCoExistList section and never the user config.
        /// </summary>
        public static bool IsInForceCoExistList(int vendorId, int productId)
        {
            string vendorFile = string.Format("{0}.ini", vendorId);
            string productFile = string.Format("{0}-{1}.ini", vendorId, productId);
            EnsurePlatformConfig();
            return (platformConfig.AB("PCAT_forceCoExistList", vendorFile, false) || platformConfig.AB("PCAT_forceCoExistList", productFile, false));
        }
    }
}
