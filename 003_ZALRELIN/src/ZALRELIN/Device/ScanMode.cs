/*
 * Mutable per-type scan record: data type, item count, progress, size and two text lines, all
 * auto-properties with no checks.
 */
namespace ZALRELIN.Device
{
    public class  ScanMode
    {
        public ScanMode(){ }

        public RecoverDataType DataType
        { 
            get;
            set;
        }
       
        public int Counts
        { 
            get;
            set;
        }
        
        /// <summary>
        /// Progress is an int with no enforced range.
        /// </summary>
        public int Progress
        { 
            get;
            set;
        }
        
        public int Size
        { 
            get;
            set;
        }
        
        public string ScanInfoOne
        { 
            get;
            set;
        }
        
        public string ScanInfoTwo
        { 
            get;
            set;
        }
    }
}
