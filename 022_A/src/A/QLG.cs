/*
 * Static helpers that turn a file extension into a numeric code, run a randomized check on a
 * device, make a random long, open tag metadata through TagLib with a fallback, map format names
 * to strings, and time work with a Stopwatch. The methods do not call each other. Their only
 * shared state is the two lookup tables, each built on first use. Failures are logged through
 * VPK.I with a UPK level; the format mappers throw instead.
 */
namespace A {
    using System.IO;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using TagLib;

    internal class QLG {
        private static Dictionary<string, int> formatLookup;
        private static Dictionary<string, int> shortFormatLookup;

        public static long I(string fileName) {
            try {
                // A null fileName makes GetExtension return null, so ToUpper throws here.
                string str = Path.GetExtension(fileName).ToUpper().Trim();
                if (str.StartsWith(MRG.I(0x2a6))) {
                    str = str.Substring(1);
                }
                str = str + MRG.I(0x2a9);
                string str2 = string.Empty;
                // Each char becomes its hex code with no padding, so 'M' and 'P' give "4d" + "50"
                // = "4d50", parsed as 0x4D50 = 19792. More than 16 hex digits makes ToInt64 throw,
                // which the catch passes on.
                foreach (char ch in str) {
                    str2 = str2 + Convert.ToString((int) ch, 0x10);
                }
                return Convert.ToInt64(str2, 0x10);
            } catch (Exception exception) {
                throw exception;
            }
        }

        /// <summary>
        /// Returns true when device is null or the range is inverted, without calling LKG.
        /// Otherwise false only when LKG.I accepts the drawn number.
        /// </summary>
        public static bool I(JKG device, int min, int max) {
            if ((device == null) || (max < min)) {
                return true;
            }
            // Next excludes max, so the draw lies in [min, max - 1]; when min equals max it
            // returns min. Seeding from a fresh Guid hash keeps calls in the same tick from
            // repeating a value.
            if (LKG.I(device, new System.Random(Guid.NewGuid().GetHashCode()).Next(min, max))) {
                // ISG.I is evaluated twice. VF runs on its result when it is non-null, otherwise
                // OC runs on the device itself.
                if (ISG.I(device) != null) {
                    ISG.I(device).VF();
                } else {
                    device.OC();
                }
                return false;
            }
            return true;
        }

        public static long I() {
            // ToInt64 reads eight bytes from index 0, so the buffer from PRG.I must hold at least
            // eight.
            byte[] buffer = PRG.I(8);
            System.Guid guid = Guid.NewGuid();
            new System.Random(guid.GetHashCode()).NextBytes(buffer);
            long num = BitConverter.ToInt64(buffer, 0);
            return (((num + 0x2710L) <= 0x7fffffffffffffffL) ? ((num - 0x2710L) >= -9223372036854775808L ? num : num + 0xf4240L) : (num - 0xf4240L));
        }

        public static TagLib.File I(string fileName, Stream stream) {
            // PLG pairs the name with the caller's stream so TagLib reads from that stream.
            PLG file = new PLG(fileName, stream);
            try {
                return TagLib.File.Create(file);
            } catch (Exception exception) {
                // Any failure in Create, such as an unsupported or corrupt file, is logged at
                // Error level, and HSG.I is returned instead of propagating.
                VPK.I(MRG.I(0x2ac) + exception.Message, UPK.Error);
                return HSG.I;
            }
        }

        /// <summary>
        /// Keys are matched after lowercasing, and nine keys map to seven cases because two pairs
        /// share cases 0 and 2. For cases 0-3 and 6, flag picks between two strings. Cases 4 and 5
        /// ignore it. An unknown or empty name throws ArgumentException naming the input.
        /// </summary>
        public static string I(string format, bool flag) {
            string str;
            if ((str = format.ToLower()) != null) {
                if (formatLookup == null) {
                    Dictionary<string, int> dictionary = new Dictionary<string, int>(9);
                    dictionary.Add(MRG.I(0x2d3), 0);
                    dictionary.Add(MRG.I(0x2dc), 0);
                    dictionary.Add(MRG.I(0x2e5), 1);
                    dictionary.Add(MRG.I(0x2ee), 2);
                    dictionary.Add(MRG.I(0x2f7), 2);
                    dictionary.Add(MRG.I(0x300), 3);
                    dictionary.Add(MRG.I(0x309), 4);
                    dictionary.Add(MRG.I(0x312), 5);
                    dictionary.Add(MRG.I(0x31b), 6);
                    formatLookup = dictionary;
                }
                int num;
                if (formatLookup.TryGetValue(str, out num)) {
                    switch (num) {
                        case 0:
                            return (flag ? MRG.I(0x324) : MRG.I(0x347));

                        case 1:
                            return (flag ? MRG.I(0x35e) : MRG.I(0x37d));

                        case 2:
                            return (flag ? MRG.I(0x390) : MRG.I(0x3ad));

                        case 3:
                            return (flag ? MRG.I(0x3be) : MRG.I(0x3db));

                        case 4:
                            return MRG.I(0x3ec);

                        case 5:
                            return MRG.I(0x3fd);

                        case 6:
                            return (flag ? MRG.I(0x408) : MRG.I(0x427));
                    }
                }
            }
            throw new System.ArgumentException(MRG.I(0x43a) + format);
        }

        /// <summary>
        /// Same keys and cases as I(format, flag), but with one string per case. Cases 4 and 5
        /// return the same strings as there.
        /// </summary>
        public static string vo(string format) {
            string str;
            if ((str = format.ToLower()) != null) {
                if (shortFormatLookup == null) {
                    Dictionary<string, int> dictionary = new Dictionary<string, int>(9);
                    dictionary.Add(MRG.I(0x2d3), 0);
                    dictionary.Add(MRG.I(0x2dc), 0);
                    dictionary.Add(MRG.I(0x2e5), 1);
                    dictionary.Add(MRG.I(0x2ee), 2);
                    dictionary.Add(MRG.I(0x2f7), 2);
                    dictionary.Add(MRG.I(0x300), 3);
                    dictionary.Add(MRG.I(0x309), 4);
                    dictionary.Add(MRG.I(0x312), 5);
                    dictionary.Add(MRG.I(0x31b), 6);
                    shortFormatLookup = dictionary;
                }
                int num;
                if (shortFormatLookup.TryGetValue(str, out num)) {
                    switch (num) {
                        case 0:
                            return MRG.I(0x47d);

                        case 1:
                            return MRG.I(0x48a);

                        case 2:
                            return MRG.I(0x493);

                        case 3:
                            return MRG.I(0x49a);

                        case 4:
                            return MRG.I(0x3ec);

                        case 5:
                            return MRG.I(0x3fd);

                        case 6:
                            return MRG.I(0x4a1);
                    }
                }
            }
            throw new System.ArgumentException(MRG.I(0x43a) + format);
        }

        public static void I(Stopwatch stopwatch) {
            if (stopwatch == null) {
                stopwatch = new Stopwatch();
            } else {
                // Reset clears the previous elapsed time, so a reused stopwatch measures from
                // zero.
                stopwatch.Reset();
            }
            stopwatch.Start();
        }

        /// <summary>
        /// Call after I(Stopwatch) on the same instance. Stop freezes ElapsedMilliseconds, which is
        /// logged at Info after the label.
        /// </summary>
        public static void I(Stopwatch stopwatch, string label) {
            stopwatch.Stop();
            VPK.I(label + MRG.I(0x4aa) + stopwatch.ElapsedMilliseconds, UPK.Info);
        }
    }
}
