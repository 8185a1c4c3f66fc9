namespace ZALRELIN.Device
{
    using System;
    using System.IO;



    /// <summary>
    /// Wraps one Windows device node with its identifiers, USB ids, state and control operations.
    /// </summary>
    public interface IDeviceNodeInfo
    {
        #region 设备属性

        /// <summary>
        /// End with instance Id, used to open device.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets SerialNumber, null if not available.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// 普通Adb手机为Adb\VID_%04X&PID_%04X \[HardwareId\]
        /// </summary>
        string HardwareId { get; }

     
        /// <summary>
        /// Display name from Windows Portable Devices; it may differ from FriendlyName.
        /// </summary>
        string WpdName { get; }

        string FriendlyName { get; }

        string Description { get; }

        string DevicePath { get; }

        string DriverKey { get; }

        Guid ClassGuid { get; }
        /// <summary>
        /// USB vendor and product ids.
        /// </summary>
        int VID { get; }
        int PID { get; }
        /// <summary>
        /// USB class, subclass and protocol ids, used by the IsCompatible overloads.
        /// </summary>
        int ClassId { get; }
        int SubClassId { get; }
        int ProtocolId { get; }

        /// <summary>
        /// Drives mounted from this device; CD-ROM drives are listed separately.
        /// </summary>
        DriveInfo[] MountDrives { get; }

        DriveInfo[] CDROMDrives { get; }

        /// <summary>
        /// Problem code of the node; see DeviceNodeStatus.
        /// </summary>
        DeviceNodeStatus Status { get; }

        /// <summary>
        /// Capability bits of the node.
        /// </summary>
        DeviceNodeCapacility Capacility { get; }

        /// <summary>
        /// Gets the child device list.
        /// </summary>
        IDeviceNodeInfoList Children { get; }
        string ParentId { get; }
        int Address { get; }
        string Manufacturer { get; }
        string Product { get; }
        IDeviceNodeInfo WpdNode { get; }
        string WpdId { get; }
        string PhysicalDeviceObjectName { get; }
        string[] OldIds { get; }
        bool IsAvailable { get; }
        USBDeviceSpeed DeviceSpeed { get; }
        #endregion

        /// <summary>
        /// Refreshes the device information.
        /// </summary>
        void Refresh(bool rescan);

        /// <summary>
        /// 改变状态。
        /// </summary>
        /// <param name="stateChange">状态。</param>
        /// <returns>The task that changes the state; it succeeds when the state changed.</returns>
        IAsyncTask ChangeState(DeviceNodeStateChange stateChange);

        /// <summary>
        /// 弹出设备。
        /// </summary>
        /// <returns>成功返回 true。</returns>
        bool Eject(EjectDeviceOptions options);

        /// <summary>
        /// 重新设置设备的ID（使用PID）.
        /// 极少数情况才会使用.
        /// </summary>
        /// <param name="id">指定ID,null则默认设成当前PID的ID.</param>
        void ChangeId(String id);

        /// <summary>
        /// 检查兼容性。
        /// </summary>
        /// <param name="classGuid">DeviceClass Guid 字符串。如：<code>"{4d36e96d-e325-11ce-bfc1-08002be10318}"</code> 表示 Modem Class。</param>
        /// <param name="classId">Class Id。</param>
        /// <param name="subClassId">Sub-class Id。</param>
        /// <param name="protId">Protocol Id。</param>
        bool IsCompatible(Guid classGuid, int classId, int subClassId, int protId);

        /// <summary>
        /// 检查兼容性。
        /// </summary>
        /// <param name="classId">Class Id。</param>
        /// <param name="subClassId">Sub-class Id。</param>
        /// <param name="protId">Protocol Id。</param>
        bool IsCompatible(int classId, int subClassId, int protId);


        /// <summary>
        /// Checks class and subclass only, ignoring protocol.
        /// </summary>
        bool IsCompatible(int classId, int subClassId);

        /// <summary>
        /// Checks the class id only.
        /// </summary>
        bool IsCompatible(int classId);

        /// <summary>
        /// Checks against a compatible-id string.
        /// </summary>
        bool IsCompatible(string compatibleId);

        /// <summary>
        /// 恢复设备为出厂设置，即重新枚举设备。
        /// </summary>
        bool Relocate();

        /// <summary>
        /// Compares this node with an instance id.
        /// </summary>
        bool IsSame(string instanceId);
    }
}
