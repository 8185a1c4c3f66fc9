using System;
using System.Globalization;
using ZALRELIN.DeviceInfo;
using ZALRELIN.DeviceInfo.Protocols.Packets;
using ZALRELIN.DeviceInfo.Protocols;
using SE.Xml;
using System.Xml;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
    partial class OI : UHH, PI
    {
        /// <summary>
        /// The client serves both as the packet channel (PC.FB registers handlers and sends
        /// requests) and as the source of connection data through AC cast to RYD (GD for the
        /// connection kind, ZD for the device handle).
        /// </summary>
        private UF client;
        /// <summary>
        /// Copies the WiFi address for any connection that is not USB, but copies the IMEI only
        /// when the kind is exactly Wifi, so any other non-USB kind gets an address and no IMEI.
        /// </summary>
        public OI(UF client,TFE info)
            :base(info)
        {
            this.client = client;
            this.SyncState = RJK.Notsync;
            // The explicit cast throws InvalidCastException if AC is not a RYD, so construction
            // needs a client whose AC is one.
            if (((RYD)client.AC).GD != YYD.Usb)
            {
                this.WiFiAddress = info.VG;

                if (((RYD)client.AC).GD == YYD.Wifi)
                {
                    this.IMEI = info.WC;
                }
            }           
        // Registration uses this.client, so it has to run after the field is assigned.
        this.RegisterCommands();
        }


        /// <summary>
        /// Builds from an FFE by casting it to TFE for the base constructor, then sets up sync
        /// state and handlers the same way as the other constructor, without the connection-kind
        /// checks.
        /// </summary>
        public OI(UF client,FFE info,string devicename)
            : base((TFE)info)
        {
            this.client = client;
            this.SyncState = RJK.Notsync;
            // Reads IMEI after the base constructor has run, so SerialNumber gets whatever IMEI
            // holds at this point.
            this.SerialNumber = this.IMEI;

            this.RegisterCommands();
        }

        /// <summary>
        /// Serves as the response callback of KB, so a sync that KB marks Syncing goes back to
        /// Notsync when its response handler fires.
        /// </summary>
        internal void GZ()
        {
            this.SyncState = RJK.Notsync;
        }

        public override void BI(TFE data)
        {
            base.BI(data);

        }
        
        /// <summary>
        /// Seeds twenty keys of the base dictionary with empty strings. The keys used by FI, GI, HI
        /// and ExtendedDescription are among them; the key used by EI is not.
        /// </summary>
        protected override void CI()
        {

            base.I.Add(UN.I(3037), string.Empty);
            base.I.Add(UN.I(3062), string.Empty);
            base.I.Add(UN.I(3073), string.Empty);
            base.I.Add(UN.I(3084), string.Empty);

            base.I.Add(UN.I(3095), string.Empty);
            base.I.Add(UN.I(3114), string.Empty);
            base.I.Add(UN.I(3133), string.Empty);

            base.I.Add(UN.I(3162), string.Empty);

            base.I.Add(UN.I(3193), string.Empty);
            base.I.Add(UN.I(3214), string.Empty);
            base.I.Add(UN.I(3231), string.Empty);
            base.I.Add(UN.I(3252), string.Empty);
            base.I.Add(UN.I(3277), string.Empty);
            base.I.Add(UN.I(3292), string.Empty);

            base.I.Add(UN.I(3315), string.Empty);
            base.I.Add(UN.I(3324), string.Empty);
            base.I.Add(UN.I(3333), string.Empty);
            base.I.Add(UN.I(3350), string.Empty);
            base.I.Add(UN.I(3375), string.Empty);
            base.I.Add(UN.I(3402), string.Empty);


        }

        /// <summary>
        /// Each registration pairs a key string with an IL delegate that receives the packet's
        /// XmlElement; the three handlers below are the only push paths that change battery, screen
        /// and notify-service state here.
        /// </summary>
        private void RegisterCommands()
        {
            this.client.PC.FB.I(UN.I(3419), new IL(this.OnBatteryPacketReceived));
            this.client.PC.FB.I(UN.I(3468), new IL(this.OnScreenStatusPacketReceived));
            this.client.PC.FB.I(UN.I(3515), new IL(this.OnNotifyServicePacketReceived));
        }

        /// <summary>
        /// Parses the push as a MGNotifySeviceBody, stores its running flag and raises MI. A
        /// missing body or item leaves the flag and event untouched.
        /// </summary>
        private void OnNotifyServicePacketReceived(object sender, XmlElement e)
        {
            if (e == null)
            {
                return;
            }

            MsgResponsePacket res = new MsgResponsePacket(e, typeof(MGNotifySeviceBody));

            MGNotifySeviceBody body = res.Body as MGNotifySeviceBody;

            if (body != null && body.item != null)
            {
                this.IsNotifySeviceRuning = body.item.isrunning;
                if (this.MI != null)
                {
                    this.MI(this, EventArgs.Empty);
                }
            }

        }

        /// <summary>
        /// Turns the pushed screenstate number straight into a ScreenStatus and hands it to II
        /// subscribers. Nothing is stored on the object, so a subscriber that misses the event
        /// cannot read the state later.
        /// </summary>
        private void OnScreenStatusPacketReceived(object sender, XmlElement e)
        {
            if (e == null)
            {
                return;
            }

            MsgResponsePacket res = new MsgResponsePacket(e, typeof(ScreenStatusNotifyMsgBody));

            ScreenStatusNotifyMsgBody body = res.Body as ScreenStatusNotifyMsgBody;

            if (body != null && body.item != null)
            {
                // The int is cast with no range check, so any number the device sends reaches
                // subscribers as a ScreenStatus value.
                int st = body.item.screenstate;

                if (this.II != null)
                {
                    this.II((ScreenStatus)st);
                }
            }
        }



        /// <summary>
        /// Stores BatteryStatus whenever a body with an item arrives. The level is applied only if
        /// it parses: "85%" trims to "85", giving batteryValue 85 while BatteryLevel keeps the text
        /// "85%"; an empty or non-numeric level leaves BatteryLevel unchanged and skips XY.
        /// </summary>
        private void OnBatteryPacketReceived(object sender, XmlElement e)
        {
            if (e == null)
            {
                return;
            }

            MsgResponsePacket msgPacket = new MsgResponsePacket(e, typeof(BatteryNotifyMsgBody));

            BatteryNotifyMsgBody body = msgPacket.Body as BatteryNotifyMsgBody;
            if (body != null && body.item != null)
            {
                string batteryLevle = body.item.batterylevel;
                // For example, a reported status of 3 is stored as NIH value 2.
                NIH batteryStatus = (NIH)(body.item.batterystatus - 1);//在流量响应报文中定义的状态信息要比实际的定义大1，因此要减小1。
                this.BatteryStatus = batteryStatus;

                if (!string.IsNullOrEmpty(batteryLevle))
                {
                    int batteryValue;
                    if (int.TryParse(batteryLevle.TrimEnd('%'), out batteryValue))
                    {
                        this.BatteryLevel = batteryLevle;
                        // Only batterystatus is shifted down by one; batterystate is cast to MIH
                        // as received.
                        this.XY(new LIH((MIH)body.item.batterystate, batteryStatus, batteryValue));
                    }
                }
            }
        }


        /// <summary>
        /// 唤醒设备
        /// </summary>
        public override MMK KB(BKK context, object state)
        {
            // SyncState becomes Syncing before the request goes out. The callback ignores the
            // response contents and calls GZ whenever it fires, returning the state to Notsync.
            this.SyncState = RJK.Syncing;
            // The returned MMK comes straight from client.PC.FB, with context and state passed
            // through.
            MMK ret = this.client.PC.FB(new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.@get,
                    new ZALRELIN.Device.Android.Protocols.Packets.IQQuery(UN.I(3570))), new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler((sender, e) => this.GZ()),context, state);
            return ret;
        }


        /// <summary>
        /// Turns the byte count from ConvertSizeToLong into whole mebibytes by integer division,
        /// formatted with invariant culture. A count of 3 * 1024^3 = 3221225472 gives 3072;
        /// unparsable input gives 0.
        /// </summary>
        private string ConvertMemorySize(string sizeString)
        {
            return string.Format(
                NumberFormatInfo.InvariantInfo,
                UN.I(3682),
                this.ConvertSizeToLong(sizeString) / 1024 / 1024);
        }

        /// <summary>
        /// Tries three suffixes in order, case-insensitively. On a match it cuts off the last two
        /// characters, parses the rest as a long and scales by 1024, 1024^2 or 1024^3. A match
        /// whose number fails to parse falls through to the next test. Null, empty or unmatched
        /// input returns 0. For example, "4" followed by the third suffix gives 4 * 1073741824 =
        /// 4294967296.
        /// </summary>
        private long ConvertSizeToLong(string sizeString)
        {
            if (!string.IsNullOrEmpty(sizeString))
            {
                long v=0;
                if ( sizeString.EndsWith(UN.I(3693), StringComparison.InvariantCultureIgnoreCase))
                {
                    if( long.TryParse(sizeString.Substring(0, sizeString.Length - 2), out v))
                    {
                        return v * 1024;
                    }
                }

                if (sizeString.EndsWith(UN.I(3698), StringComparison.InvariantCultureIgnoreCase))
                {
                    if(long.TryParse(sizeString.Substring(0, sizeString.Length - 2), out v)
                        )
                    {
                        return v * 1024 * 1024;
                    }
                }
                if (sizeString.EndsWith(UN.I(3703), StringComparison.InvariantCultureIgnoreCase))
                {
                    if (long.TryParse(sizeString.Substring(0, sizeString.Length - 2), out v)
                        )
                    {
                        return v * 1024 * 1024 * 1024;
                    }
                }
            }
            return 0;
        }
        #region Properties
        public WFE XU
        {
            get
            {
                // Looks the value up through NR.I on every read; nothing is cached here.
                return NR.I(((RYD)client.AC).ZD).XU;
            }
        }

        public string GU
        {
            get
            {
                return ((RYD)client.AC).ZD.GU;
            }
        }

        /// <summary>
        /// The getter is the base value. The setter also pushes the name into the BB of the record
        /// that IRH.I finds, but only for USB connections. The base setter runs in every case,
        /// after that update.
        /// </summary>
        public override string CustomName
        {
            get
            {
                return base.CustomName;
            }
            set
            {
                if (
                    ((RYD)client.AC).GD == YYD.Usb
                    )
                {
                    // The as-cast gives null when the device is not a DGE, and the USB-side update
                    // is then skipped.
                    DGE device = WN.I(((RYD)client.AC).ZD) as DGE;
                    if (
                        device != null
                        && null != device.XU.MB
                        )
                    {
                        WFE info = device.XU.MB;
                        var devokv = IRH.I(info.EB, ((TFE)device).GU);
                        if (null != devokv)
                        {
                            devokv.BB = value;
                        }
                    }
                }
                base.CustomName = value;
            }
        }

        /// <summary>
        /// SDKVersion and HZ are the Major and Minor parts of base.CR, which DI uses to choose a QI
        /// value.
        /// </summary>
        public int SDKVersion
        {
            get { return base.CR.Major; }
        }

        public int HZ
        {
            get { return base.CR.Minor; }
        }

        public QI DI
        {
            get
            {
                QI systemVersion;
                // Mapping by Major, then Minor. For example, 4.2 gives GB, 4.9 falls to the
                // default HB, 1.5 gives Z, 1.7 gives I, and any Major above 6 or below 0 gives KB.
                if (SDKVersion == 0)
                {
                    systemVersion = QI.CB;
                }
                else if (SDKVersion == 1)
                {
                    switch (HZ)
                    {
                        case 5:
                            systemVersion = QI.Z;
                            break;
                        case 6:
                            systemVersion = QI.AB;
                            break;
                        default:
                            systemVersion = QI.I;
                            break;
                    }
                }
                else if (SDKVersion == 2)
                {
                    switch (HZ)
                    {
                        case 0:
                        case 1:
                            systemVersion = QI.BB;
                            break;
                        case 2:
                            systemVersion = QI.CB;
                            break;
                        case 3:
                        default:
                            systemVersion = QI.DB;
                            break;
                    }
                }
                else if (SDKVersion == 3)
                {

                    systemVersion = QI.EB;

                }
                else if (SDKVersion == 4)
                {
                    switch (HZ)
                    {
                        case 0:
                            systemVersion = QI.FB;
                            break;
                        case 1:
                        case 2:
                        case 3:
                            systemVersion = QI.GB;
                            break;
                        case 4:
                        default:
                            systemVersion = QI.HB;
                            break;
                    }
                }
                else if (SDKVersion == 5)
                {
                    systemVersion = QI.IB;
                }
                else if (SDKVersion == 6)
                {
                    systemVersion = QI.JB;
                }
                else
                {
                    systemVersion = QI.KB;
                }

                return systemVersion;
            }

            // Writes the OSVersion string matching the value. QI.I and QI.KB have no case, so
            // setting them leaves OSVersion unchanged.
            internal set
            {
                switch (value)
                {
                    case QI.Z:
                        base.OSVersion = UN.I(3708);
                        break;
                    case QI.AB:
                        base.OSVersion = UN.I(3715);
                        break;
                    case QI.BB:
                        base.OSVersion = UN.I(3722);
                        break;
                    case QI.CB:
                        base.OSVersion = UN.I(3729);
                        break;
                    case QI.DB:
                        base.OSVersion = UN.I(3736);
                        break;
                    case QI.EB:
                        base.OSVersion = UN.I(3743);
                        break;
                    case QI.FB:
                        base.OSVersion = UN.I(3750);
                        break;
                    case QI.GB:
                        base.OSVersion = UN.I(3757);
                        break;
                    case QI.HB:
                        base.OSVersion = UN.I(3764);
                        break;
                    case QI.IB:
                        base.OSVersion = UN.I(3771);
                        break;
                    case QI.JB:
                        base.OSVersion = UN.I(3778);
                        break;
                }
            }
        }


        private string googleAccount;
        public string GoogleAccount
        {
            get
            {
                return googleAccount;
            }
            set
            {
                googleAccount = value;
            }
        }


        public string EI
        {

            get
            {
                return base.HZ(UN.I(3785), string.Empty);
            }
            set
            {
                base.I[UN.I(3785)] = value;
            }
        }

        public string FI
        {

            get
            {
                return base.HZ(UN.I(3114), string.Empty);
            }
            set
            {
                base.I[UN.I(3114)] = value;
            }
        }

        public string GI
        {

            get
            {
                return base.HZ(UN.I(3133), string.Empty);
            }
            set
            {
                base.I[UN.I(3133)] = value;
            }
        }

        public string HI
        {
            get
            {
                return base.HZ(UN.I(3162), string.Empty);
            }
            set
            {
                base.I[UN.I(3162)] = value;
            }
        }

        public string ExtendedDescription
        {
            get
            {
                return base.HZ(UN.I(3375), string.Empty);
            }
            set
            {
                base.I[UN.I(3375)] = value;
            }
        }
        /// <summary>
        /// 是否带权限
        /// </summary>
        public bool Haspermanent { get; private set; }

        /// <summary>
        /// 屏幕旋转角度 
        /// </summary>
        public ScreenRotation ScreenRotation { get; private set; }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        /// <param name="state">用户自定义参数</param>
        public MMK JI(BKK context, object state)
        {
            // Sends a screen device-info query. OnScreenRotationResponse handles the reply, and it
            // is the only place that sets ScreenRotation.
            MMK ret = this.client.PC.FB(new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.@get,
                new ZALRELIN.Device.Android.Protocols.Packets.DeviceInfoQuery(ZALRELIN.Device.Android.Protocols.Packets.MediaAction.screen)), 
                new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler(OnScreenRotationResponse), context, state);
            return ret;
        }
        
        /// <summary>
        /// 判断服务器是否运行
        /// </summary>
        /// <param name="state">用户自定义参数</param>
        public MMK KI(BKK context, object state)
        {
            
            // Asks whether the notify service is running. The reply updates IsNotifySeviceRuning,
            // which the push handler also writes, so the later of the two wins.
            var ret= this.client.PC.FB(new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.@get,
                new ZALRELIN.Device.Android.Protocols.Packets.NotifyQuery(ZALRELIN.Device.Android.Protocols.Packets.NotifyAction.isrunning)), 
                new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler(OnNotifyServiceResponse)
                , context, state);
            return ret;
            
        }

        /// <summary>
        /// 是否运行服务器运行
        /// </summary>
        public bool IsNotifySeviceRuning { get; private set; }

        /// <summary>
        /// 获取设备信息
        /// </summary>
        private void OnScreenRotationResponse(object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e)
        {
            // Non-response states are ignored, so ScreenRotation keeps its previous value.
            if (e.State != ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response)
            {
                return;
            }

            var response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.DeviceScreenRotation>();

            if (response != null && response.screenRotation != null)
            {
                ScreenRotation = (ZALRELIN.Device.Android.Protocols.Packets.ScreenRotation)response.screenRotation.rotation;

            }
        }
        /// <summary>
        /// 判断服务器是否运行
        /// </summary>
        private void OnNotifyServiceResponse(object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e)
        {
            if (e.State != ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response)
            {
                return;
            }

            var response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.NotifyResponse>();

            // Overwrites whatever value the push handler last stored.
            IsNotifySeviceRuning = response.isrunning;
        }


        /// <summary>
        /// 跳转到某一应用程序
        /// </summary>
        public MMK LI(BKK context, object state)
        {
            // Sends the appjump query with a null response handler, so any reply is seen only
            // through the returned MMK.
            var ret= this.client.PC.FB(new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.@get,
                    new ZALRELIN.Device.Android.Protocols.Packets.NotifyQuery(ZALRELIN.Device.Android.Protocols.Packets.NotifyAction.appjump)), 
                    (ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler)null
                    , context, state);
            return ret;
        }
        #endregion


        #region Events

        /// <summary>
        /// II is raised only by the screen-status push handler, and MI only by the notify-service
        /// push handler.
        /// </summary>
        public event NI II;

        public event EventHandler MI;

        #endregion

        /// <summary>
        /// The explicit PI implementation just forwards to the base HasRoot.
        /// </summary>
        bool PI.HasRoot
        {
            get { return base.HasRoot; }
        }
    }
}
