/*
 * Mirrors one storage record of libmtp's doubly linked list; next, prev, description and volume
 * identifier are all native pointers.
 */
using System;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_devicestorage_struct {
		public UInt32 id;
		public UInt16 StorageType;
		public UInt16 FilesystemType;
		public UInt16 AccessCapability;
		public UInt64 MaxCapacity;
		public UInt64 FreeSpaceInBytes;
		public UInt64 FreeSpaceInObjects;
		public IntPtr StorageDescription;
		public IntPtr VolumeIdentifier;
		public IntPtr next;
		public IntPtr prev;
	}
}
