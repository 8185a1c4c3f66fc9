/*
 * Empties the device's media folders by deleting /iTunes_Control, /Podcasts and /Purchases in
 * turn, confirming each is gone and recreating it empty. Progress is reported at 50, 70 and 100.
 * The full wipe in IOSWipeManager uses DelAllMedia as its media step.
 */
using System;
using ZALRELIN.Common;
using ZALRELIN.Device.BELVORIA.COM;

namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// 擦除媒体资料库
    /// </summary>
    class WipeMedia
    {
        private SmartDevice iPhoneDev;
        /// <summary>
        /// 构造函数
        /// </summary>
        public WipeMedia(SmartDevice dev)
        {
            this.iPhoneDev = dev;
        }

        /// <summary>
        /// 擦除媒体资料库
        /// </summary>
        /// <returns></returns>
        internal bool DelAllMedia(IProgress progress)
        {
            // Returns true only when all three folders are deleted and recreated. A folder still
            // present after deletion returns false at once, leaving later folders untouched. Any
            // exception is logged and gives false.
            bool bRet = true;

            try
            {
                // When the device reports no available disk space, /ws_wipedata is removed first.
                if (this.iPhoneDev.GetAvailableDisk() <= 0)
                {
                    this.iPhoneDev.FileSystem.DeleteDirectory(@"/ws_wipedata");
                }

                //删除旧的条目
                string path = @"/iTunes_Control";

                //删除iTunes_Control文件夹
                this.iPhoneDev.FileSystem.DeleteDirectory(path);
                // Existence after deletion is the only failure check; the outcome of
                // CreateDirectory is not checked.
                if (this.iPhoneDev.FileSystem.DirectoryExists(path))
                {
                    bRet = false;
                    return false;
                }

                //重新创建
                this.iPhoneDev.FileSystem.CreateDirectory(path);
                progress.OnProgress(50);


                path = @"/Podcasts";

                //删除Podcasts文件夹
                this.iPhoneDev.FileSystem.DeleteDirectory(path);
                if (this.iPhoneDev.FileSystem.DirectoryExists(path))
                {
                    bRet = false;
                    return false;
                }

                //重新创建
                this.iPhoneDev.FileSystem.CreateDirectory(path);
                progress.OnProgress(70);

                path = @"/Purchases";

                //删除Purchases文件夹
                this.iPhoneDev.FileSystem.DeleteDirectory(path);
                if (this.iPhoneDev.FileSystem.DirectoryExists(path))
                {
                    bRet = false;
                    return false;
                }

                //重新创建
                this.iPhoneDev.FileSystem.CreateDirectory(path);
                progress.OnProgress(100);
            }
            catch (System.Exception e)
            {
                Loger.WriteLine("DelAllMedia failed: " + e.Message,LogLevel.DEBUG);
                bRet = false;
            }

            return bRet;
        }
    }
}
