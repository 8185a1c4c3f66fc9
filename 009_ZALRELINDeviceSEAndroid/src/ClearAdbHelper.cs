/*
 * Runs the adb command "shell pm clear" for one package on one device and reads the command output
 * to decide success. adb connection errors that appear in that output are raised as exceptions.
 */
using System;
using System.Text.RegularExpressions;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.SEAndroid {
    static class ClearAdbHelper {
        public static bool ClearAppData(IAsyncTaskExecution parentTask, string pkg, string deviceSN, out string str) {
            bool isSuccess = false;
            str = null;
            // Only letters, digits, underscore and dot are allowed because the name is appended to
            // a shell command. A null or empty name returns false without running adb.
            if(pkg == null || !Regex.IsMatch(pkg, @"^[A-Za-z0-9_.]+$")) {
                return false;
            }
            try {
                string cmdstr = "shell pm clear ";
                cmdstr += pkg;
                isSuccess = AdbHelper.Execute(parentTask, cmdstr, deviceSN, out str);
            } catch {
            }
            if(str != null) {
                // The output is lowercased, so the matching below ignores case, and the caller
                // also gets the lowercased text back through str.
                str = str.ToLower();
                if(str.Contains("device unauthorized")) {
                    throw new DeviceNeedAuthException();
                } else if(str.Contains("device offline")) {
                    throw new AdbDeviceOfflineException();
                } else if(str.Contains("device not found")) {
                    throw new DeviceNotFoundException();
                }
                if(str.Contains("success")) {
                    return true;
                } else {
                    return false;
                }
            }
            return false;
        }
    }
}
