/*
 * Plain data record for one message thread: its counts, last snippet and time, participant
 * numbers, service and last send state, with no logic of its own.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice.Serialization
{
    public class SmsDBThread : DataRecord
    {
        public int id;
        public int messageCount;
        public string ChatRoomName;
        public int unReadCount;
        public bool allRead;
        public string snippet;   //简写
        public DateTime time;
        public string[] numbers;
        public string displayName;
        public SmsDBServiceType service;
        public SmsDBSendState lastState;
        public int[] otherIdArr;
    }
}
