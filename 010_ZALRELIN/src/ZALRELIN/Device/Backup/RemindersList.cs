/*
 * Keeps the Reminder items of one manager and stores them together as one plist file through the
 * device's FileManager. OnLoad replaces the items with the file's records and tracks the highest
 * Id in maxId. Add hands out the next Id above it. Find looks reminders up by that Id.
 */
namespace ZALRELIN.Device.Backup
{
	using System;
	using Backup.Serialization;
	
	internal class RemindersList : ReadWriteSyncItemList<Reminder, IReminder>, IReminderList
	{
		const string	RemindersListName	= "Reminders.list";
		
		ReminderManager	owner;
		/// <summary>
		/// Highest Id seen so far. It is private here, and OnLoad only raises it and never resets
		/// it. For example, with file Ids 3 and 7 it becomes 7, and the next Add gets 8. Before any
		/// load it is 0, so the first Add gets 1.
		/// </summary>
		int				maxId;
		
		public RemindersList(ReminderManager owner)
		{
			this.owner = owner;
		}
		
		/// <summary>
		/// AcceptChanges runs only when the write succeeds, so a failed save leaves the items'
		/// changes unaccepted.
		/// </summary>
		protected override bool OnSave(AsyncTask task, object userState)
		{
			RemindersContent content = new RemindersContent();
			content.Reminders = GetRecords<ReminderRecord>();
			
			bool ret = owner.device.FileManager.SavePList(RemindersListName, content);
			
			if (ret) {
				AcceptChanges();
			}
			
			return ret;
		}
		
		protected override bool OnLoad(AsyncTask task, object userState)
		{
			// Clearing first makes a reload replace the list instead of appending duplicates.
			ListClear();
			
			RemindersContent content = owner.device.FileManager.LoadPList<RemindersContent>(RemindersListName);
			
			// A null result from LoadPList leaves the list empty, and the load still reports
			// success.
			if (content != null) {
				foreach (ReminderRecord record in content.Reminders) {
					Reminder reminder = new Reminder(owner, record);
					
					ListAdd(reminder);
					
					// Accepted right after adding, so loaded items start with no pending changes.
					reminder.AcceptChanges();
					
					if (reminder.Id > maxId) {
						maxId = reminder.Id;
					}
				}
			}
			
			return true;
		}
		
		#region IReminderList
		
		public IReminder Add(string title, DateTime dueTime)
		{
			Reminder reminder = new Reminder(owner, title, dueTime);
			
			// Incremented before Add, so the new Id is already set when the item joins the list.
			reminder.Id = ++maxId;
			
			Add(reminder);
			
			return reminder;
		}
		
		#endregion
		
		#region IIntIdKeyDataItemList<IReminder>
		
		/// <summary>
		/// Linear scan that returns the first item with a matching Id, or null when none matches.
		/// </summary>
		public IReminder Find(int id)
		{
			IReminder reminder = null;
			
			foreach (IReminder entity in this) {
				if (entity.Id == id) {
					reminder = entity;
					break;
				}
			}
			
			return reminder;
		}
		
		void IReminderList.RemoveAt(int index)
		{
			RemoveAt(index);
		}
		
		void IReminderList.Clear()
		{
			Clear();
		}
		
		IReminder IReminderList.this[int index] {
			get { return this[index]; }
		}
		#endregion
	}
}
