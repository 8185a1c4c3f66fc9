/*
 * Carries three strings, UID, DataCount and Description, each a plain get and set over its own
 * field; all start null, and DataCount is kept as text, never parsed.
 */
namespace BlackBerryBackupDevice
{
	class DataDetail
	{
		public DataDetail()
		{
		}

		public string UID
		{
			get
			{
				return this.uid;
			}
			set
			{
				this.uid = value;
			}
		}

		public string DataCount
		{
			get
			{
				return this.dataCount;
			}
			set
			{
				this.dataCount = value;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		string uid;
		string dataCount;
		string description;
	}
}
