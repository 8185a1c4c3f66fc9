/*
 * Declares the stored shape of a call log: a content wrapper holding an array of call records,
 * each one a flat set of public fields.
 */
using System;
using System.Xml.Serialization;

using ZALRELIN.Common;


namespace ZALRELIN.Device.BlackBerryBackupDevice.Serialization {
	using System.Xml.Serialization;
	
	
	#region CalllogContent

	internal class CalllogContent {
        public CalllogRecord[] Calllog;
	}

	internal class CalllogRecord : DataRecord {
		public int Id;
		
        public string Number;
        
        /// <summary>
        /// Kept in UTC; CallItem converts it to local time when read.
        /// </summary>
        public System.DateTime Time;
        
        public double Duration;
        
        public CallType CallType;
        
        public int ContactId;
        
        public string ContactName;
    }
	

	#endregion
}
