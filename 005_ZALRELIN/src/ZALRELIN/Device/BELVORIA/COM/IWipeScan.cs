using System;
using System.Runtime.InteropServices;
namespace ZALRELIN.Device.BELVORIA.COM
{
    /// <summary>
    /// COM vtable order follows the method order below, so inserting or reordering methods breaks
    /// calls to the native object.
    /// </summary>
    [ComImport,
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
     Guid("29F6781E-99D8-46d6-9BD8-8161B6E2344B")]

    /// <summary>
    /// IWipeScan
    /// </summary>				
    public interface IWipeScan
    {
        /// <summary>
        /// 根据类型，返回相对应的DB文件.
        /// </summary>
        /// <param name="datatype">ScanType</param>
        /// <param name="SaveFolder">Save Path</param>
        /// <param name="callback">Event Handle</param>
        [PreserveSig]
        int StartScan(RecoverDataType datatype, [MarshalAs(UnmanagedType.BStr)]string SaveFolder, [MarshalAs(UnmanagedType.FunctionPtr)]ScanCountAndProgress callback);

        /// <summary>
        /// Stop scan
        /// </summary>        
        [PreserveSig]
        int StopScan();

        /// <summary>
        /// Wipe sqlite database according to sqlite path and datatype
        /// </summary>
        /// <param name="EraserDbPath">Sqlite db path</param>
        /// <param name="datatype">Sqlite type</param>        
        [PreserveSig]
        int WipeSqliteDB([MarshalAs(UnmanagedType.BStr)]string EraserDbPath, RecoverDataType datatype);
    }
}
