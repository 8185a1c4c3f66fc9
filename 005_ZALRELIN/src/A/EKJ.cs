namespace A
{
    using System.Collections.Generic;

    /// <summary>
    /// Parsed database header fields. aj is the page size in bytes; an and ao are the first
    /// freelist page index and the freelist page count used by BuildFreelistPages.
    /// </summary>
    public class IKJ
    {
        public byte[] I;
        public byte Z;
        public byte AB;
        public byte BB;
        public byte CB;
        public byte DB;
        public int al;
        public int am;
        public int an;
        public int ao;
        public byte ak;
        public short aj;
        public byte[] ap;

        public IKJ()
        {
            this.I = PPJ.I(0x10);
            this.aj = 0;
            this.ak = 0;
            this.Z = 0;
            this.AB = 0;
            this.BB = 0;
            this.CB = 0;
            this.DB = 0;
            this.al = 0;
            this.am = 0;
            this.an = 0;
            this.ao = 0;
            this.ap = PPJ.I(60);
        }
    }

    public class KKJ
    {
        public ushort I = 0;
        public ushort Z = 0;
    }

    public class LKJ
    {
        public ushort I = 0;
        public ushort Z = 0;
    }

    public class MKJ
    {
        public uint I = 0;
        public bool aq = false;
        public int ar = 8;
        public JKJ at = JKJ.BB;
        public ushort au = 0;
        public ushort AB = 0;
        public byte av = 0;
        public uint aw = 0;
        public ushort[] ax = AQJ.I;
        public bool ay = true;
        public byte[] az = BQJ.I;
        public List<KKJ> bb = new List<KKJ>();
        public List<LKJ> ba = new List<LKJ>();
        public ushort Z = 0;
    }
}
