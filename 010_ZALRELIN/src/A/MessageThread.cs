/*
 * Models one conversation in a message store. Its AFB record carries id, participant numbers,
 * display name, snippet, time, counts and read flag, and the properties read and write those
 * fields directly. Times pass through Util.I on the way in and Util.Z on the way out. ND copies
 * another conversation's values in, and AU accepts pending changes on the conversation and then on
 * its message list. The sync members return new TTK tasks without reading or writing the device.
 */
namespace A
{
    /// <summary>
    /// A conversation in the backup device, holding its record in BT and its messages in a ThreadMessageList that
    /// is created with this conversation as owner.
    /// </summary>
    internal class MessageThread : GTB<AFB> , IMessageThread, HHK, IDeviceItem, IIntIdentifiable, ISyncItem
    {
        
        /// <summary>
        /// Store that owns the conversation. IGB exposes it, and the contact lookup in the last
        /// constructor goes through it.
        /// </summary>
        private MessageStore device;
        
        private ThreadMessageList messages;
        
        /// <summary>
        /// Set only by the eight-argument constructor; every other constructor leaves it false. NHB
        /// reports it.
        /// </summary>
        private System.Boolean writable;
        
        internal MessageThread(MessageStore I, AFB Z)
        {
            device = I;
            messages = new ThreadMessageList(this);
            BT = Z;
        }

        /// <summary>自定义回话</summary>
        /// <param name="I">会话所属的设备</param>
        /// <param name="Z">唯一标识，因为考虑到性能及能力方面的问题，不推荐使用数据库Id字段</param>
        /// <param name="AB">回话参与者，如果是群体会话，则是回话成员。</param>
        /// <param name="BB">回话的时间</param>
        internal MessageThread(MessageStore I, System.Int32 Z, System.String[] AB, System.DateTime BB)
        {
            // Builds a conversation with several participants. Only id, numbers and time are set;
            // the other record fields keep their defaults.
            device = I;
            messages = new ThreadMessageList(this);
            /* 唯一标识，因为考虑到性能及能力方面的问题，不推荐使用数据库Id字段 */
            BT.Id = Z;
            /* 回话参与者，如果是群体会话，则是回话成员。 */
            BT.Numbers = AB;
            /* 回话的时间 */
            BT.Time = Util.I(BB);
        }
        
        internal MessageThread(MessageStore I, System.Int32 Z, System.String AB, System.Int32 BB, System.String CB, System.String DB, System.DateTime EB) : 
                this(I, Z, AB, BB, CB, DB, EB, false)
        {
        }
        
        /// <summary>
        /// Display name fallback: an empty CB together with a non-empty number AB triggers a
        /// contact lookup on the store's PS.EC.KQ. A found contact supplies the name SG, and
        /// otherwise the name stays as CB was. Example: CB "" and AB "12345" with a matching
        /// contact gives that contact's SG as the name.
        /// </summary>
        internal MessageThread(MessageStore I, System.Int32 Z, System.String AB, System.Int32 BB, System.String CB, System.String DB, System.DateTime EB, System.Boolean FB)
        {
            device = I;
            writable = FB;
            messages = new ThreadMessageList(this);
            /* 数据行标识 */
            BT.Id = Z;
            /* 最近的消息摘要 */
            BT.Snippet = DB;
            /* 最近的消息时间 */
            BT.Time = Util.I(EB);
            System.String displayName = CB;
            if (System.String.IsNullOrEmpty(displayName))
            {
                if ((!(System.String.IsNullOrEmpty(AB))))
                {
                    PZH contact = I.PS.EC.KQ.CG(AB);
                    if ((contact != null))
                    {
                        // BB is only a local copy here; displayName is written to BT below.
                        BB = ((IIntIdentifiable)(contact)).TB;
                        displayName = contact.SG;
                    }
                }
            }
            // The record always gets a one-element array, even when AB is null or empty.
            BT.Numbers = new System.String[1] {
                    AB};
            BT.DisplayName = displayName;
        }
        
        /// <summary>
        /// The base changes are accepted first, and then the message list's pending changes are
        /// accepted through DataItemList.AcceptChanges.
        /// </summary>
        public override void AU()
        {
            base.AU();
            ((ZALRELIN.Device.DataItemList<ThreadMessage, IThreadMessage>)(HBB)).AcceptChanges();
        }

        /// <summary>更新会话</summary>
        public void ND(
                    System.Object I)
        {
            // DMB.I turns the argument into an IMessageThread, and when it yields null nothing
            // changes. Otherwise numbers, snippet, time, display name, read flag, unread count and
            // message count are copied in that order. The id is not copied.
            IMessageThread source = DMB.I(I);
            if ((!(source == null)))
            {
                BQ = source.BQ;
                ZP = source.ZP;
                OP = source.OP;
                XC = source.XC;
                AQ = source.AQ;
                YP = source.YP;
                WP = source.WP;
            }
        }
        
        /// <summary>同步会话</summary>
        /// <param name="I">同步完成时回调函数</param>
        /// <param name="Z">用户状态</param>
        public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler I, System.Object Z)
        {
            // Returns a new TTK built with false and the caller's handler and state; no data is
            // read or written here, and AB below does the same.
            return new TTK(false, I, Z);
        }
        
        /// <summary>同步会话</summary>
        /// <param name="I">同步完成时回调函数</param>
        /// <param name="Z">用户状态</param>
        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler I, System.Object Z)
        {
            return new TTK(false, I, Z);
        }

        /// <summary>发送消息</summary>
        /// <param name="I">消息相关的文本信息</param>
        /// <param name="Z">消息缩略图</param>
        /// <param name="AB">附件</param>
        public IThreadMessage LO(
                    System.String I, 
                    System.String Z, 
                    GEI AB, 
                    ZALRELIN.Device.SyncCompletedHandler BB, 
                    out IDeviceTask CB)
        {
            CB = null;
            return null;
        }
        
        internal MessageStore IGB
        {
            get
            {
                return device;
            }
        }

        public System.Int32 TB
        {
            get
            {
                return BT.Id;
            }
            // The setter is internal, so only code in this assembly can renumber the conversation.
            internal set
            {
                BT.Id = value;
            }
        }
        
        /// <summary>短信总数</summary>
        public System.Int32 WP
        {
            get
            {
                return BT.MessageCount;
            }
            set
            {
                /* 短信总数 */
                BT.MessageCount = value;
            }
        }
        
        /// <summary>未读短信总数</summary>
        public System.Int32 YP
        {
            get
            {
                return BT.UnReadCount;
            }
            set
            {
                /* 未读短信总数 */
                BT.UnReadCount = value;
            }
        }

        public System.String ZP
        {
            get
            {
                return BT.Snippet;
            }
            set
            {
                BT.Snippet = value;
            }
        }
        
        /// <summary>回话最近短信的时间</summary>
        public System.DateTime OP
        {
            // The stored time passes through Util.Z on read and Util.I on write, so the record
            // holds the converted form and callers get it back converted the other way.
            get
            {
                return Util.Z(BT.Time);
            }
            set
            {
                BT.Time = Util.I(value);
            }
        }
        
        /// <summary>回话已全部阅读</summary>
        public System.Boolean AQ
        {
            get
            {
                return BT.AllRead;
            }
            set
            {
                BT.AllRead = value;
            }
        }
        
        /// <summary>回话参与者</summary>
        public System.String[] BQ
        {
            get
            {
                return BT.Numbers;
            }
            set
            {
                BT.Numbers = value;
            }
        }

        public System.String XC
        {
            get
            {
                return BT.DisplayName;
            }
            set
            {
                BT.DisplayName = value;
            }
        }
        
        /// <summary>短信集合</summary>
        public ThreadMessageList HBB
        {
            get
            {
                return messages;
            }
        }
        
        /// <summary>回话中的消息集合</summary>
        IThreadMessageCollection IMessageThread.HBB
        {
            get
            {
                return messages;
            }
        }
        
        /// <summary>当前回话能直接写入底层数据存储设备</summary>
        public System.Boolean NHB
        {
            get
            {
                return writable;
            }
        }

        /// <summary>
        /// Always null in this class.
        /// </summary>
        public JEI[] CQ
        {
            get
            {
                return null;
            }
        }
    }
}
