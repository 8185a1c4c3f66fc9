/*
 * Keeps the SMS state of a connected Android device as a collection of conversation threads plus
 * one aggregate thread that holds every message. Incoming XML elements are parsed into message
 * packets, and each received SMS is added both to its conversation, which is created if missing,
 * and to the aggregate. Subscribers of YM are then notified through GZ(LOH). Removal,
 * synchronization and the default SMS app setting travel as IQ packets on the device connection.
 * Outgoing WJ items go straight to the connection unless queueing is on; ExecuteQueued later hands
 * the queued batch to a transport task.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

using System.Xml;
using System.Xml.Serialization;

namespace A
{
    internal class AndroidSmsManager : JOH, ZM, IJH, XJK, YMH
    {
        #region fields

        /// <summary>
        /// Filled once by the static constructor with three entries and returned unchanged by GB.
        /// </summary>
        private static string[] names;

        private UF device;

        /// <summary>
        /// Returned by IB, so this manager always reports the Sms module kind.
        /// </summary>
        private const POH ModuleKind = POH.Sms;

        private SM threads;

        private const string SmsBodyPath = "/msg/body[@ns='sms']";

        /// <summary>
        /// Aggregate thread: every received SMS gets a second WM here, so its list can be counted
        /// or cleared apart from the per-conversation threads.
        /// </summary>
        private AndroidSmsThread allMessages;

        /// <summary>
        /// Cached SMS app package name. The SM getter writes it from the smsapp response; CB uses
        /// it for restore and the RM setter for false.
        /// </summary>
        internal string Z;

        private WNK queue;

        internal int nw;

        #endregion

        #region constructor

        static AndroidSmsManager()
        {
            string[] p = new string[3];
            p[0] = UN.I(5468);
            p[1] = UN.I(5475);
            p[2] = UN.I(7977);
            names = p;
        }

        #endregion

        #region properties

        /// <summary>
        /// Clears both stores: the thread collection through threads.GZ and the aggregate message
        /// list.
        /// </summary>
        internal void GZ()
        {
            threads.GZ();
            allMessages.IT.ListClear();
        }

        /// <summary>
        /// Returns null and a null task when address or text is null or empty. Otherwise the
        /// aggregate list builds the message through JB, and GZ starts it on the device connection
        /// with the caller's callback.
        /// </summary>
        public ROH PM(string address, string text, SOH kind, BKK callback, out MMK task)
        {
            if (!string.IsNullOrEmpty(address) && !string.IsNullOrEmpty(text))
            {
                WM smsTread = allMessages.IT.JB(kind, address, text);
                task = smsTread.GZ(device.PC, callback);
                return smsTread;
            }

            task = null;
            return null;
        }

        private void OnSmsReceived(object sender, XmlElement element)
        {
            if (element == null)
            {
                return;
            }

            MsgResponsePacket msg = new MsgResponsePacket(element, Type.GetTypeFromHandle(MV.I()));
            ReceiveSmsMsgBody body = msg.Body as ReceiveSmsMsgBody;
            if (body != null && body.sms != null)
            {
                // Only messages whose Id does not start with the UN.I(7931) prefix are handled;
                // all others are dropped without notification.
                if (!msg.Id.StartsWith(UN.I(7931)))
                {
                    //dialog sms

                    YOH action = YOH.Received;
                    WM sms = null;
                    int threadId = body.sms.threadid;
                    int contactId = body.sms.contactid;
                    string name = body.sms.name;

                    // Looks up the conversation by thread id. A missing one is created from the
                    // first message's number, contact, name, content and converted time.
                    AndroidSmsThread thread = (AndroidSmsThread)threads.UD(threadId);
                    if (thread == null)
                    {
                        thread = threads.JB(threadId, body.sms.number, contactId, name, body.sms.content, IN.I((double)body.sms.time));
                    }

                    if (thread != null)
                    {
                        // The new WM is parented to this thread. DO is then set to the list count,
                        // and FO and WN are copied from the message, so the thread mirrors its
                        // latest SMS.
                        sms = new WM(thread, body.sms);
                        thread.IT.Add(sms);
                        thread.DO = thread.IT.Count;
                        thread.FO = sms.UN;
                        thread.WN = sms.WN;

                        // action is set to Received above and never changed, so this branch runs
                        // for every handled message, incrementing EO and clearing GO.
                        if (action == YOH.Received)
                        {
                            thread.EO += 1;
                            thread.GO = false;
                        }

                        sms.YQ();
                        thread.YQ();
                    }

                    // When the packet has no sender name, the notification falls back to the
                    // thread's IC value.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = thread.IC;
                    }

                    //all sms
                    WM tSms = new WM(allMessages, body.sms);
                    // A separate WM for the same SMS is built for the aggregate so each collection
                    // owns an item whose parent is its own thread. The aggregate then gets the
                    // same count, FO, WN and counter updates as the conversation.
                    allMessages.IT.Add(tSms);
                    allMessages.DO = allMessages.IT.Count;
                    allMessages.FO = tSms.UN;
                    allMessages.WN = tSms.WN;

                    if (action == YOH.Received)
                    {
                        allMessages.EO += 1;
                        allMessages.GO = false;
                    }

                    tSms.YQ();
                    allMessages.YQ();

                    //send notify
                    GZ(new LOH(thread, sms, body.sms.number, name,
                                                          body.sms.content, action));
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Calls threads.HZ before raising the event, so handlers run after it. Copying YM to a
        /// local first means an unsubscribe between the null check and the call cannot leave a null
        /// delegate.
        /// </summary>
        internal void GZ(LOH args)
        {
            threads.HZ();

            KOH thechange = YM;
            if (thechange != null)
            {
                thechange(this, args);
            }
        }


        /// <summary>
        /// Remove items.
        /// </summary>
        public MMK AB(BKK callback, object state)
        {
            // Sends an IQ set with a remove action; OnRemoved applies the outcome to the thread
            // collection.
            return Connection.FB(new IQPacket(IQPacketType.set, new MediaIQQuery(UN.I(6918), MediaAction.remove)),
                            this.OnRemoved,
                            callback,
                            state);
        }

        /// <summary>
        /// A response state clears the threads, calls HZ and marks them Synchronized; any other
        /// state only marks them Failed, leaving the data as it was.
        /// </summary>
        private void OnRemoved(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                threads.ListClear();
                threads.HZ();
                threads.SyncState = RJK.Synchronized;
            }
            else
            {
                threads.SyncState = RJK.Failed;
            }
        }

        /// <summary>
        /// all returns an already completed GMK without network work. sms does the same when
        /// threads are already Synchronized, otherwise threads.KB syncs them. calls maps to the
        /// remove request in AB. Any other kind, such as restore, throws.
        /// </summary>
        public MMK BB(ZMH kind, BKK callback, object state)
        {
            switch (kind)
            {
                case ZMH.all:
                    {
                        return new GMK(true, callback, state);
                    }
                case ZMH.sms:
                    {
                        if (threads.SyncState == RJK.Synchronized)
                        {
                            return new GMK(true, callback, state);
                        }

                        return threads.KB(callback, state);
                    }
                case ZMH.calls:
                    {
                        return AB(callback, state);
                    }
            }

            throw new ArgumentOutOfRangeException(UN.I(137));
        }

        /// <summary>
        /// For restore the BH transport is built with the cached app name Z; every other kind uses
        /// device.WB.HC. FB is called once and the transport is returned whatever FB reported.
        /// </summary>
        public MMK CB(ZMH kind, BKK callback, object state)
        {
            RLK transport = null;
            if (kind == ZMH.restore)
            {
                transport = new BH(this, Z, null, YN.I);
            }
            else
            {
                transport = new BH(this, device.WB.HC, null, YN.I);
            }

            if (transport != null)
            {
                bool ok = transport.FB();
            }

            return transport;
        }

        public bool QM
        {
            // True only when device.NC.DI is 9 or higher; the SM getter and setter skip their IQ
            // requests otherwise.
            get { return (int)device.NC.DI >= 9; }
        }

        public bool RM
        {
            // Reading this runs the SM getter, which may send an IQ request. The comparison with
            // device.WB.HC ignores case.
            get { return string.Equals(SM, device.WB.HC, StringComparison.InvariantCultureIgnoreCase); }
            set
            {
                string appName;
                if (value)
                {
                    appName = device.WB.HC;
                }
                else
                {
                    appName = Z;
                }

                SM = appName;
            }
        }

        public string SM
        {
            get
            {
                // Starts from the cached Z and falls back to device.WB.HC when Z is empty.
                string appName = Z;
                if (string.IsNullOrEmpty(appName))
                {
                    appName = device.WB.HC;
                }

                if (QM)
                {
                    IQResponseEventHandler handler = OnSmsAppResponse;
                    // When FE(20000) is false, the task's AB is called. Because the local handler
                    // captures appName, a response handled before the return changes both Z and
                    // the returned value.
                    MMK task = Connection.FB(new IQPacket(IQPacketType.get, new MediaIQQuery(UN.I(104), MediaAction.smsapp)), handler, this);
                    if (task != null)
                    {
                        if (!task.FE(20000))
                        {
                            task.AB();
                        }
                    }
                }

                return appName;

                void OnSmsAppResponse(object sender, IQResponseEventArgs e)
                {
                    if (e.State == IQResponseType.response)
                    {
                        InstallAppResponse packet = e.GetResponse<InstallAppResponse>();
                        Z = appName = packet.item.packagename;
                    }
                }
            }
            set
            {
                // Sends the new package name only when QM holds, with no response handler, so Z is
                // not updated here.
                if (QM)
                {
                    MMK task = Connection.FB(new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.smsapp, value)), (IQResponseEventHandler)null, YN.I);
                }
            }
        }


        /// <summary>
        /// Uses the cheapest count available: the aggregate list count when it is Synchronized,
        /// then threads.GN.Z when the threads are Synchronized. Otherwise it sums each thread's
        /// message count.
        /// </summary>
        public int TM
        {
            get
            {
                if (allMessages.IT.SyncState == RJK.Synchronized)
                {
                    return allMessages.IT.Count;
                }

                if (threads.SyncState == RJK.Synchronized)
                {
                    return threads.GN.Z;
                }

                int i = 0;
                AndroidSmsThread item;
                foreach (OOH thread in (IEnumerable<OOH>)threads)
                {
                    item = (AndroidSmsThread)thread;
                    i += item.IT.Count;
                }

                return i;
            }
        }

        public HM Connection
        {
            get { return device.PC; }
        }

        public UF Device
        {
            get { return device; }
        }

        /// <summary>
        /// Explicit interface member exposing the same threads object as the public ET.
        /// </summary>
        NOH JOH.ET
        {
            get { return threads; }
        }

        public SM ET
        {
            get { return threads; }
        }

        MOH JOH.FT
        {
            get { return allMessages.IT; }
        }

        public TM FT
        {
            get { return allMessages.IT; }
        }

        public POH IB
        {
            get { return ModuleKind; }
        }

        public string[] GB
        {
            get { return names; }
        }

        public OIH HB
        {
            get { return MYH.AB(device.NC.ScreenSize, ZALRELIN.Device.MediaType.Image, UFE.Medium); }
        }

        JJH IJH.IB
        {
            get { return JJH.Sms; }
        }

        public event KOH YM;

        #endregion

        #region syncronization

        public bool IsQueueing
        {
            get { return queue.I; }
        }

        public int ZM
        {
            get { return 10; }
        }

        /// <summary>
        /// The count returned by queue.I is discarded; the method returns true whatever it was.
        /// </summary>
        public bool AN()
        {
            int changes = queue.I();
            return true;
        }

        public void BN()
        {
            queue.I();
        }

        public MMK DN(BKK callback, object state)
        {
            return queue.I(callback, state);
        }

        /// <summary>
        /// While queue.I is true the item is held in the queue; otherwise it is sent at once on the
        /// device connection.
        /// </summary>
        internal void GZ(WJ item)
        {
            if (queue.I)
            {
                queue.Z(item);
            }
            else
            {
                MMK task = item.FB(device.PC);
            }
        }

        /// <summary>
        /// With an empty queue nothing runs and true is returned. The state argument is not
        /// forwarded; YN.I is passed instead.
        /// </summary>
        private bool FlushQueued(RLK task, object state)
        {
            if (queue.AB > 0)
            {
                return ExecuteQueued(task, YN.I);
            }


            return true;
        }

        /// <summary>
        /// Takes the queued items out as an array, wraps them in one MJ for the task and calls
        /// threads.HZ afterwards. Returns true when nothing was queued.
        /// </summary>
        private bool ExecuteQueued(RLK task, object state)
        {
            bool ok = true;
            WJ[] items = queue.I<WJ>();
            if (items.Length > 0)
            {
                ok = task.KE(new MJ(this, items, null, YN.I));
                threads.HZ();
            }

            return ok;
        }

        #endregion
    }

}
