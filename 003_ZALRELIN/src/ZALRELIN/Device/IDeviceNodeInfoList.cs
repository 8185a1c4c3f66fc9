namespace ZALRELIN.Device
{
    using System;
    using System.Collections.Generic;
    using System.Collections;

    /// <summary>
    /// Every Find overload returns null when nothing matches, so check the result.
    /// </summary>
    public interface IDeviceNodeInfoList : ICollection
    {
        /// <summary>
        /// Indexed child node.
        /// </summary>
        IDeviceNodeInfo this[int index] { get; }

        /// <summary>
        /// 按设备节点ID搜索设备。
        /// </summary>
        /// <param name="Id">
        /// 设备节点编号全名。如：
        /// <c>USB\VID_0E8D&amp;PID_0002\UIQ_0.6_2433f3be</c>
        /// 不区分大小写。
        /// </param>
        /// <returns>找到设备返回它的节点; 否则null。</returns>
        IDeviceNodeInfo Find(string Id, bool recursion);

        /// <summary>
        /// 搜索符合特定设备型号和子型号的第一个设备。
        /// </summary>
        /// <param name="classId">设备型号。</param>
        /// <param name="subClassId">子型号。</param>
        /// <param name="protId">Protocol。</param>
        /// <returns>找到设备返回它的节点; 否则null。</returns>
        IDeviceNodeInfo Find(int classId, int subClassId, int protId, bool recursion);

        IDeviceNodeInfo Find(Guid classGuid, int classId, int subClassId, int protId, bool recursion);

        /// <summary>
        /// 搜索符合特定设备型号的第一个设备。
        /// </summary>
        /// <param name="classGuid">如：<c>{4d36e96d-e325-11ce-bfc1-08002be10318}</c> 表示 "Modem"。不区分大小写。</param>
        /// <returns>找到设备返回它的节点; 否则null。</returns>
        IDeviceNodeInfo Find(Guid classGuid, bool recursion, bool enumInterface);

    }
}
