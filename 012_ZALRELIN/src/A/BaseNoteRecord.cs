using System;
namespace A {
	public class BaseNoteRecord: HTB {
		public int I;
		public string fc;
		public string Z;
		public string AB;
		public string BB;
		public string CB;
		public bool fd;
		public string DB;
		public DateTime fe;
		public DateTime ff;
		public BaseNoteRecord() {
		}
	}
}
