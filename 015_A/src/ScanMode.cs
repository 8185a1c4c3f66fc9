/*
 * Mutable holder for one scan's state: a RecoverDataType, count, progress and size integers, and
 * two info strings. The setters store each value without checks.
 */
#define TRACE
using System;
using System.Diagnostics;

namespace A
{
	public class ScanMode
	{
		/// <summary>
		/// DebuggerBrowsable Never hides every backing field, so the debugger shows only the
		/// properties when an instance is inspected.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private RecoverDataType dataType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int counts;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int progress;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int size;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string scanInfoOne;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string scanInfoTwo;

		public RecoverDataType DataType
		{
			get { return dataType; }
			set { dataType = value; }
		}

		public int Counts
		{
			get { return counts; }
			set { counts = value; }
		}

		public int Progress
		{
			get { return progress; }
			set { progress = value; }
		}

		public int Size
		{
			get { return size; }
			set { size = value; }
		}

		public string ScanInfoOne
		{
			get { return scanInfoOne; }
			set { scanInfoOne = value; }
		}

		public string ScanInfoTwo
		{
			get { return scanInfoTwo; }
			set { scanInfoTwo = value; }
		}
	}
}
