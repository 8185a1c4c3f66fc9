/*
 * Manages a USB connection to a mobile device and decides whether it can be opened. The
 * constructor classifies the device mode from its USB product id and subscribes to state changes
 * from the XYE helper. BB reports readiness flags from driver node status and a Windows service
 * probe. The QueryServiceStatus overloads, QueryServiceInterface and QueryServiceStatusOnReboot
 * find driver data by querying, starting or stopping two named services. DB runs the open sequence
 * and nested YXE carries out reboot and session-command requests. The two service name fields can
 * be swapped at run time, so which one is tried first depends on earlier calls.
 */
using System;

namespace A
{
    internal class IOSUSBConnection : SNB, QVD, AYE, IDisposable, IServiceProvider, System.ComponentModel.Design.IServiceContainer, UVD, RVD, TVD
    {
        public class YXE : ITK
        {
            private IOSUSBConnection _context;

            private FWD _type;

            public YXE(IOSUSBConnection context, FWD type)
            {
                _context = context;

                _type = type;
            }

            /// <summary>
            /// Acts only when SC allows the feature; otherwise it calls TE and returns false.
            /// Normal mode works through the device helper, DFU mode throws JUD, and recovery mode
            /// handles reboot through DYE.
            /// </summary>
            protected override bool I(object state)
            {
                bool isOpened = false;

                GNB deviceInfo = _context.DE;

                if (((CNB)_context).SC(_type))
                {
                    UUD connectType = ((DNB)deviceInfo).JY;

                    switch (connectType)
                    {
                        case ConnectTypeNormal:
                            XYE deviceHelper = _context.EE;

                            if (deviceHelper.Z)
                            {
                                // For a session command, success means session.Z.IB() equals
                                // PCF.I. The session is disposed before returning.
                                if (_type == FeatureSessionCommand)
                                {
                                    using (SBF session = deviceHelper.I)
                                    {
                                        isOpened = session.Z.IB() == PCF.I;
                                    }

                                    return isOpened;
                                }

                                if (_type == FeatureReboot)
                                {
                                    using (QBF diagnostics = new QBF(deviceHelper, XDF.I(4553)))
                                    {
                                        if (diagnostics.BB())
                                        {
                                            TQK request = new TQK();

                                            if (_type == FeatureReboot)
                                            {
                                                request.I(XDF.I(4622), XDF.I(4637));
                                            }
                                            else
                                            {
                                                request.I(XDF.I(4622), XDF.I(4652));
                                            }

                                            // The request is sent first. A response is read only
                                            // if sending succeeded, and isOpened then becomes
                                            // LFF.I's comparison of the field at 4669 with the
                                            // value at 4682.
                                            isOpened = diagnostics.DB(request, MessageFormatDefault);

                                            if (isOpened)
                                            {
                                                TQK response;

                                                if (diagnostics.DB(out response))
                                                {
                                                    isOpened = response != null && LFF.I(response.I(XDF.I(4669)), XDF.I(4682));
                                                }

                                                // Listeners receive the rebooting event only after a
                                                // confirmed response.
                                                if (isOpened)
                                                {
                                                    ((CNB)_context).HB((KGK)this, ConnectionEventRebooting);
                                                }

                                                if (_type == FeatureReboot)
                                                {
                                                    // Then keeps calling YE(500) while RB is false and
                                                    // deviceHelper.Z is still true, at most 120 times.
                                                    int waitCount = 0;

                                                    while (!base.RB && (deviceHelper.Z && waitCount < 120))
                                                    {
                                                        base.YE(500);

                                                        waitCount++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            break;
                        case ConnectTypeDfu:
                            // No feature is available in DFU mode; the request fails with JUD.
                            throw new JUD(XDF.I(4697), 0);
                        default:
                            if (connectType == ConnectTypeRecovery)
                            {
                                if (_type == FeatureReboot)
                                {
                                    // In recovery mode a reboot goes through an interface handle
                                    // opened from the device id. The second DYE call runs only if
                                    // the first succeeds, and the handle is closed either way.
                                    string deviceId = _context.DE.KBB.SB;

                                    IInterfaceHandle deviceHandle = DYE.I(deviceId);

                                    if (deviceHandle != null)
                                    {
                                        isOpened = DYE.I(deviceHandle, true);

                                        if (isOpened)
                                        {
                                            isOpened = DYE.us(deviceHandle);
                                        }

                                        deviceHandle.Close();
                                    }
                                }

                                return isOpened;
                            }

                            // Other connect types leave isOpened false; recovery-mode session
                            // commands already returned false above.
                            break;
                    }
                }
                else
                {
                    base.TE();
                }

                return isOpened;
            }
        }

        private const UUD ConnectTypeNormal = (UUD)0;

        private const UUD ConnectTypeRecovery = (UUD)1;

        private const UUD ConnectTypeDfu = (UUD)3;

        private const XVD ConnectionStateConnected = (XVD)1;

        private const YVD FailedReasonDeviceRemoved = (YVD)1;

        private const YVD FailedReasonUnsupportedMode = (YVD)6;

        private const YVD FailedReasonCanceled = (YVD)7;

        private const CWD ConnectResultDriverReady = (CWD)1;

        private const CWD ConnectResultConnected = (CWD)2;

        private const CWD ConnectResultServiceReady = (CWD)4;

        private const CWD ConnectResultChecked = (CWD)8;

        /// <summary>
        /// ConnectResultAll is the OR of the four result flags, 1|2|4|8 = 15. BB returns it
        /// outright when not connected, and QueryServiceStatus(KGK, bool) compares against it.
        /// </summary>
        private const CWD ConnectResultAll = (CWD)15;

        private const ServiceStartType ServiceStartTypeNone = (ServiceStartType)0;

        private const ServiceStartType ServiceStartTypeDisabled = (ServiceStartType)4;

        private const FWD FeatureReboot = (FWD)1;

        private const FWD FeatureSessionCommand = (FWD)2;

        private const KVD ConnectionEventRebooting = (KVD)1;

        private const XQK MessageFormatDefault = (XQK)1;

        private const ZALRELIN.Device.DeviceNodeStatus NodeStatusOk = (ZALRELIN.Device.DeviceNodeStatus)0;

        private const ZALRELIN.Device.DeviceNodeStatus NodeProblemNotConfigured = (ZALRELIN.Device.DeviceNodeStatus)1;

        private const ZALRELIN.Device.DeviceNodeStatus NodeProblemReinstall = (ZALRELIN.Device.DeviceNodeStatus)18;

        private const ZALRELIN.Device.DeviceNodeStatus NodeProblemFailedInstall = (ZALRELIN.Device.DeviceNodeStatus)28;

        private const ZALRELIN.Device.DeviceNodeStatus NodeProblemDriverFailedLoad = (ZALRELIN.Device.DeviceNodeStatus)39;

        private const ZALRELIN.Device.DeviceNodeStatus NodeProblemUnsignedDriver = (ZALRELIN.Device.DeviceNodeStatus)52;

        private const ZALRELIN.Device.Connection.ConnectionDataCollectorKeys TraceKeyConnectResult = (ZALRELIN.Device.Connection.ConnectionDataCollectorKeys)17;

        /// <summary>
        /// Device helper for this connection, created in the constructor and disposed in LB.
        /// </summary>
        private XYE _acm;

        /// <summary>
        /// Set when a service probe or the final JCF.I(device) check succeeds; DB needs it true
        /// before it allows another setup attempt.
        /// </summary>
        private bool _isContainsMDService;

        /// <summary>
        /// Records which path produced driver data: JCF.I directly, NCF.Z after a service start or
        /// NCF.AB after the stop fallback. It decides whether setup is re-run.
        /// </summary>
        private NCF _driverDataCache;

        private bool _isContainsMDServiceExe;

        /// <summary>
        /// Becomes true once the setup task in QueryServiceStatus(KGK, bool) succeeds, after which
        /// DB stops asking for setup.
        /// </summary>
        private bool _isInit;

        private const string AppleMobileDeviceName = "Apple Mobile Device";

        private const string AppleMobileDeviceServiceName = "Apple Mobile Device Service";

        /// <summary>
        /// Primary and fallback service names. BB may swap them, so their order is state that
        /// persists across calls.
        /// </summary>
        private string DeviceServiceName;

        private string SecondServiceName;

        public XYE EE
        {
            get
            {
                return _acm;
            }
        }

        public GNB DE
        {
            get
            {
                return IFF.I(base.DE);
            }
        }

        /// <summary>
        /// UpdateConnectType runs before the helper is built, so the connect type and ECID are
        /// already stored when state-change events begin.
        /// </summary>
        public IOSUSBConnection(GNB deviceInfo)
            : base(deviceInfo)
        {
            DeviceServiceName = XDF.I(4514);

            SecondServiceName = XDF.I(4459);

            UpdateConnectType(deviceInfo);

            _acm = new XYE(((DNB)deviceInfo).XX);

            _acm.I += new BZE(OnDeviceStateChanged);
        }

        /// <summary>
        /// The helper is disposed only when disposing is true, and before the base class releases
        /// its own resources.
        /// </summary>
        protected override void LB(bool disposing)
        {
            if (disposing)
            {
                _acm.Dispose();
            }

            base.LB(disposing);
        }

        /// <summary>
        /// Maps the USB product id to a connect type: ids 4736–4739 mean recovery, 4642 and 4647
        /// mean DFU, anything else means normal. For example, 4739 sets ConnectTypeRecovery.
        /// </summary>
        private void UpdateConnectType(GNB deviceInfo)
        {
            ENB device = deviceInfo.KBB;

            if (device != null)
            {
                int productId = device.XB;

                switch (productId)
                {
                    case 4736:
                    case 4737:
                    case 4738:
                    case 4739:
                        ((DNB)deviceInfo).JY = ConnectTypeRecovery;
                        break;
                    case 4642:
                    case 4647:
                        ((DNB)deviceInfo).JY = ConnectTypeDfu;
                        break;
                    default:
                        ((DNB)deviceInfo).JY = ConnectTypeNormal;
                        break;
                }
            }

            // If the device is null, the connect type already stored is used, and no ECID is
            // parsed.
            if (device != null && ((DNB)deviceInfo).JY != ConnectTypeNormal)
            {
                ulong ecid;

                string serialNumber;

                // For recovery and DFU devices the ECID is parsed from the device id and stored;
                // the parsed serial number is not kept.
                ParseDeviceId(device.KB, out ecid, out serialNumber);

                deviceInfo.UY = ecid;
            }
        }

        /// <summary>
        /// Splits deviceId on spaces and reads tagged parts, matching prefixes without regard to
        /// case. A part with the prefix at 4437 gives a hex ECID, and a part with the prefix at
        /// 4448 gives a serial with its brackets trimmed. A later matching part overwrites an
        /// earlier one, and an ECID that fails to parse becomes 0.
        /// </summary>
        private void ParseDeviceId(string deviceId, out ulong ecid, out string serialNumber)
        {
            ecid = 0ul;

            serialNumber = string.Empty;

            char[] separators = GEF.I(1);
            separators[0] = ' ';

            string[] parts = deviceId.Split(separators);

            for (int i = 0; i < (int)DEF.I(parts); i++)
            {
                string part = parts[i];

                if (part.StartsWith(XDF.I(4437), StringComparison.InvariantCultureIgnoreCase))
                {
                    // For example, a part whose prefix is followed by 1A yields an ecid of 26.
                    ulong.TryParse(part.Substring(XDF.I(4437).Length), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out ecid);
                }
                else if (part.StartsWith(XDF.I(4448), StringComparison.InvariantCultureIgnoreCase))
                {
                    string value = part.Substring(XDF.I(4437).Length);

                    char[] openBracket = GEF.I(1);
                    openBracket[0] = '[';

                    string trimmed = value.TrimStart(openBracket);

                    char[] closeBracket = GEF.I(1);
                    closeBracket[0] = ']';

                    serialNumber = trimmed.TrimEnd(closeBracket);
                }
            }
        }

        /// <summary>
        /// On arrival (e.I), the base is notified through WC. In normal mode, GE(KFF.I) then
        /// refreshes device properties if the helper's device reports ready. On removal while
        /// base.CD is true, the failure reason becomes device removed and PC raises the event.
        /// </summary>
        private void OnDeviceStateChanged(object sender, CZE e)
        {
            if (e.I)
            {
                base.WC();

                YYE device = _acm.I;

                if (((DNB)DE).JY == ConnectTypeNormal)
                {
                    if (device.I())
                    {
                        GE(KFF.I);
                    }
                }
            }
            else if (base.CD)
            {
                base.FD = FailedReasonDeviceRemoved;

                this.PC(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Always returns true; GE(KGK) calls it after refreshing properties.
        /// </summary>
        internal bool GE()
        {
            bool enableConnect = true;
            return enableConnect;
        }

        /// <summary>
        /// Builds readiness flags only while connected. Driver readiness is added unless the node
        /// status is one of the five problem codes, and is assumed when SOK.BB is false. For
        /// example, a connected device with a healthy node returns 1|2|4|8 = 15.
        /// </summary>
        public override CWD BB()
        {
            if (base.JD == ConnectionStateConnected)
            {
                CWD connectResult = ConnectResultConnected;

                if (SOK.BB)
                {
                    EVD mainDevice = DE.PY();

                    if (mainDevice != null)
                    {
                        ZALRELIN.Device.DeviceNodeStatus status = mainDevice.GC;

                        if (status != NodeProblemReinstall && status != NodeProblemNotConfigured && status != NodeProblemFailedInstall && status != NodeProblemUnsignedDriver && status != NodeProblemDriverFailedLoad)
                        {
                            connectResult |= ConnectResultDriverReady;
                        }
                    }
                    else if (((DNB)DE).JY != ConnectTypeNormal)
                    {
                        ENB device = DE.KBB;

                        if (device != null)
                        {
                            ZALRELIN.Device.DeviceNodeStatus status = DE.KBB.GC;

                            if (status != NodeProblemReinstall && status != NodeProblemNotConfigured && status != NodeProblemFailedInstall && status != NodeProblemUnsignedDriver && status != NodeProblemDriverFailedLoad)
                            {
                                connectResult |= ConnectResultDriverReady;
                            }
                        }
                    }
                }
                else
                {
                    connectResult |= ConnectResultDriverReady;
                }

                // When DYE.I is 12.1 or later, the two names are set in the reverse of the
                // constructor's order.
                if (DYE.I.CompareTo(new Version(12, 1)) >= 0)
                {
                    DeviceServiceName = XDF.I(4459);
                    SecondServiceName = XDF.I(4514);
                }

                // Service readiness is set unconditionally here, so the probe below only decides
                // which name is primary, not the flags.
                connectResult |= ConnectResultServiceReady;

                if (!JCF.I((KGK)null, ref _driverDataCache))
                {
                    // If the primary service is unusable but the secondary is usable, the names
                    // are swapped so later starts and stops try the working one first.
                    if (!QueryServiceStatus(DeviceServiceName, ref connectResult) && QueryServiceStatus(SecondServiceName, ref connectResult))
                    {
                        string strName = DeviceServiceName;

                        DeviceServiceName = SecondServiceName;

                        SecondServiceName = strName;
                    }
                }

                connectResult |= ConnectResultChecked;

                // The final flags are recorded under the connect-result trace key before being
                // returned.
                ANB.I((VVD)this, TraceKeyConnectResult, connectResult.ToString());

                return connectResult;
            }
            return ConnectResultAll;
        }

        /// <summary>
        /// Overload that discards the flags and only answers whether the service is usable.
        /// </summary>
        private bool QueryServiceStatus(string serviceName)
        {
            CWD temp = (CWD)0;

            return QueryServiceStatus(serviceName, ref temp);
        }

        /// <summary>
        /// A service counts as usable when its start type is neither disabled nor none and its
        /// status can be read. ServiceController throws for an unknown service, and the catch turns
        /// that into false. When SOK.BB is false the answer is always false.
        /// </summary>
        private bool QueryServiceStatus(string serviceName, ref CWD connectResult)
        {
            if (SOK.BB)
            {
                try
                {
                    ServiceStartType type = ServiceHelper.GetStartType(serviceName);

                    if (type != ServiceStartTypeDisabled && type != ServiceStartTypeNone)
                    {
                        System.ServiceProcess.ServiceController serviceController = new System.ServiceProcess.ServiceController(serviceName);

                        System.ServiceProcess.ServiceControllerStatus status = serviceController.Status;

                        connectResult |= ConnectResultServiceReady;

                        _isContainsMDService = true;

                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the base check, then the service query without first-connect setup, and returns
        /// that query's result.
        /// </summary>
        public override bool CB(KGK device, bool bJustQueryConnected)
        {
            base.CB(device, bJustQueryConnected);

            return QueryServiceStatus(device, false);
        }

        /// <summary>
        /// Tries three ways to reach driver data: JCF.I(device) directly, then starting a service,
        /// then stopping the services and retrying. On success it records whether BB reports full
        /// readiness. It may then run one setup task, either on first connect or when a started
        /// service reported bSupportMISC2, and finally rechecks JCF.I(device).
        /// </summary>
        private bool QueryServiceStatus(KGK device, bool bIsFirstConnect)
        {
            bool bSupportMISC2 = false;

            bool bQueryResult = JCF.I(device);

            _driverDataCache = JCF.I;

            if (!bQueryResult)
            {
                bQueryResult = QueryServiceInterface(device, out bSupportMISC2);

                if (bQueryResult)
                {
                    _driverDataCache = NCF.Z;

                    bQueryResult = JCF.I(device, ref _driverDataCache);
                }
            }

            if (!bQueryResult)
            {
                QueryServiceStatusOnReboot(device);

                bQueryResult = JCF.I(device, out bSupportMISC2);

                if (bQueryResult)
                {
                    _driverDataCache = NCF.AB;
                }
            }

            if (bQueryResult)
            {
                _isContainsMDServiceExe = (BB() & ConnectResultAll) == ConnectResultAll;

                if (!((IDeviceTask)device).RB && _isContainsMDServiceExe)
                {
                    if ((bSupportMISC2 && _driverDataCache == NCF.Z) || bIsFirstConnect)
                    {
                        JCF.I();

                        if (device.UE((IDeviceTask)base.GE(true), 0d))
                        {
                            _isInit = true;
                        }
                    }
                }

                bQueryResult = JCF.I(device);

                _isContainsMDService = bQueryResult;
            }

            return bQueryResult;
        }

        /// <summary>
        /// Open sequence: returns false as soon as the task is cancelled (RB), runs base HE and
        /// refreshes service state, and refuses recovery and DFU modes. It then waits for the
        /// service task before running CYE.
        /// </summary>
        protected override bool DB(KGK device, AWD logParser, MWD trace)
        {
            if (((IDeviceTask)device).RB)
            {
                return false;
            }

            base.HE(device, -1);

            if (((IDeviceTask)device).RB)
            {
                return false;
            }

            QueryServiceStatus(device, false);

            if (((IDeviceTask)device).RB)
            {
                return false;
            }

            bool bQueryResult = false;

            UUD connectType = ((DNB)DE).JY;

            if (connectType == ConnectTypeDfu || connectType == ConnectTypeRecovery)
            {
                base.FD = FailedReasonUnsupportedMode;

                return false;
            }

            // Both branches give 30000, so the timeout passed to VE does not depend on node
            // status.
            int timeout = 30000;

            EVD appleMobileDevice = DE.OHB();

            if (appleMobileDevice != null)
            {
                if (appleMobileDevice.GC == NodeStatusOk)
                {
                    timeout = 30000;
                }
            }

            using (IDeviceTask serviceTask = JCF.I(_acm.I, (ZALRELIN.Device.SyncCompletedHandler)null, JFF.I))
            {
                // Each failed wait re-queries the services. canWait asks for setup only when no
                // setup has succeeded yet, the node is OK, both service flags are set and the
                // failure reason is not cancellation. The loop ends on success or cancellation.
                while (!((IDeviceTask)device).RB && !(bQueryResult = device.VE(serviceTask, timeout, 0d)))
                {
                    bool canWait = !((IDeviceTask)device).RB
                        && !_isInit
                        && appleMobileDevice != null
                        && appleMobileDevice.GC == NodeStatusOk
                        && _isContainsMDService
                        && _isContainsMDServiceExe
                        && !(base.FD == FailedReasonCanceled);

                    QueryServiceStatus(device, canWait);
                }
            }

            // CYE opens the connection only after the service task has completed.
            if (bQueryResult)
            {
                CYE openTask = new CYE(this, logParser, trace);

                bQueryResult = device.UE((IDeviceTask)openTask);
            }

            return bQueryResult;
        }

        /// <summary>
        /// Refreshes cached device properties from the helper when device is null or its AE is set.
        /// NHB and OHB bracket the updates, and OHB runs in finally even if a read throws.
        /// </summary>
        public void GE(KGK device)
        {
            if (device == null || ((IDeviceTask)device).AE)
            {
                YYE iosConnect = _acm.I;

                ((DNB)DE).NHB();

                try
                {
                    string featureStr = iosConnect.GB;

                    // Null or empty values leave the stored feature and hardware strings
                    // unchanged.
                    if (!string.IsNullOrEmpty(featureStr))
                    {
                        ((DNB)DE).DY = featureStr;
                    }

                    string hardwareStr = _acm.I.EB;

                    if (!string.IsNullOrEmpty(hardwareStr))
                    {
                        ((DNB)DE).ZX = hardwareStr;
                    }
                    ((DNB)DE).HY = iosConnect.I(((DNB)DE).GY);

                    ((DNB)DE).EY = iosConnect.I;

                    GE();
                }
                finally
                {
                    ((DNB)DE).OHB();
                }
            }
        }

        /// <summary>
        /// Closing goes through KB with bNeedClose set to true.
        /// </summary>
        protected override bool GB(KGK device, object closeData)
        {
            return KB(device, true);
        }

        /// <summary>
        /// Starts the primary service if it is usable and, if that fails, the secondary.
        /// bIsRedirectInterface holds what the last StartService call reported.
        /// </summary>
        private bool QueryServiceInterface(KGK device, out bool bIsRedirectInterface)
        {
            bool bQueryResult = false;

            bIsRedirectInterface = false;

            if (QueryServiceStatus(DeviceServiceName))
            {
                bQueryResult = device.UE(ServiceHelper.StartService(DeviceServiceName, ref bIsRedirectInterface), 0d);
            }

            if (!bQueryResult)
            {
                if (QueryServiceStatus(SecondServiceName))
                {
                    bQueryResult = device.UE(ServiceHelper.StartService(SecondServiceName, ref bIsRedirectInterface), 0d);
                }
            }

            return bQueryResult;
        }

        /// <summary>
        /// Stops the primary service or, failing that, the secondary; called before the last driver
        /// retry. tmpBool is discarded.
        /// </summary>
        private bool QueryServiceStatusOnReboot(KGK device)
        {
            bool bQueryResult = false;

            bool tmpBool = false;

            if (QueryServiceStatus(DeviceServiceName))
            {
                bQueryResult = device.UE(ServiceHelper.StopService(DeviceServiceName, ref tmpBool), 0d);
            }

            if (!bQueryResult && QueryServiceStatus(SecondServiceName))
            {
                bQueryResult = device.UE(ServiceHelper.StopService(SecondServiceName, ref tmpBool), 0d);
            }
            return bQueryResult;
        }

        /// <summary>
        /// Runs the helper's AB before the base close logic.
        /// </summary>
        protected override bool EB(KGK device, object closeData)
        {
            XYE iosConnect = _acm;

            if (iosConnect != null)
            {
                iosConnect.AB();
            }

            return base.EB(device, closeData);
        }

        protected override bool HB(KGK device, KVD eventType)
        {
            bool bQueryResult = base.HB(device, eventType);

            return bQueryResult;
        }

        /// <summary>
        /// A feature request that base.GE allows runs as a YXE task passed to UE with 1d; any other
        /// request returns false.
        /// </summary>
        protected override bool FB(KGK device, FWD eventType)
        {
            if (base.GE(eventType))
            {
                YXE handleIfRedirectInterfaceEventTask = new YXE(this, eventType);

                return device.UE((IDeviceTask)handleIfRedirectInterfaceEventTask, 1d);
            }

            return false;
        }

        /// <summary>
        /// Exposes the base KB internally so GB can reach it.
        /// </summary>
        internal bool KB(KGK device, bool bNeedClose)
        {
            return base.KB(device, bNeedClose);
        }
    }
}
