/*
 * Provides static helpers for extracted BlackBerry 10 backups: finding a file by its corrected
 * name, creating a working folder under MT_BB, hiding a folder and checking free space. FindFile
 * and ConvertFileName work together to match names whose UTF-8 bytes were stored as Latin-1
 * characters. When such a file is found, it is copied under its corrected name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZALRELIN.Common;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.BlackBerry
{
    public class BlackBerry10Utils
    {
        public static string DecompressDirName = "MT_BB";
        public BlackBerry10Utils()
        {
        }
        
        /// <summary>
        /// Searches every file under dirPath recursively. If none matches, it searches the
        /// documents folder beside dirPath, which must exist or GetFiles throws, and a renamed copy
        /// then goes next to the found file. Returns an empty string when neither search finds the
        /// name.
        /// </summary>
        public static string FindFile(string dirPath, string fileName)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
            FileInfo[] fileList = dirInfo.GetFiles("*", SearchOption.AllDirectories);
            string ret = FindFile(fileList, dirPath, fileName);
            if (string.IsNullOrEmpty(ret))
            {
                string rootPath = Path.Combine(Path.GetDirectoryName(dirPath), "documents");
                List<FileInfo> docList = new List<FileInfo>();
                DirectoryInfo rootDirInfo = new DirectoryInfo(rootPath);
                docList.AddRange(rootDirInfo.GetFiles("*", SearchOption.AllDirectories));
                ret = FindFile(docList.ToArray(), string.Empty, fileName);
            }
            return ret;
        }

        private static string FindFile(FileInfo[] files, string dirPath, string fileName)
        {
            // The first file whose converted name equals fileName wins. If conversion changed the
            // name, the file is copied to dirPath under the converted name, overwriting any
            // existing file, and the copy's path is returned; otherwise the original path is
            // returned.
            foreach (FileInfo fInfo in files)
            {
                string tmp = ConvertFileName(fInfo.Name);
                if (tmp == fileName)
                {
                    if (tmp != fInfo.Name)
                    {
                        if (string.IsNullOrEmpty(dirPath))
                        {
                            dirPath = Path.GetDirectoryName(fInfo.FullName);
                        }
                        string destName = Path.Combine(dirPath, tmp);
                        File.Copy(fInfo.FullName, destName, true);
                        return destName;
                    }
                    else
                    {
                        return fInfo.FullName;
                    }
                }
            }
            return string.Empty;
        }


        public static string ConvertFileName(string srcName)
        {
            // Encodes with code page 28591 (ISO-8859-1), which maps each char up to U+00FF to one
            // byte, then decodes those bytes as UTF-8. Plain ASCII names come back unchanged.
            byte[] data = Encoding.GetEncoding(28591).GetBytes(srcName);
            return Encoding.UTF8.GetString(data);
        }

        public static string GetUnzipDirPath(string bbbFilePath, bool hideDir)
        {
            string parentDir = GetMaxFreeSpaceDisc();
            string rootDir = Path.Combine(parentDir, DecompressDirName);
            if (hideDir)
            {
                HideDirectory(rootDir);
            }
            // The folder name is day of month, 12-hour hour, minutes and seconds. At 3:07:09 PM on
            // the 5th, the result on Windows looks like C:\MT_BB\05030709\a.
            rootDir = Path.Combine(rootDir, DateTime.Now.ToString("ddhhmmss") + "\\a");

            if (!OSUtils.IsWindows)
            {
                rootDir = rootDir.Replace("\\", "/");
            }
            else
            {
                rootDir = rootDir.Replace("/", "\\");
            }

            if (!Directory.Exists(rootDir))
            {
                Directory.CreateDirectory(rootDir);
            }
            return rootDir;
        }

        public static void HideDirectory(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return;
            }
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dir);

                if ((dirInfo.Attributes & FileAttributes.Hidden) == 0)
                {
                    dirInfo.Attributes |= FileAttributes.Hidden;
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// 获取系统磁盘根目录
        /// </summary>
        /// <returns></returns>
        public static string GetMaxFreeSpaceDisc()
        {
            string root = string.Empty;
            if (!OSUtils.IsWindows)
            {
                root = BaseConfig.MyAppDataPath;
            }
            else
            {
                // On Windows this returns the root of the system directory, such as C:\, and no
                // free space is compared.
                root = new DirectoryInfo(Environment.SystemDirectory).Root.Name;
            }
            return root;
        }

        private static string GetSysDriveWrittenPath()
        {
            string appdata = string.Empty;
            // Reads the AppData value under the Shell Folders key, with the ApplicationData folder
            // as the default; any exception leaves the empty string.
            try
            {
                string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                appdata = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                                               "AppData", defaultPath);
            }
            catch { }
            return appdata;
        }

        public static bool HasEnoughSpace(string filePath, long needSpace)
        {
            string rootDir = Path.GetPathRoot(filePath);
            DriveInfo di = new DriveInfo(rootDir);
            // Keeps a 50 MB reserve (52,428,800 bytes) and needs strictly more than needSpace
            // beyond it. With 100 MB free and 40 MB needed, 50 MB > 40 MB, so the result is true.
            if ((di.AvailableFreeSpace - 50 * 1024 * 1024) > needSpace)
            {
                return true;
            }
            return false;
        }
    }
}
