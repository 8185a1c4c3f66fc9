/*
 * Holds the direct child device nodes of one parent node and searches the tree below it. Update
 * rebuilds the list from DeviceHelper.EnumChildNode. It reuses existing node objects with the same
 * id, so references held elsewhere stay current. When enumeration returns null, it retries after
 * parent.Relocate. Every Find overload checks the parent first, then walks the children
 * depth-first through each child's own Children list. Update, Find and CopyTo lock the inner
 * list's SyncRoot.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device
{
    public class DeviceNodeInfoList : IDeviceNodeInfoList
    {
        /// <summary>
        /// May be null; then Update leaves the list empty and Find skips the parent check.
        /// </summary>
        private IDeviceNodeInfo parent;
        private List<IDeviceNodeInfo> items;

        public DeviceNodeInfoList(IDeviceNodeInfo parent)
        {
            this.parent = parent;
            items = new List<IDeviceNodeInfo>();
            // The list is filled as soon as it is built, so a new instance already reflects the
            // current children.
            Update();
        }

        public void Update()
        {
            if (parent != null)
            {
                lock (SyncRoot)
                {
                    // Indexes the previous nodes by id so they can be reused. If two old nodes
                    // share an id, the first one is kept.
                    Dictionary<string, IDeviceNodeInfo> oldItems = new Dictionary<string, IDeviceNodeInfo>();

                    foreach (IDeviceNodeInfo node in items)
                    {
                        if (!oldItems.ContainsKey(node.Id))
                        {
                            oldItems.Add(node.Id, node);
                        }
                    }

                    // Cleared before refilling. If enumeration fails and Relocate also fails, the
                    // list stays empty.
                    items.Clear();

                    // Repeats while EnumChildNode returns null and parent.Relocate succeeds. It
                    // stops after one non-null enumeration or on the first failed Relocate.
                    while (true)
                    {
                        IEnumerable<SafeHandle> childNodeImpls =
                            DeviceHelper.EnumChildNode(parent.Id, true);

                        if (childNodeImpls != null)
                        {
                            foreach (SafeHandle handle in childNodeImpls)
                            {
                                string deviceid = DeviceHelper.GetDeviceNodeId(handle);

                                // Handles whose id reads back null or empty are skipped, so the
                                // list may be shorter than the enumeration.
                                if (!string.IsNullOrEmpty(deviceid))
                                {
                                    IDeviceNodeInfo node;
                                    if (oldItems.TryGetValue(deviceid, out node))
                                    {
                                        // Existing nodes are refreshed in place rather than
                                        // replaced, keeping object identity across updates.
                                        node.Refresh(false);
                                    }
                                    else
                                    {
                                        node = new DeviceNodeInfo(deviceid);
                                    }
                                    items.Add(node);
                                }
                            }
                            break;
                        }
                        else if (!parent.Relocate())
                        {
                            break;
                        }
                    }
                }
            }
        }

        public IDeviceNodeInfo Find(string id, bool recursion)
        {
            // Id matching ignores case, both here and in the child comparison below. A match on
            // the parent is returned without taking the lock.
            if (parent != null && string.Equals(parent.Id, id, StringComparison.OrdinalIgnoreCase))
            {
                return parent;
            }

            lock (SyncRoot)
            {
                foreach (IDeviceNodeInfo node in items)
                {
                    if (string.Compare(node.Id, id, true) == 0)
                    {
                        return node;
                    }
                    else if (recursion)
                    {
                        // Depth-first: a child's whole subtree is searched before the next sibling
                        // is compared.
                        IDeviceNodeInfo childNode = node.Children.Find(id, recursion);

                        if (childNode != null)
                        {
                            return childNode;
                        }
                    }
                }
                return null;
            }
        }

        public IDeviceNodeInfo Find(int classId, int subClassId, int protId, bool recursion)
        {
            // What counts as a class/subclass/protocol match is decided by each node's
            // IsCompatible. The first compatible node in depth-first order wins.
            if (parent != null && parent.IsCompatible(classId, subClassId, protId))
            {
                return parent;
            }

            lock (SyncRoot)
            {
                foreach (IDeviceNodeInfo node in items)
                {
                    if (node.IsCompatible(classId, subClassId, protId))
                    {
                        return node;
                    }

                    if (recursion)
                    {
                        IDeviceNodeInfo childNode = node.Children.Find(classId, subClassId, protId, recursion);
                        if (childNode != null)
                        {
                            return childNode;
                        }
                    }
                }
                return null;
            }
        }

        public IDeviceNodeInfo Find(Guid classGuid, int classId, int subClassId, int protId, bool recursion)
        {
            if (parent != null && parent.IsCompatible(classGuid, classId, subClassId, protId))
            {
                return parent;
            }

            lock (SyncRoot)
            {
                foreach (IDeviceNodeInfo node in items)
                {
                    if (node.IsCompatible(classGuid, classId, subClassId, protId))
                    {
                        return node;
                    }

                    if (recursion)
                    {
                        IDeviceNodeInfo childNode = node.Children.Find(classGuid, classId, subClassId, protId, recursion);
                        if (childNode != null)
                        {
                            return childNode;
                        }
                    }
                }
                return null;
            }
        }

        public IDeviceNodeInfo Find(Guid classGuid, bool recursion)
        {
            return Find(classGuid, recursion, true);
        }

        public IDeviceNodeInfo Find(Guid classGuid, bool recursion, bool enumInterface)
        {
            // First pass: direct ClassGuid equality on the parent, then on each child and its
            // subtree.
            if (parent != null && (classGuid == parent.ClassGuid))
            {
                return parent;
            }

            lock (SyncRoot)
            {
                //优先使用父设备的ClassGuid进行查找
                foreach (DeviceNodeInfo node in items)
                {
                    if (node.ClassGuid == classGuid)
                    {
                        return node;
                    }

                    if (recursion)
                    {
                        // Recursive calls pass enumInterface false, so the interface enumeration
                        // below runs only for the list where the search started.
                        IDeviceNodeInfo childNode = node.Children.Find(classGuid, recursion, false);
                        if (childNode != null)
                        {
                            return childNode;
                        }
                    }
                }

                //如果没找到，再查询父设备的其它接口和子设备的接口
                if (enumInterface && classGuid != Guid.Empty)
                {
                    // Second pass, skipped for Guid.Empty: enumerates device interfaces of
                    // classGuid and maps each interface's instance id back to the parent or to a
                    // node in this subtree. The first hit is returned.
                    IDeviceNodeInfo node;
                    IEnumerable<DeviceHelper.EnumDevNodeInfo> enumInfos =
                        DeviceHelper.SetupEnumDeviceInterfaces(classGuid, null, true, true, true);
                    foreach (DeviceHelper.EnumDevNodeInfo info in enumInfos)
                    {
                        if (parent != null &&
                                string.Equals(info.InstanceId, parent.Id, StringComparison.OrdinalIgnoreCase))
                        {
                            return parent;
                        }

                        // Find(id) takes the same SyncRoot lock again on this thread, which
                        // Monitor allows because it is reentrant.
                        node = Find(info.InstanceId, true);
                        if (node != null)
                        {
                            return node;
                        }
                    }
                }

                return null;
            }
        }

        #region IDeviceNodeInfoList Members
        /// <summary>
        /// Indexes the current children in enumeration order; an out-of-range index throws from
        /// List.
        /// </summary>
        public IDeviceNodeInfo this[int index]
        {
            get 
            {
                return items[index];
            }
        }

        public void CopyTo(Array array, int index)
        {
            lock (SyncRoot)
            {
                ((ICollection)items).CopyTo(array, index);
            }
        }

        /// <summary>
        /// Returns a copy, so later Updates do not change the returned array.
        /// </summary>
        public IDeviceNodeInfo[] ToArray()
        {
            return items.ToArray();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)items).IsSynchronized; }
        }

        /// <summary>
        /// The inner List's SyncRoot. Callers that lock on it are serialized with Update, Find and
        /// CopyTo.
        /// </summary>
        public object SyncRoot
        {
            get { return ((ICollection)items).SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Enumerates the live list. An Update during enumeration modifies it, and the List
        /// enumerator then throws InvalidOperationException.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion
    }
}
