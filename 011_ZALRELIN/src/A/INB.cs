using System;
using System.IO;

using Tasks;

using DWORD=System.UInt32;

namespace A {
	public class INB : ITK {
		public INB(TNB package, VNB driver, IntPtr handle,
				String instanceId, TUD connectionType
		) {
			this.driver=driver;
			this.package=package;
			this.handle=handle;
			this.connectionType=connectionType;
			this.instanceId=instanceId;
		}

		protected override Boolean I(Object state) {
			var result=true;
			var file=new FileInfo(driver.I);
			var extension=file.Extension.ToLower();
			if(HQB.I(extension, NOB.I(203))) {
				result=InstallPackage(this.instanceId);
			} else if(HQB.I(extension, NOB.I(4279))) {
				result=InstallArchive(this.instanceId);
			} else {
				result=InstallFile(this.instanceId);
			}
			return result;
		}

		/// <summary>
		/// The flag is static and is set from the certificate install's result, so a failed install
		/// is retried on a later call while a success is never repeated in this process. The file
		/// is looked for beside ZJK.I first, then under GMK.Z.Z.Z; if neither exists, nothing
		/// happens.
		/// </summary>
		private void InstallPrerequisite() {
			if(!prerequisiteInstalled) {
				var path=Path.Combine(Path.GetDirectoryName(ZJK.I), NOB.I(4297));
				if(!File.Exists(path)) {
					path=Path.Combine(GMK.Z.Z.Z, NOB.I(4297));
				}
				if(File.Exists(path)) {
					prerequisiteInstalled=UE(DriverInstallerUtils.InstallCert(path));
				}
			}
		}

		private Boolean InstallFile(String instanceId) {
			return UE(DriverInstallerUtils.InstallExeDriver(handle, Path.Combine(this.package.BB, driver.I), this.driver.Z));
		}

		private Boolean InstallPackage(String instanceId) {
			XE(NOB.I(4326), (NHK)5);
			InstallPrerequisite();

			// driver.BB selects pre-installing the directory with no instance IDs, instead of
			// installing against the single ID from RXD.EB. If that install fails and task.CE(-1)
			// reports error code 1, HasError is set; other codes just return false.
			var instanceIds=new String[] { RXD.EB(instanceId) };
			if(instanceIds.Length > 0) {
				var directory=Path.Combine(package.BB, driver.I);
				Boolean installed;
				if(driver.BB) {
					installed=UE(DriverInstallerUtils.PreInstallInfDriver(handle, directory));
				} else {
					var task=DriverInstallerUtils.InstallInfDriver(handle, directory, instanceIds, driver.CB);
					installed=UE(task);
					if(!installed) {
						var error=task.CE(-1);
						if(1==error.ErrorCode) {
							this.hasError=true;
						}
					}
				}
				return installed;
			}

			return true;
		}

		private Boolean InstallArchive(String instanceId) {
			var arguments=driver.Z;
			// Each check looks for one string ignoring case and, when it is missing, appends
			// another through LPB.I. This way arguments already present are not added twice before
			// the formatted command runs through InstallExeDriver.
			if(-1==arguments.IndexOf(NOB.I(4359), StringComparison.InvariantCultureIgnoreCase)) {
				arguments=LPB.I(arguments, NOB.I(4376));
			}
			if(-1==arguments.IndexOf(NOB.I(4395), StringComparison.InvariantCultureIgnoreCase)) {
				arguments=LPB.I(arguments, NOB.I(4402));
			}
			if(-1==arguments.IndexOf(NOB.I(4411), StringComparison.InvariantCultureIgnoreCase)) {
				arguments=LPB.I(arguments, NOB.I(4426));
			}

			var target=Path.Combine(PackageDirectory, this.driver.I);
			var task=DriverInstallerUtils.InstallExeDriver(handle, NOB.I(4449), string.Format(NOB.I(4472), target, arguments));
			var result=UE(task);

			return result;
		}

		public TNB Package {
			get {
				return package;
			}
		}

		public VNB Driver {
			get {
				return driver;
			}
		}

		public String PackageDirectory {
			get {
				return package.BB;
			}
		}

		public TUD ConnectionType {
			get {
				return connectionType;
			}
		}

		public Boolean HasError {
			get {
				return hasError;
			}
			protected set {
				hasError=value;
			}
		}

		private TNB package;
		private VNB driver;
		private Boolean hasError;
		private IntPtr handle;
		private TUD connectionType;
		private String instanceId;
		/// <summary>
		/// Static, so one flag is shared by every INB instance.
		/// </summary>
		private static Boolean prerequisiteInstalled;
	}
}
