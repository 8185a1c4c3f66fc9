/*
 * Installs a local APK onto an Android device through adb and turns adb's text output into a
 * result, an error code and error text. AppInstallTask.OnWork first checks the file, and copies it
 * to a temporary .apk when its name holds risky or non-Latin-1 characters. It then runs adb
 * install with -r and -s as asked, polls the process while reporting estimated progress, and scans
 * the lowercased output for known phrases and for "success" or "failure" lines. The running adb
 * task is kept in a field so Cancel can stop it. Completion goes through OnCompleted, which raises
 * the base callback and a second callback, each with its own user state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Android
{
	public enum AndroidAppInstallMedia
	{
		Unknown = -1,
		/// <summary>
		/// 自动选择
		/// </summary>
		Auto = 0,

		Memory = 1,

		/// <summary>
		/// SD卡
		/// </summary>
		SD = 2
	}

	/// <summary>
	/// 已知错误代码。
	/// </summary>
	public enum AndroidAppInstallErrorCode
	{
		/// <summary>
		/// 未知错误。
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// 默认状态码，表示 App 操作成功。
		/// </summary>
		Default = 0,

		/// <summary>
		/// 应用被首次安装时的确认对话框（Windows Phone 上不存在）或应用安装包中包含了敏感 APIs。
		/// </summary>
		Confirm = 1,

		/// <summary>
		/// 设备离线。
		/// </summary>
		DeviceOffline = 2,

		/// <summary>
		/// 设备不存在。
		/// </summary>
		DeviceNotExists = 3,

		/// <summary>
		/// 用户取消。
		/// </summary>
		CanceledByUser = 4,

		/// <summary>
		/// 应用已存在。使用“-r”选项或者“覆盖重新安装”可以重新安装一个已存在的应用。
		/// </summary>
		AlreadyExists = 5,

		/// <summary>
		/// 无效的 Package。
		/// </summary>
		InvalidApk = 6,

		/// <summary>
		/// URI 不合法。
		/// </summary>
		InvalidUri = 7,

		/// <summary>
		/// 存储空间不足。
		/// </summary>
		InsufficientStorage = 8,

		/// <summary>
		/// 相同包名的应用即将（或已）被安装。
		/// </summary>
		DuplicatePackage = 9,

		/// <summary>
		/// 试图与另一应用共享，但另一应用不接受共享。
		/// </summary>
		NoSharedUser = 10,

		/// <summary>
		/// 更新不兼容，使用“-r”选项或者“覆盖重新安装”可以解决。
		/// </summary>
		UpdateIncompatible = 11,

		/// <summary>
		/// 希望共享，但签名的 Key 不匹配。
		/// </summary>
		SharedUserIncompatible = 12,

		/// <summary>
		/// 缺少共享链接库。
		/// </summary>
		MissingSharedLibrary = 13,

		/// <summary>
		/// 替换应用时无法删除应用（如果系统应用安装到 /data/app 不会有影响）。
		/// </summary>
		ReplaceCouldntDelete = 14,

		/// <summary>
		/// Dex 优化无效。
		/// </summary>
		Dexopt = 15,

		/// <summary>
		/// 低于 Build 或应用可用设备的 SDK 版本。
		/// </summary>
		OlderSdk = 16,

		/// <summary>
		/// 提供者节点冲突（如果已安装）。
		/// </summary>
		ConflictingProvider = 17,

		/// <summary>
		/// 高于 Build 或应用可用设备的 SDK 版本。
		/// </summary>
		NewerSdk = 18,

		/// <summary>
		/// 应用被标记为“仅用于测试”，但安装 Apk 时没有使用“-i”选项。
		/// </summary>
		TestOnly = 19,

		/// <summary>
		/// CPU 不兼容，该设备不支持此应用。
		/// </summary>
		CpuAbiIncompatible = 20,

		/// <summary>
		/// 新的系统不允许老的行为。
		/// </summary>
		FailedMissingFeature = 21,

		/// <summary>
		/// 机器缺失、挂载错误或者应用是 ASEC。
		/// </summary>
		ContainerError = 22,

		/// <summary>
		/// 定位错误，内核错误，不被准许。
		/// </summary>
		InvalidInstallLocation = 23,

		/// <summary>
		/// 应用存储介质不可用（插入 SD 卡或者关闭 USB 存储）。
		/// </summary>
		MediaUnavailable = 24,

		/// <summary>
		/// Binder 或执行异常。
		/// </summary>
		InternalError = 25,

		/// <summary>
		/// 证书错误。
		/// </summary>
		InconsistentCertificate = 26,

		/// <summary>
		/// Reached when a failure line reads "install_parse_failed_manifest_malformed": the prefix
		/// and underscores are stripped to "manifestmalformed", which Enum.Parse matches ignoring
		/// case.
		/// </summary>
		ManifestMalformed = 27,

		/// <summary>
		/// 应用下载异常。
		/// </summary>
		UnexpectedException = 28,

		/// <summary>
		/// Reached the same way from "install_parse_failed_no_certificates", which reduces to
		/// "nocertificates".
		/// </summary>
		NoCertificates = 29,

		/// <summary>
		/// Set directly when adb's "failed to copy" output mentions permission denied, or parsed
		/// from a failure code that reduces to "permissiondenied".
		/// </summary>
		PermissionDenied = 30,
		// The names the program's files give the members above: adb's own failure codes.
		INSTALL_FAILED_ALREADY_EXISTS = AlreadyExists, INSTALL_FAILED_INVALID_APK = InvalidApk,
		/// <summary>
		/// Each alias shares its value with the member it names, so casting either one to int gives
		/// the same ErrorCode.
		/// </summary>
		INSTALL_FAILED_INVALID_URI = InvalidUri, INSTALL_FAILED_INSUFFICIENT_STORAGE = InsufficientStorage,
		INSTALL_FAILED_UPDATE_INCOMPATIBLE = UpdateIncompatible, INSTALL_FAILED_SHARED_USER_INCOMPATIBLE = SharedUserIncompatible,
		INSTALL_FAILED_DEXOPT = Dexopt, INSTALL_FAILED_OLDER_SDK = OlderSdk,
		INSTALL_FAILED_CONFLICTING_PROVIDER = ConflictingProvider, INSTALL_FAILED_MISSING_FEATURE = FailedMissingFeature,
		INSTALL_FAILED_CONTAINER_ERROR = ContainerError, INSTALL_FAILED_MEDIA_UNAVAILABLE = MediaUnavailable,
		INSTALL_PARSE_FAILED_INCONSISTENT_CERTIFICATES = InconsistentCertificate, INSTALL_PARSE_FAILED_MANIFEST_MALFORMED = ManifestMalformed,
		INSTALL_PARSE_FAILED_UNEXPECTED_EXCEPTION = UnexpectedException, INSTALL_PARSE_FAILED_NO_CERTIFICATES = NoCertificates,
	}

	/// <summary>
	/// Runs one adb install inside OnWork. In the shown code every field except intallTask is set
	/// only in the constructor, and intallTask is non-null only while the adb process is being
	/// polled.
	/// </summary>
	internal class AppInstallTask : AsyncTask
	{
		/// <summary>
		/// Android设备管理类
		/// </summary>
		protected AndroidDevice device;
		/// <summary>
		/// 安装包
		/// </summary>
		private string pkg;
		/// <summary>
		/// 设备序列号
		/// </summary>
		private string deviceSN;
		/// <summary>
		/// 应用安装位置
		/// </summary>
		private AppInstallMedia appInstallMedia;

		/// <summary>
		/// 完成回调2
		/// </summary>
		private SyncCompletedHandler completed2;

		/// <summary>
		/// 用户对象2
		/// </summary>
		private object userState2;

		/// <summary>
		/// 是否覆盖
		/// </summary>
		private bool overwrite;

		/// <summary>
		/// 任务
		/// </summary>
		private AsyncExecuteProcessTask intallTask;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="device">Android设备管理类</param>
		/// <param name="pkg">安装包</param>
		/// <param name="appInstallMedia">应用安装位置</param>
		/// <param name="overwrite">是否覆盖</param>
		/// <param name="completed">完成回调</param>
		/// <param name="userState">用户对象</param>
		/// <param name="completed2">完成回调</param>
		/// <param name="userState2">用户对象2</param>
		internal AppInstallTask(AndroidDevice device, string pkg, AppInstallMedia appInstallMedia, bool overwrite, SyncCompletedHandler completed, object userState, SyncCompletedHandler completed2, object userState2)
			: base(completed, userState)
		{
			this.device = device;
			this.overwrite = overwrite;
			this.pkg = pkg;
			this.appInstallMedia = appInstallMedia;
			// The serial is read once, here; OnWork does nothing and just returns IsSuccess when
			// it is null.
			this.deviceSN = device.DeviceInfo.PSN;
			this.userState2 = userState2;
			this.completed2 = completed2;
		}

		/// <summary>
        /// 应用安装包路径
        /// </summary>
		protected string Pkg
		{
			get
			{
				return pkg;
			}
		}

		/// <summary>
		/// 设备序列号
		/// </summary>
		protected string DeviceSN
		{
			get
			{
				return deviceSN;
			}
		}

		/// <summary>
		/// Exposed with Pkg and DeviceSN so AppMovePlaceTask can build its own command from the
		/// same inputs.
		/// </summary>
		protected AppInstallMedia AppInstallMedia
		{
			get
			{
				return appInstallMedia;
			}
		}

		/// <summary>
		/// The adb process is stopped first, so the poll loop in OnWork sees it complete and
		/// leaves, and then the base task is cancelled.
		/// </summary>
		public override void Cancel()
		{
			if (intallTask != null)
			{
				intallTask.Cancel();
			}

			base.Cancel();
		}

        /// <summary>
        /// 值：FAILED_INVALID_APK
        /// 含义：无效的Apk
        /// 值：INSTALL_FAILED_INVALID_URI
        /// 含义：Uri解析错误
        /// 值：install_failed_insufficient_storage
        /// 含义：存储空间不足
        /// 值：install_failed_duplicate_package
        /// 含义：试图将Apk重新安装到不同的位置失败
        /// 值：install_failed_update_incompatible
        /// 含义：与已安装的Apk在签名上不同或者当前用安 装的Apk中包含已安装Apk中没有的文件或者版本错误
        /// 值：INSTALL_FAILED_SHARED_USER_INCOMPATIBLE 含义：已有该名称和User Id的Apk，签名不同
        /// 值：INSTALL_FAILED_MISSING_SHARED_LIBRARY 含义：当前Apk调用的Shared Library不存在
        /// 值：install_failed_replace_couldnt_delete
        /// 含义：当前Apk替换已安装的Apk失败
        /// 值：INSTALL_FAILED_DEXOPT 含义：Dex优化错误
        /// 值：install_failed_older_sdk 
        /// 含义：当前Apk的minSdkVersion可能大于系统的sdk版本
        /// 值：INSTALL_FAILED_CONFLICTING_PROVIDER
        /// 含义：与其他Content Provider冲突
        /// 值：install_failed_newer_sdk
        /// 含义：当前Apk的minSdkVersion可能小于系统的sdk版本
        /// 值：install_failed_test_only
        /// 含义：使用test mode安装，没有使用-t参数或者创建undebuggable版本
        /// 值 install_failed_cpu_abi_incompatible 
        /// 含义：Apk中使用的cpu不兼容（只支持arm的手机安装使用mips的Apk）
        /// 值：install_failed_missing_feature
        /// 含义：缺少Feature
        /// 值：INSTALL_FAILED_CONTAINER_ERROR 
        /// 含义：内部信任的Container错误；General Container的Error；
        ///      签名写入的Container的时候出错；Mount写入的Container错误
        /// 值：INSTALL_FAILED_INVALID_INSTALL_LOCATION 
        /// 含义：无效的安装位置：经常存在于内部存储安装Apk
        /// 值：install_failed_media_unavailable
        /// 含义：当前Apk安装在外部存储，但是外部存储找不到或者无法写入
        /// 值：install_failed_internal_error
        /// 含义：系统处理请求安装的Apk出错
        /// 值：MANIFEST_PARSE_FAILED=PackageManager.INSTALL_PARSE_FAILED_MANIFEST_MALFORMED;
        ///      INSTALL_FAILED_UNEXPECTED_EXCEPTION=PackageManager.INSTALL_FAILED_UNEXPECTED_EXCEPTION;
        ///      INSTALL_PARSE_FAILED_NO_CERTIFICATES=PackageManager.INSTALL_PARSE_FAILED_NO_CERTIFICATES;
        ///      INSTALL_FAILED_PERMISSION_DENIED=PackageManager.INSTALL_FAILED_PERMISSION_DENIED;
        /// </summary>
        /// <param name="userState"></param>
        /// <returns></returns>
		protected override bool OnWork(object userState)
		{
			this.OnProgress(0);

            if (this.deviceSN != null)
			{
				FileInfo pkgFile = new FileInfo(pkg);
				// A missing or empty file completes with Error before adb is called. This also
				// keeps the file size used as a divisor in the progress formula above zero.
				if (!pkgFile.Exists || pkgFile.Length == 0)
				{
					this.OnProgress(100);
					OnCompleted(SyncResult.Error);
					return false;
				}

				//
				// 调用 ADB 安装，但是包名含 Unicode 怪异和中文时总会发生各种异常问题。为了规避这些问题，将包拷贝到系统临时目录再安装。
				bool bRiskFilename = false;  // 检查文件名是否含风险字符
				string sourcefile = pkg;
				
				// A name that passes Utils.CheckFileNameHasRisk is still marked risky if any
				// character of the file name is above 0xFF; "é" (0xE9) passes this test.
				bRiskFilename = Utils.CheckFileNameHasRisk(pkg);
				if (!bRiskFilename)
				{
					string tempstr = pkgFile.Name;
					for (int i = 0; i < tempstr.Length; i++ )
					{
						if( tempstr[i] > 0xFF)
						{
							bRiskFilename = true;
							break;
						}

					}
				}
				string filename = pkg;
				if (bRiskFilename)
				{
					// 复制到临时文件
					string tmpFileName = Path.GetTempFileName();
					// GetTempFileName creates an empty file, which is deleted so only the .apk
					// copy remains. Because that path is rooted, Path.Combine returns it unchanged
					// with its extension switched to .apk.
					File.Delete(tmpFileName);
					filename = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(tmpFileName, "apk"));
					File.Copy(pkg, filename, true);
				}

				// Size and timing come from the file actually sent, which is the copy when one was
				// made.
				pkgFile = new FileInfo(filename);
				long size = pkgFile.Length;
				int startTime = Environment.TickCount;

				try
				{
					StringBuilder sb = new StringBuilder();
					string cmd = "install ";
					// With overwrite and SD both set, the command becomes install, then -r, then
					// -s, then the quoted path; extra spaces are harmless to adb.
					if (overwrite)
					{
						cmd += " -r ";
					}
					if (this.appInstallMedia == AppInstallMedia.SD)
					{
						cmd += " -s \"" + filename + "\"";
					}
					else
					{
						cmd += " \"" + filename + "\"";
					}
					string strOutput = string.Empty;
					sb.Length = 0;

					AsyncExecuteProcessTask task;
					// The output arrives through the task; if no task is returned, strOutput stays
					// empty and the method ends by returning false.
					AdbHelper.ExecuteAdbCmd(device, cmd,
						deviceSN, true, null, null, out task);
					if (task != null)
					{
						//允许取消
						this.intallTask = task;
						task.NewOutputLine += new AsyncExecuteCompletedEventHandler(task_NewOutputLine);

						while (!task.IsCompleted)
						{
							// Progress assumes about 600 bytes per millisecond: for a
							// 6,000,000-byte file, 1,000 ms gives 1000*60000/6000000 = 10%. The
							// value is capped at 90 so the bar never claims completion before adb
							// answers. The 60000L makes the product long to avoid int overflow.
							int percent = (int)((Environment.TickCount - startTime) * 60000L / size);
							percent = Math.Min(90, percent);
							this.OnProgress(percent);

							// Waiting at most 200 ms per pass refreshes progress about five times
							// a second until the process ends.
							task.WaitDone(200);
						}

						strOutput = task.ResultStr;
					}

					// Cleared so a later Cancel no longer touches the finished process.
					intallTask = null;
					
					Trace.WriteLine("ADB install App: " + strOutput);

					if (strOutput != null)
					{
						// Lowercasing means every phrase checked below must be written in
						// lowercase.
						strOutput = strOutput.Trim().ToLower();

						// Connection failures are checked before any line parsing, because such
						// output carries no success or failure line.
						if (strOutput.Contains("device offline"))
						{
							this.ErrorText = "device offline";
							this.ErrorCode = (int)AndroidAppInstallErrorCode.DeviceOffline;
							return false;
						}
						else if (strOutput.Contains("device not found"))
						{
							this.ErrorText = "device not found";
							this.ErrorCode = (int)AndroidAppInstallErrorCode.DeviceNotExists;
							return false;
						}
                        else if (strOutput.Contains("cannot connect to daemon"))
                        {
                            // Returns false without setting ErrorText or ErrorCode, so they keep
                            // whatever values they had.
                            strOutput = "protocol failure";
                            return false;
                        }
                        else if (strOutput.Contains("failed to copy"))
						{
							// When neither phrase matches, the method still returns false, with
							// the error fields unchanged.
							if (strOutput.Contains("permission denied"))
							{
								this.ErrorText = "permission denied";
								this.ErrorCode = (int)AndroidAppInstallErrorCode.PermissionDenied;
							}
							else if (strOutput.Contains("no space left on device"))
							{
								this.ErrorText = "Insufficient storage space";
								this.ErrorCode = (int)AndroidAppInstallErrorCode.InsufficientStorage;
							}

							return false;
						}

						// On Windows this splits on "\r\n". The TrimEnd('\r') below removes a
						// stray carriage return left on a line.
						string[] lines = strOutput.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
						foreach (string line in lines)
						{
                            // The first line starting with "success" ends the task as succeeded,
                            // even if failure lines come after it.
                            if (line.ToLower().StartsWith("success", StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                            else if (line.StartsWith("failure "))
                            {
                                // For example "failure [install_failed_older_sdk]" gives msg
                                // "install_failed_older_sdk" and ErrorText "install failed older
                                // sdk".
                                string msg = line.Substring("failure ".Length).TrimStart('[').TrimEnd(']', '\r');
                                this.ErrorText = msg.Replace('_', ' ');

                                if (!string.IsNullOrEmpty(msg))
                                {
                                    // The three prefixes are stripped in turn and the underscores
                                    // removed, so "install_failed_older_sdk" becomes "oldersdk",
                                    // which matches OlderSdk (16).
                                    if (msg.StartsWith("INSTALL_PARSE_FAILED_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        msg = msg.Substring("INSTALL_PARSE_FAILED_".Length);
                                    }
                                    if (msg.StartsWith("INSTALL_FAILED_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        msg = msg.Substring("INSTALL_FAILED_".Length);
                                    }
                                    if (msg.StartsWith("INSTALL_", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        msg = msg.Substring("INSTALL_".Length);
                                    }
                                    msg = msg.Replace("_", string.Empty);
                                }

                                try
                                {
                                    // An empty msg, or a code with no matching member, makes
                                    // Enum.Parse throw, and ErrorCode becomes Unknown (0).
                                    ErrorCode = (int)Enum.Parse(typeof(AndroidAppInstallErrorCode), msg, true);
                                }
                                catch
                                {
                                    ErrorCode = (int)AndroidAppInstallErrorCode.Unknown;
                                }

                                sb.Append(this.ErrorText);
                                // Only the first failure line is used.
                                break;
                            }
                            else if (line.StartsWith("failed to copy"))
                            {
                                sb.Append("Insufficient Storage");
                                ErrorCode = (int)AndroidAppInstallErrorCode.InsufficientStorage;
                                break;
                            }
						}
						if (sb.Length > 0)
						{
							strOutput = sb.ToString();
						}
						else
						{
                            if (!strOutput.Contains("failure"))
                            {
                                strOutput = string.Empty;
                            }
						}
					}
					// Any output without a success line counts as a failed install.
					return false;
				}
				catch (Exception ex)
				{
					// Exceptions from running adb or parsing its output complete the task with
					// Error and the exception. The method then falls through to return IsSuccess.
					OnCompleted(SyncResult.Error, ex);
				}
				finally
				{
					// filename differs from pkg only when a temporary copy was made; a failure to
					// delete it is only traced.
					if (filename != pkg)
					{
						// 删除临时文件
						if (File.Exists(filename))
						{
							try
							{
								File.Delete(filename);
							}
							catch (Exception ex)
							{
								Trace.WriteLine("Delete temp Apk Error: " + ex.Message);
							}
						}
					}
				}
			}
			return this.IsSuccess;
		}

		private void task_NewOutputLine(object sender, AsyncExecuteCompletedEventArgs e)
		{
			if (intallTask != null)
			{
				// adb prints this line when no device is attached. Cancelling the process makes
				// the poll loop end instead of waiting indefinitely.
				if (e.Result.Trim() == "- waiting for device -")
				{
					intallTask.Cancel();
					return;
				}
			}
		}

		protected void OnCompleted(SyncResult syncState)
		{
			this.OnCompleted(syncState, null);
		}
		/// <summary>
		/// Only SyncResult.Completed counts as success; Error and every other value complete the
		/// task as failed.
		/// </summary>
		protected void OnCompleted(SyncResult result, Exception exception)
		{
			this.DoComplete(result == SyncResult.Completed, exception);
		}

		/// <summary>
		/// Two argument objects carry the same result, code and text. The base callback gets
		/// userState and the second callback gets userState2.
		/// </summary>
		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			SyncCompletedEventArgs ex = new SyncCompletedEventArgs(userState, e.Result, e.ErrorCode, e.ErrorText);
			base.OnCompleted(ex);

			SyncCompletedEventArgs ex2 = new SyncCompletedEventArgs(userState2, e.Result, e.ErrorCode, e.ErrorText);
			SyncCompletedHandler handler = this.completed2;
			if (handler != null)
			{
				handler(this, ex2);
			}
		}
	}
}
