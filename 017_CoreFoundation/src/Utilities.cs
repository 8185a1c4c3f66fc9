using System;
using System.Collections.Generic;
using System.IO;
using Claunia.PropertyList;

namespace Utilities {
    /// <summary>
    /// A property-list dictionary: keys to values, where a nested dictionary is a TQK and an
    /// array a list of values.
    /// </summary>
    public class TQK : Dictionary<string, object> {
        public TQK() {
        }

        /// <summary>
        /// Reads a property list (XML or binary) whose root is a dictionary.
        /// </summary>
        public static TQK I(Stream stream) {
            return (TQK)FromPList(PropertyListParser.Parse(stream));
        }

        private static object FromPList(NSObject value) {
            NSDictionary dictionary = value as NSDictionary;
            if (dictionary != null) {
                TQK result = new TQK();
                foreach (KeyValuePair<string, NSObject> entry in dictionary) {
                    result.Add(entry.Key, FromPList(entry.Value));
                }
                return result;
            }
            NSArray array = value as NSArray;
            if (array != null) {
                List<object> items = new List<object>();
                foreach (NSObject item in array) {
                    items.Add(FromPList(item));
                }
                return items;
            }
            return value.ToObject();
        }
    }

    internal enum UPK {
        Debug,
        Error
    }

    /// <summary>
    /// The log: each message goes to the trace listeners with its level.
    /// </summary>
    internal static class VPK {
        internal static void I(string message, UPK level) {
            System.Diagnostics.Trace.WriteLine(message, level.ToString());
        }
    }

    /// <summary>
    /// The platform the program runs on: BB is true on Windows.
    /// </summary>
    internal static class SOK {
        internal static bool BB {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }
}
