/*
 * Represents one connected Android device and the services it exposes. UF holds the device handle
 * and the server connection, and creates its feature objects (battery, CPU, network, storage, SMS,
 * apps, files, call log, messages, contacts, wallpaper, help service, account info) the first time
 * each property is read, passing itself to each. Incoming protocol data goes through
 * OnDataReceived to a USB or non-USB processing context, chosen by m_device.I. I() and Z() switch
 * the m_isSynced flag and raise the UB and VB events, and Dispose resets the feature objects that
 * exist before disposing the connection. WF manages installed services: it registers named push
 * handlers on the server connection, sends IQ requests through the owner's WebConnection, and
 * updates its service collection's sync state from the replies; YF carries one package
 * notification to WF.Z subscribers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
    internal class UF : LMH, IDisposable, MMH
    {
        private PE m_device;
        private MI m_accountInfo;
        private OI m_basicInfo;
        private ServerConnection m_serverConnection;
        private KK m_batteryInfo;
        private EK m_cpuInfo;
        private PJ m_netInfo;
        private CH m_storageInfo;
        private AndroidSmsManager m_smsManager;
        private YI m_wallpaper;
        private WF m_appManager;
        private JG m_fileManager;
        private XG m_callLogManager;
        private GN m_messageManager;
        private EN m_contactManager;
        private SI m_contactRepositoryV2;
        /// <summary>
        /// Set by I() and cleared by Z(); OnDataRecvday(object) does nothing while this is false.
        /// </summary>
        private bool m_isSynced;
        private CJ mHelpServiceManager;
        public override int GetHashCode() { return base.GetHashCode(); }
        ~UF()
        {
            // Dispose(false) does no work, because all cleanup in Dispose(bool) sits under the
            // disposing branch.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the managed cleanup has already run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing is true, the feature objects are reset before the server connection is
        /// disposed, so their reset calls can still reach a live connection.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clear all property values that maybe have been set
                // when the component was created.
                ClearAllProperty();
                m_serverConnection.Dispose();
            }
        }

        #region serverDataProcess

        private void OnDataReceived(object sender, IZD e)
        {
            // Only Protocol-typed data is processed; every other data type is dropped silently.
            if (e.I == CZD.Protocol)//if data type Protocol
            {
                // The same payload is handled by a different context class depending on whether
                // the device is attached over USB.
                if (m_device.I)
                {
                    ProcessDataOnRxThroughUSB(sender, e);
                }
                else
                {
                    ProcessDataOnRxwithoutUSB(sender, e);
                }
            }
        }



        /// <summary>
        /// Process the recved data from the server that connected via USB port (because of the TCP port forwarding problem).
        /// </summary>
        private void ProcessDataOnRxThroughUSB(object sender, IZD e)
        {
            // The OJ context gets this UF and the device; KE runs the payload against it, and the
            // context's UF result is written back into e.I so the event's raiser sees the
            // processed value.
            OJ context = new OJ(this, m_device);
            bool completed = e.I.KE(context, null, default(TNK), 1d);
            e.I = context.UF;
            // Only the USB path does this. It goes through WB, so the account info is created on
            // first use if nothing has read it yet.
            WB.GZ();
        }

        /// <summary>
        /// Process the recved data from the server that connected via non-USB port (i.e. LAN and WiFi).
        /// </summary>
        private void ProcessDataOnRxwithoutUSB(object sender, IZD e)
        {
            // Same as the USB path but with a JN context, and the account info is not touched
            // afterwards.
            JN context = new JN(this, m_device);
            bool completed = e.I.KE(context, null, default(TNK), 1d);
            e.I = context.UF;
        }

        private void OnServerConnected(object sender, EventArgs e)
        {
        }

        private void OnServerDisconnected(object sender, EventArgs e)
        {
            // A server disconnect calls Z on the connection, the same call QC makes.
            m_serverConnection.Z();
        }

        private void OnDeviceReady(object sender, EventArgs e)
        {
            // Once the device reports ready, it is sent an XB request with YN.I; the returned
            // handle is not kept.
            MMK result = ((RYD)m_device).XB(null, YN.I);
        }

        private void OnDeviceStateChanged(object sender, EventArgs e)
        {
            // sender is typed object, so this calls the OnDataRecvday(object) overload, which
            // refreshes the account info or unsyncs, not the overload that raises UB.
            OnDataRecvday(sender);
        }

        #endregion




        #region devicecontrol

        /// <summary>
        /// Start(connect) the device.
        /// </summary>
        public bool I()
        {
            // Only the first call raises UB. The handler runs before m_isSynced is set, so a
            // handler that reads BB still sees false. Later calls do nothing and return true.
            if (m_isSynced == false)
            {
                OnDataRecvday(System.EventArgs.Empty);
                m_isSynced = true;
            }

            return m_isSynced;
        }

        /// <summary>
        /// Stop(disconnect) the device.
        /// </summary>
        public bool Z()
        {
            // VB is raised before the flag is cleared. Returns false, with no event, if the device
            // was not synced.
            if (m_isSynced)
            {
                OnDisconnected(System.EventArgs.Empty);
                m_isSynced = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs only while synced. If the device is ready (BD) and attached over USB, it asks the
        /// account info for a YH refresh and ignores any exception. If the device is no longer
        /// ready, it calls Z(), which raises VB and drops the sync.
        /// </summary>
        private void OnDataRecvday(object sender)
        {
            if (m_isSynced)
            {
                if (((RYD)m_device).BD)
                {
                    if (m_device.I)
                    {
                        try
                        {
                            // The WB property creates the account info on first use, so this call
                            // never reads a null field.
                            MMK result = WB.YH(null, YN.I);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                else
                {
                    // Dropping the sync here means later calls return at the m_isSynced check
                    // until I() is called again.
                    bool worked = Z();
                }
            }
        }

        /// <summary>
        /// Execute the command on the device manully.
        /// </summary>
        public MMK ExecuteCommandOnDevice(BKK sink, object obj)
        {
            // Commands are refused unless the device state is exactly ZYD.Connected; every other
            // state throws.
            if (((RYD)m_device).ED != ZYD.Connected)
            {
                throw new InvalidOperationException(@".ExecuteCommandOnDevice1");
            }



            // The OnDataRecvday method group is passed to QL.BB together with the caller's sink
            // and state object.
            MMK result = QL.BB(OnDataRecvday, null, sink, obj);









            return result;
        }


        #endregion


        #region Properties

        /// <summary>
        /// Gets a value indicating whether this Phone Device can use or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if this Phone Device is in use; otherwise, <c>false</c>.
        /// </value>
        public bool AB
        {
            get
            {
                bool usingOrNot = false;
                if (YB.XO != null)
                {
                    usingOrNot = YB.XO.I > 0L;
                }

                if (usingOrNot == false)
                {
                    if (YB.YO != null)
                    {
                        usingOrNot = YB.YO.I > 0L;
                    }
                }

                return usingOrNot;
            }
        }




        public bool BB
        {
            get
            {
                return m_isSynced;
            }
        }




        /// <summary>
        /// Convert the screenshot of current running phone to image(Bitmap type)
        /// </summary>
        public Bitmap CB()
        {
            // Screenshots are taken only over USB; otherwise null is returned.
            if (!m_device.I)
            {
                return null;
            }

            // Needs m_basicInfo to be set, because its GU value is passed to the reader.
            ScreenshotReader screen = new ScreenshotReader(this.m_basicInfo.GU);

            Bitmap img = null;
            try
            {
                // Any failure while reading is swallowed, and the method then returns null.
                img = screen.I();
            }
            catch { }

            if (img != null)
            {
                // The model is lower-cased so the substring checks below ignore case. The "mi"
                // check matches any model name containing those two letters.
                string con = this.m_basicInfo.Model.ToLower();
                // 根据不同机型进行调整
                if (con.Contains(@"htc"))
                {
                    // HTC images are turned 90 degrees and returned at once, skipping the
                    // landscape correction below.
                    img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    return img;
                }
                else if (con.Contains(@"mi") || con.Contains(@"nexus 7"))
                {
                    // These models get a 180-degree turn and then still go through the landscape
                    // correction.
                    img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }


                // Wide or square images are turned to portrait: 270 degrees for Acer, 90 for
                // others. For example, a 1280x720 image becomes 720x1280.
                if (img.Width >= img.Height)//横像肖像
                {
                    if (con.Contains(@"acer"))
                    {
                        img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    }
                    else
                    {
                        img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    }
                }
            }

            return img;
        }

        #endregion



        /// <summary>
        /// ClearAllProperty used in Dispose method
        /// </summary>
        private void ClearAllProperty()
        {
            // Each feature object is created lazily, so each is null-checked before its reset
            // call. Storage uses rx, and the app and message managers use HZ. The wallpaper,
            // contact repository, help service and account info are not reset here.
            if (m_basicInfo != null) m_basicInfo.GZ();
            if (m_batteryInfo != null) m_batteryInfo.GZ();
            if (m_cpuInfo != null) m_cpuInfo.GZ();
            if (m_netInfo != null) m_netInfo.GZ();
            if (m_storageInfo != null) m_storageInfo.rx();

            if (m_smsManager != null) m_smsManager.GZ();
            if (m_appManager != null) m_appManager.HZ();
            if (m_callLogManager != null) m_callLogManager.GZ();
            if (m_fileManager != null) m_fileManager.GZ();
            if (m_messageManager != null) m_messageManager.HZ();
            if (m_contactManager != null) m_contactManager.GZ();
        }

        internal void QC()
        {
            // Calls Z on the server connection, the same call made when the server disconnects.
            m_serverConnection.Z();
        }

        #region SyncableV2
        RYD LMH.AC
        {
            // The explicit LMH members return the same backing objects as the public properties of
            // the same name.
            get { return m_device; }
        }

        public PE AC
        {
            get
            {
                return m_device;
            }
        }

        public OI NC
        {
            get
            {
                return m_basicInfo;
            }
        }

        HIH LMH.NC
        {
            get { return m_basicInfo; }
        }

        public MI WB
        {
            get
            {
                // Created on first access; the MI receives this UF.
                if (m_accountInfo == null) m_accountInfo = new MI(this);
                return m_accountInfo;
            }
        }

        GIH LMH.WB
        {
            get { return WB; }
        }

        public NMH GB
        {
            get
            {
                // Starts from a fixed flag set. RemoveMessage is added for Webphone devices whose
                // setting has an MB value, and ChangeCpuUsage is added for USB devices.
                NMH result = (NMH)0x3F870FE;
                if (((RYD)m_device).GD == YYD.Webphone)
                {
                    // The device setting is looked up by the device's ZD value.
                    DGE deviceSetting = WN.I(((RYD)m_device).ZD);
                    WFE value = deviceSetting.XU.MB;
                    if (value != null)
                    {
                        result |= NMH.RemoveMessage;
                    }
                }
                if (m_device.I)
                {
                    result |= NMH.ChangeCpuUsage;
                }

                return result;
            }
        }



        /// <summary>
        /// Gets the MServerConnection which is used to send and recv the data from MServer.
        /// </summary>
        /// <value>The Server connection.</value>
        public ServerConnection PC
        {
            get
            {
                return m_serverConnection;
            }
        }

        /// <summary>
        /// Gets the WMServerConnection which is used to send and recv the data from WMServer.
        /// </summary>
        /// <value>The Web Manager connection.</value>
        public HM WebConnection
        {
            // WF sends all its IQ requests through this connection.
            get { return m_serverConnection.I; }
        }

        internal bool IsAccountSynced
        {
            // Reads m_accountInfo directly rather than through WB, so WB must have been read at
            // least once before this is used.
            get { return m_accountInfo.GZ; }
        }

        EPH LMH.YB
        {
            get { return YB; }
        }

        public GN YB
        {
            get
            {
                // Created on first access and reused afterwards; ClearAllProperty resets it but
                // does not null the field.
                if (m_messageManager == null)
                {
                    m_messageManager = new GN(this);
                }
                return m_messageManager;
            }
        }



        public EN XB
        {
            // Same lazy creation, written with the null-coalescing assignment.
            get { return m_contactManager ?? (m_contactManager = new EN(this)); }
        }

        BPH LMH.XB
        {
            get { return XB; }
        }

        /// <summary>
        /// This contact repository is created lazily but is not reset by ClearAllProperty.
        /// </summary>
        public GOH JB
        {
            get { return m_contactRepositoryV2 ?? (m_contactRepositoryV2 = new SI(this)); }
        }

        public YI MC
        {
            get
            {
                if (m_wallpaper == null)
                {
                    m_wallpaper = new YI(this);
                }
                return m_wallpaper;
            }
        }

        HMH LMH.MC
        {
            get { return MC; }
        }

        public RJH LB
        {
            get
            {
                if (m_appManager == null)
                {
                    // The WF constructor registers push handlers on PC, so the server connection
                    // must exist before this property is first read.
                    m_appManager = new WF(this);
                }
                return m_appManager;
            }
        }

        public CH ZB
        {
            get
            {
                if (m_storageInfo == null)
                {
                    m_storageInfo = new CH(this);
                }
                return m_storageInfo;
            }
        }

        /// <summary>
        /// An object that contains information about storage on the device
        /// </summary>
        VKH LMH.ZB
        {
            get
            {
                return ZB;
            }
        }

        public JOH NB
        {
            get
            {
                if (m_smsManager == null)
                {
                    m_smsManager = new AndroidSmsManager(this);
                }
                return m_smsManager;
            }
        }

        public AOH OB
        {
            get
            {
                if (m_batteryInfo == null)
                {
                    m_batteryInfo = new KK(this);
                }
                return m_batteryInfo;
            }
        }

        public VNH PB
        {
            get
            {
                if (m_cpuInfo == null)
                {
                    m_cpuInfo = new EK(this);
                }
                return m_cpuInfo;
            }
        }

        public QNH QB
        {
            get
            {
                if (m_netInfo == null)
                {
                    m_netInfo = new PJ(this);
                }
                return m_netInfo;
            }
        }

        public HJH RB
        {
            get { return mHelpServiceManager ?? (mHelpServiceManager = new CJ(this)); }
        }

        /// <summary>
        /// Gets the file system manager.
        /// </summary>
        /// <value>The file system manager.</value>
        public CKH SB
        {
            get
            {
                if (m_fileManager == null)
                {
                    m_fileManager = new JG(this);
                }
                return m_fileManager;
            }
        }

        public NKH TB
        {
            get
            {
                if (m_callLogManager == null)
                {
                    m_callLogManager = new XG(this);
                }
                return m_callLogManager;
            }
        }

        #endregion


        #region append event

        /// <summary>
        /// Raises the <see cref="UB"/> event.
        /// </summary>
        /// <param name="I">An <see cref="EventArgs"/> that contains the event data.</param>
        private void OnDataRecvday(System.EventArgs I)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            System.EventHandler handler = UB;
            if (handler != null)
            {
                handler(this, I);
            }
        }

        /// <summary>
        /// Raises the <see cref="VB"/> event.
        /// </summary>
        /// <param name="I">An <see cref="EventArgs"/> that contains the event data.</param>
        private void OnDisconnected(System.EventArgs I)
        {
            // Same local copy as above, for VB.
            System.EventHandler handler = VB;
            if (handler != null)
            {
                handler(this, I);
            }
        }


        /// <summary>
        /// Occurs when the device is started.
        /// </summary>
        public event System.EventHandler UB;

        /// <summary>
        /// Occurs when the device is stopped.
        /// </summary>
        public event System.EventHandler VB;
        #endregion

    }

    internal class AssemblyInfoAttribute : System.Attribute
    {
        /// <summary>
        /// The string argument is accepted and discarded.
        /// </summary>
        public AssemblyInfoAttribute(string str) { }
    }


    /// <summary>
    /// WF manage the installed service in the phone.
    /// </summary>
    internal class WF : RJH, XF, YMH, IJH
    {
        /// <summary>
        /// Static and shared by all WF instances; GB hands out this same array.
        /// </summary>
        private static string[] m_policyFileNames = new string[] { @"policy/beyond-battery-soft.xml" };

        private UF m_owner;
        private AG m_internalServiceCollection;
        /// <summary>
        /// Holds the EB request while it waits, so GZ can cancel it from elsewhere.
        /// </summary>
        private MMK m_pendingRequest;// inner IQResponseEventHandler sender object

        public WF(UF device)
        {
            // PC must be non-null here, since three handlers are registered on its FB by message
            // name. Each new WF registers them again.
            m_owner = device;
            m_internalServiceCollection = new AG(this);

            device.PC.FB.I("servicelist", new IL(PC_ServiceAddResponse));
            device.PC.FB.I("serviceremove", new IL(PC_ServiceRemoveResponse));
            device.PC.FB.I("pkgmsginfo", new IL(PC_AppMessageNotifyResponse));
        }

        void PC_AppMessageNotifyResponse(object sender, XmlElement xe)
        {
            // A null element is ignored.
            if (xe == null)
            {
                return;
            }
            MsgResponsePacket i = new MsgResponsePacket(xe, typeof(AppMessageNotifyBody));
            AppMessageNotifyBody m = i.Body as AppMessageNotifyBody;
            if (m != null && m.item != null)
            {
                // Raised only when the notification names a package and at least one subscriber
                // exists.
                if (!string.IsNullOrEmpty(m.item.packagename) && Z != null)
                {
                    Z(this, new YF(m));
                }
            }
        }


        /// <summary>
        /// Async request to run the given package
        /// </summary>
        /// <param name="packageName">package to run</param>
        /// <param name="sink">BeginInvoke caller</param>
        /// <param name="userObject">BeginInvoke parameter, set extra parameter for callback</param>
        /// <returns>PacketResponseHandler</returns>
        public MMK I(string packageName, BKK sink, object userObject)
        {
            // Sends a set IQ with RunAppQuery and no response handler, so only the caller's sink
            // hears the result.
            MMK cl = Connection.FB(new IQPacket(IQPacketType.@set, new RunAppQuery(packageName)), null, sink, userObject);
            return cl;
        }

        /// <summary>
        /// AsyncReceivedEventHandler in SendPacket function
        /// </summary>
        /// <param name="sender">sender parameter</param>
        /// <param name="receivedMessageData">IQResponseEventArgs from response</param>
        void ClearResponse(object sender, IQResponseEventArgs receivedMessageData)
        {
            // A real response empties the local list and marks it Synchronized. Any other state
            // marks it TimedOut and leaves the items in place.
            if (receivedMessageData.State == IQResponseType.response)
            {
                this.m_internalServiceCollection.ListClear();
                this.m_internalServiceCollection.SyncState = RJK.Synchronized;
            }
            else
            {
                this.m_internalServiceCollection.SyncState = RJK.TimedOut;
            }
        }

        public event EventHandler<YF> Z;

        /// <summary>
        /// Cancels the pending request.
        /// </summary>
        public void GZ()
        {
            // The field is cleared before AB is called on the local copy, so the request is
            // cancelled once and the field no longer refers to it.
            MMK v = m_pendingRequest;
            if (v != null)
            {
                m_pendingRequest = null;
                v.AB();
            }
        }

        void PC_ServiceAddResponse(object sender, XmlElement xe)
        {
            // Service-list pushes are ignored while the owner device is attached over USB.
            if (this.m_owner.AC.I)
            {
                return;
            }
            if (xe == null)
            {
                return;
            }
            MsgResponsePacket i = new MsgResponsePacket(xe, typeof(AppPackageAddMsgBody));
            AppPackageAddMsgBody m = i.Body as AppPackageAddMsgBody;
            if (m != null && m.item != null)
            {
                string packageName = m.item.name;
                for (int j = this.m_internalServiceCollection.Count - 1; j >= 0; j--)
                {
                    // iterate backward
                    DG jsm = this.m_internalServiceCollection[j] as DG;
                    // Names are compared ignoring case, so "Com.Foo" matches "com.foo". Every
                    // matching item receives GZ.
                    if (string.Compare(jsm.HC, packageName, true) == 0)
                    {
                        jsm.GZ(EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Receive event notification when a service is removed.
        /// </summary>
        /// <param name="sender">user state object from BeginInvoke</param>
        /// <param name="xe">PacketEventArgs</param>
        void PC_ServiceRemoveResponse(object sender, XmlElement xe)
        {
            // Removal pushes are likewise ignored over USB.
            if (this.m_owner.AC.I)
            {
                return;
            }
            if (xe == null)
            {
                return;
            }
            MsgResponsePacket i = new MsgResponsePacket(xe, typeof(AppPackageRemoveMsgBody));
            AppPackageRemoveMsgBody m = i.Body as AppPackageRemoveMsgBody;
            if (m != null && m.item != null)
            {
                string packageName = m.item.name;
                // Walking from the end keeps the unvisited indices valid if the HZ call removes
                // the item from the collection.
                for (int j = this.m_internalServiceCollection.Count - 1; j >= 0; j--)
                {
                    // iterate backward
                    DG jsm = this.m_internalServiceCollection[j] as DG;
                    if (jsm != null)
                    {
                        if (string.Compare(jsm.HC, packageName, true) == 0)
                        {
                            // Every item whose name matches, ignoring case, receives HZ.
                            jsm.HZ(EventArgs.Empty);
                        }
                    }
                }
            }
        }

        internal void HZ()
        {
            // Called from UF.ClearAllProperty to reset the service collection.
            this.m_internalServiceCollection.GZ();
        }

        public MMK AB(BKK sink, object userObject)
        {
            // Asks the device to remove the service list; ClearResponse then clears or times out
            // the local collection depending on the reply.
            MMK cl = Connection.FB(new IQPacket(IQPacketType.@set, new MediaIQQuery("service", MediaAction.@remove)),
        new IQResponseEventHandler(ClearResponse), sink, userObject);
            return cl;
        }

        /// <summary>
        /// 功能：异步获得服务列表信息
        /// </summary>
        /// <param name="action">获取信息动作的类型</param>
        /// <param name="receivedHandler">获取信息后的自定义处理委托</param>
        /// <param name="userObject">extra parameter for callback</param>
        /// <returns>返回异步处理的结果</returns>
        public MMK BB(ZMH action, BKK receivedHandler, object userObject)
        {
            // Invoke returns an already completed GMK. Refresh does the same when the collection
            // is Synchronized and otherwise starts the collection's own KB fetch. Invalidate sends
            // the remove request. Any other value throws.
            switch (action)
            {
                case ZMH.Invoke:
                    return new GMK(true, receivedHandler, userObject);
                case ZMH.Refresh:
                    if (this.m_internalServiceCollection.SyncState == RJK.Synchronized)
                    {
                        return new GMK(true, receivedHandler, userObject);
                    }
                    return m_internalServiceCollection.KB(receivedHandler, userObject);
                case ZMH.Invalidate:
                    return this.AB(receivedHandler, userObject);
                default:
                    throw new ArgumentOutOfRangeException("action");
            }
        }

        public MMK CB(ZMH action, BKK receivedHandler, object userObject)
        {
            // No request is sent; callers always get null.
            return null;
        }

        /// <summary>
        /// Async request running service list
        /// </summary>
        /// <param name="sink">BeginInvoke caller</param>
        /// <param name="userObject">BeginInvoke parameter, set extra parameter for callback</param>
        /// <returns>PacketResponseHandler</returns>
        public MMK DB(BKK sink, object userObject)
        {
            // The list is reset before the request, so it stays empty until statelessonresponse
            // fills it. It stays empty for good if the reply is not a response.
            if (CurrentRunningApps != null)
            {
                this.CurrentRunningApps.Clear();
            }
            else
            {
                this.CurrentRunningApps = new List<UJH>();
            }
            return KL.I(Connection, new IQResponseEventHandler(statelessonresponse), sink, userObject);
        }

        void statelessonresponse(object sender, IQResponseEventArgs receivedMessageData)
        {
            // Each returned AppNode becomes a DG owned by this WF. A missing items array adds
            // nothing.
            if (receivedMessageData.State == IQResponseType.response)
            {
                AppResponse mypackages = receivedMessageData.GetResponse<AppResponse>();
                if (mypackages.items != null)
                {
                    foreach (AppResponse.AppNode pack in mypackages.items)
                    {
                        this.CurrentRunningApps.Add(new DG(this, pack));
                    }
                }
            }
        }

        #region ISetupController Members

        public bool EB
        {
            get
            {

                // Synchronous: sends a get prop query and blocks on FE(20000). If FE returns false
                // the request is cancelled and false is returned, because unmarket keeps its
                // default.
                bool unmarket = false;
                IQResponseEventHandler eventHandler = (i, receivedMessageData) =>
                {
                    if (receivedMessageData.State == IQResponseType.response)
                    {
                        InstallAppResponse appInstalltResponse = receivedMessageData.GetResponse<InstallAppResponse>();
                        unmarket = appInstalltResponse.unmarket;
                    }
                    // The reply handler also clears the pending field, so GZ has nothing left to
                    // cancel.
                    m_pendingRequest = null;
                };
                MMK packetResponseHandler = Connection.FB(
                    new IQPacket(IQPacketType.@get, new MediaIQQuery("service", MediaAction.prop)),
                    eventHandler, this);
                m_pendingRequest = packetResponseHandler;
                if (packetResponseHandler != null)
                {
                    // FE returning false means no reply arrived in the wait, so the request is
                    // cancelled with AB.
                    if (!packetResponseHandler.FE(20000))
                    {
                        packetResponseHandler.AB();
                    }
                }
                // Cleared on every exit, so a finished request is never cancelled later through
                // GZ.
                m_pendingRequest = null;
                return unmarket;
            }
        }

        /// <summary>
        /// Gets the service collection.
        /// </summary>
        public AG AP
        {
            get
            {
                return this.m_internalServiceCollection;
            }
        }

        TJH RJH.AP
        {
            get { return m_internalServiceCollection; }
        }

        public UF Owner
        {
            get
            {
                return m_owner;
            }
        }

        public HM Connection
        {
            get { return this.m_owner.WebConnection; }
        }

        /// <summary>
        /// Gets a value indicating whether this ISetupController is supported.
        /// </summary>
        /// <value>
        /// Always return true.
        /// </value>
        public SJK PB
        {
            // Always reports Supported.
            get { return SJK.Supported; }
        }

        /// <summary>
        /// Gets the default data.
        /// </summary>
        /// <value>The default data.</value>
        public string[] GB
        {
            get { return m_policyFileNames; }
        }

        /// <summary>
        /// Gets the stateful setup operation accept.
        /// </summary>
        public OIH HB
        {
            // Always null; no stateful setup operation is offered.
            get { return null; }
        }

        /// <summary>
        /// Gets the data type.
        /// </summary>
        public JJH IB
        {
            // This controller always reports the Application data type.
            get { return JJH.Application; }
        }

        #endregion

        /// <summary>
        /// Null until DB is first called, which creates it.
        /// </summary>
        public List<UJH> CurrentRunningApps { get; private set; }
    }

    public class YF : EventArgs
    {
        /// <summary>
        /// body.item must be non-null. WF checks this, and that a package name is present, before
        /// building a YF.
        /// </summary>
        public YF(AppMessageNotifyBody body)
        {
            TickerText = body.item.tickerText;
            Title = body.item.title;
            Text = body.item.text;
            PackageName = body.item.packagename;
            // The numeric item time is cast to double and converted to a DateTime by IN.I.
            Time = IN.I((double)body.item.time);
            SummaryText = body.item.summarytext;
            MultiText = body.item.textlines;


        }

        public string TickerText { get; private set; }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public string PackageName { get; private set; }

        public DateTime Time { get; private set; }

        public string SummaryText { get; private set; }

        public string MultiText { get; private set; }
    }
}
