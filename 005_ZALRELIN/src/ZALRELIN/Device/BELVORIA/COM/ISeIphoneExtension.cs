/*
 * Declares the COM contracts for device backup, restore and backup-password changes, plus a helper
 * that extracts and dumps SQLite databases. Every method is PreserveSig, so the caller gets the
 * raw Int32 status instead of an exception and must check it. The backup and password calls take
 * the device id as ANSI LPStr, while IsOpenFindMyiPhone takes it as a BSTR.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.BELVORIA.COM
{
    /// <summary>
    /// 备份与还原的进度回调函数
    /// </summary>
    public delegate int BackupAndResotreProgressCall(int nProgress);

    /// <summary>
    /// Times and the file type come back as BSTR strings rather than numbers, so callers must parse
    /// them before doing any arithmetic or comparison.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DevFileOrDirInfo
    {
        public UInt32 iBlocks;
        public UInt32 nlink;
        public Int64 iSize;
        [MarshalAs(UnmanagedType.BStr)]
        public string szMTime;
        [MarshalAs(UnmanagedType.BStr)]
        public string szBirthTime;
        [MarshalAs(UnmanagedType.BStr)]
        public string szIfmt;
    };

    public enum HashVersion
    {
        Hash58 = 0,
        Hash72 = 1,
        HashAB = 2,
        NoHash = 3
    }


    [ComImport,
       InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
     Guid("0DDCE7C5-2268-48c3-B93A-331A83072AAB")]
    public interface ITunesBackup
    {
        /// <summary>
        /// The progress delegate crosses as a raw function pointer. The caller must keep that
        /// delegate instance referenced while native code can still invoke it; otherwise the
        /// garbage collector may reclaim it.
        /// </summary>
        [PreserveSig]
        Int32 Backup([MarshalAs(UnmanagedType.LPStr)]String uuid,
        [MarshalAs(UnmanagedType.BStr)]String Savepath,
        [MarshalAs(UnmanagedType.FunctionPtr)]BackupAndResotreProgressCall callProgress);

        [PreserveSig]
        Int32 Restore([MarshalAs(UnmanagedType.LPStr)]String uuid,
        [MarshalAs(UnmanagedType.BStr)]String Savepath,
        [MarshalAs(UnmanagedType.BStr)]String Password,
        [MarshalAs(UnmanagedType.FunctionPtr)]BackupAndResotreProgressCall callProgress);

        [PreserveSig]
        Int32 ChangePassword([MarshalAs(UnmanagedType.LPStr)]String uuid,
        [MarshalAs(UnmanagedType.BStr)]String Oldpass,
        [MarshalAs(UnmanagedType.BStr)]String Newpass);

        [PreserveSig]
        Int32 ClearPassword([MarshalAs(UnmanagedType.LPStr)]String uuid,
         [MarshalAs(UnmanagedType.BStr)]String Oldpass);

        [PreserveSig]
        Int32 AddPassword([MarshalAs(UnmanagedType.LPStr)]String uuid,
        [MarshalAs(UnmanagedType.BStr)]String Newpass);

        [PreserveSig]
        Int32 ReleaseResetResource([MarshalAs(UnmanagedType.BStr)]String pSavepath);

        [PreserveSig]
        Int32 IsOpenFindMyiPhone([MarshalAs(UnmanagedType.BStr)]String uuid,
        [MarshalAs(UnmanagedType.BStr)]String pSaveDir,
        [MarshalAs(UnmanagedType.BStr)]String pPassword);
    };

    /// <summary>
    /// The argument order differs between methods: DumpSqlitedb takes the source database and then
    /// the output path. ImportSqlScript takes the script first and the target database second.
    /// </summary>
    [ComImport,
 InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
 Guid("739B3E1B-B482-40b2-BE6A-FC9452076EEE")]
    public interface ICopySqlitedb
    {
        [PreserveSig]
        Int32 ReleaseSqliteExe([MarshalAs(UnmanagedType.BStr)] String pSavepath);//释放出sqlite.exe和其他工具到maclocat目录

        [PreserveSig]
        Int32 DumpSqlitedb([MarshalAs(UnmanagedType.BStr)] String Dbpath, [MarshalAs(UnmanagedType.BStr)] String Dumppath); //导出源数据

        [PreserveSig]
        Int32 ImportSqlScript([MarshalAs(UnmanagedType.BStr)] String Scriptpath, [MarshalAs(UnmanagedType.BStr)] String Dbpath);
    };


}
