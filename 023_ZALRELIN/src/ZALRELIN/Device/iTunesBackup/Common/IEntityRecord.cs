/*
 * Contract for records that carry both an integer Id and a string Key.
 */
using System;

namespace ZALRELIN.Device.iTunesBackup.Common
{
	interface IEntityRecord
	{
		int Id { get; set; }
		String Key { get; set; }
	}
}
