/*
 * Exposes a native Objective-C registration manager to managed code and supplies the strings that
 * binding needs from an embedded resource. Each RegisterManager method checks its arguments, turns
 * managed strings into native NSString handles where needed, sends one selector to either Handle
 * or SuperHandle, and converts the reply. Selector names, the class name and the argument names
 * used in exceptions come from StringTable byte offsets, so the first RegisterManager static
 * initializer runs StringTable's static constructor. That constructor reads an embedded resource
 * through ResourceDecoder, which may DES-decrypt and deflate-decompress it, reusing two shared
 * MemoryStreams under a lock.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Resources;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace A
{
    /// <summary>
    /// Marker attribute whose constructor ignores its argument, so applying it stores nothing.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }

    /// <summary>
    /// Registers the managed type with the Objective-C runtime under the given class name, with the
    /// flag marking it as a wrapper of a native class.
    /// </summary>
    [Register("IMRegisterMgr", true)]
    public class RegisterManager : NSObject
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Export("init")]
        public RegisterManager()
            : base(NSObjectFlag.Empty)
        {
            // Direct binding holds only when the object's runtime type lives in the same assembly
            // as ZHJ.a; otherwise every call below targets SuperHandle instead of Handle.
            IsDirectBinding = AssemblyCheck.IsSame(base.GetType().Assembly, ZHJ.a);
            if (IsDirectBinding)
            {
                // The native init reply becomes this object's handle; the second argument is the
                // table string at offset 55.
                InitializeHandle(ZHJ.I(Handle, Selector.Init), StringTable.Get(55));
            }
            else
            {
                InitializeHandle(ZHJ.Z(SuperHandle, Selector.Init), StringTable.Get(55));
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Export("initWithCoder:")]
        public RegisterManager(NSCoder coder)
            : base(NSObjectFlag.Empty)
        {
            // Unarchiving is refused: this constructor always throws, so instances can only come
            // from init or an existing handle.
            throw new InvalidOperationException(StringTable.Get(64));
        }

        /// <summary>
        /// Passes the flag to the base constructor and only records the binding mode, sending no
        /// init message.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RegisterManager(NSObjectFlag flag)
            : base(flag)
        {
            IsDirectBinding = AssemblyCheck.IsSame(base.GetType().Assembly, ZHJ.a);
        }

        /// <summary>
        /// Wraps an existing native object by handle; only the binding mode is computed here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RegisterManager(IntPtr handle)
            : base(handle)
        {
            IsDirectBinding = AssemblyCheck.IsSame(base.GetType().Assembly, ZHJ.a);
        }

        private const string selIncreaseUsedCountForKey_ = "increaseUsedCountForKey:";
        private const string selInitLimitCoutForKey_ = "initLimitCout:forKey:";
        private const string selIsRegistered = "isRegistered";
        private const string selIsValidDatetime = "isValidDatetime";
        private const string selLimitDate = "limitDate";
        private const string selLoadKeyPid_ = "loadKey:pid:";
        private const string selRegEmail = "regEmail";
        private const string selRegisterEmailSn_ = "registerEmail:sn:";
        private const string selRegSN = "regSN";
        private const string selRemainCountForKey_ = "remainCountForKey:";
        private const string selRemainDays = "remainDays";
        private const string selSetLimitDatetime_ = "SetLimitDatetime:";
        private const string selSetOutDays_ = "SetOutDays:";
        private const string selSetUserObjectForKey_ = "setUserObject:forKey:";
        private const string selUserObjectForKey_ = "userObjectForKey:";
        private const string selVerifySNSn_ = "verifySN:sn:";
        /// <summary>
        /// Each handle is resolved once, during type initialization, from a byte offset into
        /// StringTable.data rather than from the literal constants above.
        /// </summary>
        private static readonly IntPtr selIncreaseUsedCountForKey_Handle = Selector.GetHandle(StringTable.Get(131));
        private static readonly IntPtr selInitLimitCoutForKey_Handle = Selector.GetHandle(StringTable.Get(180));
        private static readonly IntPtr selIsRegisteredHandle = Selector.GetHandle(StringTable.Get(223));
        private static readonly IntPtr selIsValidDatetimeHandle = Selector.GetHandle(StringTable.Get(248));
        private static readonly IntPtr selLimitDateHandle = Selector.GetHandle(StringTable.Get(279));
        private static readonly IntPtr selLoadKeyPid_Handle = Selector.GetHandle(StringTable.Get(298));
        private static readonly IntPtr selRegEmailHandle = Selector.GetHandle(StringTable.Get(323));
        private static readonly IntPtr selRegisterEmailSn_Handle = Selector.GetHandle(StringTable.Get(340));
        private static readonly IntPtr selRegSNHandle = Selector.GetHandle(StringTable.Get(375));
        private static readonly IntPtr selRemainCountForKey_Handle = Selector.GetHandle(StringTable.Get(386));
        private static readonly IntPtr selRemainDaysHandle = Selector.GetHandle(StringTable.Get(423));
        private static readonly IntPtr selSetLimitDatetime_Handle = Selector.GetHandle(StringTable.Get(444));
        private static readonly IntPtr selSetOutDays_Handle = Selector.GetHandle(StringTable.Get(479));
        private static readonly IntPtr selSetUserObjectForKey_Handle = Selector.GetHandle(StringTable.Get(502));
        private static readonly IntPtr selUserObjectForKey_Handle = Selector.GetHandle(StringTable.Get(545));
        private static readonly IntPtr selVerifySNSn_Handle = Selector.GetHandle(StringTable.Get(580));

        /// <summary>
        /// Native class handle looked up by the table string at offset 605 and returned from
        /// ClassHandle.
        /// </summary>
        private static readonly IntPtr class_ptr = Class.GetHandle(StringTable.Get(605));

        public override IntPtr ClassHandle
        {
            get { return class_ptr; }
        }

        /// <summary>
        /// Null keys are rejected before any native string is made; the native key lives only for
        /// the duration of the message send.
        /// </summary>
        [Export("increaseUsedCountForKey:")]
        public virtual void IncreaseUsedCount(String key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(StringTable.Get(1));
            }
            // Every CreateNative in this class is paired with a ReleaseNative after the send, so
            // the native copy does not outlive the call.
            IntPtr nsKey = NSString.CreateNative(key);
            if (IsDirectBinding)
            {
                ZHJ.ar(Handle, selIncreaseUsedCountForKey_Handle, nsKey);
            }
            else
            {
                ZHJ.au(SuperHandle, selIncreaseUsedCountForKey_Handle, nsKey);
            }
            NSString.ReleaseNative(nsKey);
        }

        /// <summary>
        /// The count is passed as a plain 32-bit value next to the native key; only the key needs
        /// releasing afterwards.
        /// </summary>
        [Export("initLimitCout:forKey:")]
        public virtual void InitLimitCount(Int32 count, String key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(StringTable.Get(1));
            }
            IntPtr nsKey = NSString.CreateNative(key);
            if (IsDirectBinding)
            {
                ZHJ.I(Handle, selInitLimitCoutForKey_Handle, count, nsKey);
            }
            else
            {
                ZHJ.Z(SuperHandle, selInitLimitCoutForKey_Handle, count, nsKey);
            }
            NSString.ReleaseNative(nsKey);
        }

        /// <summary>
        /// Returns the native boolean reply unchanged; no arguments, so nothing to convert or
        /// release.
        /// </summary>
        [Export("isRegistered")]
        public virtual Boolean IsRegistered()
        {
            if (IsDirectBinding)
            {
                return ZHJ.AB(Handle, selIsRegisteredHandle);
            }
            else
            {
                return ZHJ.BB(SuperHandle, selIsRegisteredHandle);
            }
        }

        [Export("isValidDatetime")]
        public virtual Boolean IsValidDatetime()
        {
            if (IsDirectBinding)
            {
                return ZHJ.AB(Handle, selIsValidDatetimeHandle);
            }
            else
            {
                return ZHJ.BB(SuperHandle, selIsValidDatetimeHandle);
            }
        }

        /// <summary>
        /// The returned native date handle is wrapped as a managed NSDate through
        /// Runtime.GetNSObject.
        /// </summary>
        [Export("limitDate")]
        public virtual NSDate LimitDate()
        {
            if (IsDirectBinding)
            {
                return Runtime.GetNSObject<NSDate>(ZHJ.I(Handle, selLimitDateHandle));
            }
            else
            {
                return Runtime.GetNSObject<NSDate>(ZHJ.Z(SuperHandle, selLimitDateHandle));
            }
        }

        /// <summary>
        /// Both strings are required; the key check comes first, so when both are null the message
        /// names offset 1's string.
        /// </summary>
        [Export("loadKey:pid:")]
        public virtual Boolean LoadKey(String key, String pid)
        {
            if (key == null)
            {
                throw new ArgumentNullException(StringTable.Get(1));
            }
            if (pid == null)
            {
                throw new ArgumentNullException(StringTable.Get(8));
            }
            IntPtr nsKey = NSString.CreateNative(key);
            IntPtr nsPid = NSString.CreateNative(pid);
            // The reply is held in a local so both native strings are released before it is
            // returned.
            bool result;
            if (IsDirectBinding)
            {
                result = ZHJ.I(Handle, selLoadKeyPid_Handle, nsKey, nsPid);
            }
            else
            {
                result = ZHJ.Z(SuperHandle, selLoadKeyPid_Handle, nsKey, nsPid);
            }
            NSString.ReleaseNative(nsKey);
            NSString.ReleaseNative(nsPid);
            return result;
        }

        /// <summary>
        /// Converts the returned NSString handle into a managed string with NSString.FromHandle.
        /// </summary>
        [Export("regEmail")]
        public virtual String RegEmail()
        {
            if (IsDirectBinding)
            {
                return NSString.FromHandle(ZHJ.I(Handle, selRegEmailHandle));
            }
            else
            {
                return NSString.FromHandle(ZHJ.Z(SuperHandle, selRegEmailHandle));
            }
        }

        /// <summary>
        /// Same argument pattern as VerifySN: the exception names come from offsets 15 and 26, and
        /// both native strings are released after the send.
        /// </summary>
        [Export("registerEmail:sn:")]
        public virtual Boolean RegisterEmail(String email, String sn)
        {
            if (email == null)
            {
                throw new ArgumentNullException(StringTable.Get(15));
            }
            if (sn == null)
            {
                throw new ArgumentNullException(StringTable.Get(26));
            }
            IntPtr nsEmail = NSString.CreateNative(email);
            IntPtr nsSn = NSString.CreateNative(sn);
            bool result;
            if (IsDirectBinding)
            {
                result = ZHJ.I(Handle, selRegisterEmailSn_Handle, nsEmail, nsSn);
            }
            else
            {
                result = ZHJ.Z(SuperHandle, selRegisterEmailSn_Handle, nsEmail, nsSn);
            }
            NSString.ReleaseNative(nsEmail);
            NSString.ReleaseNative(nsSn);
            return result;
        }

        [Export("regSN")]
        public virtual String RegSN()
        {
            if (IsDirectBinding)
            {
                return NSString.FromHandle(ZHJ.I(Handle, selRegSNHandle));
            }
            else
            {
                return NSString.FromHandle(ZHJ.Z(SuperHandle, selRegSNHandle));
            }
        }

        /// <summary>
        /// The count is captured first so the native key can be released before returning it.
        /// </summary>
        [Export("remainCountForKey:")]
        public virtual Int32 RemainCount(String key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(StringTable.Get(1));
            }
            IntPtr nsKey = NSString.CreateNative(key);
            int count;
            if (IsDirectBinding)
            {
                count = ZHJ.at(Handle, selRemainCountForKey_Handle, nsKey);
            }
            else
            {
                count = ZHJ.av(SuperHandle, selRemainCountForKey_Handle, nsKey);
            }
            NSString.ReleaseNative(nsKey);
            return count;
        }

        /// <summary>
        /// Returns the native integer reply directly.
        /// </summary>
        [Export("remainDays")]
        public virtual Int32 RemainDays()
        {
            if (IsDirectBinding)
            {
                return ZHJ.ap(Handle, selRemainDaysHandle);
            }
            else
            {
                return ZHJ.aq(SuperHandle, selRemainDaysHandle);
            }
        }

        /// <summary>
        /// The date is passed as its existing handle, so unlike the string methods nothing is
        /// created or released here.
        /// </summary>
        [Export("SetLimitDatetime:")]
        public virtual void SetLimitDatetime(NSDate date)
        {
            if (date == null)
            {
                throw new ArgumentNullException(StringTable.Get(31));
            }
            if (IsDirectBinding)
            {
                ZHJ.ar(Handle, selSetLimitDatetime_Handle, date.Handle);
            }
            else
            {
                ZHJ.au(SuperHandle, selSetLimitDatetime_Handle, date.Handle);
            }
        }

        /// <summary>
        /// Value-type argument only, so no null check and no native allocation.
        /// </summary>
        [Export("SetOutDays:")]
        public virtual void SetOutDays(Int32 days)
        {
            if (IsDirectBinding)
            {
                ZHJ.I(Handle, selSetOutDays_Handle, days);
            }
            else
            {
                ZHJ.Z(SuperHandle, selSetOutDays_Handle, days);
            }
        }

        /// <summary>
        /// value is checked before key, so when both are null the exception carries offset 48's
        /// string.
        /// </summary>
        [Export("setUserObject:forKey:")]
        public virtual void SetUserObject(NSObject value, NSObject key)
        {
            if (value == null)
            {
                throw new ArgumentNullException(StringTable.Get(48));
            }
            if (key == null)
            {
                throw new ArgumentNullException(StringTable.Get(1));
            }
            if (IsDirectBinding)
            {
                ZHJ.aw(Handle, selSetUserObjectForKey_Handle, value.Handle, key.Handle);
            }
            else
            {
                ZHJ.ax(SuperHandle, selSetUserObjectForKey_Handle, value.Handle, key.Handle);
            }
        }

        /// <summary>
        /// The reply is wrapped as an untyped NSObject; callers must cast it to the type they
        /// stored.
        /// </summary>
        [Export("userObjectForKey:")]
        public virtual NSObject UserObjectForKey(NSObject key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(StringTable.Get(1));
            }
            if (IsDirectBinding)
            {
                return Runtime.GetNSObject(ZHJ.I(Handle, selUserObjectForKey_Handle, key.Handle));
            }
            else
            {
                return Runtime.GetNSObject(ZHJ.Z(SuperHandle, selUserObjectForKey_Handle, key.Handle));
            }
        }

        /// <summary>
        /// Returns the native verdict for the email and serial pair; both native strings are
        /// released before returning.
        /// </summary>
        [Export("verifySN:sn:")]
        public virtual Boolean VerifySN(String email, String sn)
        {
            if (email == null)
            {
                throw new ArgumentNullException(StringTable.Get(15));
            }
            if (sn == null)
            {
                throw new ArgumentNullException(StringTable.Get(26));
            }
            IntPtr nsEmail = NSString.CreateNative(email);
            IntPtr nsSn = NSString.CreateNative(sn);
            bool result;
            if (IsDirectBinding)
            {
                result = ZHJ.I(Handle, selVerifySNSn_Handle, nsEmail, nsSn);
            }
            else
            {
                result = ZHJ.Z(SuperHandle, selVerifySNSn_Handle, nsEmail, nsSn);
            }
            NSString.ReleaseNative(nsEmail);
            NSString.ReleaseNative(nsSn);
            return result;
        }

    }
    /// <summary>
    /// Holds length-prefixed UTF-16 strings in one byte array, each addressed by the byte offset of
    /// its length prefix.
    /// </summary>
    internal class StringTable
    {
        /// <summary>
        /// Reads the manifest resource whose name is Base64 text decoded as UTF-8, and decodes it
        /// into data once per application domain.
        /// </summary>
        static StringTable()
        {
            if (data == null)
            {
                string str = "UmVnaXN0ZXJNZ3Ik";
                byte[] bs = Convert.FromBase64String(str);
                str = Encoding.UTF8.GetString(bs, 0, bs.Length);
                Stream stm = Assembly.GetExecutingAssembly().GetManifestResourceStream(str);
                data = ResourceDecoder.Decode(97L, stm);
            }
        }

        /// <summary>
        /// The first prefix byte selects the width of the length: top bit clear means one byte,
        /// bits 10 mean two bytes, bits 11 mean four bytes, always big-endian.
        /// </summary>
        internal static string Get(int offset)
        {
            int len = 0;
            if ((data[offset] & 128) == 0)
            {
                // One-byte form: lengths 0 to 127, e.g. prefix 0x0A gives 10 bytes, which is 5
                // UTF-16 characters.
                len = data[offset];
                ++offset;
            }
            else if ((data[offset] & 64) == 0)
            {
                // Two-byte form drops the top bit, e.g. 0x81 0x02 gives (0x01 << 8) | 0x02 = 258
                // bytes, or 129 characters.
                len = (data[offset] & ~128) << 8;
                len |= data[offset + 1];
                offset += 2;
            }
            else
            {
                // Four-byte form masks off both top bits, leaving a 30-bit length.
                len = (data[offset] & ~192) << 24;
                len |= data[offset + 1] << 16;
                len |= data[offset + 2] << 8;
                len |= data[offset + 3];
                offset += 4;
            }
            // A zero length yields string.Empty without touching the bytes after the prefix.
            if (len < 1)
            {
                return string.Empty;
            }
            // len counts bytes, not characters; Encoding.Unicode reads them as little-endian
            // UTF-16.
            string str = Encoding.Unicode.GetString(data, offset, len);
            // Interning makes repeated lookups of one offset return the same string instance.
            return string.Intern(str);
        }

        /// <summary>
        /// Filled once by the static constructor and read-only afterwards.
        /// </summary>
        internal static readonly byte[] data;
    }
    /// <summary>
    /// Turns an encoded resource stream into plain bytes, using shared static buffers that
    /// DecodeLocked serializes.
    /// </summary>
    internal class ResourceDecoder
    {
        /// <summary>
        /// The placeholder assignments are overwritten: both buffers end up as empty MemoryStreams
        /// that grow as they are written.
        /// </summary>
        static ResourceDecoder()
        {
            _readStream = StreamDefaults.None;
            _writeStream = StreamDefaults.None;
            _maxReadSize = Int32.MaxValue;
            _maxWriteSize = Int32.MinValue;

            _readStream = new MemoryStream(0);
            _writeStream = new MemoryStream(0);

            _lock = new Object();
        }

        /// <summary>
        /// Reads the public key token from the assembly's display name and returns it as eight
        /// bytes; any parsing failure is swallowed and yields null.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string str = assembly.FullName;
                int index = str.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    index = str.IndexOf("publickeytoken=");
                }
                if (index < 0)
                {
                    return TokenDefaults.None;
                }
                // Skips the 15 characters of "PublicKeyToken=" so index points at the token value.
                index += 15;
                // A value beginning with n or N is taken as an absent token and returns
                // TokenDefaults.None.
                if ((str[index] == 'n') || (str[index] == 'N'))
                {
                    return TokenDefaults.None;
                }
                string str0 = str.Substring(index, 16);
                // Sixteen hex digits parse into one Int64, e.g. "0011223344556677" gives
                // 0x0011223344556677.
                Int64 num = Int64.Parse(str0, NumberStyles.HexNumber);
                byte[] bs = BitConverter.GetBytes(num);
                // BitConverter emits the host's byte order; reversing on a little-endian host
                // restores the digits' order, 00 11 22 ... 77.
                Array.Reverse(bs);
                return bs;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// The lock is needed because DecodeCore writes into the static _readStream and
        /// _writeStream, which concurrent calls would otherwise share.
        /// </summary>
        internal static byte[] DecodeLocked(Stream stream)
        {
            lock (_lock)
            {
                return DecodeCore(97L, stream);
            }
        }

        /// <summary>
        /// Tries the locked path first and falls back to an unlocked DecodeCore only when a
        /// HostProtectionException escapes.
        /// </summary>
        internal static byte[] Decode(Int64 seed, Stream stream)
        {
            try
            {
                return ResourceDecoder.DecodeLocked(stream);
            }
            catch (HostProtectionException)
            {
                return ResourceDecoder.DecodeCore(97L, stream);
            }
        }

        /// <summary>
        /// The first header byte is stored inverted and holds the flags, and three more header
        /// bytes follow; decryption runs before decompression, and either step's output becomes the
        /// result.
        /// </summary>
        internal static byte[] DecodeCore(Int64 seed, Stream stream)
        {
            Stream source = stream; MemoryStream result = StreamDefaults.None;
            int flags = stream.ReadByte();
            // Bits are tested after inversion, e.g. a stored 0xF5 inverts to low byte 0x0A, which
            // sets both Compressed (0x08) and Encrypted (0x02); an empty stream reads -1, which
            // inverts to 0 and sets no flags.
            flags = ~flags;
            // Skips header bytes 1 to 3; their values are not used.
            for (int i = 1; i < 4; ++i)
            {
                int c = stream.ReadByte();
            }
            if ((flags & (int)EncodeFlags.Encrypted) != 0)
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // After the header come eight IV bytes, then eight key bytes, and the ciphertext
                // runs to the end of the stream.
                byte[] iv = new byte[8];
                int c0 = stream.Read(iv, 0, 8);
                des.IV = iv;

                byte[] key = new byte[8];
                c0 = stream.Read(key, 0, 8);

                // When every key byte read is zero, the key is taken from the executing assembly's
                // public key token instead.
                bool found = true;
                foreach (byte b in key)
                {
                    if (b != 0)
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    key = ResourceDecoder.GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }
                des.Key = key;

                if (_readStream == null)
                {
                    if (_maxReadSize == Int32.MaxValue)
                    {
                        _readStream.Capacity = (int)stream.Length;
                    }
                    else
                    {
                        _readStream.Capacity = _maxReadSize;
                    }
                }
                // Rewinds the shared buffer so this call's plaintext is written from its start.
                _readStream.Position = 0;

                ICryptoTransform it = des.CreateDecryptor();
                int ib = it.InputBlockSize;
                byte[] outbuf = new byte[it.OutputBlockSize];
                byte[] inbuf = new byte[it.InputBlockSize];
                int pos = (int)stream.Position;
                // Full blocks are transformed while more than one block remains, leaving the last
                // block for TransformFinalBlock to unpad; e.g. with ciphertext starting at 20 and
                // Length 44, blocks at 20 and 28 go through this loop and the block at 36 is
                // final.
                while (pos + ib < stream.Length)
                {
                    stream.Read(inbuf, 0, ib);

                    int ret = it.TransformBlock(inbuf, 0, ib, outbuf, 0);
                    _readStream.Write(outbuf, 0, ret);
                    pos += ib;
                }

                // Reads whatever remains, from one to eight bytes, into the input buffer for the
                // final transform.
                int c1 = stream.Read(inbuf, 0, (int)(stream.Length - pos));

                byte[] finalbuf = it.TransformFinalBlock(inbuf, 0, (int)(stream.Length - pos));
                _readStream.Write(finalbuf, 0, finalbuf.Length);

                // The decrypted bytes, rewound, become the input for decompression and the
                // provisional result.
                source = _readStream;
                source.Position = 0;
                result = _readStream;
            }
            if ((flags & (int)EncodeFlags.Compressed) != 0)
            {
                try
                {
                    if (_writeStream == null)
                    {
                        if (_maxWriteSize == Int32.MinValue)
                        {
                            _writeStream.Capacity = (int)source.Length * 2;
                        }
                        else
                        {
                            _writeStream.Capacity = _maxWriteSize;
                        }
                    }
                    _writeStream.Position = 0;

                    // Decompresses raw deflate data from source, which is either the plaintext
                    // buffer or the original stream just past its header.
                    DeflateStream deflb = new DeflateStream(source, CompressionMode.Decompress);

                    // Copies in 1000-byte chunks and stops at the first read shorter than a full
                    // chunk.
                    int c = 1 * 1000;
                    byte[] buf = new byte[c];
                    while (true)
                    {
                        int r = deflb.Read(buf, 0, c);
                        if (r > 0)
                        {
                            _writeStream.Write(buf, 0, r);
                        }

                        if (r < c)
                        {
                            break;
                        }
                    }

                    // Only a completed copy replaces result; any exception in this block is
                    // swallowed, leaving result as the decrypted buffer or as it started.
                    result = _writeStream;
                }
                catch (Exception)
                {
                }
            }

            // When neither step produced a buffer, result still holds StreamDefaults.None, and if
            // that is null the bytes left in the stream are returned unchanged.
            if (result != null)
            {
                return result.ToArray();
            }

            byte[] S2 = new byte[stream.Length - stream.Position];

            stream.Read(S2, 0, S2.Length);
            return S2;
        }

        /// <summary>
        /// Guards the two shared buffers across callers of DecodeLocked.
        /// </summary>
        private static Object _lock;

        /// <summary>
        /// Capacity hints, consulted only when a buffer field is null before use.
        /// </summary>
        private static int _maxReadSize;
        private static int _maxWriteSize;

        /// <summary>
        /// Reused across calls as output buffers for decompression and decryption respectively.
        /// </summary>
        private static MemoryStream _writeStream;
        private static MemoryStream _readStream;

        /// <summary>
        /// Bit masks tested against the inverted flag byte.
        /// </summary>
        static class EncodeFlags
        {
            internal const int Compressed = 0x00000008;
            internal const int Encrypted = 0x00000002;
        }
    }
    internal sealed class BindingType
    {
        /// <summary>
        /// Returns the runtime type handle of ZHJ.
        /// </summary>
        internal static RuntimeTypeHandle Get()
        {
            return typeof(ZHJ).TypeHandle;
        }
    }
    internal sealed class AssemblyCheck
    {
        /// <summary>
        /// Compares the two Assembly objects with the == operator.
        /// </summary>
        internal static bool IsSame(Assembly first, Assembly second)
        {
            return first == second;
        }
    }
    internal sealed class ByteArrayFactory
    {
        internal static byte[] Create(int length)
        {
            return new byte[length];
        }
    }
    internal sealed class ByteArrayLength
    {
        /// <summary>
        /// Converts the array length to UIntPtr through uint.
        /// </summary>
        internal static UIntPtr Of(byte[] bytes)
        {
            return (UIntPtr)(uint)bytes.Length;
        }
    }
    internal sealed class StreamDefaults
    {
        /// <summary>
        /// Default stream value that DecodeCore assigns to result before any step produces one.
        /// </summary>
        internal static MemoryStream None;
    }

    internal sealed class TokenDefaults
    {
        /// <summary>
        /// Default returned by GetPublicKeyToken when the name has no usable token.
        /// </summary>
        internal static byte[] None;
    }
}
