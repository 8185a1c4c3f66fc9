/*
 * Entry point of a process that serves only as a COM server. It suppresses system error dialogs,
 * makes the executable's folder the current directory and adds media library paths. When started
 * with the Embedding or Automation switch, it hooks last-release and unhandled-exception handlers,
 * registers the converter class factory and initializes the server. It then runs a message loop
 * until the last COM reference is released; otherwise Main returns at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Syromex.COM;
using Syromex;
using System.Diagnostics;

namespace Syromex.Multimedia.Converter
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [MTAThread]
        static void Main(string[] args)
        {
            //防止崩溃
            NativeMethods.SetErrorMode(NativeMethods.SEM.SEM_FAILCRITICALERRORS | NativeMethods.SEM.SEM_NOGPFAULTERRORBOX | NativeMethods.SEM.SEM_NOOPENFILEERRORBOX);

            //保证相对路径正确
            string cwd = Path.GetDirectoryName(SimpleApplication.ExecutablePath);
            Environment.CurrentDirectory = cwd;

            //设置自定义动态库路径(如果有的话)
            MediaUtils.AppendMultimediaLibsEnvPath(cwd);

            // COM launches local servers with -Embedding, with either prefix in any case; without
            // such a switch nothing is registered and the process ends.
            if (FindSwitch("EMBEDDING") || FindSwitch("AUTOMATION"))
            {
                //COMServer需要特殊处理
                ComServer.LastRelease += new EventHandler(ComServer_LastRelease);

                RemoteMediaConverter.RegisterFactory();

                ComServer.Initialize();

                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                //这句话要放在最后
                //注册COM类完成后，进入MSG循环,退出条件是最后一个实例被释放
                SimpleApplication.Run();
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exp = e.ExceptionObject as Exception;
            if (exp != null)
            {
                Trace.TraceError(exp.Message);
            }
        }

        static bool FindSwitch(string Switch)
        {
            return FindCmdLineSwitch(Switch, new char[] { '-', '/' }, true);
        }

        /// <summary>
        /// Matches an argument whose first character is in chars and whose remainder equals Switch.
        /// For example, "/embedding" matches "EMBEDDING" when ignoreCase is true. The executable
        /// path in args[0] is scanned as well.
        /// </summary>
        static bool FindCmdLineSwitch(string Switch, char[] chars, bool ignoreCase)
        {
            List<char> switchesChars = new List<char>(chars);
            string[] args = Environment.GetCommandLineArgs();
            foreach (string argString in args)
            {
                //-/, 前面的连接符
                if (argString.Length > 0 && switchesChars.IndexOf(argString[0]) >= 0)
                {
                    if (string.Compare(argString.Substring(1), Switch, ignoreCase) == 0)
                        return true;
                }
            }

            return false;
        }

        static void ComServer_LastRelease(object sender, EventArgs e)
        {
            // Rechecks the count so the loop exits only when no references remain.
            if (ComServer.RefCount == 0)
            {
                SimpleApplication.Exit();
            }
        }
    }
}
