/*
 * Editable, timestamped note with three settable strings, a read-only flag EW and an
 * INoteAttachmentCollection.
 */
namespace A
{
	public interface INote : IEditableTitle, ITimestampedItem, IDeviceItem, IIntIdentifiable, ISyncItem, IRecordTitle
	{
		string DW
		{
			get;
			set;
		}

		string CW
		{
			get;
			set;
		}

		string BW
		{
			get;
			set;
		}

		bool EW
		{
			get;
		}

		INoteAttachmentCollection FBB
		{
			get;
		}
	}
}
