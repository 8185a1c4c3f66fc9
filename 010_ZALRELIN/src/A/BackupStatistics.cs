/*
 * Keeps an in-memory list of statistic items for the device, read from and written back to the
 * "SMS.plist" file through the device's RC file manager. Z and AB each wrap a private worker,
 * LoadStatistics or SaveStatistics, in an ITK task and start it with IB, so the list is filled or
 * persisted when that task runs. The caller's handler and state are handed to ITK.VF with the
 * worker. SyncState and SyncVersion report the outcome of the last load and how many times NHB has
 * reset the object, and the many SEI properties each look up one item by its GFI key in the shared
 * list.
 */
namespace A
{
    using System;
    
    
    /// <summary>短信状态管理器</summary>
    internal class BackupStatistics : PEI, QEI, ICommittable, HHK, ISyncVersioned
    {
        
        private const System.String StatisticsFile = 
                "Statistics.list";

        /// <summary>
        /// Device whose RC file manager reads and writes the statistics file.
        /// </summary>
        private XZ device;
        
        /// <summary>
        /// Outcome of the last load: None after NHB, and Synced or Failed after LoadStatistics.
        /// </summary>
        private ZGK syncState;

        /// <summary>
        /// Incremented by each NHB call, so a holder of an older SyncVersion value can tell the
        /// data was reset.
        /// </summary>
        private System.Int32 syncVersion;

        private StatisticItemList statistics;

        internal BackupStatistics(XZ I)
        {
            device = I;
            statistics = new StatisticItemList();
        }

        /// <summary>
        /// Resets in place: bumps the version, sets the state back to None and empties the list. It
        /// does not touch the file, so a later Z is needed to reload.
        /// </summary>
        internal void NHB()
        {
            ++(syncVersion);
            syncState = ZGK.None;
            statistics.Clear();
        }
        
        /// <summary>同步状态(或者重新载入状态)</summary>
        /// <param name="I">同步状态</param>
        /// <param name="Z">同步状态回调</param>
        public IDeviceTask Z(
                    ZALRELIN.Device.SyncCompletedHandler I, 
                    Object Z)
        {
            ITK task = ITK.VF(String.Empty, new GUK(LoadStatistics), I, Z);
            task.IB();
            return task;
        }

        private System.Boolean LoadStatistics(ITK I)
        {
            // The list is cleared before the read result is checked, so a failed read leaves it
            // empty rather than holding stale items.
            UFB data;
            Boolean loaded = device.RC.NHB(("SMS" + (".plist")), out data);
            statistics.Clear();
            // Only a successful read with a non-null record and a non-null item array yields
            // Synced. The return value still reports just the read result, so a read that succeeds
            // without an item array returns true while the state is Failed.
            if ((loaded && (data != null)))
            {
                if ((data.I != null))
                {
                    VFB[] items = data.I;
                    // Each record becomes a StatItem built from its name, type, count and size,
                    // kept in file order.
                    for (System.Int32 index = 0; (index < items.Length); index++)
                    {
                        VFB item = items[index];
                        StatItem statistic = new StatItem(item.Name, item.Type, item.Count, item.Size);
                        statistics.Add(((TEI)(statistic)));
                    }
                    syncState = ZGK.Synced;
                }
                else
                {
                    syncState = ZGK.Failed;
                }
            }
            else
            {
                syncState = ZGK.Failed;
            }
            return loaded;
        }
        
        /// <summary>保存数据其它无关属性到设备中</summary>
        /// <param name="I">保存状态完成回调</param>
        public IDeviceTask AB(
                    ZALRELIN.Device.SyncCompletedHandler I, 
                    Object Z)
        {
            ITK task = ITK.VF(String.Empty, new GUK(SaveStatistics), I, Z);
            task.IB();
            return task;
        }

        /// <summary>
        /// Rebuilds the whole record from the current list, one VFB per item, and writes it over
        /// the same file the loader reads; the return value is the write result.
        /// </summary>
        private System.Boolean SaveStatistics(ITK I)
        {
            System.Collections.Generic.List<VFB> items = new System.Collections.Generic.List<VFB>();
            UFB data = new UFB();
            foreach (TEI statistic in statistics)
            {
                items.Add(new VFB(statistic));
            }
            data.I = items.ToArray();
            return device.RC.NHB(("SMS" + (".plist")), ((Object)(data)));
        }
        
        /// <summary>同步状态</summary>
        public ZGK SyncState
        {
            get
            {
                return syncState;
            }
        }
        
        /// <summary>会话状态的版本</summary>
        public System.Int32 SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }
        
        /// <summary>读取能力</summary>
        public AHK CB
        {
            get
            {
                return AHK.ReadWrite;
            }
        }

        /// <summary>
        /// Exposes the live list, not a copy, so changes made through it are what AB later saves.
        /// </summary>
        public REI DX
        {
            get
            {
                return statistics;
            }
        }
        
        /// <summary>按与我最近通信时间进行排序</summary>
        public SEI KQ
        {
            get
            {
                // AB returns the first item whose EB equals the key, or a shared empty StatItem
                // when none matches, so this property and the ones below never return null.
                return statistics.AB(GFI.LastContactTime);
            }
        }
        
        /// <summary>按最近的消息时间进行排序</summary>
        public SEI LQ
        {
            get
            {
                return statistics.AB(GFI.LastMessageTime);
            }
        }
        
        /// <summary>按会话的名称进行排序(asc)</summary>
        public SEI MQ
        {
            get
            {
                return statistics.AB(GFI.Name);
            }
        }
        
        /// <summary>按对象的数据库标识排序(asc)</summary>
        public SEI NQ
        {
            get
            {
                return statistics.AB(GFI.Id);
            }
        }
        
        /// <summary>显示普通会话里的联系人或或者号码，无则显示为IsUGroup</summary>
        public SEI OQ
        {
            get
            {
                return statistics.AB(GFI.DisplayName);
            }
        }
        
        /// <summary>按会话的回话参与者的第一个号码进行排序(asc)</summary>
        public SEI PQ
        {
            get
            {
                return statistics.AB(GFI.Number);
            }
        }
        
        /// <summary>按会话的回话参与者的第一个号码归属地进行排序(asc)</summary>
        public SEI JN
        {
            get
            {
                return statistics.AB(GFI.NumberLocation);
            }
        }
        
        /// <summary>按会话的回话参与者的第一个号码的运营商名称进行排序(asc)</summary>
        public SEI RQ
        {
            get
            {
                return statistics.AB(GFI.Carrier);
            }
        }
        
        /// <summary>按会话的最近短信时间排序(desc)</summary>
        public SEI SQ
        {
            get
            {
                return statistics.AB(GFI.SnippetTime);
            }
        }
        
        /// <summary>按会话的最近短信摘要排序(asc)</summary>
        public SEI LD
        {
            get
            {
                return statistics.AB(GFI.Snippet);
            }
        }
        
        /// <summary>按会话中短信集合的数量进行排序(desc)</summary>
        public SEI SK
        {
            get
            {
                return statistics.AB(GFI.MessageCount);
            }
        }
        
        public SEI NK
        {
            get
            {
                return statistics.AB(GFI.Owner);
            }
        }
        
        /// <summary>最近会话始终排在前面</summary>
        public SEI TQ
        {
            get
            {
                return statistics.AB(GFI.RecentFirst);
            }
        }
    }
}
