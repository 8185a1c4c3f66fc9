/*
 * Models SMS conversation threads, their message parts, a list of parts and a statistics record
 * for an Android device that is reached through IQ packets. AndroidSmsThread keeps its fields in a
 * nested XM record, which is filled from a SmsThreadNode and turned back into one for add, update
 * or remove requests chosen by the thread's YVD state. Replies come back through handlers that set
 * or reset the id, refill fields or recount messages. AndroidSmsPart keeps its id, path, name and
 * content type in an AN record and routes data reads and transfers through its message's owner.
 * AndroidSmsPartList creates parts with a normalized content type and a generated file name, and
 * joins per-part operations into one GNK; FN holds counts and sizes from a statistics node.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;

using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace AndroidDevice
{
    #region AndroidSmsThread

    internal partial class AndroidSmsThread : VVD<AndroidSmsThread.XM>, OOH, XVD, ANH, YJK
    {
        /// <summary>
        /// Manager this thread belongs to: the first constructor may raise its nw field, LB passes
        /// each built operation to its GZ, and the update and remove handlers call its ET.HZ.
        /// </summary>
        AndroidSmsManager owner;
        /// <summary>
        /// 短信集合类。
        /// </summary>
        TM messages;
        bool removed;

        /// <summary>
        /// Builds a thread from a device node: XM.EB copies the node into AQ, then GZ runs. If the
        /// node id is above the owner's nw, nw becomes id + 1000; for example id 5 with nw 3 gives
        /// nw 1005, while id 2 leaves nw at 3.
        /// </summary>
        internal AndroidSmsThread(AndroidSmsManager I, SmsThreadResponse.SmsThreadNode Z)
        {
            this.owner = I;
            this.messages = new TM(this);
            this.AQ.EB(Z);
            this.GZ();
            if (Z.id > I.nw)
            {
                I.nw = Z.id + 1000;
            }
        }
        /// <summary>
        /// Builds a thread locally from an id, a numbers array and a time; message count, unread
        /// count, snippet and read flag keep XM's defaults (0, 0, null, false).
        /// </summary>
        internal AndroidSmsThread(AndroidSmsManager I, int Z, string[] AB, DateTime BB)
        {
            this.owner = I;
            this.messages = new TM(this);
            this.AQ.I = Z;
            this.AQ.op = AB;
            this.AQ.om = BB;
            this.GZ();
        }

        /// <summary>
        /// Forwards to the eight-argument constructor with false as the last argument.
        /// </summary>
        internal AndroidSmsThread(AndroidSmsManager I, int Z, string AB, int BB, string CB, string DB, DateTime EB) : this(I, Z, AB, BB, CB, DB, EB, false)
        {
        }
        #region OOH 成员
        /// <summary>
        /// A thread with WC 0 has no device id, so no packet is sent. Unless detached, its count,
        /// unread, snippet and time are refreshed from the local message list, or all fields are
        /// cleared when that list is empty, and a GMK built with true and the caller's callback and
        /// state is returned at once. A thread with an id sends a get query for that id, and
        /// OnReadResponse handles the reply.
        /// </summary>
        public MMK KB(BKK I, object Z)
        {
            if (this.WC == 0)
            {
                if (this.BU != YVD.Detached)
                {
                    int count = this.IT.Count;
                    if (count > 0)
                    {
                        // The last item in IT supplies the snippet (UN) and time (WN); the unread
                        // field takes IT.HZ rather than a count of items.
                        ROH item = this.IT[count - 1];
                        this.AQ.Z = count;
                        this.AQ.AB = this.IT.HZ;
                        this.AQ.ol = item.UN;
                        this.AQ.om = item.WN;
                    }
                    else
                    {
                        this.AQ.Z = 0;
                        this.AQ.AB = 0;
                        this.AQ.ol = string.Empty;
                        this.AQ.om = DateTime.MinValue;
                        this.AQ.op = new string[0];
                        this.AQ.oq = new VOH[0];
                    }
                }
                return new GMK(true, I, Z);
            }
            return this.Owner.FB(new IQPacket(IQPacketType.get, new SmsThreadQuery(MediaAction.read, this.WC)), new IQResponseEventHandler(this.OnReadResponse), I, Z);
        }

        /// <summary>
        /// Only IQResponseType.response is acted on; any other state leaves the thread unchanged.
        /// With at least one node, only the first is copied in. With no nodes, the fields are
        /// cleared only when the thread is not detached and holds no messages; if it still holds
        /// messages, nothing changes.
        /// </summary>
        void OnReadResponse(object I, IQResponseEventArgs Z)
        {
            if (Z.State == IQResponseType.response)
            {
                SmsThreadResponse response = Z.GetResponse<SmsThreadResponse>();
                if ((((response.items != null) && (response.items.Length > 0))))
                {
                    SmsThreadResponse.SmsThreadNode item = response.items[0];
                    this.AQ.EB(item);
                    this.YQ();
                }
                else if ((this.BU != YVD.Detached))
                {
                    if ((this.IT.Count == 0))
                    {
                        // RT and TT bracket the reset of fields, the same pattern OnAddResponse
                        // uses around changing WC.
                        this.RT();
                        this.AQ.Z = 0;
                        this.AQ.AB = 0;
                        this.AQ.ol = string.Empty;
                        this.AQ.om = DateTime.MinValue;
                        this.AQ.op = new string[0];
                        this.AQ.oq = new VOH[0];
                        this.TT();
                        this.YQ();
                    }
                }
            }
        }
        /// <summary>
        /// The operation from GZ goes to the owner's GZ even when it is null, which happens for
        /// states other than New, Modified and Removed, or for a removed thread that has no id.
        /// </summary>
        public MMK LB(DKK I, object Z)
        {
            WJ operation = GZ(I, Z);
            this.owner.GZ(operation);
            return operation;
        }
        /// <summary>
        /// Chooses the request from BU: New sends add, Modified sends update, and Removed sends
        /// remove only when WC is not 0. A removed thread with WC 0 gets no packet; YQ runs and the
        /// callback, if any, gets an EKK with failure and not_match. All other states return null
        /// without calling the callback.
        /// </summary>
        public WJ GZ(DKK I, object Z)
        {
            switch (this.BU)
            {
                case YVD.New:
                    return SendUpdate(MediaAction.add, new IQResponseEventHandler(this.OnAddResponse), I, Z);
                case YVD.Modified:
                    return SendUpdate(MediaAction.update, new IQResponseEventHandler(this.OnUpdateResponse), I, Z);
                case YVD.Removed:
                    if ((this.WC != 0))
                    {
                        return SendUpdate(MediaAction.remove, new IQResponseEventHandler(this.OnRemoveResponse), I, Z);
                    }
                    else
                    {
                        this.YQ();
                        if (I != null)
                        {
                            I(this, new EKK(Z, this, AKK.failure, 0, string.Empty, FKK.not_match));
                        }
                    }
                    break;
            }
            return null;
        }
        WJ SendUpdate(MediaAction I, IQResponseEventHandler Z, DKK AB, object BB)
        {
            // The node's content depends on BU; see XM.EB(YVD) for which fields each state sends.
            IQPacket packet = new IQPacket(IQPacketType.set, new SmsThreadUpdateQuery(I, this.AQ.EB(this.BU)));
            return new YJ(this, packet, Z, AB, BB);
        }
        /// <summary>
        /// On a response with items, the first node's id becomes WC and the loop returns after that
        /// first item. An error state, null items or an empty array all fall through, so WC is set
        /// to 0 and a later KB will not query the device.
        /// </summary>
        void OnAddResponse(object I, IQResponseEventArgs Z)
        {
            if (Z.State == IQResponseType.response)
            {
                SmsThreadResponse response = Z.GetResponse<SmsThreadResponse>();
                if (response.items != null)
                {
                    foreach (SmsThreadResponse.SmsThreadNode item in response.items)
                    {
                        this.RT();
                        this.WC = item.id;
                        this.TT();
                        this.YQ();
                        return;
                    }
                }
            }
            this.RT();
            this.WC = 0;
            this.TT();
            this.YQ();
        }
        /// <summary>
        /// On success the owner's ET.HZ is called; then, only when IT is Synced, both counts are
        /// rebuilt from the message list. For example, 5 messages of which 2 have BO false give DO
        /// 5 and EO 2. When IT is not synced the counts keep their old values and YQ is not called.
        /// </summary>
        void OnUpdateResponse(object I, IQResponseEventArgs Z)
        {
            if (Z.State == IQResponseType.response)
            {
                this.owner.ET.HZ();
                if (this.IT.SyncState == RJK.Synced)
                {
                    int unread = 0, total = 0;
                    foreach (ROH item in this.IT)
                    {
                        total++;
                        if (!item.BO)
                        {
                            unread++;
                        }
                    }
                    this.EO = unread;
                    this.DO = total;
                    this.YQ();
                }
            }
        }
        /// <summary>
        /// Only a successful reply has an effect, the owner's ET.HZ call; the thread's own fields
        /// are not touched here.
        /// </summary>
        void OnRemoveResponse(object I, IQResponseEventArgs Z)
        {
            if (Z.State == IQResponseType.response)
            {
                this.owner.ET.HZ();
            }
        }
        /// <summary>
        /// Both strings must be non-empty, otherwise CB is null and null is returned. Otherwise
        /// IT.JB creates the message, its GZ is started with the manager and the callback, and that
        /// operation comes back through CB.
        /// </summary>
        public ROH PM(string I, string Z, SOH AB, BKK BB, out MMK CB)
        {
            if (!string.IsNullOrEmpty(I) && !string.IsNullOrEmpty(Z))
            {
                WM item = this.IT.JB(AB, I, Z);
                CB = item.GZ(this.owner.GZ, BB);
                return item;
            }
            CB = null;
            return null;
        }

        #endregion
        internal c Owner
        {
            get
            {
                return this.owner;
            }
        }
        public HM Manager
        {
            get
            {
                return this.owner.GZ;
            }
        }
        /// <summary>
        /// Device id kept in AQ.I; 0 means no device id, which KB and GZ check before sending a
        /// packet.
        /// </summary>
        public int WC
        {
            get
            {
                return this.AQ.I;
            }
            internal set
            {
                this.AQ.I = value;
            }
        }

        /// <summary>
        /// DO, EO, FO, WN and GO read and write AQ's count, unread, snippet, time and read fields
        /// directly; setting them sends nothing to the device.
        /// </summary>
        public int DO
        {
            get
            {
                return this.AQ.Z;
            }
            set
            {
                this.AQ.Z = value;
            }
        }

        public int EO
        {
            get
            {
                return this.AQ.AB;
            }
            set
            {
                this.AQ.AB = value;
            }
        }

        public string FO
        {
            get
            {
                return this.AQ.ol;
            }
            set
            {
                this.AQ.ol = value;
            }
        }

        public DateTime WN
        {
            get
            {
                return this.AQ.om;
            }
            set
            {
                this.AQ.om = value;
            }
        }

        public bool GO
        {
            get
            {
                return this.AQ.oo;
            }
            set
            {
                this.AQ.oo = value;
            }
        }

        public string[] HO
        {
            get
            {
                return this.AQ.op;
            }
        }

        public string IC
        {
            get
            {
                if ((this.AQ.oq == null || this.AQ.oq.Length == 0))
                {
                    this.GZ();
                }
                return ((this.AQ.oq != null) && (this.AQ.oq.Length > 0)) ? ((string.IsNullOrEmpty(this.AQ.oq[0].Z)) ? this.AQ.oq[0].I : this.AQ.oq[0].Z) : string.Empty;
            }
        }

        /// <summary>
        /// Uses the same fill-on-empty step as IC before returning the array.
        /// </summary>
        public VOH[] IO
        {
            get
            {
                if ((this.AQ.oq == null || this.AQ.oq.Length == 0))
                {
                    this.GZ();
                }
                return this.AQ.oq;
            }
            set
            {
                this.AQ.oq = value;
            }
        }

        public TM IT
        {
            get
            {
                return this.messages;
            }
        }
        /// <summary>
        /// Gives the same messages collection as IT, typed as MOH for the OOH interface.
        /// </summary>
        MOH OOH.IT
        {
            get
            {
                return this.messages;
            }
        }
        public bool Removed
        {
            get
            {
                return this.removed;
            }
        }
        #region XM

        public class XM : WVD
        {
            public int I;
            public int Z;
            public int AB;
            public string ol;
            public DateTime om;
            public bool oo;
            public string[] op;
            public VOH[] oq;
            public XM()
            {
            }
            /// <summary>
            /// Numbers are split on ';', so "111;222" gives two entries, and null numbers give an
            /// empty array. Any nonzero read value sets oo to true, and the time is parsed with
            /// FromString.
            /// </summary>
            public void EB(SmsThreadResponse.SmsThreadNode I)
            {
                this.I = I.id;
                this.Z = I.msgcount;
                this.AB = I.unreadcount;
                this.ol = I.snippet;
                this.oo = (I.read != 0);
                if (I.numbers != null)
                {
                    this.op = I.numbers.Split(';');
                }
                else
                {
                    this.op = new string[0];
                }
                this.om = I.time.FromString();
            }
            /// <summary>
            /// The id is always set. New fills every field, joining numbers with ';' and sets state
            /// Add. Modified sends only the read flag and leaves state at its default. Removed
            /// sends only the id with state Remove, and any other state sends the id alone.
            /// </summary>
            public SmsThreadResponse.SmsThreadNode EB(YVD I)
            {
                SmsThreadResponse.SmsThreadNode node = new SmsThreadResponse.SmsThreadNode();
                node.id = this.I;
                switch (I)
                {
                    case YVD.New:
                        node.state = DataUpdateState.Add;
                        node.msgcount = this.Z;
                        node.unreadcount = this.AB;
                        node.snippet = this.ol;
                        node.read = (this.oo ? 1 : 0);
                        if (this.op != null)
                        {
                            node.numbers = string.Join(";", this.op);
                        }
                        node.time = this.om.ToDoubleString();
                        break;
                    case YVD.Modified:
                        node.read = (this.oo ? 1 : 0);
                        break;
                    case YVD.Removed:
                        node.state = DataUpdateState.Remove;
                        break;
                }
                return node;
            }
        }

        #endregion
    }
    #endregion

    #region AndroidSmsPart

    internal class AndroidSmsPart : VVD<AndroidSmsPart.AN>, TOH, ZJK, XIH, WIH, XVD, YJK, DNH
    {
        /// <summary>
        /// Message that owns this part; data access goes through its GZ.Owner.GZ.
        /// </summary>
        WM message;
        /// <summary>
        /// Last transfer started by WB; OnCompleted replaces it with ZN.I, and LB and GZ both
        /// return it.
        /// </summary>
        MMK operation;
        public AndroidSmsPart(WM I)
        {
            this.message = I;
        }
        public AndroidSmsPart(WM I, SmsResponse.part Z)
        {
            this.message = I;
            this.AQ.EB(Z);
        }
        /// <summary>
        /// Returns null for every size.
        /// </summary>
        public Image KO(Size I)
        {
            return null;
        }
        /// <summary>
        /// Image parts return null. Only PUK.data opens a stream, from GL.I with the owner's PC and
        /// this part's id; every other kind returns null.
        /// </summary>
        public Stream FC(PUK I, FileOptions Z)
        {
            if ((this.AD == MediaType.image))
            {
                return null;
            }
            switch (I)
            {
                case PUK.data:
                    return GL.I(this.message.GZ.Owner.GZ.PC, this.WC);
            }
            return null;
        }
        /// <summary>
        /// Passes NC, which is AQ.I, the same value DataPath returns, to the owner's MC.Z.
        /// </summary>
        public MMK EC(VYJ I, BKK Z, object AB)
        {
            return this.message.GZ.Owner.GZ.MC.Z(this.NC, I, Z, AB);
        }
        /// <summary>
        /// Throws when the id is 0 or negative and returns null for images. OnCompleted is combined
        /// ahead of the caller's callback, so the stored operation is replaced before Z runs. The
        /// MMK from MC.VB is stored and returned.
        /// </summary>
        public MMK WB(ZYJ I, BKK Z, object AB)
        {
            if ((this.WC <= 0))
            {
                throw new InvalidOperationException("Sms.EmptySmsItem");
            }
            if ((this.AD == MediaType.image))
            {
                return null;
            }
            BKK handler = new BKK(this.OnCompleted);
            handler = (BKK)Delegate.Combine(handler, Z);
            MMK result = this.message.GZ.Owner.GZ.MC.VB(I, this.WC, handler, AB);
            this.operation = result;
            return result;
        }
        public MMK XB(ZYJ I, BKK Z, object AB)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// LB and GZ ignore their arguments and return the stored operation, which is null until WB
        /// has run.
        /// </summary>
        public MMK LB(DKK I, object Z)
        {
            return this.operation;
        }
        public MMK GZ(DKK I, object Z)
        {
            return this.operation;
        }
        void OnCompleted(object I, CKK Z)
        {
            this.operation = ZN.I;
        }
        /// <summary>
        /// Copies size (SC) and the two times (PC, BD) from another TOH; that object must also
        /// implement WIH or the cast throws InvalidCastException.
        /// </summary>
        public virtual void TD(object I)
        {
            TOH item = I as TOH;
            if (item != null)
            {
                this.AQ.ow = ((WIH)item).SC;
                this.AQ.ou = ((WIH)item).PC;
                this.AQ.ov = ((WIH)item).BD;
            }
        }
        public int WC
        {
            get
            {
                return this.AQ.ot;
            }
            set
            {
                this.AQ.ot = value;
            }
        }
        /// <summary>
        /// Gives the id as a boxed int; UD compares it with object.Equals, so a search id must also
        /// be an int, and a long 5 does not match an int 5.
        /// </summary>
        object DNH.WC
        {
            get
            {
                return this.AQ.ot;
            }
        }
        public string DD
        {
            get
            {
                return this.AQ.BB;
            }
            set
            {
                this.AQ.BB = value;
            }
        }
        /// <summary>
        /// DataPath and NC both read AQ.I.
        /// </summary>
        public string DataPath
        {
            get
            {
                return this.AQ.I;
            }
        }
        public string JC
        {
            get
            {
                return this.AQ.AB;
            }
            set
            {
                this.AQ.AB = value;
            }
        }
        public string NC
        {
            get
            {
                return this.AQ.I;
            }
            set
            {
                this.AQ.I = value;
            }
        }
        public string LC
        {
            get
            {
                return this.AQ.Z;
            }
            set
            {
                this.AQ.Z = value;
            }
        }
        public CJH CD
        {
            get
            {
                return CJH.Sms;
            }
        }
        public DJH XC
        {
            get
            {
                return DJH.all_messages;
            }
        }
        public string GC
        {
            get
            {
                return this.AQ.CB;
            }
            set
            {
                this.AQ.CB = value;
            }
        }
        public MediaType AD
        {
            get
            {
                return this.AQ.ox;
            }
            set
            {
                this.AQ.ox = value;
            }
        }
        public long SC
        {
            get
            {
                return this.AQ.ow;
            }
            internal set
            {
                this.AQ.ow = value;
            }
        }
        /// <summary>
        /// PC and BD both return the owning message's WN, not the ou and ov values that TD stores.
        /// </summary>
        public DateTime PC
        {
            get
            {
                return this.message.WN;
            }
        }
        public DateTime BD
        {
            get
            {
                return this.message.WN;
            }
        }
        #region AN
        public class AN : WVD
        {
            public string Z;
            public int ot;
            public DateTime ou;
            public DateTime ov;
            public long ow;
            public MediaType ox;
            public string I = string.Empty;
            public string AB = string.Empty;
            public string BB = string.Empty;
            public string CB = string.Empty;
            public AN()
            {
            }
            /// <summary>
            /// The name comes from name, or from cl when name is empty. With no extension, RUK.AB
            /// derives one from the content type and appends it after an underscore, so "photo"
            /// with extension E becomes "photo_E". Z keeps the extension with leading dots trimmed.
            /// An exception from Path.GetExtension is swallowed, leaving the name and Z as set so
            /// far.
            /// </summary>
            public void EB(SmsResponse.part I)
            {
                this.ot = I.id;
                this.I = I.data;
                this.BB = I.ct;
                this.CB = I.text;
                this.ox = QUK.Z(I.ct);
                this.AB = (string.IsNullOrEmpty(I.name) ? I.cl : I.name);
                this.BB = I.ct;
                try
                {
                    string Extension = Path.GetExtension(this.AB);
                    if (string.IsNullOrEmpty(Extension))
                    {
                        Extension = RUK.AB(this.BB);
                        if (!string.IsNullOrEmpty(Extension))
                        {
                            this.AB = string.Concat(this.AB, "_", Extension);
                        }
                    }
                    if (!string.IsNullOrEmpty(Extension))
                    {
                        this.Z = Extension.TrimStart('.');
                    }
                }
                catch
                {
                }
            }
            public SmsResponse.part EB(YVD I, int Z)
            {
                SmsResponse.part result = new SmsResponse.part();
                result.id = this.ot;
                if ((I == YVD.New || I == YVD.Modified))
                {
                    if ((this.ox != MediaType.image) && !string.IsNullOrEmpty(this.AB))
                    {
                        result.cid = "<" + Path.GetFileNameWithoutExtension(this.AB) + ">";
                        result.cl = this.AB;
                        result.name = this.AB;
                        result.data = "file://" + new Random(Guid.NewGuid().GetHashCode()).Next(10000, 999999999) + "/" + this.AB;
                    }
                    else
                    {
                        result.cid = string.Format(System.Globalization.NumberFormatInfo.InvariantInfo, "<PICTURE{0}>", Z);
                        result.cl = string.Format(System.Globalization.NumberFormatInfo.InvariantInfo, "P{0}.jpg", Z);
                        result.name = result.cl;
                        result.data = string.Empty;
                        result.text = this.CB;
                    }
                    this.I = result.data;
                    result.ct = this.BB;
                }
                return result;
            }
        }
        #endregion
    }
    #endregion

    #region AndroidSmsPartList

    internal class AndroidSmsPartList : DataItemList<AndroidSmsPart, TOH>, UOH, ICollection, IEnumerable, WJK, UJK, QJK, TJK
    {
        WM message;
        RJK syncState;
        public AndroidSmsPartList(WM I)
        {
            this.message = I;
        }
        /// <summary>
        /// BB is overwritten from the content type, so the value passed in is not used. An empty
        /// type is guessed from the name by RUK.I and falls back to "text/text". vcard types become
        /// "text/x-vcard", and a "multipart/" or "application/" prefix is turned into "image/". The
        /// type "text/text" forces the name "text.txt".
        /// </summary>
        public TOH JB(string I, string Z, string AB, MediaType BB)
        {
            if (string.IsNullOrEmpty(AB))
            {
                AB = RUK.I(Z);
                if (string.IsNullOrEmpty(AB))
                {
                    AB = "text/text";
                }
            }
            BB = QUK.Z(AB);
            if (BB == MediaType.vcard)
            {
                AB = "text/x-vcard";
            }
            else if ((AB.IndexOf("multipart/", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                AB = AB.Replace("multipart/", "image/");
            }
            else if (AB.ToLower().Contains("application/"))
            {
                AB = AB.Replace("application/", "image/");
            }
            if (AB == "text/text")
            {
                Z = "text.txt";
            }
            string extension = string.Empty;
            if (AB != "multipart/related")
            {
                // The name is then rebuilt from a GUID without dashes. The extension comes from
                // the name, then from the text I (exceptions ignored), and then from the content
                // type. For example, "a.png" becomes 32 hex digits followed by ".png".
                extension = Path.GetExtension(Z);
                if (string.IsNullOrEmpty(extension))
                {
                    try
                    {
                        extension = Path.GetExtension(I);
                    }
                    catch
                    {
                    }
                }
                if (string.IsNullOrEmpty(extension))
                {
                    // An extension taken from the content type is joined with an underscore, as
                    // AN.EB does; if none is found, the name stays as it is and LC is empty.
                    extension = RUK.AB(AB);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        Guid guid = Guid.NewGuid();
                            Z = guid.ToString().Replace("-", string.Empty) + "_" + extension;
                    }
                }
                else
                {
                        Guid guid = Guid.NewGuid();
                        Z = guid.ToString().Replace("-", string.Empty) + extension;
                }
            }
            AndroidSmsPart item = new AndroidSmsPart(this.message);
            item.DD = AB;
            item.GC = I;
            item.AD = BB;
            item.JC = Z;
            item.LC = extension;
            this.Add(item);
            return item;
        }
        /// <summary>
        /// Linear search by boxed id; returns the first match or null.
        /// </summary>
        public TOH UD(object id)
        {
            foreach (TOH sms in this)
            {
                if (object.Equals(((DNH)sms).WC, id))
                {
                    return sms;
                }
            }
            return null;
        }

        public MMK LB(BKK I, object Z)
        {
            return this.LB(I, null, Z);
        }

        /// <summary>
        /// Adds each part's GZ operation to one GNK, calls FB on it and returns it; the
        /// two-argument overload passes a null DKK.
        /// </summary>
        public MMK LB(BKK I, DKK Z, object AB)
        {
            GNK lnk = new GNK(I, AB);
            foreach (AndroidSmsPart item in this)
            {
                lnk.UF(item.GZ(Z, AB));
            }
            ((RLK)lnk).FB();
            return lnk;
        }

        public WM GZ
        {
            get
            {
                return this.message;
            }
        }
        public VJK OB
        {
            get
            {
                return VJK.ConversationItem;
            }
        }
        public RJK SyncState
        {
            get
            {
                return this.syncState;
            }
            internal set
            {
                this.syncState = value;
            }
        }
        public SJK PB
        {
            get
            {
                return SJK.MessageStore;
            }
        }

        /// <summary>
        /// These explicit UOH members forward straight to the base list.
        /// </summary>
        void UOH.Clear()
        {
            base.Clear();
        }

        bool UOH.UL(TOH I)
        {
            return base.Remove(I);
        }

        void UOH.RemoveAt(int I)
        {
            base.RemoveAt(I);
        }

        TOH UOH.get_VL(int I)
        {
            return base[I];
        }
        /// <summary>
        /// Sync version reads the base list's HZ.
        /// </summary>
        int QJK.SyncVersion
        {
            get { return base.HZ; }
        }


    }
    #endregion

    #region FN

    /// <summary>
    /// A statistics record: the StatNode constructor sets count, size and both SD sizes and clears
    /// the empty flag. The count-and-size constructor leaves the SD sizes at 0 and the flag true,
    /// and DB puts every field back to that empty state.
    /// </summary>
    internal class FN : CPH, DPH
    {
        long size;
        int count;
        long sdPathSize;
        long sdExtPathSize;
        bool isEmpty = true;
        public FN()
        {
        }
        public FN(StatisticsResponse.StatNode I)
        {
            this.count = I.length;
            this.size = I.size;
            this.sdPathSize = I.sdPathSize;
            this.sdExtPathSize = I.sdextPathSize;
            this.isEmpty = false;
        }
        public FN(int I, long Z)
        {
            this.count = I;
            this.size = Z;
        }
        public void DB()
        {
            this.count = 0;
            this.size = 0L;
            this.sdPathSize = 0L;
            this.sdExtPathSize = 0L;
            this.isEmpty = true;
        }
        public long I
        {
            get
            {
                return this.size;
            }
            set
            {
                this.size = value;
            }
        }
        public int Z
        {
            get
            {
                return this.count;
            }
            set
            {
                this.count = value;
            }
        }
        public long AB
        {
            get
            {
                return this.sdPathSize;
            }
            set
            {
                this.sdPathSize = value;
            }
        }
        public long BB
        {
            get
            {
                return this.sdExtPathSize;
            }
            set
            {
                this.sdExtPathSize = value;
            }
        }
        public bool CB
        {
            get
            {
                return this.isEmpty;
            }
            set
            {
                this.isEmpty = value;
            }
        }
    }
    #endregion
}
