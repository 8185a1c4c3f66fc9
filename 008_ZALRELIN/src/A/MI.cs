/*
 * Manages the Android Daemon on one device (UF). KB queries the daemon's version and
 * OnDaemonResponse records the version and sync state. The install entry points build a task
 * through sc, which picks a package file, chains the install-result handler GZ(object, CKK) onto
 * the caller's callback and subscribes to step changes. The check members compare AC.I or AC.Z
 * results with CC values. GZ() starts the QN service at most once.
 */
using System;
using ZALRELIN.Device.Android.Protocols.Packets;
using System.IO;

namespace A
{
    /// <summary>
    /// Android Daemon 操作
    /// </summary>
    internal class MI : GIH, QJK
    {
        private UF device;
        private int syncVersion;
        private RJK syncState;
        /// <summary>
        /// Changed only through the internal setter of AI.
        /// </summary>
        private bool active;
        private bool enabled;
        private LN daemonPackage;
        private MN version;
        private QN service;
        public MI(UF device)
        {
            this.enabled = true;
            this.daemonPackage = LN.qj;
            this.device = device;
            // The version starts empty and is filled from the daemon reply, from the AC.I
            // fallback, or after a successful install.
            this.version = MN.I(string.Empty);
        }
        /// <summary>
        /// 操作
        /// </summary>
        public MMK KB(BKK callback, object state)
        {
            IQPacket packet = new IQPacket(IQPacketType.get, new IQQuery(UN.I(2983)));
            // The reply is handled in OnDaemonResponse; the returned request lets the caller
            // follow completion.
            JM request = this.device.PC.FB(packet, new IQResponseEventHandler(this.OnDaemonResponse), callback, state);
            return request;
        }
        /// <summary>
        /// 处理Daemon操作
        /// </summary>
        private void OnDaemonResponse(object sender, IQResponseEventArgs e)
        {
            // On a reply, the version comes from the daemon packet, syncVersion goes up and the
            // state becomes RJK.II. Otherwise AC.I is queried over ZD.GU: on success the state is
            // RJK.II and the version is set, without raising syncVersion; on failure the state
            // becomes RJK.ZU.
            if (e.State == IQResponseType.response)
            {
                DaemonPacket daemonPacket = e.GetResponse<DaemonPacket>();
                this.version.I(daemonPacket.daemon.versionname, daemonPacket.daemon.versioncode);
                this.syncVersion++;
                this.syncState = RJK.II;
            }
            else
            {
                string versionName;
                int versionCode;
                if (AC.I(null, this.device.AC.ZD.GU, LN.qj.I, out versionName, out versionCode))
                {
                    this.syncState = RJK.II;
                    this.version.I(versionName, versionCode);
                }
                else
                {
                    this.syncState = RJK.ZU;
                }
            }
        }
        /// <summary>
        /// 安装
        /// </summary>
        public MMK UH(ZYJ package, AKH options, BKK callback, object state)
        {
            // UH and the internal GZ(ZYJ, …) do the same thing: build the task through sc, start
            // it with FB and return it.
            RLK task;
            task = sc(package, options, callback, state);
            task.FB();
            return task;
        }
        public MMK VH(BKH request, BKK callback, object state)
        {
            RLK task;
            task = GZ(request, callback, state);
            task.FB();
            return task;
        }
        public RLK GZ(BKH request, BKK callback, object state)
        {
            // The UC task is returned unstarted; VH starts it.
            return new UC(this.device.AC.ZD.GU, LN.qj.I, request, callback, state);
        }
        internal MMK GZ(ZYJ package, AKH options, BKK callback, object state)
        {
            RLK task;
            task = sc(package, options, callback, state);
            task.FB();
            return task;
        }
        public RLK GZ(string path, AKH options, BKK callback, object state)
        {
            // With an empty path the package stays QO.I and is handed to sc as is.
            ZYJ package = QO.I;
            if (!string.IsNullOrEmpty(path))
            {
                package = new LYJ(path);
            }
            return this.sc(package, options, callback, state);
        }
        public RLK sc(ZYJ package, AKH options, BKK callback, object state)
        {
            // For a null package, the paths daemonPackage.FB and then GB are tried, each used only
            // when it is non-empty and the file exists.
            if (null == package)
            {
                if (!string.IsNullOrEmpty(this.daemonPackage.FB) && File.Exists(this.daemonPackage.FB))
                {
                    package = new LYJ(this.daemonPackage.FB);
                }
                else if (!string.IsNullOrEmpty(this.daemonPackage.GB) && File.Exists(this.daemonPackage.GB))
                {
                    package = new LYJ(this.daemonPackage.GB);
                }
            }
            // Delegate.Combine puts the caller's callback first and GZ(object, CKK) after it; a
            // null caller callback leaves only GZ. The result is then passed through RO.I.
            callback = RO.I((BKK)Delegate.Combine(callback, new BKK(this.GZ)));
            RLK task = null;
            // A package file gives a TC.I task; with no package, the task comes from GZ(callback,
            // state), a PN. Both get the step handler.
            if (null != package)
            {
                task = TC.I(this.device.AC.ZD.GU, package, global::A.HC.GZ, options, callback, state);
            }
            else
            {
                task = this.GZ(callback, state);
            }
            task.StepChanged += new QNK(this.OnStepChanged);
            return task;
        }

        private void OnStepChanged(object sender, RNK e)
        {
            // When the step reaches TNK.EI and e.QB is present, an "installing Android Daemon"
            // message is shown with TNK.VU.
            if (e.SB == TNK.EI)
            {
                if (null != e.QB)
                {
                    e.QB.CE("正在安装Android Daemon", TNK.VU);
                }
            }
        }
        /// <summary>
        /// 处理安装结果
        /// </summary>
        internal void GZ(object sender, CKK e)
        {
            // On AKK.FI the version is reset from daemonPackage.Z and its string form is copied to
            // device.NC.GZ. On any other result that has a KB value, LSC.CB records the JB and KB
            // text for the device.
            if (e.IB == AKK.FI)
            {
                this.version.I(this.daemonPackage.Z);
                this.device.NC.GZ = this.version.AB;
            }
            else if ((null != e) && (null != e.KB))
            {
                LSC.CB(this.device, e.JB.ToString(), e.KB.ToString());
            }
        }

        public MMK WH(BKK callback, object state)
        {
            PN task;
            task = GZ(callback, state);
            task.FB();
            return task;
        }

        /// <summary>
        /// The PN task is returned unstarted; WH starts it.
        /// </summary>
        public PN GZ(BKK callback, object state)
        {
            return new PN(this, callback, state);
        }
        #region QJK Members
        public void GZ()
        {
            // The service is created only while none exists, daemonPackage.I differs from KN.AB
            // and LRC.Z.Z.GB is true; FB starts it.
            if (null == this.service)
            {
                if (this.daemonPackage.I != KN.AB)
                {
                    if (LRC.Z.Z.GB)
                    {
                        this.service = new QN(this.device, null, YN.I);
                        this.service.FB();
                    }
                }
            }
        }

        public string HC
        {
            get
            {
                return this.daemonPackage.I;
            }
        }

        public string JC
        {
            get
            {
                return this.daemonPackage.CB;
            }
        }

        public bool XH
        {
            get
            {
                bool outdated = false;
                try
                {
                    // XH is true when AC.I gives anything other than CC.IU, and also when the
                    // check throws.
                    outdated = (CC.IU != AC.I(this.daemonPackage.Z, this.device.AC.ZD.GU, LR.I));
                }
                catch (Exception)
                {
                    outdated = true;
                }
                return outdated;
            }
        }

        public bool YH(WMK monitor)
        {
            // Both YH overloads compare AC.I with CC.I; the callback overload uses LR.I as the
            // monitor and returns a GMK built from the result with an empty message.
            return CC.I == AC.I(this.daemonPackage.Z, this.device.AC.ZD.GU, monitor);
        }
        public bool ZH(WMK monitor)
        {
            bool result = false;
            try
            {
                // Only PB exceptions are caught, leaving false; any other exception reaches the
                // caller. The callback overload below works the same way, with LR.I as the
                // monitor.
                result = (CC.I == AC.Z(this.daemonPackage.BB, this.device.AC.ZD.GU, monitor));
            }
            catch (PB)
            {
            }
            return result;
        }
        public MMK YH(BKK callback, object state)
        {
            bool result = (CC.I == AC.I(this.daemonPackage.Z, this.device.AC.ZD.GU, LR.I));
            return new GMK(result, string.Empty, callback, state);
        }
        public MMK ZH(BKK callback, object state)
        {
            bool result = false;
            try
            {
                result = (CC.I == AC.Z(this.daemonPackage.BB, this.device.AC.ZD.GU, LR.I));
            }
            catch (PB)
            {
            }
            return new GMK(result, string.Empty, callback, state);
        }

        UF QJK.GZ
        {
            get
            {
                return this.device;
            }
        }

        public bool AI
        {
            get
            {
                return this.active;
            }
            internal set
            {
                this.active = value;
            }
        }
        bool QJK.IsEnabled
        {
            get
            {
                return this.enabled;
            }
        }
        public RJK SyncState
        {
            get
            {
                return this.syncState;
            }
        }
        public int SyncVersion
        {
            get
            {
                return this.syncVersion;
            }
        }

        public SJK PB
        {
            get
            {
                // Always reports SJK.ZI.
                return SJK.ZI;
            }
        }

        MN QJK.QB
        {
            get
            {
                return this.version;
            }
        }

        public string QC
        {
            get
            {
                // QC and RC read the version's AB and I, as set by OnDaemonResponse or the install
                // handler.
                return this.version.AB;
            }
        }

        public int RC
        {
            get
            {
                return this.version.I;
            }
        }
        #endregion

    }
}
