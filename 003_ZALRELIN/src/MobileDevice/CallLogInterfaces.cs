/*
 * Defines access to the device's call history. A manager exposes the collection, a Refresh taking
 * a BKK callback, a Changed event and the supported operations, and each ICallLog entry has
 * getters only.
 */
using A;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MobileDevice
{
	public interface ICallLogManager
	{
		ICallLogCollection CallLogs { get; }

		MMK Refresh(BKK callback);

		event CallLogEventHandler Changed;

		CallLogOperations SupportedOperations { get; }
	}

	public delegate void CallLogEventHandler(object sender, CallLogEventArgs e);

	public interface ICallLogCollection : ICollection<ICallLog>, WJK, IEnumerable<ICallLog>, IEnumerable, UJK, QJK, TJK
	{
		ICallLog Add(string number, DateTime date, TimeSpan duration, CallType callType);

		void RemoveAt(int index);

		ICallLog Find(int id);

		ICallLog this[int index] { get; }
	}

	public interface ICallLog : XVD, BNH, YJK
	{
		string Number { get; }

		DateTime Date { get; }

		TimeSpan Duration { get; }

		CallType CallType { get; }

		int Id { get; }

		bool IsRead { get; }

		string Name { get; }
	}

	public enum CallType
	{
		Unknown = 0,
		OutAccept = 1,
		OutMissed = 2,
		InAccept = 3,
		InMissed = 4,
		Unsaved = 5
	}

	/// <summary>
	/// Values start at 2, so None (0) is the only value with no bits set, and Delete | Export |
	/// Import is 14.
	/// </summary>
	[Flags]
	public enum CallLogOperations
	{
		None = 0,
		Delete = 2,
		Export = 4,
		Import = 8
	}
}
