/*
 * Editable device item with a settable string, three kind enums (BWH, CWH, DWH), three ints and a
 * flag.
 */
namespace A
{
	public interface AWH : IEditableTitle, IDeviceItem, IIntIdentifiable, ISyncItem, IThumbnailSource, IRecordTitle
	{
		string US
		{
			get;
			set;
		}

		int TS
		{
			get;
			set;
		}

		BWH UI
		{
			get;
			set;
		}

		CWH WS
		{
			get;
			set;
		}

		DWH VI
		{
			get;
			set;
		}

		int VS
		{
			get;
			set;
		}

		int XS
		{
			get;
			set;
		}

		bool UP
		{
			get;
			set;
		}
	}
}
