/*
 * Writes diagnostic messages to System.Diagnostics.Trace with a prefix for each level. Messages at
 * levels AB and BB are cut to maxCount characters unless the debug flag read at type
 * initialisation is set. Trace.AutoFlush is turned off during the write and then set back.
 */
using System;
using System.Diagnostics;

namespace A
{
    static class RI
    {
        private static bool isDebug;

        private static int maxCount;

        /// <summary>
        /// maxCount is 1024 by default. In debug it is set to 0, which turns off cutting, because
        /// the length checks also require maxCount &gt; 0.
        /// </summary>
        static RI()
        {
            maxCount = 1024;
            isDebug = LRC.Z.Z.BB;
            if (isDebug)
                maxCount = 0;
        }

        public static void I(string msg, VL level)
        {
            // The previous AutoFlush value is saved so it can be put back after the separate Write
            // calls.
            bool oldAutoFlush = Trace.AutoFlush;
            Trace.AutoFlush = false;
            string text = string.Empty;

            string message=msg;
            switch (level)
            {
                case VL.AB:
                    Trace.Write(UN.I(3804));
                     if (message.Length > maxCount && maxCount>0)
                    {
                        text = msg.Substring(0, maxCount);
                    }
                    else
                    {
                        text = msg;
                    }
                    Trace.Write(text);
                    Trace.Write(Environment.NewLine);
                    break;
                case VL.BB:
                    Trace.Write(UN.I(3811));
                    if (message.Length > maxCount && maxCount > 0)
                    {
                        text = msg.Substring(0, maxCount);
                    }
                    else
                    {
                        text = msg;
                    }
                    Trace.Write(text);
                    Trace.Write(Environment.NewLine);
                    break;
                case VL.I:
                    Trace.WriteLine(SO.I(UN.I(3818), msg));
                    break;
                case VL.Z:
                    Trace.WriteLine(SO.I(UN.I(3825), msg));
                    break;
            }
            Trace.AutoFlush = oldAutoFlush;            
        }

        /// <summary>
        /// Writes the message unchanged, with no prefix and no cutting.
        /// </summary>
        public static void I(string msg)
        {
            Trace.WriteLine(msg);
        }

    }
}
