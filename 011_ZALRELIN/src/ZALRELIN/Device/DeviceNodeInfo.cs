/*
 * Describes one USB device node, identified by its instance id. Load fills the serial number,
 * hardware id, vendor and product ids, bus address, strings and class codes through DeviceHelper
 * queries, and the constructors, ChangeId, Relocate and Refresh all run it. The hub query is tried
 * first by parent and port, then by the node's own id; when both fail, the class codes come from
 * the compatible ids instead. The driver key, device path, physical object name and child list are
 * fetched on first use and cached in fields that ChangeId and Relocate clear before reloading,
 * while friendly name, description, class and status are queried on every read. Equality matches
 * nodes by id or, failing that, by a set of hardware properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using ZALRELIN.Device.Interop;
using ZALRELIN.Tasks;
using ZALRELIN.Configuration;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
    /// <summary>
    /// USB设备结点信息
    /// </summary>
    public class DeviceNodeInfo : IDeviceNodeInfo
    {

        #region IDeviceNodeInfo Members
        /// <summary>
        /// 初始化<see cref="DeviceNodeInfo"/>类的新实例。
        /// </summary>
        public DeviceNodeInfo()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// 初始化<see cref="DeviceNodeInfo"/>类的新实例。
        /// </summary>
        /// <param name="id">设备结点ID。</param>
        public DeviceNodeInfo(string id)
        {
            this.id = id;
            // Loading in the constructor means every new instance, including the temporary ones
            // IsSame creates, makes the native device queries at once.
            Load();
        }

        /// <summary>
        /// 加载设备信息。
        /// </summary>
        public void Load()
        {
            if (!string.IsNullOrEmpty(id))
            {
                // The current id is recorded too, so OldIds holds every id this node has loaded
                // with, including the present one, each only once.
                AssignOldId(id);
                serialNumber = DeviceHelper.GetSerialNumber(id);
                hardwareId = DeviceHelper.GetDeviceNodeHardwareId(id);

                // The vendor and product ids are first parsed as hexadecimal from the id text, so
                // text "00FF" gives 255. Text that does not parse leaves 0, because TryParse
                // writes 0 on failure.
                int.TryParse(ZALRELIN.Device.Interop.DeviceHelper.GetVid(id), System.Globalization.NumberStyles.HexNumber, null, out vid);
                int.TryParse(ZALRELIN.Device.Interop.DeviceHelper.GetPid(id), System.Globalization.NumberStyles.HexNumber, null, out pid);

                // Parent, port, address and strings are read only for a node that is present;
                // otherwise they keep their earlier values.
                if (DeviceHelper.IsDeviceExists(id))
                {
                    this.parentId = DeviceHelper.GetParentId(id);
                    this.portNum = DeviceHelper.GetDeviceNodePortNum(id);
                    DeviceHelper.USB_DEVICE_NODE_INFO info;
                    // A device that the USB watcher reported hangs from no hub: it is found by its own id.
                    if (DeviceHelper.GetDeviceNodeInfo(parentId, this.portNum, out info) || DeviceHelper.GetDeviceNodeInfo(id, out info))
                    {
                        // Hub values replace the ones parsed from the id or read before only when
                        // they are non-zero or non-empty, while the three class codes are taken as
                        // given.
                        if (info.Address != 0)
                            this.address = info.Address;
                        if (info.LocationID != 0)
                            this.locationId = info.LocationID;

                        if (info.idVendor != 0)
                            this.vid = info.idVendor;

                        if (info.idProduct != 0)
                            this.pid = info.idProduct;

                        if (!string.IsNullOrEmpty(info.Manufacturer))
                            this.manufacturer = info.Manufacturer;

                        if (!string.IsNullOrEmpty(info.Product))
                            this.product = info.Product;

                        if (!string.IsNullOrEmpty(info.SerialNumber))
                            this.serialNumber = info.SerialNumber;

                        this.classId = info.bDeviceClass;
                        this.subClassId = info.bDeviceSubClass;
                        this.protId = info.bDeviceProtocol;
                    }
                    else 
                    {
                        //Windows XP等其他Windows操作系统用不了GetDeviceNodeInfo(因为根本不支持相关的 IOCTL_USB_*系列函数，不支持，也不给扩展)。
                        //所以在Windows XP等其他Windows操作系统 Windows中用SetupDiGetDevicePropertyKeys Devpkey_Device_HardwareIds 来获取包含了设备关键信息的多个Hardware ID.
                        //例如:
                    	//USB\VID_1949&PID_0006&REV_0002&MI_00
                        //USB\VID_1949&PID_0006&MI_00
                        //USB\VID_1949&PID_0006&REV_0002
                        //USB\VID_1949&PID_0006
                        DeviceHelper.GetDeviceNodeCompatibleds(id, out classId, out subClassId, out protId);
                    }

                }
            }
            else
            {
                // An empty id clears only the serial number and two cached strings; the other
                // fields keep their values.
                serialNumber = string.Empty;
                this.driverKey = string.Empty;
                this.path = string.Empty;
            }
        }

        public override bool Equals(object obj)
        {
            IDeviceNodeInfo d = obj as IDeviceNodeInfo;
            if (d != null)
            {
                // With equal ids, nodes match ignoring case; on other platforms their serial
                // numbers must match too.
                bool r= string.Equals(id, d.Id, StringComparison.OrdinalIgnoreCase);
                    if (!OSUtils.IsWindows)
                    {
                        r &= string.Equals(this.SerialNumber, d.SerialNumber, StringComparison.OrdinalIgnoreCase);
                    }
                   // Failing that, nodes still match when vendor id, parent, address, manufacturer
                   // and product agree and either one serial number is empty or both are equal
                   // ignoring case. Because && binds tighter than ||, the last part reads (a
                   // serial empty and same address) or (same serial).
                   return r || (VID == d.VID && ParentId == d.ParentId && Address == d.Address && string.Equals(Manufacturer,d.Manufacturer, StringComparison.OrdinalIgnoreCase) && string.Equals(Product,d.Product, StringComparison.OrdinalIgnoreCase) && ((string.IsNullOrEmpty(d.SerialNumber) || string.IsNullOrEmpty(SerialNumber)) && d.Address == Address || string.Equals(serialNumber,d.SerialNumber, StringComparison.OrdinalIgnoreCase)));
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// 获取当前对象的哈希代码。
        /// </summary>
        public override int GetHashCode()
        {
            // Equals matches ids without regard to case and can match nodes whose ids differ, so
            // every node shares one hash code to stay consistent with it.
            return 0;
        }


        public override string ToString()
        {
            // Falls back to the type name when the node has no id.
            if (!string.IsNullOrEmpty(id))
                return id;

            return base.ToString();
        }

        /// <summary>
        /// 改变设备结点的名称。
        /// </summary>
        public void ChangeId(string newId)
        {
            // Empty ids are ignored, and the id comparison is case-sensitive, so a change only in
            // case also reloads.
            if (!string.IsNullOrEmpty(newId) && !string.Equals(this.id, newId))
            {
                this.id = newId;
                // The cached strings and hub data belong to the old id and are reset; vendor and
                // product ids come again from the new id during Load.
                this.path = this.driverKey = this.physicalPath = string.Empty;
                this.parentId = this.manufacturer = this.product = null;
                this.address = 0;
                Load();
            }
        }

        private List<string> oldIds = new List<string>();
        /// <summary>
        /// 分配旧名称。
        /// </summary>
        public void AssignOldId(string oldId)
        {
            if (!oldIds.Contains(oldId))
                oldIds.Add(oldId);
        }

        public void Refresh(bool rescan)
        {
            if (OSUtils.IsWindows)
            {
                // A driver rescan is requested only on Windows and only for a node with an id;
                // every platform then reloads and updates the child list.
                if (rescan && !string.IsNullOrEmpty(id))
                {
                    DriverInstallerUtils.RescanDrivers(id);
                }
            }
            Load();
            this.Children.Update();

        }

        public IAsyncTask ChangeState(DeviceNodeStateChange stateChange)
        {
            if (OSUtils.IsWindows)
            {
                // On other platforms nothing is changed, and a DummyAsyncTask built with false is
                // returned in place of a real state-change task.
                return DriverInstallerUtils.ChangeDeviceNodeState(id, stateChange);
            }
            return new DummyAsyncTask(false, (SyncCompletedHandler)null, null);
        }

        public bool Eject(EjectDeviceOptions options)
        {
            // Only the Wait flag of the options is passed on, as a true or false argument.
            return DeviceHelper.EjectDevice(id, (options & EjectDeviceOptions.Wait) == EjectDeviceOptions.Wait);
        }

        public bool EjectUsbStor()
        {
            if (OSUtils.IsWindows)
            {
                // The eject goes through the child CD-ROM interface's physical object name; there
                // is nothing to do without such a child or off Windows.
                IDeviceNodeInfo usbNode = Children.Find(DeviceClassGuids.GUID_DEVINTERFACE_USBCDROM, true);
                if (usbNode != null)
                {
                    return USBStorPassthrough.EjectUsbStor(VID, usbNode.PhysicalDeviceObjectName);
                }
            }
            return false;
        }

        /// <summary>
        /// 设备是否兼容
        /// </summary>
        public virtual bool IsCompatible(Guid gclass, int classId, int subClassId, int protId)
        {
            // An empty class GUID means: compare class, subclass and protocol codes. Any other
            // GUID means: check the interface or setup class and ignore the codes. So (Guid.Empty,
            // 8, 6, 80) matches only a node whose codes are 8, 6 and 80.
            return (gclass.CompareTo(Guid.Empty) == 0 && classId == this.classId && subClassId == this.subClassId && protId == this.protId)
                || (gclass.CompareTo(Guid.Empty) != 0 && IsCompatible(gclass));
        }

        /// <summary>
        /// 设备是否兼容
        /// </summary>
        public bool IsCompatible(Guid gclass)
        {
            // Matches when the node exposes an interface of this GUID (instance ids compared
            // ignoring case); otherwise it compares the node's own setup class GUID.
            IEnumerable<DeviceHelper.EnumDevNodeInfo> Ds = DeviceHelper.SetupEnumDeviceInterfaces(gclass, null, true, true, true);
            foreach (var D in Ds)
            {
                if (string.Equals(D.InstanceId, id, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return gclass == ClassGuid;
        }

        public bool IsCompatible(int classId, int subClassId, int protId)
        {
            return classId == this.classId && subClassId == this.subClassId && protId == this.protId;
        }

        /// <summary>
        /// 设备是否兼容
        /// </summary>
        public bool IsCompatible(int classId, int subClassId)
        {
            return classId == this.classId && subClassId == this.subClassId;
        }

        public bool IsCompatible(int classId)
        {
            return classId == this.classId;
        }

        public bool IsCompatible(string compatibleId)
        {
            // Compatible ids are read anew on every call and compared ignoring case.
            string[] compatIds = DeviceHelper.GetDeviceNodeCompatibleds(id);
            foreach (var compatId in compatIds)
            {
                if (string.Compare(compatId, compatibleId, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool Relocate()
        {
            if (!string.IsNullOrEmpty(id))
            {
                // Looks through the devices under the USB enumerator for this node after its id
                // may have changed. If the id is still present, nothing is touched; otherwise the
                // first device that IsSame accepts becomes the new identity.
                IEnumerable<DeviceHelper.EnumDevNodeInfo> Ds = DeviceHelper.SetupEnumClassDevs(Guid.Empty, "USB", true);
                foreach (var D in Ds)
                {
                    if (D.InstanceId == id)
                        return true;

                    // IsSame loads each candidate through a new DeviceNodeInfo, so this loop makes
                    // the full native queries once per device checked.
                    if (IsSame(D.InstanceId))
                    {
                        this.id = D.InstanceId;
                        // Same reset as in ChangeId, so the cached values of the old id are not
                        // carried over to the new one.
                        this.path = this.driverKey = this.physicalPath = string.Empty;
                        this.parentId = this.manufacturer = this.product = null;
                        this.address = 0;
                        Load();
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsSame(string instanceId)
        {
            // First a cheap id comparison ignoring case; only when that fails is the other node
            // loaded in full and compared through Equals.
            bool r = string.Equals(this.id, instanceId, StringComparison.InvariantCultureIgnoreCase);
            if (!r)
            {
                DeviceNodeInfo nodeB = new DeviceNodeInfo(instanceId);
                r = Equals(nodeB);
            }
            return r;
        }

        /// <summary>
        /// 获取设备结点的ID。
        /// </summary>
        public string Id
        {
            get { return this.id; }
        }

        /// <summary>
        /// 父标识符。
        /// </summary>
        public string ParentId
        {
            get { return this.parentId; }
        }

        /// <summary>
        /// USB 设备的总线地址。
        /// </summary>
        public int Address
        {
            get { return this.address; }
        }

        /// <summary>
        /// USB 设备的端口号。
        /// </summary>
        public int PortNum
        {
            get { return this.portNum; }
        }

        /// <summary>
        /// USB 设备的位置。
        /// </summary>
        public int LocationId
        {
            get { return this.locationId; }
        }

        /// <summary>
        /// 获取设备结点的制造商。
        /// </summary>
        public string Manufacturer
        {
            get { return this.manufacturer; }
        }

        /// <summary>
        /// 获取设备结点的产品名称。
        /// </summary>
        public string Product
        {
            get { return this.product; }
        }

        /// <summary>
        /// 获取设备结点的序列号。
        /// </summary>
        public string SerialNumber
        {
            get { return this.serialNumber; }
        }

        /// <summary>
        /// 获取设备结点的硬件ID。
        /// </summary>
        public string HardwareId
        {
            get { return this.hardwareId; }
        }

        /// <summary>
        /// 是否是一个有效的WPD设备。
        /// </summary>
        public IDeviceNodeInfo WpdNode
        {
            get
            {
                // When no portable-device child is found, the node is reloaded and its children
                // updated once, and the search is retried; the result may still be null.
                IDeviceNodeInfo n = this.Children.Find(DeviceClassGuids.GUID_DEVINTERCLASS_WPD, true);
                if (n == null)
                {
                    Refresh(false);
                    n = this.Children.Find(DeviceClassGuids.GUID_DEVINTERCLASS_WPD, true);
                }
                return n;
            }
        }

        /// <summary>
        /// 获取设备结点的WPD名称。
        /// </summary>
        public string WpdName
        {
            get
            {
                // Unlike WpdNode, this does not refresh the children before giving up.
                IDeviceNodeInfo n = this.Children.Find(DeviceClassGuids.GUID_DEVINTERCLASS_WPD, true);
                if (n != null)
                    return n.Description;

                return string.Empty;
            }
        }

        /// <summary>
        /// 获取设备结点的WPD ID。
        /// </summary>
        public string WpdId
        {
            get
            {
                // On Windows this is the portable-device child's id, or the node's own id when
                // there is none. Elsewhere it is built in decimal from the ids and address: vid
                // 255, pid 1, address 3 and location 0 give "255:1:3:0".
                if (OSUtils.IsWindows)
                {
                    IDeviceNodeInfo n = this.Children.Find(DeviceClassGuids.GUID_DEVINTERCLASS_WPD, true);
                    if (n != null)
                        return n.Id;
                }
                else
                {
                    return string.Format("{0}:{1}:{2}:{3}", this.VID, this.PID, address,locationId);
                }
                return id;
            }
        }

        /// <summary>
        /// 获取设备结点的友好名称。
        /// </summary>
        /// <value>设备结点的友好名称。</value>
        public string FriendlyName
        {
            get { return DeviceHelper.GetDeviceNodeFriendlyName(id); }
        }

        /// <summary>
        /// 获取设备结点的名称。
        /// </summary>
        public string Description
        {
            get { return DeviceHelper.GetDeviceNodeDescription(id); }
        }

        public string DriverKey
        {
            get
            {
                // The result is cached after the first non-empty lookup; Load clears the cache
                // when the id is empty, ChangeId and Relocate when the id changes.
                if (string.IsNullOrEmpty(driverKey))
                {
                    driverKey = DeviceHelper.GetDeviceNodeDriverKey(id);
                }
                return driverKey;
            }
        }

        /// <summary>
        /// 设备结点的物理路径。
        /// </summary>
        public string DevicePath
        {
            get
            {
                // Cached like DriverKey, so an empty lookup result is simply queried again on the
                // next read.
                if (string.IsNullOrEmpty(path))
                {
                    path = DeviceHelper.GetDeviceNodePath(id);
                }
                return path;
            }
        }

        /// <summary>
        /// 设备的物理对象名。
        /// </summary>
        public string PhysicalDeviceObjectName
        {
            get
            {
                // Cached as well; only ChangeId and Relocate clear this one.
                if (string.IsNullOrEmpty(physicalPath))
                {
                    physicalPath = DeviceHelper.GetPhysicalDeviceObjectName(id);
                }
                return physicalPath;
            }
        }

        /// <summary>
        /// 获取设备结点的类。
        /// </summary>
        public string Class
        {
            get { return DeviceHelper.GetDeviceNodeClass(id); }
        }

        /// <summary>
        /// 获取设备结点的类GUID。
        /// </summary>
        public Guid ClassGuid
        {
            get { return DeviceHelper.GetDeviceNodeClassGuid(id); }
        }

        /// <summary>
        /// 厂商ID
        /// </summary>
        public int VID
        {
            get { return vid; }
        }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID
        {
            get { return pid; }
        }

        /// <summary>
        /// 获取设备结点的旧名称。
        /// </summary>
        public string[] OldIds
        {
            get { return this.oldIds.ToArray(); }
        }

        /// <summary>
        /// 设备Class ID
        /// </summary>
        public int ClassId
        {
            get { return classId; }
        }

        /// <summary>
        /// 设备SubClass ID
        /// </summary>
        public int SubClassId
        {
            get { return subClassId; }
        }

        /// <summary>
        /// 设备SubClass 协议ID 
        /// </summary>
        public int ProtocolId
        {
            get { return protId; }
        }


        /// <summary>
        /// 获取可移动磁盘驱动器。
        /// </summary>
        public DriveInfo[] MountDrives
        {
            get { return DeviceHelper.GetChildDiskVolumes(this.Id); }
        }

        /// <summary>
        /// 获取设备结点的CD-ROM驱动器。
        /// </summary>
        public DriveInfo[] CDROMDrives
        {
            get { return DeviceHelper.GetChildCDRomVolumes(this.Id); }
        }

        /// <summary>
        /// 设备结点的运行状态。
        /// </summary>
        public DeviceNodeStatus Status
        {
            get
            {
                return (DeviceNodeStatus)DeviceHelper.GetDeviceNodeStatus(id);
            }
        }

        /// <summary>
        /// 设备是否可用。
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                DeviceNodeStatus status = this.Status;
                // Every status other than these four counts as available.
                return status != DeviceNodeStatus.DeviceDisabled
                    && status != DeviceNodeStatus.DevicePending
                    && status != DeviceNodeStatus.DeviceHasProblem
                    && status != DeviceNodeStatus.DeviceNotExist;
            }
        }

        /// <summary>
        /// 设备结点的USB连接状态。
        /// </summary>
        public USBConnectionStatus ConnectionStatus
        {
            get { return (USBConnectionStatus)DeviceHelper.GetDeviceNodeConnectionStatus(id); }
        }

        /// <summary>
        /// 设备的USB速率。
        /// </summary>
        public USBDeviceSpeed DeviceSpeed
        {
            get
            {
                DeviceHelper.USB_DEVICE_NODE_INFO info;
                // Here the hub query is made by the node's own id only; when it fails, the speed
                // is None.
                if (DeviceHelper.GetDeviceNodeInfo(id, out info))
                {
                    return (USBDeviceSpeed)info.Speed;
                }
                return USBDeviceSpeed.None;
            }
        }

        /// <summary>
        /// 获取设备结点的能力。
        /// </summary>
        public DeviceNodeCapacility Capacility
        {
            get { return (DeviceNodeCapacility)DeviceHelper.GetDeviceNodeCapacility(id); }
        }

        /// <summary>
        /// 获取子设备结点。
        /// </summary>
        public DeviceNodeInfoList Children
        {
            get
            {
                // Created on first use with this node as its owner and kept for the node's
                // lifetime; Refresh updates it in place.
                if (items == null)
                {
                    items = new DeviceNodeInfoList(this);
                }
                return items;
            }
        }


        IDeviceNodeInfoList IDeviceNodeInfo.Children
        {
            get { return this.Children; }
        }

        #endregion

        private string id;
        private string parentId;
        private string manufacturer;
        private string product;
        private string serialNumber;
        private string path;
        private string driverKey;
        private string physicalPath;
        private string hardwareId;
        private int locationId = 0;
        private int address;
        private int portNum;

        private int vid = 0;//for windows xp and later.
        private int pid = 0;//for windows xp and later

        /// <summary>
        /// Set by Load from the hub descriptor or, failing that, from the compatible ids; the
        /// IsCompatible overloads compare against these three codes.
        /// </summary>
        private int classId = 0;// Class 设备大类别 USBClass_e
        private int subClassId = 0;// subClass 设备子类别 USBSubclass_e
        private int protId = 0;	//special mode flags 设备子类别的协议 USBProtocol_e

        private DeviceNodeInfoList items;

    }
}
