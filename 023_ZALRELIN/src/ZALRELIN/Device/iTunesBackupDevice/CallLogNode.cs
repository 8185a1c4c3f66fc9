/*
 * Plain row holder whose property names match the column names or SQL aliases of the call tables:
 * the legacy read uses flags and date, and the iOS 8 read uses originated and dateText.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;

    public class CallLogNode 
    {
        public CallLogNode()
        {
        }

        public int rowid { set; get; }

        public string address { set; get; }

        public int flags { set; get; }
        public long duration { set; get; }

        public long date { set; get; }

        public DateTime dateText { set; get; }

        public int originated { set; get; }
    }

   
}
