/*
 * Conversation contract with two ints, a flag, a string array, a timestamp, JEI entries and an
 * IThreadMessageCollection, plus two task-based operations.
 */
using System;
using System.Runtime.CompilerServices;
using ZALRELIN;
using Device = ZALRELIN.Device;

namespace A
{
	public interface IMessageThread : IDeviceItem, IIntIdentifiable, ISyncItem
	{
		int WP
		{
			get;
		}

		int YP
		{
			get;
		}

		bool AQ
		{
			get;
		}

		string ZP
		{
			get;
		}

		DateTime OP
		{
			get;
		}

		string[] BQ
		{
			get;
		}

		string XC
		{
			get;
		}

		JEI[] CQ
		{
			get;
		}

		IThreadMessageCollection HBB
		{
			get;
		}

		IDeviceTask Z(Device.SyncCompletedHandler I, object Z);

		/// <summary>
		/// LO returns the new IThreadMessage directly and hands back the IDeviceTask through the
		/// out parameter, taking a SyncCompletedHandler for completion.
		/// </summary>
		IThreadMessage LO(string I, string Z, GEI AB, Device.SyncCompletedHandler BB, out IDeviceTask CB);
	}
}
