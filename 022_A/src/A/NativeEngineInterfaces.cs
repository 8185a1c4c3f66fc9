/*
 * Three COM interfaces through which managed code drives a native engine. INativeItemDatabase is
 * an index-addressed store of items and lists. INativeLibrary is an id-addressed library of items,
 * playlists, fields and serialized data. INativeBuffer is a named byte buffer. Each is ComImport
 * with IUnknown-based dispatch, so the runtime calls methods by vtable slot in declaration order
 * and obtains each interface by QueryInterface with its Guid. Every method is PreserveSig: the raw
 * HRESULT comes back as an int, nothing is thrown on failure, and a negative result means the out
 * values must not be trusted.
 */
using System;
namespace A
{
    /// <summary>
    /// Methods are bound by position, not by name. Reordering, inserting or removing a declaration
    /// makes every later call land on a different native method.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [global::System.Runtime.InteropServices.Guid("43710BF4-1932-4D5B-A3EB-786E7B9CC3C8")]
    internal interface INativeItemDatabase
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetVersion(out int version);

        /// <summary>
        /// An LPArray byte[] reaches native code as a pointer to its first element, so native code
        /// knows the size only from length, and length must not exceed data.Length.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Load([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int length);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Append([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int length);

        /// <summary>
        /// Native code writes into this caller-owned array and relies on length for its capacity.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Save([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] buffer, int length);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetSize(out int size);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemCount(out int count);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetListCount(out int count);

        /// <summary>
        /// Addresses items by position. The id and type come back through out parameters, so the
        /// return value must be checked before they are used.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemAt(int index, out long id, out int type);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int AddItem(long id, int type, int flags);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RemoveItemAt(int index);

        /// <summary>
        /// Returns seven integers and one text value for an item at index and a field selector. The
        /// out BSTR is copied into a managed string and then freed by the marshaler.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemFields(int index, int field, out int value1, out int value2, out int value3, out int value4, out int value5, out int value6, out int value7, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string text);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetItemFields(int index, int field, int value1, int value2, int value3, int value4, int value5, int value6, int value7, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string text);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RemoveList(int index);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetFieldCount(out int count);

        /// <summary>
        /// List ids come back as int, while item ids elsewhere in this interface are long.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetListInfo(int index, out int id, out int count);

        /// <summary>
        /// Same shape as GetItemFields, but keyed by item id instead of index.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemFieldsById(long id, int field, out int value1, out int value2, out int value3, out int value4, out int value5, out int value6, out int value7, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string text);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetListEntry(int listIndex, int entryIndex, out int value);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int AddListEntry(int listIndex, int value);

        /// <summary>
        /// Turns an item id into the index that the index-based methods expect.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int FindItem(long id, out int index);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RemoveListEntry(int listIndex, int entryIndex);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetEntryValue(int listIndex, int entryIndex, out int value);
    }

    /// <summary>
    /// Items and playlists are addressed by long id. Enum parameters (DatabaseFormat, AccessMode,
    /// FieldKind, DeviceGeneration) are marshaled as 32-bit ints, so their numeric values must
    /// match what the native code expects.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [global::System.Runtime.InteropServices.Guid("279297D7-16A7-4C1E-AE13-139073D93F5D")]
    internal interface INativeLibrary
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetVersion(out int version);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Open([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int length);

        /// <summary>
        /// format arrives natively as 1 or 1000, and flags is passed through unchanged.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OpenWithFormat([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] data, int length, DatabaseFormat format, int flags);

        /// <summary>
        /// The HRESULT return and the out result are separate values. mode uses AccessMode, where
        /// Create is 3.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OpenFile([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, AccessMode mode, out int result);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int WriteBlock(int index, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int length);

        /// <summary>
        /// kind is a plain int here, while SetFieldLong takes a typed FieldKind in the same role.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetLongField(long id, int field, int kind, long value);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetStringField(long id, int field, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string value);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DeleteItem(long id);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DeletePlaylist(long id);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RenamePlaylist(long id, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string name);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int ClearPlaylist(long id);

        /// <summary>
        /// Seventeen positional ints after the kind. Every value is passed on each call, and adding
        /// or dropping a parameter changes the native call frame.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetFieldValues(long id, FieldKind kind, int value1, int value2, int value3, int value4, int value5, int value6, int value7, int value8, int value9, int value10, int value11, int value12, int value13, int value14, int value15, int value16, int value17);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetFieldText(long id, FieldKind kind, int index, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string text);

        /// <summary>
        /// Same arguments as SetFieldText, split into a separate native entry point.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int AddFieldText(long id, FieldKind kind, int index, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string text);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RemoveFields(long id, FieldKind kind);

        /// <summary>
        /// The engine assigns the new item's id and returns it through the out parameter.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int CreateItem(out long id);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemCount(out int count);

        /// <summary>
        /// Together with GetItemCount, this enumerates ids by walking indexes 0 to count - 1.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemIdAt(int index, out long id);

        /// <summary>
        /// path is ref, so the caller's string goes in as a BSTR and any replacement comes back as
        /// one. The parameter order differs from SetItemInfo: here size precedes trackNumber and
        /// flags is added, so values cannot be copied across positionally.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetItemInfo(long id, out int type, out int duration, out int bitRate, out int sampleRate, out long size, out int trackNumber, out int discNumber, out int year, out int rating, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] ref string path, out int playCount, out int flags);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetItemPath(long id, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetPlaylistItemCount(long id, out int count);

        /// <summary>
        /// Walk index 0 to count - 1, with count taken from GetPlaylistItemCount for the same id.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetPlaylistItemAt(long id, int index, out long itemId);

        /// <summary>
        /// trackNumber comes before size, and path is last after playCount. This order differs from
        /// GetItemInfo.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetItemInfo(long id, int type, int duration, int bitRate, int sampleRate, int trackNumber, long size, int discNumber, int year, int rating, int playCount, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int AddPlaylist(long id);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int AddToPlaylist(long playlistId, long itemId);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RemoveFromPlaylist(long playlistId, long itemId);

        /// <summary>
        /// Native code fills buffer up to length and reports the number of bytes produced through
        /// written. path travels as a BSTR next to the data.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SaveToBuffer([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] buffer, int length, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, out int written, int flags);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Merge([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int length);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetOption(int value);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Close();

        /// <summary>
        /// Returns an entry by position together with its name, which is copied from a BSTR that
        /// the marshaler frees.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetEntry(int index, out TKG entry, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string name);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetParentId(long id, out long parentId);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetBinaryField(long id, int field, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetStringField(long id, int field, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] out string value);

        /// <summary>
        /// Both arguments cross as ints. For example, Extended with Generation5 sends 1000 and 5.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Configure(DatabaseFormat format, DeviceGeneration generation);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetEntryById(long id, out TKG entry);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetFieldLong(long id, FieldKind kind, int index, long value);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Commit();

        /// <summary>
        /// Like Configure, but takes a path in place of a DatabaseFormat.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int ConfigureFromPath([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, DeviceGeneration generation);
    }

    /// <summary>
    /// Unlike the other two interfaces, lengths here are long, and strings cross as LPStr.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [global::System.Runtime.InteropServices.Guid("8DA284E6-E1F7-4a32-A328-C48C045DF474")]
    internal interface INativeBuffer
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Write([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, long length);

        /// <summary>
        /// LPStr converts the string to a null-terminated string in the system ANSI code page.
        /// Characters outside that code page are substituted, so such names do not survive
        /// unchanged.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetName([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPStr)] string name);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetPath([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPStr)] string path);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetLength(out long length);

        /// <summary>
        /// Native code fills the caller's array and knows its capacity only from length. GetLength
        /// reports the buffer's size.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Read([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] buffer, long length);
    }
}
