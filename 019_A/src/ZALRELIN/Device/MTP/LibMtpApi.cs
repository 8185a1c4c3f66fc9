/*
 * Exposes libmtp's C API to managed code through P/Invoke. libmtp expects LIBMTP_Init first, then
 * LIBMTP_Detect_Raw_Devices for an array of raw device records, an open call on one of them, then
 * queries, transfers and folder or playlist calls on the resulting device, and
 * LIBMTP_Release_Device last. Lists come back as IntPtr heads of native linked lists of this
 * namespace's structs, followed through their next pointers. String parameters use default Ansi
 * marshalling, which Mono maps to UTF-8 on macOS.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP
{
	public static class LibMtpApi
	{
		private const string bf = "@executable_path/../MonoBundle/libmtp-1.1.9.dylib";

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Init")]
		public static extern void LIBMTP_Init();

		/// <summary>
		/// level is a libmtp bit mask; zero turns debug output off.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Set_Debug")]
		public static extern void LIBMTP_Set_Debug(Int32 level);

		/// <summary>
		/// Prints the device's accumulated errors to stderr; clear afterwards so they are not
		/// reported again.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Dump_Errorstack")]
		public static extern void LIBMTP_Dump_Errorstack(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Frees the device's accumulated error entries.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Clear_Errorstack")]
		public static extern void LIBMTP_Clear_Errorstack(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// On success devices receives a libmtp-allocated array of count raw device records laid
		/// back to back; with count 2, entry 1 sits at devices plus Marshal.SizeOf of
		/// LIBMTP_raw_device_struct. LIBMTP_ERROR_NO_DEVICE_ATTACHED means none were found.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Detect_Raw_Devices")]
		public static extern LIBMTP_error_number_t LIBMTP_Detect_Raw_Devices(ref IntPtr devices, ref Int32 count);

		/// <summary>
		/// Returns a pointer to a native device record, or zero when opening fails; this variant
		/// caches the device's object listing while opening.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Open_Raw_Device")]
		public static extern IntPtr LIBMTP_Open_Raw_Device(ref LIBMTP_raw_device_struct rawDevice);

		/// <summary>
		/// Opens without building that cache, so later listings query the device directly.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Open_Raw_Device_Uncached")]
		public static extern IntPtr LIBMTP_Open_Raw_Device_Uncached(ref LIBMTP_raw_device_struct rawDevice);

		/// <summary>
		/// Releases the native device; the device record must not be used afterwards.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Release_Device")]
		public static extern void LIBMTP_Release_Device(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Returns a libmtp-allocated UTF-8 string the caller must free, or zero on failure.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Manufacturername")]
		public static extern IntPtr LIBMTP_Get_Manufacturername(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Same ownership as the manufacturer name: a caller-freed UTF-8 string, zero on failure.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Modelname")]
		public static extern IntPtr LIBMTP_Get_Modelname(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Same ownership rules: caller-freed UTF-8 string, zero on failure.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Serialnumber")]
		public static extern IntPtr LIBMTP_Get_Serialnumber(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Same ownership rules: caller-freed UTF-8 string, zero on failure.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Deviceversion")]
		public static extern IntPtr LIBMTP_Get_Deviceversion(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Zero also when no friendly name is set, so check before decoding.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Friendlyname")]
		public static extern IntPtr LIBMTP_Get_Friendlyname(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Fills pStorage of the device record and returns zero on success; sort zero leaves
		/// storages unsorted.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Storage")]
		public static extern Int32 LIBMTP_Get_Storage(ref LIBMTP_mtpdevice_struct device, Int32 sort);

		/// <summary>
		/// Lists the direct children of parentId in storageId as LIBMTP_file_struct nodes joined
		/// through pNext, zero when empty; libmtp uses 0xFFFFFFFF as the parent for the storage
		/// root.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Files_And_Folders")]
		public static extern IntPtr LIBMTP_Get_Files_And_Folders(ref LIBMTP_mtpdevice_struct device, UInt32 storageId, UInt32 parentId);

		/// <summary>
		/// Returns every file on the device as the same pNext-linked list; callback may be null.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Filelisting_With_Callback")]
		public static extern IntPtr LIBMTP_Get_Filelisting_With_Callback(ref LIBMTP_mtpdevice_struct device, LIBMTP_progressfunc_t callback, IntPtr data);

		/// <summary>
		/// Frees a libmtp-allocated file record and its filename; its fields must not be read
		/// afterwards.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_destroy_file_t")]
		public static extern void LIBMTP_destroy_file_t(ref LIBMTP_file_struct file);

		/// <summary>
		/// Allocates an empty native file record with unknown file type, for describing an upload.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_new_file_t")]
		public static extern IntPtr LIBMTP_new_file_t();

		/// <summary>
		/// Copies object fileId to the local path, returning zero on success and nonzero on
		/// failure.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_File_To_File")]
		public static extern Int32 LIBMTP_Get_File_To_File(ref LIBMTP_mtpdevice_struct device, UInt32 fileId, String path, LIBMTP_progressfunc_t callback, IntPtr data);

		/// <summary>
		/// Streams the file through handler instead of a path; handlerData comes back to each
		/// handler call as priv.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_File_To_Handler")]
		public static extern Int32 LIBMTP_Get_File_To_Handler(ref LIBMTP_mtpdevice_struct device, UInt32 fileId, LIBMTP_DataPutFunc handler, IntPtr handlerData, LIBMTP_progressfunc_t callback, IntPtr data);

		/// <summary>
		/// Writes into an already open file descriptor, which the caller opens and closes.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_File_To_File_Descriptor")]
		public static extern Int32 LIBMTP_Get_File_To_File_Descriptor(ref LIBMTP_mtpdevice_struct device, UInt32 fileId, Int32 fileDescriptor, LIBMTP_progressfunc_t callback, IntPtr data);

		/// <summary>
		/// The caller sets parent_id, storage_id, filesize, filetype and filename first; on success
		/// libmtp writes the new object's id into item_id.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Send_File_From_File")]
		public static extern Int32 LIBMTP_Send_File_From_File(ref LIBMTP_mtpdevice_struct device, String path, ref LIBMTP_file_struct file, LIBMTP_progressfunc_t callback, IntPtr data);

		/// <summary>
		/// Same as the path form, reading from an open file descriptor.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Send_File_From_File_Descriptor")]
		public static extern Int32 LIBMTP_Send_File_From_File_Descriptor(ref LIBMTP_mtpdevice_struct device, UInt32 fileDescriptor, ref LIBMTP_file_struct file, LIBMTP_progressfunc_t callback, IntPtr data);

		/// <summary>
		/// Pulls upload bytes through handler, which fills data with up to wantlen bytes per call;
		/// filesize tells libmtp the total.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Send_File_From_Handler")]
		public static extern Int32 LIBMTP_Send_File_From_Handler(ref LIBMTP_mtpdevice_struct device, LIBMTP_DataGetFunc handler, IntPtr handlerData, ref LIBMTP_file_struct file, LIBMTP_progressfunc_t callback, IntPtr data);

		/// <summary>
		/// Returns the root of a native folder tree across all storages, linked by pSibling and
		/// pChild, or zero.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Folder_List")]
		public static extern IntPtr LIBMTP_Get_Folder_List(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Same folder tree limited to one storage.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Folder_List_For_Storage")]
		public static extern IntPtr LIBMTP_Get_Folder_List_For_Storage(ref LIBMTP_mtpdevice_struct device, UInt32 storageId);

		/// <summary>
		/// Allocates an empty native folder record.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_new_folder_t")]
		public static extern IntPtr LIBMTP_new_folder_t();

		/// <summary>
		/// Frees the folder together with the child and sibling records linked from it.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_destroy_folder_t")]
		public static extern void LIBMTP_destroy_folder_t(ref LIBMTP_folder_struct folder);

		/// <summary>
		/// Creates name under parentId in storageId and returns the new folder id, zero on failure.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Create_Folder")]
		public static extern UInt32 LIBMTP_Create_Folder(ref LIBMTP_mtpdevice_struct device, String name, UInt32 parentId, UInt32 storageId);

		/// <summary>
		/// Returns a pNext-linked list of playlists, or zero when there are none.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Playlist_List")]
		public static extern IntPtr LIBMTP_Get_Playlist_List(ref LIBMTP_mtpdevice_struct device);

		/// <summary>
		/// Returns one playlist by id, zero when it cannot be read.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Playlist")]
		public static extern IntPtr LIBMTP_Get_Playlist(ref LIBMTP_mtpdevice_struct device, UInt32 playlistId);

		/// <summary>
		/// Returns a native track record for trackId, read into LIBMTP_track_struct, or zero.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Trackmetadata")]
		public static extern IntPtr LIBMTP_Get_Trackmetadata(ref LIBMTP_mtpdevice_struct device, UInt32 trackId);

		/// <summary>
		/// Allocates an empty native playlist record.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_new_playlist_t")]
		public static extern IntPtr LIBMTP_new_playlist_t();

		/// <summary>
		/// Creates the playlist from name, parent_id, storage_id and the no_tracks ids at pTracks;
		/// returns zero on success and writes the new id into playlist_id.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Create_New_Playlist")]
		public static extern Int32 LIBMTP_Create_New_Playlist(ref LIBMTP_mtpdevice_struct device, ref LIBMTP_playlist_struct playlist);

		/// <summary>
		/// Rewrites the name and track list of the playlist keyed by playlist_id; zero on success.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Update_Playlist")]
		public static extern Int32 LIBMTP_Update_Playlist(ref LIBMTP_mtpdevice_struct device, ref LIBMTP_playlist_struct playlist);
	}
}
