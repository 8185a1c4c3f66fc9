namespace A
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class NSD : Attribute
    {
        public NSD()
        {
        }
    }

    [NSD]
    public static class CollectLog
    {
        private static Dictionary<ZALRELIN.UI.DataCollectUtil.LogLabel, CollectLogger> loggers;

        /// <summary>
        /// Builds one CollectLogger per LogLabel value, named after the label, so the lookups below find an
        /// entry for every defined label. A value cast from an undefined number throws
        /// KeyNotFoundException. Two labels sharing one value would make Add throw and fail type
        /// initialization.
        /// </summary>
        static CollectLog()
        {
            loggers = new Dictionary<ZALRELIN.UI.DataCollectUtil.LogLabel, CollectLogger>();
            foreach (ZALRELIN.UI.DataCollectUtil.LogLabel label in Enum.GetValues(typeof(ZALRELIN.UI.DataCollectUtil.LogLabel)))
            {
                loggers.Add(label, new CollectLogger(label.ToString()));
            }
        }

        /// <summary>
        /// Each method forwards to the CollectLogger method of the same name for that label. That method
        /// returns false without sending when its level is off.
        /// </summary>
        [NSD]
        public static bool I(ZALRELIN.UI.DataCollectUtil.LogLabel label, string key, string value)
        {
            return loggers[label].I(key, value);
        }

        [NSD]
        public static bool Z(ZALRELIN.UI.DataCollectUtil.LogLabel label, string key, string value)
        {
            return loggers[label].Z(key, value);
        }

        [NSD]
        public static bool AB(ZALRELIN.UI.DataCollectUtil.LogLabel label, string key, string value)
        {
            return loggers[label].AB(key, value);
        }

        [NSD]
        public static bool BB(ZALRELIN.UI.DataCollectUtil.LogLabel label, string key, string value)
        {
            return loggers[label].BB(key, value);
        }

        [NSD]
        public static bool CB(ZALRELIN.UI.DataCollectUtil.LogLabel label, string key, string value)
        {
            return loggers[label].CB(key, value);
        }
    }

    public class CollectAgent
    {
        public CollectAgent()
        {
        }

        public static bool DB
        {
            set
            {
            }
            get
            {
                return true;
            }
        }

        public static bool EB
        {
            get
            {
                return true;
            }
        }

        public static string a_
        {
            get
            {
                return string.Empty;
            }
        }

        public static string b_
        {
            get
            {
                return string.Empty;
            }
        }

        public static bool FB
        {
            set
            {
            }
            get
            {
                return true;
            }
        }

        public static bool I(int id, string name, string value = @"")
        {
            return true;
        }

        public static bool I()
        {
            return true;
        }

        public static bool Z()
        {
            return true;
        }

        public static bool AB()
        {
            return true;
        }

        public static int I(int id, string name, string arg1, string arg2, string arg3)
        {
            return 0;
        }

        public static int ax()
        {
            return 0;
        }

        public static void I(int id)
        {
        }

        public static void Z(int id)
        {
        }

        public static bool BB(string name, string value)
        {
            return true;
        }

        public static void ay()
        {
        }

        public static bool I(string name, string value, CSD data)
        {
            return true;
        }

        public static bool I(string name)
        {
            return true;
        }

        public static void Z(string name, string value)
        {
        }

        public static void AB(string name, string value)
        {
        }

        public static void ba(string name, string value)
        {
        }

        public static void CB()
        {
        }

        public static bool I(int id, string name, string node, ATD data)
        {
            return true;
        }

        public static bool I(int id, string name, string node, string content)
        {
            return true;
        }

        public static bool I(string name, ATD data, long timeout)
        {
            return true;
        }

        public static int I(string name, TriggerMode mode)
        {
            return 0;
        }

        public static int az()
        {
            return 0;
        }

        public static bool CB(int id, string arg1, string arg2, string arg3, string arg4, string arg5, string arg6, int flag)
        {
            return true;
        }

        public static int I(int id, string name)
        {
            return 0;
        }

        public static int Z(int id, string name)
        {
            return 0;
        }

        public static int AB(int id, string name)
        {
            return 0;
        }

        public static int I(int id, string name, int count, ref int result)
        {
            return 0;
        }

        public static bool I(int id, ref string value1, ref string value2, ref string value3, ref string value4, ref string value5)
        {
            return true;
        }

        public static bool I(int id, ref string value1, ref string value2, ref string value3, ref string value4, ref string value5, ref long value6)
        {
            return true;
        }

        public static event DSD Notified;

        public enum TriggerMode
        {
            Normal = 0,
            OnTimeTrigger = 1,
            PeriodTrigger = 2
        }
    }

    public class QueuedCollectRecord
    {
        private string name;
        private CollectRecord node;
        private bool posted = false;
        private static Queue<QueuedCollectRecord> queue;
        private static System.Threading.AutoResetEvent signal;
        private static Dictionary<string, int> typeIndexes;

        /// <summary>
        /// queue and signal are created before the dispatcher starts, so Dispatch never sees them
        /// null. SOK.BB is read once, here. If it is false at type initialization, no dispatcher is
        /// started.
        /// </summary>
        static QueuedCollectRecord()
        {
            queue = new Queue<QueuedCollectRecord>();
            signal = new System.Threading.AutoResetEvent(false);
            if (SOK.BB)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(DispatchThread));
            }
        }

        public QueuedCollectRecord(string name)
        {
            this.name = name;
            this.node = new CollectRecord(this.name);
        }

        public QueuedCollectRecord(Enum name)
        {
            this.name = name.ToString();
            this.node = new CollectRecord(this.name);
        }

        public static QueuedCollectRecord Create(string name)
        {
            return new QueuedCollectRecord(name);
        }

        public static QueuedCollectRecord Create(Enum name)
        {
            return new QueuedCollectRecord(name);
        }

        /// <summary>
        /// Returns this even on failure so calls can be chained. A pair whose add throws is dropped
        /// without notice.
        /// </summary>
        public QueuedCollectRecord Add(string key, string value)
        {
            try
            {
                this.node.Add(key, value);
                return this;
            }
            catch
            {
                return this;
            }
        }

        public QueuedCollectRecord Add(string key, DateTime value)
        {
            try
            {
                this.node.Add(key, value.ToString());
                return this;
            }
            catch
            {
                return this;
            }
        }

        public QueuedCollectRecord Add<T>(string key, T value) where T : struct
        {
            try
            {
                if (typeof(Enum) == typeof(T))
                {
                    this.node.Add(key, value.ToString());
                }
                else if (typeof(bool) == typeof(T))
                {
                    // Booleans are normalized. A value whose lower-case text equals CTD.I(143)
                    // becomes CTD.I(152); any other value becomes CTD.I(155). The same mapping is
                    // used wherever a boolean is written.
                    this.node.Add(key, value.ToString().ToLower() != CTD.I(143) ? CTD.I(155) : CTD.I(152));
                }
                else
                {
                    this.node.Add(key, value.ToString());
                }
                return this;
            }
            catch
            {
                return this;
            }
        }

        /// <summary>
        /// Posting happens once per record: posted is set under the queue lock, so a record enters
        /// the queue at most once and later calls do nothing. Set comes after Enqueue, so when the
        /// dispatcher wakes the record is already in the queue.
        /// </summary>
        public void Post()
        {
            if (!this.posted)
            {
                lock (((ICollection)queue).SyncRoot)
                {
                    this.posted = true;
                    queue.Enqueue(this);
                    signal.Set();
                }
            }
        }

        /// <summary>
        /// Runs for the life of the process on one pool thread. An AutoResetEvent folds several Set
        /// calls into a single wake, so each wake drains the whole queue instead of taking one
        /// item.
        /// </summary>
        private static void Dispatch()
        {
            while (signal.WaitOne())
            {
                try
                {
                    lock (((ICollection)queue).SyncRoot)
                    {
                        while (queue.Count > 0)
                        {
                            // Each record gets a fresh Sender, so every work item has its own
                            // owner. With a shared Sender, a later record could overwrite the
                            // field before the earlier item runs. Sending runs outside the lock,
                            // so a slow send does not block posting.
                            Sender sender = new Sender();
                            sender.owner = queue.Dequeue();
                            if (sender.owner == null)
                            {
                                continue;
                            }
                            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(sender.Send));
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes the public properties of item into this record. An array property always adds one
        /// row, with one entry per non-null element, and the row is empty when the array is null. A
        /// null scalar is skipped. A failure on one property drops only that property.
        /// </summary>
        private void AppendProperties<T>(T item)
        {
            PropertyInfo[] properties = item.GetType().GetProperties();
            for (int index = 0; index < properties.Length; index++)
            {
                PropertyInfo property = properties[index];
                try
                {
                    if (property.PropertyType.IsArray)
                    {
                        CollectRow row = this.node.NewRow();
                        Array array = property.GetValue(item, null) as Array;
                        if (null != array)
                        {
                            foreach (object element in array)
                            {
                                if (null != element)
                                {
                                    if (element.GetType() == typeof(bool))
                                    {
                                        row.Add(property.Name, element.ToString().ToLower() != CTD.I(143) ? CTD.I(155) : CTD.I(152));
                                    }
                                    else
                                    {
                                        row.Add(property.Name, element.ToString());
                                    }
                                }
                            }
                        }
                        this.node.Add(row);
                    }
                    else
                    {
                        object value = property.GetValue(item, null);
                        if (value == null)
                        {
                            continue;
                        }
                        string typeName = property.PropertyType.Name;
                        if (typeName != null)
                        {
                            // The table is filled into a local and then published in one
                            // assignment. A thread reading typeIndexes therefore sees either null
                            // or a complete dictionary. Two threads may both build it, which only
                            // repeats work.
                            if (typeIndexes == null)
                            {
                                Dictionary<string, int> indexes = new Dictionary<string, int>(7);
                                indexes.Add(CTD.I(158), 0);
                                indexes.Add(CTD.I(175), 1);
                                indexes.Add(CTD.I(214), 1);
                                indexes.Add(CTD.I(188), 1);
                                indexes.Add(CTD.I(225), 1);
                                indexes.Add(CTD.I(236), 1);
                                indexes.Add(CTD.I(199), 2);
                                typeIndexes = indexes;
                            }
                            int kind;
                            // Kinds 0 and 1 are written as text and kind 2 as a normalized
                            // boolean. A property whose type name is not in the table is left out.
                            if (typeIndexes.TryGetValue(typeName, out kind))
                            {
                                switch (kind)
                                {
                                    case 0:
                                    case 1:
                                        this.node.Add(property.Name, value.ToString());
                                        break;
                                    case 2:
                                        this.node.Add(property.Name, value.ToString().ToLower() != CTD.I(143) ? CTD.I(155) : CTD.I(152));
                                        break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private static void DispatchThread(object state)
        {
            Dispatch();
        }

        private sealed class Sender
        {
            internal QueuedCollectRecord owner;

            public Sender()
            {
            }

            internal void Send(object state)
            {
                UsageCollector.Send(owner.name, owner.node);
            }
        }
    }

    public class CollectLogger
    {
        private string name = CTD.I(18);

        public CollectLogger(string name)
        {
            this.name = name;
            levels = CollectLogLevel.BB | CollectLogLevel.DB;
        }

        /// <summary>
        /// Static, so all CollectLogger instances share one mask, and IsEnabled checks against it.
        /// </summary>
        private static CollectLogLevel levels = CollectLogLevel.FB;

        private static bool IsEnabled(CollectLogLevel level)
        {
            // A level passes when any of its bits is in the mask, so CollectLogLevel values act as flags.
            return ((levels & level) != 0);
        }

        /// <summary>
        /// Each entry becomes its own record, named after the logger: first the level under key
        /// CTD.I(1), then the caller's pair. It is sent synchronously through UsageCollector, and that result
        /// is returned. The result is false when sending is off or fails.
        /// </summary>
        private bool Write(CollectLogLevel level, string key, string value)
        {
            CollectRecord node = new CollectRecord(this.name);
            node.Add(CTD.I(1), level.ToString());
            node.Add(key, value);
            return UsageCollector.Send(this.name, node);
        }

        public bool I(string key, string value)
        {
            if (!IsEnabled(CollectLogLevel.BB))
            {
                return false;
            }
            return this.Write(CollectLogLevel.BB, key, value);
        }

        public bool Z(string key, string value)
        {
            if (!IsEnabled(CollectLogLevel.DB))
            {
                return false;
            }
            return this.Write(CollectLogLevel.DB, key, value);
        }

        public bool AB(string key, string value)
        {
            if (!IsEnabled(CollectLogLevel.Z))
            {
                return false;
            }
            return this.Write(CollectLogLevel.Z, key, value);
        }

        public bool BB(string key, string value)
        {
            if (!IsEnabled(CollectLogLevel.AB))
            {
                return false;
            }
            return this.Write(CollectLogLevel.AB, key, value);
        }

        public bool CB(string key, string value)
        {
            if (!IsEnabled(CollectLogLevel.CB))
            {
                return false;
            }
            return this.Write(CollectLogLevel.CB, key, value);
        }
    }

    public class OSD
    {
        public DateTime I;
        public int z;
        public string aa;
        public DateTime Z;

        /// <summary>
        /// Both timestamps start at the local time of construction, and the other fields start at
        /// zero and empty, so no field is null.
        /// </summary>
        public OSD()
        {
            I = DateTime.Now;
            z = 0;
            aa = string.Empty;
            Z = DateTime.Now;
        }
    }
}
