/*
 * Maps calendar recurrence data to CalendarEventRepeatType and back, and decodes URL-encoded text.
 * One overload reads a numeric frequency code and the other a lower-case frequency word with
 * optional day lists; both use the interval and day details to separate Weekly, Bi_Weekly and
 * WorkingDaily. The mappings back to a number or a word collapse those three weekly kinds into one
 * value. UrlDecode walks the input once, feeding literal characters, %XX bytes and %uXXXX code
 * units into a private buffer class, which decodes runs of bytes into characters with the caller's
 * encoding.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZALRELIN.Device;

namespace Syromex.IOSDatabase.Calendars
{
    public class CalendarCommon
    {

        /// <summary>
        /// Lower-case day names that the string overload checks each given day against after
        /// lower-casing it.
        /// </summary>
        public static string[] WORKINGDAYS = new string[] { "monday", "tuesday", "wednesday", "thursday", "friday" };

        public const string CALENDARDB = "Calendar.sqlitedb";

        public const string EXTRASDB = "Extras.db";

        /// <summary>
        /// Code 2 with interval 2 gives Bi_Weekly whatever the specifier is. With any other
        /// interval, only the exact specifier string below gives WorkingDaily and anything else
        /// gives Weekly. Unknown codes, including 0, give None; for example, 3 gives Monthly.
        /// </summary>
        public static CalendarEventRepeatType GetCalendarEventRepeatType(int frequencyValue, int interval = 1, string specifier = "")
        {
            /*
        非重复(None) = 0,
        天(Daily) = 1,
        工作日(WorkingDaily) = 2,
        周(Weekly) = 3,
        2 周(Bi-Weekly) = 4,
        月(Monthly) = 6,
        年(Yearly) = 7
        frequency
        1天，2周，3月，4年
    */
            var type = CalendarEventRepeatType.None;
            switch (frequencyValue)
            {
                case 1:
                    type = CalendarEventRepeatType.Daily;
                    break;
                case 2:
                    if (interval == 2)
                    {
                        type = CalendarEventRepeatType.Bi_Weekly;
                    }
                    else
                    {
                        // The comparison is exact and case-sensitive, so a null, reordered or
                        // differently spaced specifier is treated as Weekly.
                        if (specifier == "D=0MO,0TU,0WE,0TH,0FR")
                        {
                            type = CalendarEventRepeatType.WorkingDaily;
                        }
                        else
                        {
                            type = CalendarEventRepeatType.Weekly;
                        }
                    }
                    break;
                case 3:
                    type = CalendarEventRepeatType.Monthly;
                    break;
                case 4:
                    type = CalendarEventRepeatType.Yearly;
                    break;
                default:
                    type = CalendarEventRepeatType.None;
                    break;
            }
            return type;
        }

        /// <summary>
        /// Matching is case-sensitive, so "Daily" falls to the default and gives None. For
        /// "weekly", interval 2 gives Bi_Weekly and interval 1 goes on to the day check, while any
        /// other interval leaves the type at None.
        /// </summary>
        public static CalendarEventRepeatType GetCalendarEventRepeatType(string frequency, int interval = 1,
            String[] days = null, int[] daysfreq = null)
        {
            // type is Daily, Weekly, Monthly, Yearly, Never(none)
            var type = CalendarEventRepeatType.None;

            if (frequency != null)
            {
                switch (frequency)
                {
                    case "daily":
                        type = CalendarEventRepeatType.Daily;
                        break;
                    case "weekly":
                        if (interval == 2)
                        {
                            type = CalendarEventRepeatType.Bi_Weekly;
                        }
                        else if (interval == 1)
                        {
                            // WorkingDaily needs exactly five days and a five-element daysfreq;
                            // the daysfreq values themselves are never read, only its length.
                            if (days != null && days.Length == 5 && daysfreq != null && daysfreq.Length == 5)
                            {
                                bool isWeekday = true;
                                var l = new List<string>(WORKINGDAYS);
                                // Each day is checked only for membership, so five copies of
                                // "Monday" also pass as working days.
                                foreach (var d in days)
                                {
                                    if (!l.Contains(d.ToLower()))
                                    {
                                        isWeekday = false;
                                        break;
                                    }
                                }
                                // If five days are given but one is not a weekday, the type is
                                // Weekly.
                                if (isWeekday)
                                    type = CalendarEventRepeatType.WorkingDaily;
                                else
                                    type = CalendarEventRepeatType.Weekly;
                            }
                            else
                                type = CalendarEventRepeatType.Weekly;
                        }
                        break;
                    case "monthly":
                        type = CalendarEventRepeatType.Monthly;
                        break;
                    case "yearly":
                        type = CalendarEventRepeatType.Yearly;
                        break;
                    case "never":
                        type = CalendarEventRepeatType.None;
                        break;
                    default:
                        type = CalendarEventRepeatType.None;
                        break;
                }
            }
            else
            {
                type = CalendarEventRepeatType.None;
            }

            return type;
        }

        /// <summary>
        /// This is the reverse of the numeric mapping. WorkingDaily, Weekly and Bi_Weekly all
        /// become 2, so the distinction between them does not survive a round trip through this
        /// number.
        /// </summary>
        public static int GetCalendarEventRepeatTypeValue(CalendarEventRepeatType repeat)
        {
            /*
         非重复(None) = 0,
         天(Daily) = 1,
         工作日(WorkingDaily) = 2,
         周(Weekly) = 3,
         2 周(Bi-Weekly) = 4,
         月(Monthly) = 6,
         年(Yearly) = 7
         frequency
         1天，2周，3月，4年
        */
            var type = 0;
            // None and any value not listed give 0; for example, Yearly gives 4, which the numeric
            // overload maps back to Yearly.
            switch (repeat)
            {
                case CalendarEventRepeatType.Daily:
                    type = 1;
                    break;
                case CalendarEventRepeatType.WorkingDaily:
                case CalendarEventRepeatType.Weekly:
                case CalendarEventRepeatType.Bi_Weekly:
                    type = 2;
                    break;
                case CalendarEventRepeatType.Monthly:
                    type = 3;
                    break;
                case CalendarEventRepeatType.Yearly:
                    type = 4;
                    break;
                default:
                    type = 0;
                    break;
            }
            return type;
        }

        /// <summary>
        /// Works like the numeric reverse mapping but returns words, with every weekly kind
        /// becoming "weekly". None or an unknown value gives an empty string, which the string
        /// overload reads back as None.
        /// </summary>
        public static string GetCalendarEventRepeatString(CalendarEventRepeatType repeat)
        {
            var type = string.Empty;
            switch (repeat)
            {
                case CalendarEventRepeatType.Daily:
                    type = "daily";
                    break;
                case CalendarEventRepeatType.WorkingDaily:
                case CalendarEventRepeatType.Weekly:
                case CalendarEventRepeatType.Bi_Weekly:
                    type = "weekly";
                    break;
                case CalendarEventRepeatType.Monthly:
                    type = "monthly";
                    break;
                case CalendarEventRepeatType.Yearly:
                    type = "yearly";
                    break;
                default:
                    type = string.Empty;
                    break;
            }
            return type;
        }

        /// <summary>
        /// Both buffers are sized to the input length, and each input position adds at most one
        /// char or one byte.
        /// </summary>
        private class UrlDecoder
        {
            private int _bufferSize;

            // Accumulate characters in a special array
            private int _numChars;
            private char[] _charBuffer;

            // Accumulate bytes for decoding into characters in a special array
            private int _numBytes;
            private byte[] _byteBuffer;

            // Encoding to convert chars to bytes
            private Encoding _encoding;

            /// <summary>
            /// Decodes all pending bytes as one run, so a multi-byte sequence split across several
            /// %XX escapes decodes together, then appends the chars after those already collected.
            /// </summary>
            private void FlushBytes()
            {
                if (_numBytes > 0)
                {
                    _numChars += _encoding.GetChars(_byteBuffer, 0, _numBytes, _charBuffer, _numChars);
                    _numBytes = 0;
                }
            }

            internal UrlDecoder(int bufferSize, Encoding encoding)
            {
                _bufferSize = bufferSize;
                _encoding = encoding;

                _charBuffer = new char[bufferSize];
                // byte buffer created on demand
            }

            /// <summary>
            /// Flushing first keeps output order, because pending bytes are decoded before the
            /// literal character is appended.
            /// </summary>
            internal void AddChar(char ch)
            {
                if (_numBytes > 0)
                    FlushBytes();

                _charBuffer[_numChars++] = ch;
            }

            /// <summary>
            /// The byte buffer is allocated on the first byte added.
            /// </summary>
            internal void AddByte(byte b)
            {
                if (_byteBuffer == null)
                    _byteBuffer = new byte[_bufferSize];

                _byteBuffer[_numBytes++] = b;
            }

            /// <summary>
            /// Any trailing byte run is flushed so it is not lost at the end of the input.
            /// </summary>
            internal string GetString()
            {
                if (_numBytes > 0)
                    FlushBytes();

                if (_numChars > 0)
                    return new String(_charBuffer, 0, _numChars);
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Returns 0 to 15 for a hex digit in either case and -1 for anything else, which callers
        /// test to reject malformed escapes; for example, 'c' gives 12.
        /// </summary>
        private static int HexToInt(char h)
        {
            return (h >= '0' && h <= '9') ? h - '0' :
                (h >= 'a' && h <= 'f') ? h - 'a' + 10 :
                (h >= 'A' && h <= 'F') ? h - 'A' + 10 :
                -1;
        }

        /// <summary>
        /// Null or empty input is returned as is. '+' becomes a space, %XX adds one byte, and
        /// %uXXXX adds one UTF-16 code unit directly. An escape with a bad hex digit or too few
        /// characters after it keeps the '%' as a literal; for example, "a%41" gives "aA".
        /// </summary>
        public static string UrlDecode(string encodeStr, System.Text.Encoding encoding)
        {
            if (string.IsNullOrEmpty(encodeStr))
                return encodeStr;

            int len = encodeStr.Length;
            var urlDecoder = new CalendarCommon.UrlDecoder(len, encoding);

            for (int i = 0; i < len; i++)
            {
                char ch = encodeStr[i];

                if (ch == '+')
                {
                    ch = ' ';
                }
                else if (ch == '%' && i < len - 2)
                {
                    int h1, h2, h3, h4;
                    // %u needs five characters after the '%'. If they are missing, the else branch
                    // runs and rejects 'u' as a hex digit; if a digit is invalid, control drops
                    // out of the escape. In both cases the '%' is kept as a literal.
                    if (encodeStr[i + 1] == 'u' && i < len - 5)
                    {
                        h1 = HexToInt(encodeStr[i + 2]);
                        h2 = HexToInt(encodeStr[i + 3]);
                        h3 = HexToInt(encodeStr[i + 4]);
                        h4 = HexToInt(encodeStr[i + 5]);
                        if (h1 >= 0 && h2 >= 0 && h3 >= 0 && h4 >= 0)     // valid encoding
                        {
                            // Four hex digits combine into one char, so %u00E9 gives the code unit
                            // 0x00E9.
                            ch = (char)((h1 << 12) | (h2 << 8) | (h3 << 4) | h4);
                            i += 5;
                            urlDecoder.AddChar(ch);
                            continue;
                        }
                    }
                    else
                    {
                        h1 = HexToInt(encodeStr[i + 1]);
                        h2 = HexToInt(encodeStr[i + 2]);
                        if (h1 >= 0 && h2 >= 0)     // valid encoding
                        {
                            // Two hex digits combine into one byte, so %41 gives 0x41, which is
                            // decoded later with the rest of its byte run.
                            byte b = (byte)((h1 << 4) | h2);
                            i += 2;
                            urlDecoder.AddByte(b);
                            continue;
                        }
                    }
                }

                // The mask keeps only the bits above the low seven, so zero means the character is
                // below 0x80. Such characters join the byte run and are decoded with the caller's
                // encoding, while wider characters are added as chars and flush pending bytes
                // first.
                if ((ch & 0xff80) == 0)
                    urlDecoder.AddByte((byte)ch);  // 7 bit char code cannot be decoded by multibyte encoding
                else
                    urlDecoder.AddChar(ch);
            }

            // GetString flushes any remaining bytes before building the result.
            return urlDecoder.GetString();
        }
    }
}
