/*
 * Exception carrying a message and, optionally, the exception that caused it.
 */
using System;

namespace Syromex.iTunes
{
    public class ItlException : Exception
    {
        public ItlException(string msg)
            : base(msg)
        { }

        public ItlException(string msg, Exception e)
            : base(msg, e)
        { }
    }
}
