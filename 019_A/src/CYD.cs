using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A
{
	/// <summary>
	/// P/Invoke bindings to the bundled libmtp library, loaded relative to the executable inside
	/// the app bundle.
	/// </summary>
	public static class CYD
	{
		/// <summary>
		/// Path kept here as a constant; each attribute repeats the same literal.
		/// </summary>
		private const string bf = "@executable_path/../MonoBundle/libmtp-1.1.9.dylib";

		/// <summary>
		/// Initialise the library before calling any other binding here.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Init")]
		public static extern void I();

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Set_Debug")]
		public static extern void I(Int32 level);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Dump_Errorstack")]
		public static extern void I(ref KYD device);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Clear_Errorstack")]
		public static extern void Z(ref KYD device);

		/// <summary>
		/// On success devices points to a native array of count raw entries.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Detect_Raw_Devices")]
		public static extern EYD I(ref IntPtr devices, ref Int32 count);

		/// <summary>
		/// Returns a device pointer, or zero when the open fails.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Open_Raw_Device")]
		public static extern IntPtr I(ref HYD rawDevice);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Open_Raw_Device_Uncached")]
		public static extern IntPtr Z(ref HYD rawDevice);

		/// <summary>
		/// Releases the native device; the KYD must not be used afterwards.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Release_Device")]
		public static extern void AB(ref KYD device);

		/// <summary>
		/// Returned string pointer is native memory that the caller marshals.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Manufacturername")]
		public static extern IntPtr ja(ref KYD device);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Modelname")]
		public static extern IntPtr jb(ref KYD device);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Serialnumber")]
		public static extern IntPtr jc(ref KYD device);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Deviceversion")]
		public static extern IntPtr BB(ref KYD device);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Friendlyname")]
		public static extern IntPtr CB(ref KYD device);

		/// <summary>
		/// The sort argument picks the order of the storage list.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Storage")]
		public static extern Int32 I(ref KYD device, Int32 sort);

		/// <summary>
		/// Returns the head of a linked list of native file records.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Files_And_Folders")]
		public static extern IntPtr DB(ref KYD device, UInt32 storageId, UInt32 parentId);

		/// <summary>
		/// The callback delegate must stay reachable for the whole call.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Filelisting_With_Callback")]
		public static extern IntPtr I(ref KYD device, ZXD callback, IntPtr data);

		/// <summary>
		/// Frees a record from LIBMTP_new_file_t or from a listing.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_destroy_file_t")]
		public static extern void I(ref MYD file);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_new_file_t")]
		public static extern IntPtr iz();

		/// <summary>
		/// Path is marshalled as a native string; nonzero return means failure.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_File_To_File")]
		public static extern Int32 I(ref KYD device, UInt32 fileId, String path, ZXD callback, IntPtr data);

		/// <summary>
		/// Handler delegates must not be collected while the transfer runs.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_File_To_Handler")]
		public static extern Int32 I(ref KYD device, UInt32 fileId, BYD handler, IntPtr handlerData, ZXD callback, IntPtr data);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_File_To_File_Descriptor")]
		public static extern Int32 I(ref KYD device, UInt32 fileId, Int32 fileDescriptor, ZXD callback, IntPtr data);

		/// <summary>
		/// On success the library fills the new item id into the passed record.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Send_File_From_File")]
		public static extern Int32 I(ref KYD device, String path, ref MYD file, ZXD callback, IntPtr data);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Send_File_From_File_Descriptor")]
		public static extern Int32 I(ref KYD device, UInt32 fileDescriptor, ref MYD file, ZXD callback, IntPtr data);

		/// <summary>
		/// Handler and callback delegates must stay alive until the call returns.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Send_File_From_Handler")]
		public static extern Int32 I(ref KYD device, AYD handler, IntPtr handlerData, ref MYD file, ZXD callback, IntPtr data);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Folder_List")]
		public static extern IntPtr EB(ref KYD device);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Folder_List_For_Storage")]
		public static extern IntPtr I(ref KYD device, UInt32 storageId);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_new_folder_t")]
		public static extern IntPtr Z();

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_destroy_folder_t")]
		public static extern void I(ref NYD folder);

		/// <summary>
		/// Returns the new folder id, or zero when creation fails.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Create_Folder")]
		public static extern UInt32 I(ref KYD device, String name, UInt32 parentId, UInt32 storageId);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Playlist_List")]
		public static extern IntPtr FB(ref KYD device);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Playlist")]
		public static extern IntPtr Z(ref KYD device, UInt32 playlistId);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Get_Trackmetadata")]
		public static extern IntPtr AB(ref KYD device, UInt32 trackId);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_new_playlist_t")]
		public static extern IntPtr AB();

		/// <summary>
		/// The playlist record must be filled in before the call.
		/// </summary>
		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Create_New_Playlist")]
		public static extern Int32 I(ref KYD device, ref OYD playlist);

		[DllImport("@executable_path/../MonoBundle/libmtp-1.1.9.dylib", EntryPoint = "LIBMTP_Update_Playlist")]
		public static extern Int32 Z(ref KYD device, ref OYD playlist);
	}
}
