/*
 * Parses a binary stream into nodes. Parse reads a signature and looks it up in a table built on
 * the first call, which picks a container or a leaf node; anything else falls back to an unknown
 * node, and each node then parses itself. The class also keeps a shared trace listener that logs
 * timestamped lines to a file in the temp folder, and a shared list of hohm kinds absent from
 * HohmKind. InitLog must run before UnInitLog, because the listener field starts null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Syromex.iTunes
{
    public static class NodeHelper
    {
        #region Log
        /// <summary>
        /// Prefixes each WriteLine with the local time, but only when DateTime is set in
        /// TraceOutputOptions, which InitLog sets.
        /// </summary>
        internal class TimeTextWriterTraceListener : TextWriterTraceListener
        {
            public TimeTextWriterTraceListener(string fileName):base(fileName)
            {}
            public override void WriteLine(string message)
            {
                if ((this.TraceOutputOptions & TraceOptions.DateTime) == TraceOptions.DateTime)
                {
                    Write(DateTime.Now.ToString());
                    Write(" ");
                }
                base.WriteLine(message);
            }
        }
        private static TraceListener traceListener = null;
        #endregion

        #region Test
        /// <summary>
        /// Holds each unrecognised hohm kind once, as an int; AssetHohmType fills it and InitLog
        /// clears it.
        /// </summary>
        internal static List<int> HohmUnknownsTypes = new List<int>();
        #endregion

        #region Init log
        public static void InitLog()
        {
            HohmUnknownsTypes.Clear();
            // Each call creates a new listener on the same temp-folder file, and the field keeps
            // only the latest one, so UnInitLog removes just that one.
            traceListener = new TimeTextWriterTraceListener(Path.Combine(Path.GetTempPath(),"Titl.log"));
            traceListener.TraceOutputOptions |= TraceOptions.DateTime;
            // AutoFlush makes every trace write reach the file at once rather than waiting for an
            // explicit flush.
            Trace.AutoFlush = true;
            Trace.Listeners.Add(traceListener);
        }
        #endregion

        #region UnInit log
        public static void UnInitLog()
        {
            Trace.Listeners.Remove(traceListener);
            traceListener.Dispose();
        }
        #endregion

        /// <summary>
        /// Assist to check if the hohm node type is valid
        /// </summary>
        /// <param name="title">track title</param>
        /// <param name="node">"Node type"</param>
        public static void AssetHohmType(string title, INode node, Endian endian)
        {
            if (node is NodeContainer)
            {
                NodeContainer container = node as NodeContainer;
                if (container.Signature == "hohm")
                {
                    Hohm hohm = new Hohm(container, endian);
                    bool valid = false;
                    // Scans the defined enum values; a Kind that matches none of them, such as a
                    // number outside the enum, leaves valid false.
                    foreach (HohmKind kind in Enum.GetValues(typeof(HohmKind)))
                    {
                        if (kind == hohm.Kind)
                        {
                            valid = true;
                            break;
                        }
                    }
                    // Adds the unknown kind only if it is absent, so several tracks with the same
                    // kind record it once.
                    if ((!valid) && (!HohmUnknownsTypes.Contains((int)hohm.Kind)))
                    {
                        HohmUnknownsTypes.Add((int)hohm.Kind);
                    }
                }
            }
        }


        public static INode Parse(BinaryReader reader, long length)
        {           
            string signature = Util.ReadSignature(reader);
            INode node = null;
            if (signature != null)
            {
                // Built on first use and kept for every later call; 0 marks signatures parsed as
                // containers and 1 those parsed as leaf nodes.
                if (hohmMap == null)
                {
                    hohmMap = new Dictionary<string, int>(15);
                    hohmMap.Add("hohm", 0);
                    hohmMap.Add("hdsm", 0);
                    hohmMap.Add("hptm", 0);
                    hohmMap.Add("hpim", 0);
                    hohmMap.Add("htim", 0);
                    hohmMap.Add("haim", 0);
                    hohmMap.Add("hiim", 0);
                    hohmMap.Add("hdfm", 1);
                    hohmMap.Add("hghm", 1);
                    hohmMap.Add("halm", 1);
                    hohmMap.Add("hilm", 1);
                    hohmMap.Add("htlm", 1);
                    hohmMap.Add("hplm", 1);
                    hohmMap.Add("hrlm", 1);
                    hohmMap.Add("hrpm", 1);
                }
                int type;
                if (hohmMap.TryGetValue(signature,out type))
                {
                    if (type == 0)
                    {
                        node = new NodeContainer();
                        (node as NodeContainer).Signature = signature;
                    }
                    else if (type == 1)
                    {
                        node = new Node();
                        (node as Node).Signature = signature;
                    }
                }
            }
            if (node == null)
            {
                // Reached for an unmapped or null signature. Steps the stream back four bytes, the
                // width of a signature key, so the unknown node parses from where the signature
                // began.
                reader.BaseStream.Position -= 4;
                // Process unknown hohm
                node = new UnknownNode();
            }
            if (node != null)
            {
                node.Parse(reader, (int)length);
            }
            return node;
        }

        /// <summary>
        /// Unlike Parse, does no table lookup: it accepts any signature and always builds a
        /// container.
        /// </summary>
        public static NodeContainer ParseNodeContainer(BinaryReader reader, long length)
        {          
            string signature = Util.ReadSignature(reader);
            NodeContainer node = new NodeContainer();
            node.Signature = signature;
            node.Parse(reader, length);

            return node;
        }

        /// <summary>
        /// Same as ParseNodeContainer, except that the container runs its root-level parse.
        /// </summary>
        public static NodeContainer ParseRootContainer(BinaryReader reader, long length)
        {
            string signature = Util.ReadSignature(reader);
            NodeContainer node = new NodeContainer();
            node.Signature = signature;
            node.ParseRootContainer(reader, length);

            return node;
        }

        public static bool Write(BinaryWriter writer, INode node)
        {
            return node.Write(writer);
        }

        /// <summary>
        /// Reads no signature. The node starts at the current stream position and leaves that
        /// position unchanged.
        /// </summary>
        internal static INode ParseRootUnknownNode(BinaryReader reader, long length)
        {
            RootUnknownNode node = new RootUnknownNode();
            node.Parse(reader, length);
            return node;
        }



        private static Dictionary<string, int> hohmMap;

    }
}
