/*
 * Empties the device's photo folders /PhotoData, /Photos and /DCIM by deleting each in turn,
 * confirming it is gone and recreating it empty. Progress is reported at 30, 50 and 100. The full
 * wipe in IOSWipeManager uses DelAllPhoto as its photo step.
 */
using System;
using ZALRELIN.Common;
using ZALRELIN.Device.BELVORIA.COM;

namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// 擦除照片资料库
    /// </summary>
    class WipePhoto
    {
        private SmartDevice iPhoneDev;
        /// <summary>
        /// 构造函数
        /// </summary>
        public WipePhoto(SmartDevice dev)
        {
            this.iPhoneDev = dev;
        }

        /// <summary>
        /// 擦除照片资料库
        /// </summary>
        /// <returns></returns>
        public bool DelAllPhoto(IProgress progress)
        {
            // Returns true only when all three folders were replaced. A folder that survives
            // deletion ends the method with false before the next folder is touched, so earlier
            // folders stay emptied. Exceptions are logged and give false.
            bool bRet = true;

            try
            {


                string PhotoData_path = @"/PhotoData";
                string Photos_path = @"/Photos";
                string DCIM_path = @"/DCIM";

                //删除PhotoData文件夹
                this.iPhoneDev.FileSystem.DeleteDirectory(PhotoData_path);
                if (this.iPhoneDev.FileSystem.DirectoryExists(PhotoData_path))
                {
                    bRet = false;
                    return false;
                }

                //重新创建PhotoData文件夹
                this.iPhoneDev.FileSystem.CreateDirectory(PhotoData_path);

                // Progress is raised only after a folder is recreated, so an early return leaves
                // it at the last value reached.
                progress.OnProgress(30);

                //删除Photos文件夹
                this.iPhoneDev.FileSystem.DeleteDirectory(Photos_path);
                if (this.iPhoneDev.FileSystem.DirectoryExists(Photos_path))
                {
                    bRet = false;
                    return false;
                }

                //重新创建Photos文件夹
                this.iPhoneDev.FileSystem.CreateDirectory(Photos_path);

                progress.OnProgress(50);



                //删除DCIM文件夹
                this.iPhoneDev.FileSystem.DeleteDirectory(DCIM_path);
                if (this.iPhoneDev.FileSystem.DirectoryExists(DCIM_path))
                {
                    bRet = false;
                    return false;
                }


                //重新创建DCIM文件夹
                this.iPhoneDev.FileSystem.CreateDirectory(DCIM_path);
                progress.OnProgress(100);
            }
            catch (System.Exception e)
            {
                Loger.WriteLine("DelAllPhoto  failed: " + e.Message,LogLevel.DEBUG);
                bRet = false;
            }

            return bRet;



        }
    }
}
