/*
 * Immutable progress report holding a SyncResult status, a message, and a current index with a
 * total.
 */
using System;
using IHK = ZALRELIN.Device.SyncResult;

namespace A
{
	public class ProgressInfoEventArgs : EventArgs
	{
		private IHK status;
		private string message;
		private int current;
		private int total;
		/// <summary>
		/// Index stored by the short constructor when no current item is known.
		/// </summary>
		private const int UnknownIndex = -1;

		public ProgressInfoEventArgs(IHK state, string text, int index, int count)
		{
			this.status = state;
			this.message = text;
			this.current = index;
			this.total = count;
		}

		/// <summary>
		/// Short form for count-only reports: (Success, 10) yields an empty Message, Current -1 and
		/// Total 10.
		/// </summary>
		public ProgressInfoEventArgs(IHK state, int count) : this(state, string.Empty, UnknownIndex, count)
		{
		}

		public IHK Status
		{
			get { return status; }
		}

		public string Message
		{
			get { return message; }
		}

		public int Current
		{
			get { return current; }
		}

		public int Total
		{
			get { return total; }
		}
	}
}
