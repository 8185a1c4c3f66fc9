/*
 * Runs request-and-reply conversations with a local agent over an AppleSocket, by default reaching
 * it on loopback TCP under Windows and through a Unix domain socket elsewhere. Each public
 * operation calls StartConversation, which closes any earlier connection, reopens the socket and
 * takes a new conversation ID from a static counter. Commands are dictionaries from
 * GetBasecmdXPList, XML-encoded behind a UCF header, and Receive then reads one reply. The header
 * version comes from s_protocolVersion, a static shared by every instance, which SendAndReceive
 * drops to 0 after a Retry reply. UnixEndPoint turns a filesystem path into the socket address
 * used for the non-Windows endpoint.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Net;

namespace A
{
	/// <summary>
	/// 负责与手机中 Agent 进行通讯。
	/// </summary>
	partial class RCF : IDisposable {
		private AppleSocket fClient;
		private int fConversationID;
		private bool fConversing;
		/// <summary>
		/// Every constructor chains to the (EndPoint, int) overload, which overwrites this default
		/// with its argument.
		/// </summary>
		private int m_recvTimeout = 5000;

        public static readonly int kProtocolVersion = 0;
        private static readonly IPAddress kAddress = IPAddress.Loopback;
        private static readonly int kPort = 27015;
        private static readonly String kSocketPath = XDF.I(40800);
        /// <summary>
        /// This static is shared by all RCF instances and is stamped into every header built by
        /// SendMessage and MakeTurnDirectionHeader. Once SendAndReceive lowers it to 0 on a Retry
        /// reply, all later headers from any instance carry 0.
        /// </summary>
        static volatile int s_protocolVersion = 1;
        /// <summary>
        /// Each StartConversation on any instance increments this, and the new value becomes that
        /// instance's fConversationID, which Receive compares against status replies.
        /// </summary>
        static volatile int s_conversationCountID = 0;

        private static EndPoint GetEndPoint()
        {
            if (SOK.isWin)
            {
                return new IPEndPoint(kAddress, kPort);
            }
            else
            {
                return new UnixEndPoint(kSocketPath);
            }
        }
        
		public RCF() : this(kProtocolVersion) {}

		public RCF(int timeout) : this(GetEndPoint(), timeout) {}

        public RCF(EndPoint aEP, int timeout)
		{
            m_recvTimeout = timeout;
			fClient = new AppleSocket(aEP);
        }

		~RCF()
		{
            // The finalizer passes false, so it does not touch fClient; the socket is closed only
            // through Dispose() or Finish.
            Dispose(false);
		}

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                Finish();
            }
        }

        #endregion

		/// <summary>
		/// 结束操作。本函数可以重复调用。会断开网络连接并把状态清零。
		/// </summary>
        public void Finish()
        {
            fConversing = false;
            // A local copy keeps the null check and Close on one reference. fClient itself stays
            // set, so StartConversation can reopen the same socket.
            var client = fClient;
            if (client != null)
            {
                client.Close();
            }
        }
        
		public bool StartConversation() 
        {
            // Closing first makes each conversation start on a fresh connection, even if the
            // previous one was never finished.
            Finish();

            bool result = fClient.Open();
		    // The ID is assigned even when Open fails, so a failed start still uses up a counter
		    // value.
		    fConversationID = s_conversationCountID = (s_conversationCountID + 1);
            return result;
        }
        
        public SCF SendAndReceive(int cmd, int arg) {
            // This stays StatusError if the first DoSending fails. SCF.Error is returned instead
            // when the connection itself cannot be opened.
            var result = SCF.StatusError;
			if (StartConversation())
			{
                while (true) {
                    if (!DoSending(cmd, arg)) break;
                    VQK xpl;
                    bool received = Receive(out result, out xpl);
                    // isConversing reports true only after a reply that was both received and
                    // carried StatusOK.
                    fConversing = received && result == SCF.StatusOK;

                    if (received && result == SCF.StatusOK) break;
                    // A Retry reply triggers one resend with protocol version 0. Once the version
                    // is 0 this branch no longer matches, so the loop cannot spin forever.
                    if (result == SCF.StatusRetry && s_protocolVersion == 1) {
                        s_protocolVersion = 0;
                        continue;
                    }
                    // Any other outcome, including a second Retry at version 0 or a failed
                    // receive, is logged and ends the loop with that status.
                    VPK.Log(String.Format(XDF.I(31850), result), UPK.Error);
                    break;
                }
            }
            else
            {
                result = SCF.Error;
            }
            return result;
        }

        /// <summary>
        /// Only a zero code from ReceiveMessage is examined further. A status header yields the
        /// 4-byte status code from data, a message header yields StatusOK with the decoded payload,
        /// and any other header kind returns false.
        /// </summary>
        public bool Receive(out SCF action, out VQK xpl) {
            xpl = null;

            var msg = new UCF();
            byte[] data;
            int count;
            action = ReceiveMessage(out msg, out data, out xpl, out count);
            if (action == 0) {
                if (msg.UCF_what == TCF.kStatus) {
                    // A mismatched conversation ID is logged as a warning, but the reply is still
                    // accepted.
                    if (msg.UCF_conversationID != fConversationID) {
                        VPK.Log(String.Format(XDF.I(39684), msg.UCF_conversationID, fConversationID), UPK.Warning);
                    }
                    // BitConverter reads the status from the first four bytes of data in the
                    // machine's byte order.
                    action = (SCF)BitConverter.ToInt32(data, 0);
                    return true;
                }
                else if (msg.UCF_what == TCF.kMessage) {
                    action = SCF.StatusOK;
                    // ReceiveMessage may already have produced xpl, so data is decoded only when
                    // it did not.
                    if (xpl == null) {
                        xpl = VQK.Decode(data);
                    }
                    return true;
                }
            }

			return false;
        }

        public bool SendMessage(TCF aWhat, int aConversationID, int count) {
            // UCF_length covers header plus payload, so a 100-byte payload gives
            // Marshal.SizeOf(UCF) + 100.
            var msg = new UCF {
                UCF_length = Marshal.SizeOf(typeof(UCF)) + count,
                UCF_version = s_protocolVersion,
                UCF_what = aWhat,
                UCF_conversationID = aConversationID,
            };
            return SendHeader(msg);
        }

        public bool SendMessage(TCF aWhat, int aConversationID, IntPtr aBuffer, int aCount) {
            bool result = SendMessage(aWhat, aConversationID, aCount);
            if (result) {
                // With no buffer or a zero count, only the header is sent, and success depends on
                // SendHeader alone.
                if (aBuffer != IntPtr.Zero && aCount > 0) {
                     // The call succeeds only when Send reports every byte written, so a partial
                     // send returns false.
                     result = fClient.Send(aBuffer, aCount) == aCount;
                }
            }
            return result;
        }

        public bool SendMessage(TCF aWhat, int aConversationID, byte[] aBuffer, int aIndex, int aCount) 
        {
            bool result = SendMessage(aWhat, aConversationID, aCount);
            if (result) {
                if (aBuffer != null && aCount > 0) {
                    result = fClient.SendRaw(aBuffer, aIndex, aCount, 0) == aCount;
                }
            }
            return result;
        }

        public bool SendMessage(int aConversationID, VQK aMessage)
        {
            var stream = new MemoryStream();
            try
            {
                aMessage.Encode(stream, XQK.kXMLEncodeFlag);
                // GetBuffer returns the stream's internal array, which can be longer than the
                // written data. The count passed is therefore stream.Length, not buffer.Length.
                var buffer = stream.GetBuffer();
                return SendMessage(TCF.kMessage, aConversationID, buffer, 0, (int)stream.Length);
            }
            finally
            {
                stream.Dispose();
                stream = null;
            }
        }

        /// <summary>
        /// The header carries the given what.
        /// </summary>
        public UCF MakeTurnDirectionHeader(TCF what, int conversationID, int length)
        {
            // The header is built the same way as in SendMessage(TCF, int, int), but it is
            // returned to the caller instead of sent.
            var msgHdr = new UCF();
            msgHdr.UCF_what = what;
            msgHdr.UCF_conversationID = conversationID;
            msgHdr.UCF_length = Marshal.SizeOf(msgHdr) + length;
            msgHdr.UCF_version = s_protocolVersion;

            return msgHdr;
        }

        /// <summary>
        /// Rewrites a received XML message into a binary one when its request is recognized.
        /// Because msgHdr and buffer are ref parameters, the caller sees the new kind, length and
        /// payload. Unmatched requests leave both unchanged, and xpl is set only for kMessage
        /// headers.
        /// </summary>
        private static void ProcessXML(ref UCF msgHdr, ref byte[] buffer, out VQK xpl)
        {
            xpl = null;
            switch (msgHdr.UCF_what)
            {
                case TCF.kMessage:
                    {
                        xpl = VQK.Decode(buffer);

                        TQK dict = xpl.Items[0].AsDict;
                        string request = String.Empty;
                        if (dict != null)
                        {
                            request = dict.GetString(XDF.I(31998), String.Empty);
                        }
                        if (request != null)
                        {
                            if (request.Equals(XDF.I(26607)))
                            {
                                msgHdr.UCF_what = TCF.kStatus;
                                int status = dict.GetInt(XDF.I(39941), 0);
                                buffer = BitConverter.GetBytes(status);
                                // The new length is the header plus a 4-byte int, matching the
                                // buffer produced by GetBytes.
                                msgHdr.UCF_length = Marshal.SizeOf(msgHdr);
                                msgHdr.UCF_length += Marshal.SizeOf(typeof(int));
                            }
                            else if (request.Equals(XDF.I(39907)))
                            {
                                var mapHint = (TQK)dict[XDF.I(32186)];
                                // Without a map hint dictionary, header and buffer stay as the
                                // original kMessage.
                                if (mapHint != null) {
                                    var mapHintInfo = ToMapHintInfo(mapHint);
                                    buffer = MOK.StructToBytes(mapHintInfo);
                                    msgHdr.UCF_length = Marshal.SizeOf(msgHdr);
                                    // The length is the header plus the marshalled size of YCF,
                                    // the struct that StructToBytes serialized.
                                    msgHdr.UCF_length += Marshal.SizeOf(typeof(YCF));
                                    msgHdr.UCF_what = TCF.kUpdateMapHint;
                                }
                            }
                            else if (request.Equals(XDF.I(39924)))
                            {
                                int protocolVersion = dict.GetInt(XDF.I(32051), 0);
                                buffer = BitConverter.GetBytes(protocolVersion);
                                // GetBytes(int) returns 4 bytes, so the length is the header size
                                // plus 4.
                                msgHdr.UCF_length = Marshal.SizeOf(msgHdr) + buffer.Length;
                                msgHdr.UCF_what = TCF.kProtocolVersion;
                            }
                        }
                    }
                    break;
            }
        }

        public static YCF ToMapHintInfo(TQK mapHint)
        {
            // Missing keys fall back to 0 or an empty path.
            var mapHintInfo = new YCF();
            mapHintInfo.magic = mapHint.GetInt(XDF.I(32051), 0);
            // In the default unchecked context the cast keeps only the low 16 bits, so 70000
            // becomes 4464.
            mapHintInfo.xPos = (ushort)mapHint.GetInt(XDF.I(32228), 0);
            mapHintInfo.timestamp = (int)mapHint.GetInteger(XDF.I(32207), 0);
            mapHintInfo.path = mapHint.GetString(XDF.I(7241), String.Empty);
            return mapHintInfo;
        }

		/// <summary>
		/// Stop, Pause and Restart each send a command on the current fConversationID and do not
		/// wait for a reply.
		/// </summary>
		public bool StopConversation() {
            VQK xpl = GetBasecmdXPList(XDF.I(39990));
			return SendMessage(fConversationID, xpl);
		}

		public bool Pause() {
            VQK xpl = GetBasecmdXPList(XDF.I(40013));
            return SendMessage(fConversationID, xpl);
        }

		public bool Restart() {
            VQK xpl = GetBasecmdXPList(XDF.I(40034));
            return SendMessage(fConversationID, xpl);
        }

        public bool UpdateProperty(int aConversationID, string aCmd, string aKey, byte[] aValue) {
            VQK xpl = GetBasecmdXPList(aCmd);
            // The key is always added, but the value only when it is non-null, so a null aValue
            // sends the request without that field.
            TQK dict = xpl.Items[0].AsDict;
            dict[XDF.I(40051)] = (aKey);
            if (aValue != null) {
                dict[XDF.I(40076)] = aValue;
            }
            return SendMessage(aConversationID, xpl);
        }

        public bool GetInitEnv(out String aResult) {
            bool result = false;
            aResult = String.Empty;
            // Each property and environment call opens a new conversation, sends one command,
            // reads one reply and then calls Finish. If the connection cannot be opened, it
            // returns false without sending anything.
            if (StartConversation()) {
                if (!Restart()) {
                    VPK.Log(XDF.I(40105), UPK.Error);
                } else {
                    SCF status = SCF.StatusOK;
                    VQK xpl;
                    result = Receive(out status, out xpl) && status == SCF.StatusOK;
                    if (result) {
                        // The result is read only from an OK reply, and a missing key yields an
                        // empty string.
                        aResult = xpl.Items[0].AsDict.GetString(XDF.I(40168), String.Empty);
                    }
                }
                Finish();
            }
            return result;
        }

        /// <summary>
        /// 发送“读属性”命令
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public bool GetProperty(string aKey, out byte[] aValue) {
            bool result = false;
            aValue = null;
            if (StartConversation()) {
                // A read request still carries a value field, which is filled with FEF.I.
                if (!UpdateProperty(fConversationID, XDF.I(40177), aKey, FEF.I)) {
                    VPK.Log(XDF.I(40206), UPK.Error);
                } else {
                    SCF status = SCF.StatusOK;
                    VQK xpl;
                    result = Receive(out status, out xpl) && status == SCF.StatusOK;
                    if (result) {
                        // The reply's value field is read back as data, with FEF.I as the
                        // fallback.
                        aValue = xpl.Items[0].AsDict.GetData(XDF.I(40076), FEF.I);
                    }
                }

                Finish();
            }

            return result;
        }

		/// <summary>
		/// 发送“写属性”命令
		/// </summary>
		/// <param name="aKey"></param>
		/// <param name="aValue"></param>
		/// <returns></returns>
        public bool SetProperty(string aKey, byte[] aValue) {
            bool result = false;
            if (StartConversation()) {
                if (!UpdateProperty(fConversationID, XDF.I(40281), aKey, aValue)) {
                    VPK.Log(XDF.I(40310), UPK.Error);
                } else {
                    SCF status = SCF.StatusOK;
                    VQK xpl;
                    result = Receive(out status, out xpl) && status == SCF.StatusOK;
                }

                Finish();
            }

            return result;
        }

        /// <summary>
        /// 发送“删除属性”命令
        /// </summary>
        /// <param name="aKey"></param>
        /// <returns></returns>
        public bool DeleteProperty(string aKey) {
            bool result = false;
            if (StartConversation()) {
                if (!UpdateProperty(fConversationID, XDF.I(40385), aKey, FEF.I)) {
                    VPK.Log(XDF.I(40418), UPK.Error);
                } else {
                    SCF status = SCF.StatusOK;
                    VQK xpl;
                    result = Receive(out status, out xpl) && status == SCF.StatusOK;
                    // Unlike SetProperty, this logs a failed or non-OK reply.
                    if (!result) {
                        VPK.Log(XDF.I(40497), UPK.Error);
                    }
                }

                Finish();
            }

            return result;            
        }

        private static VQK GetBasecmdXPList(String aCmd) {
            var dict = new TQK();
            string baseCmdKey;
            // The value under the first key is one string when SOK.isMac is set and
            // SOK.isSandboxed is not, and a different string otherwise.
            if (SOK.isMac && !SOK.isSandboxed) {
                baseCmdKey = XDF.I(40566);
            } else {
                baseCmdKey = XDF.I(40593);
            }
            dict[XDF.I(40616)] = baseCmdKey;
            dict[XDF.I(31998)] = aCmd;
            dict[XDF.I(40655)] = XDF.I(40672);
            dict[XDF.I(40705)] = XDF.I(40722);
            dict[XDF.I(40735)] = 3;
            var xpl = new VQK(dict);
            return xpl;
        }

        public bool AndroidKillAgent() {
            bool result = false;
            // Under protocol version 1 the stop is a command dictionary with an extra field set to
            // 1. Otherwise it is a bare kStop header with no payload.
            if (s_protocolVersion == 1) {
                VQK xpl = GetBasecmdXPList(XDF.I(40770));
                xpl.Items[0].AsDict[XDF.I(40783)] = 1;
                result = SendMessage(fConversationID, xpl);
            } else {
                result = SendMessage(TCF.kStop, fConversationID, IntPtr.Zero, 0);
            }

            return result;
        }

        /// <summary>
        /// 客户端是否在交谈，处于等待消息状态。
        /// </summary>
        public bool isConversing
		{
			get
			{
                // This is false whenever the socket is missing or closed, whatever fConversing
                // holds.
                return fClient != null && fClient.isOpened ? fConversing : false;
			}
		}

        /// <summary>
        /// fClient 的读取器，但在读取之后，即把它赋值成 nil。
        /// </summary>
		public AppleSocket tmpClient
		{
			get
			{
				// This hands the socket over to the caller. Afterwards Finish and Dispose skip it,
				// so closing it becomes the caller's job.
				var holdClient = fClient;
				fClient = null;
				return holdClient;
			}
		}

		/// <summary>
		/// 表示超时毫秒数的属性。
		/// </summary>
		public int Timeout
		{
			get {
				return m_recvTimeout;
			}
			set
			{
				m_recvTimeout = value;
			}
		}

        public AppleSocket NetClient {
            get {
                return fClient;
            }
        }

        internal static int ProtocolVersion {
            get {
                return s_protocolVersion;
            }
            set {
                s_protocolVersion = value;
            }
        }
	}

    public class UnixEndPoint : EndPoint
    {
        string fPath;

        public UnixEndPoint(string path) {
            fPath = path;
        }

        public override System.Net.Sockets.AddressFamily AddressFamily
        {
            get { return System.Net.Sockets.AddressFamily.Unix; }
        }

        /// <summary>
        /// The first two bytes hold the address family, the path bytes start at offset 2, and a
        /// zero byte ends them. A 10-byte path gives a 13-byte address with the terminator at index
        /// 12.
        /// </summary>
        public override SocketAddress Serialize() {
            // Encoding.Default is the platform's default encoding, so how non-ASCII paths come out
            // depends on it.
            var path = Encoding.Default.GetBytes(fPath);
            var socketAddress = new SocketAddress(System.Net.Sockets.AddressFamily.Unix, 2 + (int)path.LongLength + 1);
            for (int i = 0; i < path.LongLength; ++i) {
                socketAddress[2 + i] = path[i];
            }
            socketAddress[2 + (int)path.LongLength] = 0;
            return socketAddress;
        }

        public override string ToString()
        {
            return fPath;
        }

        public override EndPoint Create(SocketAddress socketAddress)
        {
            return base.Create(socketAddress);
        }
    }
}
