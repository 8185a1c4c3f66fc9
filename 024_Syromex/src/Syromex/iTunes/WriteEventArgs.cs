/*
 * Event data that hands the BinaryWriter in use to WriteEvent handlers.
 */
using System;
using System.IO;

namespace Syromex.iTunes
{
    public class WriteEventArgs : EventArgs
    {
        public WriteEventArgs(BinaryWriter writer)
        {
            this.writer = writer;
        }
        public BinaryWriter Writer
        {
            get { return writer; }
        }
        private BinaryWriter writer;
    }
}
