/*
 * Reads SMS data from a backup, covering counts, size, threads and items. A thread is selected by
 * its id, room name and service type together.
 */
using ZALRELIN.Device.iTunesBackupDevice.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
    public interface ISMSDBDao
    {
        /// <summary>
        /// 有关SMS数据库的信息
        /// </summary>
        string SmsDBPath { get; }

        int GetSMSCount();
        long GetSMSSize();

        SmsDBThread[] GetThreads();
        SmsDBThread GetThread(int id,string roomname,SmsDBServiceType service);

        SmsDBItem[] GetThreadItems(int threadId,string roomname,SmsDBServiceType service);
        SmsDBItem[] GetItems();
        SmsDBItem GetItem(int id);
    }
}
