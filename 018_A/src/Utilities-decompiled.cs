namespace A
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Security;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using ZALRELIN.UI.DataCollectUtil;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    internal class BTD
    {
        private static readonly object syncRoot = new object();
        private static readonly MemoryStream decryptBuffer = new MemoryStream(0);
        private static readonly MemoryStream inflateBuffer = new MemoryStream(0);

        public BTD()
        {
        }

        /// <summary>
        /// Returns the 8 token bytes in the order they appear in the full name. Returns null when
        /// there is no token or the token reads "null". BitConverter puts the low byte first on
        /// little-endian machines, hence the reverse: "0123456789abcdef" yields 01 23 45 67 89 AB
        /// CD EF.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if (index < 0)
                {
                    return null;
                }
                // Skips the 15 characters of "PublicKeyToken=".
                index += 15;
                if ((fullName[index] == 'n') || (fullName[index] == 'N'))
                {
                    return null;
                }
                string s = fullName.Substring(index, 0x10);
                long token = long.Parse(s, NumberStyles.HexNumber);
                byte[] bytes = BitConverter.GetBytes(token);
                Array.Reverse(bytes);
                return bytes;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// The lock serializes use of the two static buffers, which every call reuses.
        /// </summary>
        internal static byte[] Decode(Stream input)
        {
            lock (syncRoot)
            {
                return DecodeCore(0x61L, input);
            }
        }

        /// <summary>
        /// If host protection refuses the lock, decoding is done without it.
        /// </summary>
        internal static byte[] Decode(long header, Stream input)
        {
            try
            {
                return Decode(input);
            }
            catch (HostProtectionException)
            {
                return DecodeCore(0x61L, input);
            }
        }

        /// <summary>
        /// Stream layout: one flag byte stored inverted, three ignored bytes, then the payload.
        /// Flag bit 2 means DES encryption, with an 8-byte IV and an 8-byte key ahead of the
        /// ciphertext. Bit 8 means deflate compression, undone after decryption. With neither bit
        /// set, the rest of the stream is returned as is.
        /// </summary>
        internal static byte[] DecodeCore(long header, Stream input)
        {
            Stream stream = input;
            MemoryStream result = null;
            ushort flags = (ushort) input.ReadByte();
            // Inverting restores the flags: a stored 0xF5 gives low bits 0x0A, so both decryption
            // and inflation run. At end of stream ReadByte returns -1, which inverts to 0 and
            // selects no step.
            flags = (ushort) ~flags;
            for (int i = 1; i < 4; i++)
            {
                input.ReadByte();
            }
            if ((flags & 2) != 0)
            {
                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                byte[] iv = new byte[8];
                input.Read(iv, 0, 8);
                provider.IV = iv;
                byte[] key = new byte[8];
                input.Read(key, 0, 8);
                bool emptyKey = true;
                foreach (byte value in key)
                {
                    if (value != 0)
                    {
                        emptyKey = false;
                        break;
                    }
                }
                if (emptyKey)
                {
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }
                provider.Key = key;
                decryptBuffer.Position = 0L;
                ICryptoTransform transform = provider.CreateDecryptor();
                int inputBlockSize = transform.InputBlockSize;
                byte[] outputBlock = new byte[transform.OutputBlockSize];
                byte[] inputBlock = new byte[transform.InputBlockSize];
                int position = (int) input.Position;
                while (position < input.Length)
                {
                    // Stops while one block is still left, so the last block, full or partial,
                    // goes through TransformFinalBlock, which strips padding. With 8-byte blocks
                    // and 40 bytes of ciphertext, four blocks go through TransformBlock and the
                    // fifth through TransformFinalBlock.
                    if ((position + inputBlockSize) >= input.Length)
                    {
                        break;
                    }
                    input.Read(inputBlock, 0, inputBlockSize);
                    int count = transform.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                    decryptBuffer.Write(outputBlock, 0, count);
                    position += inputBlockSize;
                }
                input.Read(inputBlock, 0, (int) (input.Length - position));
                byte[] finalBlock = transform.TransformFinalBlock(inputBlock, 0, (int) (input.Length - position));
                decryptBuffer.Write(finalBlock, 0, finalBlock.Length);
                stream = decryptBuffer;
                stream.Position = 0L;
                result = decryptBuffer;
            }
            if ((flags & 8) != 0)
            {
                try
                {
                    inflateBuffer.Position = 0L;
                    Stream inflater = new DeflateStream(stream, CompressionMode.Decompress);
                    int count = 0x3e8;
                    byte[] buffer = new byte[count];
                    int read;
                    do
                    {
                        read = inflater.Read(buffer, 0, count);
                        if (read > 0)
                        {
                            inflateBuffer.Write(buffer, 0, read);
                        }
                    }
                    while (read >= count);
                    result = inflateBuffer;
                }
                catch (Exception)
                {
                }
            }
            if (result != null)
            {
                return result.ToArray();
            }
            byte[] array = new byte[input.Length - input.Position];
            input.Read(array, 0, array.Length);
            return array;
        }
    }

    internal class CTD
    {
        internal static readonly byte[] table;

        /// <summary>
        /// The resource name is stored Base64-encoded and turned back into text here. If the
        /// resource is absent the stream is null and decoding throws, so every later use of CTD
        /// fails with TypeInitializationException.
        /// </summary>
        static CTD()
        {
            string resourceName = "RGF0YUNvbGxlY3RvciQ=";
            byte[] nameBytes = Convert.FromBase64String(resourceName);
            resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            table = BTD.Decode(97L, stream);
        }

        public CTD()
        {
        }

        /// <summary>
        /// Reads a length-prefixed UTF-16 string at a byte offset in table. A first byte below 0x80
        /// is the length itself. A top-bit pattern of 10 takes 14 bits from two bytes, and 11 takes
        /// 30 bits from four. For example, 0x81 0x02 gives 258 bytes, which is 129 characters.
        /// Results are interned, so repeated lookups return one instance.
        /// </summary>
        internal static string I(int offset)
        {
            int length;
            if ((table[offset] & 0x80) == 0)
            {
                length = table[offset];
                offset++;
            }
            else if ((table[offset] & 0x40) == 0)
            {
                length = (table[offset] & 0x7F) << 8;
                length |= table[offset + 1];
                offset += 2;
            }
            else
            {
                length = (table[offset] & 0x3F) << 24;
                length |= table[offset + 1] << 16;
                length |= table[offset + 2] << 8;
                length |= table[offset + 3];
                offset += 4;
            }
            // A zero length yields an empty string without reading past the prefix.
            if (length < 1)
            {
                return string.Empty;
            }
            string value = Encoding.Unicode.GetString(table, offset, length);
            return string.Intern(value);
        }
    }

    public class UsageCollector
    {
        private static ObservableCollection<CollectWaitData> waitQueue = new ObservableCollection<CollectWaitData>();
        private static CollectTarget mode = CollectTarget.I;
        private static int targetId;
        private static string targetName;
        public static EventHandler k;
        public static EventHandler l;
        private static WaitCallback processCallback = null;

        public UsageCollector()
        {
        }

        static UsageCollector()
        {
            waitQueue.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);
        }

        /// <summary>
        /// The target is set before k is raised, so handlers see the new mode, id and name.
        /// </summary>
        public static void SetTarget(CollectTarget newMode, int id, string name)
        {
            mode = newMode;
            targetId = id;
            targetName = name;
            if (k != null)
            {
                k.Invoke(null, DefaultEventArgs.Value);
            }
        }

        public static void I()
        {
            if (l != null)
            {
                l.Invoke(null, DefaultEventArgs.Value);
            }
            Thread.Sleep(100);
        }

        /// <summary>
        /// Only change action 0 schedules work, and each such change queues one ProcessQueue run on
        /// the thread pool. Nothing is scheduled while SOK.BB is false.
        /// </summary>
        private static void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (SOK.BB)
            {
                NotifyCollectionChangedAction action = args.Action;
                if (action == 0)
                {
                    if (processCallback == null)
                    {
                        processCallback = new WaitCallback(ProcessQueue);
                    }
                    ThreadPool.QueueUserWorkItem(processCallback);
                }
            }
        }

        /// <summary>
        /// Walks from the end. New entries are inserted at the front, so the oldest entry is
        /// handled first, and removing index i leaves lower indexes in place. Several runs can
        /// overlap; that is why the bounds check exists and why HasDone is set before sending.
        /// </summary>
        private static void ProcessQueue(object state)
        {
            try
            {
                for (int i = waitQueue.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        // Stops when another run has shrunk the list below i.
                        if ((waitQueue.Count != 0) && (i != waitQueue.Count))
                        {
                            CollectWaitData data = waitQueue[i];
                            if (data != null)
                            {
                                if (!data.HasDone)
                                {
                                    data.HasDone = true;
                                    CollectRecord sfm = new CollectRecord(data.CollectNode);
                                    foreach (CollectDataBase collect in data.CollectDatas)
                                    {
                                        FillNode(sfm, collect);
                                    }
                                    // The entry is removed after sending, whatever the send
                                    // returned.
                                    Send(data.CollectNode, sfm);
                                    waitQueue.Remove(data);
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
            }
        }

        public static bool Submit(string name, CollectDataBase data)
        {
            CollectRecord node = new CollectRecord(name);
            FillNode(node, data);
            return Send(name, node);
        }

        /// <summary>
        /// Local mode hands the node to CollectService and reports true. Agent mode reports the result from
        /// CollectAgent. Any other mode, SOK.BB being false, or an exception gives false.
        /// </summary>
        public static bool Send(string name, CollectRecord node)
        {
            bool result = false;
            if (SOK.BB)
            {
                try
                {
                    if (mode == CollectTarget.I)
                    {
                        CollectService.Send(name, node);
                        result = true;
                    }
                    else if (mode == CollectTarget.Z)
                    {
                        result = CollectAgent.I(targetId, targetName, name, node.ToXml());
                    }
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing when the file is missing. In agent mode the helper program is looked up in
        /// the current directory, not the application directory. It is started hidden, with the
        /// target id, target name and path in its arguments.
        /// </summary>
        public static void SendFile(string path)
        {
            if (SOK.BB)
            {
                if (!File.Exists(path))
                {
                    return;
                }
                if (mode == CollectTarget.I)
                {
                    CollectFileUpload rem = new CollectFileUpload();
                    rem.SetPath(path);
                    rem.Upload();
                }
                else if (mode == CollectTarget.Z)
                {
                    string str = Path.Combine(Environment.CurrentDirectory, CTD.I(45));
                    if (File.Exists(str))
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = str;
                        string str2 = string.Format(CTD.I(76), targetId, targetName, path);
                        process.StartInfo.Arguments = str2;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        process.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Same layout as QueuedCollectRecord.AppendProperties. An array property adds one row, which is empty when
        /// the array is null, and null scalars are skipped. Only three type names are written as
        /// text, plus one that is normalized like a boolean. The Datas pairs are added after the
        /// properties.
        /// </summary>
        private static void FillNode(CollectRecord node, CollectDataBase data)
        {
            foreach (PropertyInfo info in data.GetType().GetProperties())
            {
                if (info.PropertyType.IsArray)
                {
                    CollectRow rfm = node.NewRow();
                    Array array = info.GetValue(data, null) as Array;
                    if (null != array)
                    {
                        foreach (object item in array)
                        {
                            if (null != item)
                            {
                                if (item.GetType() == typeof(bool))
                                {
                                    rfm.Add(info.Name, item.ToString().ToLower() != CTD.I(143) ? CTD.I(155) : CTD.I(152));
                                }
                                else
                                {
                                    rfm.Add(info.Name, item.ToString());
                                }
                            }
                        }
                    }
                    node.Add(rfm);
                }
                else
                {
                    object value = info.GetValue(data, null);
                    if (value == null)
                    {
                        continue;
                    }
                    string typeName = info.PropertyType.Name;
                    if ((typeName == CTD.I(158)) || (typeName == CTD.I(175)) || (typeName == CTD.I(188)))
                    {
                        node.Add(info.Name, value.ToString());
                    }
                    else if (typeName == CTD.I(199))
                    {
                        node.Add(info.Name, value.ToString().ToLower() != CTD.I(143) ? CTD.I(155) : CTD.I(152));
                    }
                }
            }
            foreach (KeyValuePair<string, string> pair in data.Datas)
            {
                node.Add(pair.Key.ToString(), pair.Value);
            }
        }

        /// <summary>
        /// New entries go to the front; ProcessQueue depends on this order.
        /// </summary>
        public static void Enqueue(CollectWaitData data)
        {
            waitQueue.Insert(0, data);
        }

        public static void Enqueue(string name, List<CollectDataBase> datas)
        {
            CollectWaitData data = new CollectWaitData();
            data.CollectNode = name;
            data.CollectDatas = datas;
            Enqueue(data);
        }

        public static void Enqueue(string name, CollectDataBase data)
        {
            List<CollectDataBase> list = new List<CollectDataBase>();
            list.Add(data);
            Enqueue(name, list);
        }

        /// <summary>
        /// Queues a record that carries only its name.
        /// </summary>
        public static void Enqueue(string name)
        {
            Enqueue(name, new List<CollectDataBase>());
        }

        public static void Enqueue(Enum name)
        {
            Enqueue(name.ToString(), new List<CollectDataBase>());
        }

        /// <summary>
        /// A null value makes ToString throw, so nothing is queued. The enumerator is disposed
        /// either way.
        /// </summary>
        public static void Enqueue(string name, IDictionary values)
        {
            CollectDataBase data = new CollectDataBase(name);
            IDictionaryEnumerator enumerator = values.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    DictionaryEntry entry = (DictionaryEntry) enumerator.Current;
                    data.Append(entry.Key.ToString(), entry.Value.ToString());
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            Enqueue(name, data);
        }

        public static void Enqueue(string name, string key, string value)
        {
            List<CollectDataBase> list = new List<CollectDataBase>();
            list.Add(new CollectDataBase(name).Append(key, value));
            Enqueue(name, list);
        }
    }
}
