using System;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
	using Utilities;

	class ReminderEntryList : PUB<ReminderEntry, SCI>, RCI
	{
		#region Fields
        private const string RemindersFileName = "Reminders.list";
        
		/// <summary>
		/// The owning store, which gives access to the backup's RC.
		/// </summary>
		private ReminderStore _tasks;
		// counter for newly generated reminder identifiers
		private int _id;
		#endregion

		public ReminderEntryList(ReminderStore tasks)
		{
			_tasks = tasks;
		}
		protected override bool IR(ITK operation, object parameters)
		{
			// GetRecords gathers the current TFB record of each entry.
			SFB reminderSerial = new SFB();
			reminderSerial.Reminders = base.GetRecords<TFB>();
            
            bool result = _tasks.Backup.RC.NHB(KHB.I(1464), reminderSerial);
			
			// When the write fails, changes stay pending.
			if (result)
			{
				base.AcceptChanges();
			}
			return result;
		}

		protected override bool XQ(ITK operation, object parameters)
		{
			// Clearing first makes a reload replace the list. A null read leaves it empty and
			// still counts as success.
			base.ListClear();
			SFB reminderSerial = _tasks.Backup.RC.NHB<SFB>(KHB.I(1464));
			if (reminderSerial != null)
			{
				foreach (TFB info in reminderSerial.Reminders)
				{
					ReminderEntry item = new ReminderEntry(_tasks, info);
					base.ListAdd(item);
					// Loaded ids 2, 8 and 5 leave _id at 8.
					if (item.TB > _id)
					{
						_id = item.TB;
					}
					item.AU();
				}
			}
			return true;
		}
		public SCI I(string title, DateTime dueTime)
		{
			ReminderEntry item = new ReminderEntry(_tasks, title, dueTime);
			// Pre-increment: with _id at 8, the new reminder gets 9.
			item.TB = ++_id;
			this.Add(item);
			return item;
		}

		/// <summary>
		/// A linear scan that returns the first match, or null when no reminder has the id.
		/// </summary>
		public SCI OD(int id)
		{
			SCI result = null;
			foreach (SCI item in this)
			{
				if (item.TB == id)
				{
					result = item;
					break;
				}
			}
			return result;
		}

		void RCI.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		void RCI.Clear()
		{
			base.Clear();
		}

		SCI RCI.get_SN(int index)
		{
			return base[index];
		}
	}
}
