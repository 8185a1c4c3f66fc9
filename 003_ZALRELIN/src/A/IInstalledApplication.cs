using System;
using System.Collections.Generic;
using ZALRELIN;
using Device = ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// A storage entry with three long sizes, flags and properties.
	/// </summary>
	public interface IInstalledApplication : IMediaCache, IDeviceItem, IIntIdentifiable, ISyncItem, IMediaTypeAndSize, IThumbnailSource, IEditableTitle, ITimestampedItem, IRecordTitle
	{
		string WC
		{
			get;
		}

		string XC
		{
			get;
		}

		string YC
		{
			get;
		}

		string ZC
		{
			get;
		}

		int AD
		{
			get;
		}

		long BD
		{
			get;
		}

		long CD
		{
			get;
		}

		long DD
		{
			get;
		}

		bool FD
		{
			get;
		}

		bool IsBoot
		{
			get;
		}

		IYH ED
		{
			get;
		}

		/// <summary>
		/// Extra properties keyed by string.
		/// </summary>
		IDictionary<string, string> GD
		{
			get;
		}

		event EventHandler JD;

		event EventHandler KD;

		/// <summary>
		/// Starts an operation and returns an IDeviceTask handle. Completion is reported through BB with CB
		/// as state.
		/// </summary>
		IDeviceTask GB(IDataSource I, JYH Z, KYH AB, Device.SyncCompletedHandler BB, object CB);
	}
}
