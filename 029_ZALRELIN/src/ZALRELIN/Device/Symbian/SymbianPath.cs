/*
 * Splits a backslash-separated device path into folder, file name, folder name and parent path,
 * and treats a path that ends in a backslash as a folder.
 */
using System;

namespace ZALRELIN.Device.Symbian
{
    /// <summary>
    /// 根据传进来的路径获取 文件夹路径，名称等
    /// </summary>
    class SymbianPath
    {
        public string Folder;          //返回类似"C:\abcd\"  包括最后的"\"
        public string FolderWithoutBackslash;     // 返回类似"C:\abcd" 不包括最后的"\"
        public string File;           // 传入文件名称
        public string Foldername;     // 返回文件夹名称
        public string FolderPath;     // 返回除文件夹名称外的其他路径

        /// <summary>
        /// "C:\abcd\x.txt" gives File "x.txt", Folder "C:\abcd\", Foldername "abcd" and FolderPath
        /// "C:\". A path with no backslash throws ArgumentOutOfRangeException.
        /// </summary>
        public SymbianPath(string FilePath)
        {
            File = FilePath.Substring(FilePath.LastIndexOf("\\") + 1);
            Folder = FilePath.Substring(0, FilePath.LastIndexOf("\\") + 1);
            FolderWithoutBackslash = FilePath.Substring(0, FilePath.LastIndexOf("\\"));
            Foldername = FolderWithoutBackslash.Substring(FolderWithoutBackslash.LastIndexOf("\\") + 1);
            FolderPath = FolderWithoutBackslash.Substring(0, FolderWithoutBackslash.LastIndexOf("\\") + 1);
        }

        public string FullPath
        {
            get
            {
                return Folder + File;
            }
        }

        public bool IsFolder
        {
            get
            {
                return (File.Length == 0);
            }
        }

    }
}
