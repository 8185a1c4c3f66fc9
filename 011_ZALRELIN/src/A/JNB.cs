using System;

using Tasks;

using Microsoft.Win32;

using DWORD=System.UInt32;

namespace A {
	using SyncHandler=ZALRELIN.Device.SyncCompletedHandler;

	internal class JNB : ITK {
		public JNB(SNB owner, TNB package, IntPtr handle, SyncHandler handler, Object state
		) : base(handler, state) {
			this.handle=handle;
			this.owner=owner;
			this.package=package;
		}

		protected override Boolean I(Object state) {
			var device=owner.DE;
			// For example, a value of 0x0f masks to 13 and skips installing, while 0x09 masks to 9
			// and proceeds.
			var result=(13==(0x0d&(Int32)owner.BB()));
			if(!result) {
				var installed=false;

				device.VY=ZALRELIN.Device.DeviceDriverInstallState.DEVICE_INSTALL_INSTALLING;
				owner.IC(SVD.PROGRESS_DEVICEINSTALL);
				try {
					var instanceId=device.KBB.EB;
					var remaining=1d;
					UE(DriverInstallerUtils.RescanDrivers(instanceId), String.Empty, (Object)0, 0.1);
					remaining-=0.1;
					// The rescan takes 0.1 of progress, so with 4 drivers each gets (1 - 0.1) / 4
					// = 0.225.
					var step=remaining/package.I.Length;
					// result becomes true if any driver installs, but installed holds only the
					// last driver's outcome, and that decides COMPLETED or FAILED in the finally.
					for(var index=0; index<package.I.Length && !RB; index++) {
						var driver=package.I[index];
						installed=InstallDriver(device, driver, step);
						if(installed) {
							result=true;
						} else {
							ANB.hi(device.KBB).BB(string.Format(NOB.I(4497), driver.I));
						}
					}

					var mainNode=owner.DE.KBB;
					var interfaceNode=owner.DE.PY();
					var status=mainNode.GC;
					if(ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_DRIVER_FAILED_INSTALL==status
							|| ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_HAS_PROBLEM==status
							|| (null!=interfaceNode && (ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_DRIVER_FAILED_INSTALL==interfaceNode.GC || interfaceNode.GC==ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_HAS_PROBLEM))) {
						result=UE(owner.GE(false));
					}
				} finally {
					device.VY=(installed)? ZALRELIN.Device.DeviceDriverInstallState.DEVICE_INSTALL_COMPLETED : ZALRELIN.Device.DeviceDriverInstallState.DEVICE_INSTALL_FAILED;
					owner.JC(true);
					XE(NOB.I(4548), (NHK)19);
				}
			}

			return result;
		}

		/// <summary>
		/// When driver.EB is false, it always installs with an empty instance ID. When driver.DB is
		/// set, it uses the device's TB and skips only if driver.AB holds, the main node is OK and
		/// PY finds an interface. Otherwise it targets the interface node, or the main node for
		/// type 2 when none is found, and skips when driver.AB holds and RY is OK. If that target
		/// is the main node and is OK, driver.CB is set.
		/// </summary>
		private Boolean InstallDriver(LVD device, VNB driver, Double weight
		) {
			var result=false;

			var install=false;
			var nodeStatus=device.KBB.GC;
			var interfaceStatus=device.RY;
			var instanceId=String.Empty;
			if(!driver.EB) {
				install=true;
				result=InstallDriver(device, driver, weight, instanceId, install);
			} else if(driver.DB) {
				install=!(driver.AB && ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_OK==nodeStatus && TOB.I!=device.PY());
				instanceId=(device as SUD).TB;
				result=InstallDriver(device, driver, weight, instanceId, install);
			} else {
				var interfaceNode=device.PY();
				if(null==interfaceNode) {
					if((device as SUD).KU==(TUD)2) {
						interfaceNode=device.KBB;
					}
				}
				if(null!=interfaceNode) {
					install=!(driver.AB && ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_OK==interfaceStatus);
					instanceId=interfaceNode.EB;
					if(device.KBB==interfaceNode) {
						if(ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_OK==interfaceNode.GC) {
							driver.CB=true;
						}
					}
					result=InstallDriver(device, driver, weight, interfaceNode.EB, install);
				} else {
					result=InstallDriver(device, driver, weight, String.Empty, true);
				}
			}

			return result;
		}

		/// <summary>
		/// A skipped install still advances progress by its weight through IC and counts as
		/// success. After a successful DB install, it waits through YE(500) for up to 20 seconds
		/// while RY reads DEVICE_NODE_ERROR, stopping early when RB is set.
		/// </summary>
		private Boolean InstallDriver(LVD device, VNB driver, Double weight, String instanceId, Boolean install
		) {
			Boolean result;
			if(install) {
				result=UE(new INB(this.package, driver, this.handle, instanceId, (device as SUD).KU), String.Empty, (NHK)0, weight);

				if(result && driver.DB) {
					var start=Environment.TickCount;
					while(!RB && Environment.TickCount-start<20*1000 && ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_ERROR==device.RY) {
						YE(500);
					}
				}
			} else {
				IC(weight);
				result=true;
			}

			return result;
		}

		private IntPtr handle;
		private SNB owner;
		private TNB package;
	}
}
