/*
 * Watches USB devices on macOS through IOKit and launches a driver-helper process for driver,
 * certificate and service work. MacUsbNotifier.StartMonitor queues a thread-pool item that
 * registers IOKit matching notifications for USB devices and then blocks in that thread's
 * CFRunLoop. Arrivals and removals become USB_DEVICE_NODE_INFO records, cached in two static
 * dictionaries (id to record, raw handle to id), and are reported through the DeviceChanged event
 * and the handler passed to StartMonitor. StartMonitor calls StopMonitor first, so a restart
 * destroys the earlier port and stops its run loop before registering again. DriverInstallerUtils
 * builds ProcessStartInfo command lines and wraps them in IDeviceTask objects, ServiceHelper
 * forwards to its service methods and reads start types from the registry, and the small sealed
 * classes at the end each wrap one cast, conversion, allocation, type-handle lookup or comparison.
 */
using ZALRELIN.Device.Interop;
using ZALRELIN.Device.Interop.Mac;
using ZALRELIN.Device.MTP;
using ZALRELIN.Extensions;
using ZALRELIN.Serialization;
using CoreFoundation;

namespace A
{
	internal static class MacUsbNotifier
	{
		/// <summary>
		/// IOKit notification port, created in Register. After teardown StopMonitor sets it to
		/// DefaultIOObjectHandle.Value, so IsValid turns a second StopMonitor into a no-op.
		/// </summary>
		private static IOObjectHandle session;
		/// <summary>
		/// Run loop of the pool thread that ran Register. StopMonitor removes the port's source
		/// from it and stops it, which lets CFRunLoopRun in OnWorkItem return.
		/// </summary>
		private static System.IntPtr listener;
		/// <summary>
		/// Delegates passed to native code are held in static fields so the garbage collector
		/// cannot collect them while IOKit still holds their function pointers.
		/// </summary>
		private static IOServiceMatchingCallback arrivalCallback;
		private static IOServiceMatchingCallback removalCallback;
		/// <summary>
		/// Set by StartMonitor only when a non-null handler is passed, so a later
		/// StartMonitor(null) keeps the earlier handler.
		/// </summary>
		private static DeviceHelper.DeviceNotification deviceHandler;
		/// <summary>
		/// Created on the first StartMonitor and reused by every later one.
		/// </summary>
		private static System.Threading.WaitCallback workItem;
		/// <summary>
		/// These two fields make every registration reuse the same delegate instance rather than
		/// allocating a new one.
		/// </summary>
		private static IOServiceMatchingCallback arrivalCallbackCache;
		private static IOServiceMatchingCallback removalCallbackCache;
		/// <summary>
		/// Guards StartMonitor and StopMonitor only. Register and the IOKit callbacks run on the
		/// pool thread without taking this lock.
		/// </summary>
		private static readonly System.Object syncRoot = new System.Object();
		/// <summary>
		/// Keyed by the service-plane registry path that GetDeviceInfo(handle) reads. Entries stay
		/// after removal; OnDevicesRemoved only swaps their handle for DefaultSafeHandle.Value.
		/// </summary>
		private static System.Collections.Generic.Dictionary<System.String, DeviceHelper.USB_DEVICE_NODE_INFO> devicesById = new System.Collections.Generic.Dictionary<System.String, DeviceHelper.USB_DEVICE_NODE_INFO>();
		/// <summary>
		/// Lets a removal notification, which carries only a handle, find the device id. Entries
		/// are removed when the device is removed.
		/// </summary>
		private static System.Collections.Generic.Dictionary<System.IntPtr, System.String> idsByHandle = new System.Collections.Generic.Dictionary<System.IntPtr, System.String>();

		/// <summary>
		/// Raised on the run-loop thread with the record, and true for an arrival or false for a
		/// removal.
		/// </summary>
		public static event USBDeviceChangedHandler DeviceChanged;

		/// <summary>
		/// Returns true whatever happens, because registration runs later on the pool thread and
		/// any failure there is not reported back to the caller.
		/// </summary>
		public static System.Boolean StartMonitor(DeviceHelper.DeviceNotification handler)
		{
			if (handler != null)
			{
				deviceHandler = handler;
			}
			lock (syncRoot)
			{
				// Tears down any earlier port and stops its run loop, so repeated calls do not
				// stack registrations.
				MacUsbNotifier.StopMonitor();
				if (workItem == null)
				{
					workItem = new System.Threading.WaitCallback(OnWorkItem);
				}
				// The pool thread running OnWorkItem stays blocked in CFRunLoopRun until
				// StopMonitor stops it, so each active monitor occupies one pool thread.
				System.Threading.ThreadPool.QueueUserWorkItem(workItem, DefaultObject.Value);
			}
			return true;
		}

		private static void OnWorkItem(System.Object state)
		{
			// Registration has to finish before the run loop runs on the same pool thread.
			Register();
			// Blocks until CFRunLoopStop is called on listener. Arrival and removal callbacks are
			// delivered on this thread.
			CFNative.CFRunLoopRun();
		}

		public static void StopMonitor()
		{
			lock (syncRoot)
			{
				// Only a valid port is torn down, so calling this before Register or calling it
				// twice does nothing.
				if (session.IsValid())
				{
					System.IntPtr notifyHandle = MacNativeMethods.IONotificationPortGetRunLoopSource(session);
					if (IntPtrInequality.AreDifferent(notifyHandle, System.IntPtr.Zero))
					{
						// The mode string must match the one passed to CFRunLoopAddSource in
						// Register, or the source added there is not removed.
						CFNative.CFRunLoopRemoveSource(listener, notifyHandle, NCE.I(6148));
					}
					MacNativeMethods.IONotificationPortDestroy(session);
					// The port is gone: the wrapper must not release it again as an IOKit object.
					session.SetHandleAsInvalid();
					session = DefaultIOObjectHandle.Value;
					// Stopping the run loop ends CFRunLoopRun in OnWorkItem and frees its pool
					// thread.
					CFNative.CFRunLoopStop(listener);
				}
			}
		}

		private static void Register()
		{
			kern_return_t status = kern_return_t.SUCCESS;
			System.IntPtr deviceList;
			// The master port is needed to create the notification port. It is deallocated at the
			// end of the success branch, whether or not the port was set up.
			MacNativeMethods.IOMasterPort(0U, out deviceList);
			if (status == 0 && IntPtrInequality.AreDifferent(deviceList, System.IntPtr.Zero))
			{
				session = MacNativeMethods.IONotificationPortCreate(deviceList);
				if (session.IsValid())
				{
					System.IntPtr notifyHandle = MacNativeMethods.IONotificationPortGetRunLoopSource(session);
					if (IntPtrInequality.AreDifferent(notifyHandle, System.IntPtr.Zero))
					{
						// Captures the run loop of this thread, which OnWorkItem enters next, so
						// notifications arrive here and StopMonitor knows which loop to stop.
						listener = CFNative.CFRunLoopGetCurrent();
						CFNative.CFRunLoopAddSource(listener, notifyHandle, NCE.I(6148));
						if (arrivalCallbackCache == null)
						{
							arrivalCallbackCache = new IOServiceMatchingCallback(OnDevicesArrived);
						}
						arrivalCallback = arrivalCallbackCache;
						System.IntPtr arrived;
						// Registers for services matching kIOUSBDeviceClassName with the
						// notification type from NCE.I(6191). IOKit returns an iterator over the
						// devices already attached.
						status = MacNativeMethods.IOServiceAddMatchingNotification(session, NCE.I(6191), MacNativeMethods.IOServiceMatching(IOKitDefines.kIOUSBDeviceClassName), arrivalCallback, System.IntPtr.Zero, out arrived);
						// Draining the first iterator reports the devices already attached and
						// arms the notification. IOKit sends no further arrival callbacks until
						// the iterator has been walked to its end.
						OnDevicesArrived(System.IntPtr.Zero, arrived);
						if (removalCallbackCache == null)
						{
							removalCallbackCache = new IOServiceMatchingCallback(OnDevicesRemoved);
						}
						removalCallback = removalCallbackCache;
						System.IntPtr removed;
						status = MacNativeMethods.IOServiceAddMatchingNotification(session, NCE.I(6230), MacNativeMethods.IOServiceMatching(IOKitDefines.kIOUSBDeviceClassName), removalCallback, System.IntPtr.Zero, out removed);
						// The empty body is enough: walking the removal iterator to its end arms
						// it, so later removals reach OnDevicesRemoved.
						foreach (IOObjectHandle removedDevice in new IOIteratorEnumerable(removed, false))
						{
						}
					}
				}
				MacNativeMethods.mach_port_deallocate(MacNativeMethods.mach_task_self(), deviceList);
				return;
			}
			// Reached when the check above fails. No source is added, so CFRunLoopRun in
			// OnWorkItem returns at once because the run loop has nothing to wait on.
			System.Console.WriteLine(NCE.I(6267), status);
		}

		/// <summary>
		/// Returns the handle of the record that GetDeviceInfo(id) finds, or null when there is
		/// none. The cast throws InvalidCastException if that handle is not an IOObjectHandle.
		/// </summary>
		public static IOObjectHandle I(System.String id)
		{
			DeviceHelper.USB_DEVICE_NODE_INFO device = GetDeviceInfo(id);
			if (device != null)
			{
				return IOObjectHandleCast.From(device.handle);
			}
			return null;
		}

		/// <summary>
		/// Lookup order is devices reported through DeviceHelper, then this cache, then a fresh
		/// registry read through DeviceHelper.GetDeviceNodeInst. That last path also caches the
		/// result. Null comes back when all three fail.
		/// </summary>
		public static DeviceHelper.USB_DEVICE_NODE_INFO GetDeviceInfo(System.String id)
		{
			if (DeviceHelper.IsReported(id))
				return DeviceHelper.GetReportedDeviceInfo(id);
			DeviceHelper.USB_DEVICE_NODE_INFO device;
			if (!devicesById.TryGetValue(id, out device))
			{
				IOObjectHandle handle = DeviceHelper.GetDeviceNodeInst(id);
				if (handle != null)
				{
					device = MacUsbNotifier.GetDeviceInfo(handle);
				}
			}
			return device;
		}

		/// <summary>
		/// Builds a record from one registry entry: its property dictionary, its service-plane path
		/// as the id, its name and its class name. It then adds one USBInterfaceDescInfo for each
		/// child that conforms to the USB interface class. Both dictionaries are updated, so a
		/// second call for the same path replaces the earlier record.
		/// </summary>
		public static DeviceHelper.USB_DEVICE_NODE_INFO GetDeviceInfo(IOObjectHandle handle)
		{
			if (!handle.IsValid())
			{
				return null;
			}
			NSDictionary info;
			kern_return_t status = MacNativeMethods.IORegistryEntryCreateCFProperties(handle, out info, IOKitDefines.kCFAllocatorDefault, 0U);
			// Without the property dictionary no record is made and nothing is cached.
			if (status != 0)
			{
				return null;
			}
			// The buffers are sized at 512 characters for the id and 256 for the name and
			// description; longer values depend on how IOKit fills them.
			System.Text.StringBuilder idBuilder = new System.Text.StringBuilder(512);
			status = MacNativeMethods.IORegistryEntryGetPath(handle, IOKitDefines.kIOServicePlane, idBuilder);
			System.String id = idBuilder.ToString();
			System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder(256);
			status = MacNativeMethods.IORegistryEntryGetName(handle, nameBuilder);
			System.Text.StringBuilder descriptionBuilder = new System.Text.StringBuilder(256);
			status = MacNativeMethods.IOObjectGetClass(handle, descriptionBuilder);
			// A second handle with owns-handle true wraps the same raw pointer, so the device's
			// lifetime is tied to ownedHandle and not to the enumerated handle.
			IOObjectHandle ownedHandle = new IOObjectHandle(handle.DangerousGetHandle(), true);
			ownedHandle.Release();
			DeviceHelper.USB_DEVICE_NODE_INFO device = new DeviceHelper.USB_DEVICE_NODE_INFO(ownedHandle, id, nameBuilder.ToString(), info)
			{
				ClassName = descriptionBuilder.ToString()
			};
			System.IntPtr interfaces;
			status = MacNativeMethods.IORegistryEntryGetChildIterator(handle, IOKitDefines.kIOServicePlane, out interfaces);
			// Interfaces are only added when listing them succeeds, so a device can be cached with
			// an empty Interfaces list.
			if (status == 0)
			{
				// Each child whose properties can be read is tested, and only USB interface
				// children are added. Other children, such as non-interface services, are skipped.
				foreach (IOObjectHandle child in new IOIteratorEnumerable(interfaces, false))
				{
					NSDictionary childInfo;
					status = MacNativeMethods.IORegistryEntryCreateCFProperties(child, out childInfo, IOKitDefines.kCFAllocatorDefault, 0U);
					if (status == 0)
					{
						if (MacNativeMethods.IOObjectConformsTo(child, IOKitDefines.kIOUSBInterfaceClassName))
						{
							DeviceHelper.USBInterfaceDescInfo entry = new DeviceHelper.USBInterfaceDescInfo(childInfo);
							device.Interfaces.Add(entry);
						}
					}
				}
			}
			// Keyed by the path read above, so two handles to the same registry entry share one
			// record.
			devicesById[id] = device;
			// Keyed by the raw pointer of the handle passed in, so OnDevicesRemoved can map the
			// handle it receives back to this id.
			idsByHandle[handle.DangerousGetHandle()] = device.Id;
			return device;
		}

		/// <summary>
		/// Only vendor 1452 is filtered. Its products below 4609 or above 32769 are ignored, as are
		/// 5121, 5122 and 5376 inside that range; every other vendor passes. For example, product
		/// 4608 is ignored, 4609 passes and 5122 is ignored.
		/// </summary>
		private static System.Boolean IsIgnoredDevice(System.Int32 productId, System.Int32 vendorId)
		{
			if (vendorId == 1452)
			{
				if (4609 > productId || productId > 32769)
				{
					return true;
				}
				switch (productId)
				{
					case 5121:
					case 5122:
					case 5376:
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Called by IOKit on the run-loop thread and once directly from Register. Every device is
		/// cached by GetDeviceInfo even when it is then filtered out, so filtering skips only the
		/// events.
		/// </summary>
		private static void OnDevicesArrived(System.IntPtr context, System.IntPtr list)
		{
			foreach (IOObjectHandle handle in new IOIteratorEnumerable(list, false))
			{
				DeviceHelper.USB_DEVICE_NODE_INFO device = MacUsbNotifier.GetDeviceInfo(handle);
				if (device != null)
				{
					if (!IsIgnoredDevice(device.idProduct, device.idVendor))
					{
						RaiseArrived(device);
					}
				}
			}
		}

		/// <summary>
		/// Only handles first seen by GetDeviceInfo(handle) are known. An unknown handle is skipped
		/// without raising an event.
		/// </summary>
		private static void OnDevicesRemoved(System.IntPtr context, System.IntPtr list)
		{
			foreach (IOObjectHandle handle in new IOIteratorEnumerable(list, false))
			{
				System.IntPtr key = handle.DangerousGetHandle();
				System.String id;
				if (idsByHandle.TryGetValue(key, out id))
				{
					// Goes through GetDeviceInfo(id), so a device that DeviceHelper reports takes
					// precedence over this cache.
					DeviceHelper.USB_DEVICE_NODE_INFO device = GetDeviceInfo(id);
					if (device != null)
					{
						// Subscribers get the record before its handle is closed, so they can
						// still use device.handle during the event.
						RaiseRemoved(device);
						System.Runtime.InteropServices.SafeHandle deviceHandle = device.handle;
						if (deviceHandle != null)
						{
							deviceHandle.Close();
							// The cached record stays in devicesById but no longer holds the
							// closed handle.
							device.handle = DefaultSafeHandle.Value;
						}
					}
					// The mapping is removed even when no record was found, so a repeated removal
					// for the same pointer is ignored.
					idsByHandle.Remove(key);
				}
			}
		}

		private static void RaiseArrived(DeviceHelper.USB_DEVICE_NODE_INFO device)
		{
			Raise(device, true);
		}

		private static void RaiseRemoved(DeviceHelper.USB_DEVICE_NODE_INFO device)
		{
			Raise(device, false);
		}

		/// <summary>
		/// Copies the event to a local before the null check, so a subscriber that unsubscribes
		/// concurrently cannot cause a null invoke. The StartMonitor handler gets an
		/// EnumDevNodeInfo built from the record, with status OK for both arrivals and removals.
		/// </summary>
		private static void Raise(DeviceHelper.USB_DEVICE_NODE_INFO device, System.Boolean arrived)
		{
			USBDeviceChangedHandler handler = DeviceChanged;
			if (handler != null)
			{
				handler.Invoke(device, arrived);
			}
			if (deviceHandler != null)
			{
				deviceHandler.Invoke(new DeviceHelper.EnumDevNodeInfo(device.handle, device.Id, device.ClassGuid, DeviceHelper.DevNodeStatus.OK), arrived);
			}
		}
	}

	/// <summary>
	/// Most methods build a ProcessStartInfo, usually for the configured DriverHelperPath, fill its
	/// arguments from NCE.I format strings and pass it to Launch. The service methods instead act
	/// in process through ServiceController.
	/// </summary>
	public static class DriverInstallerUtils
	{
		/// <summary>
		/// ChangeDeviceNodeState puts these on the command line by name, so renaming a member
		/// changes what the helper receives.
		/// </summary>
		public enum DeviceNodeStateChange : System.Int32
		{
			Enable = 1,
			Disable = 2,
			PropChange = 3,
			Start = 4,
			Stop = 5
		}

		/// <summary>
		/// RequestServiceChange formats these by name as well, so a member name here is part of the
		/// helper's command line.
		/// </summary>
		public enum ServiceAction : System.Int32
		{
			Start = 1,
			Stop = 2,
			Pause = 3,
			Contune = 4,
			Disable = 5
		}

		/// <summary>
		/// Delegate for IsDeviceReady, created on the first in-process RescanDrivers call and
		/// reused after that.
		/// </summary>
		private static USK readyCheck;

		public static void ReleaseInstaller()
		{
		}

		private static IDeviceTask Launch(System.Diagnostics.ProcessStartInfo startInfo)
		{
			return StartHelper(startInfo);
		}

		/// <summary>
		/// Returns a ProcessRunTask for the prepared start info. Verb is set from NCE.I(6360) only
		/// when elevate is true.
		/// </summary>
		private static IDeviceTask StartHelper(System.Diagnostics.ProcessStartInfo startInfo)
		{
			System.Boolean elevate;
			if (SOK.Z)
			{
				elevate = !SOK.Z;
			}
			else
			{
				elevate = false;
			}
			if (elevate)
			{
				startInfo.Verb = NCE.I(6360);
			}
			// Set for every launch and overrides whatever the caller chose. Verb and
			// ErrorDialogParentHandle take effect only with shell execute.
			startInfo.UseShellExecute = true;
			// The helper is wrapped in a ProcessRunTask with no sync-completed handler, so the caller
			// gets an IDeviceTask back at once and does not wait for the helper process here.
			ProcessRunTask task = new ProcessRunTask(startInfo, (ZALRELIN.Device.SyncCompletedHandler)null, DefaultObject.Value);
			return task;
		}

		/// <summary>
		/// The action goes in by enum name; for example, DeviceNodeStateChange.Disable is formatted
		/// as "Disable".
		/// </summary>
		public static IDeviceTask ChangeDeviceNodeState(System.String deviceId, DeviceNodeStateChange action)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			startInfo.Arguments = System.String.Format(NCE.I(6371), action.ToString(), deviceId);
			return Launch(startInfo);
		}

		/// <summary>
		/// The values are joined with NCE.I(6410) and placed last, and extended appends NCE.I(6422)
		/// to the command part. The parts are concatenated without any quoting added here, and
		/// ownerHandle is written as its decimal ToString. A null values array makes String.Join
		/// throw ArgumentNullException.
		/// </summary>
		public static IDeviceTask InstallInfDriver(System.IntPtr ownerHandle, System.String target, System.String[] values, System.Boolean extended)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			startInfo.ErrorDialogParentHandle = ownerHandle;
			startInfo.CreateNoWindow = true;
			startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			System.String joined = System.String.Join(NCE.I(6410), values);
			System.String command = NCE.I(6413);
			if (extended)
			{
				command = StringPairConcatenation.Of(command, NCE.I(6422));
			}
			startInfo.Arguments = StringArrayConcatenation.Of(new System.String[] { command, ownerHandle.ToString(), NCE.I(6437), target, NCE.I(6442), joined });
			return Launch(startInfo);
		}

		/// <summary>
		/// Guid.Empty selects the format without a class id. Any other guid is added using the
		/// NCE.I(6496) format specifier, and InvariantInfo keeps number formatting independent of
		/// the current culture.
		/// </summary>
		public static IDeviceTask I(System.IntPtr ownerHandle, System.String target, System.Guid classId)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			startInfo.ErrorDialogParentHandle = ownerHandle;
			startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			startInfo.CreateNoWindow = true;
			if (GuidInequality.AreDifferent(classId, System.Guid.Empty))
			{
				startInfo.Arguments = System.String.Format(System.Globalization.NumberFormatInfo.InvariantInfo, NCE.I(6447), ownerHandle, target, classId.ToString(NCE.I(6496)));
			}
			else
			{
				startInfo.Arguments = System.String.Format(System.Globalization.NumberFormatInfo.InvariantInfo, NCE.I(6499), ownerHandle, target);
			}
			return Launch(startInfo);
		}

		/// <summary>
		/// Passes the path, its arguments, the owner handle and the path's directory to the helper.
		/// GetDirectoryName returns null for a root path, and String.Format writes null as an empty
		/// string.
		/// </summary>
		public static IDeviceTask I(System.IntPtr ownerHandle, System.String path, System.String arguments)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			startInfo.ErrorDialogParentHandle = ownerHandle;
			startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			startInfo.CreateNoWindow = true;
			System.String directory = System.IO.Path.GetDirectoryName(path);
			startInfo.Arguments = System.String.Format(System.Globalization.NumberFormatInfo.InvariantInfo, NCE.I(6540), path, arguments, ownerHandle, directory);
			return Launch(startInfo);
		}

		/// <summary>
		/// Runs the given executable itself, not the helper, with its own directory as the working
		/// directory.
		/// </summary>
		public static IDeviceTask InstallExeDriver(System.IntPtr ownerHandle, System.String path, System.String arguments)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(path, arguments);
			startInfo.ErrorDialogParentHandle = ownerHandle;
			startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(path);
			startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			startInfo.CreateNoWindow = true;
			return Launch(startInfo);
		}

		public static IDeviceTask PreInstallInfDriver(System.IntPtr ownerHandle, System.String target)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			startInfo.ErrorDialogParentHandle = ownerHandle;
			startInfo.UseShellExecute = true;
			startInfo.CreateNoWindow = true;
			startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			startInfo.Arguments = System.String.Format(NCE.I(6591), target);
			return Launch(startInfo);
		}

		/// <summary>
		/// No window settings are made here, so the helper starts with the default window style.
		/// </summary>
		public static IDeviceTask InstallCert(System.String target)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			startInfo.Arguments = System.String.Format(NCE.I(6616), target);
			return Launch(startInfo);
		}

		/// <summary>
		/// changed becomes true only when the service was Paused or Stopped. The task reports
		/// whether the service is Running after the wait. Any exception is logged and gives null,
		/// including a missing service (reading Status throws) or a wait that times out.
		/// </summary>
		public static IDeviceTask StartService(System.String serviceName, out System.Boolean changed)
		{
			changed = false;
			try
			{
				System.Boolean elevate;
				if (SOK.Z)
				{
					elevate = !SOK.Z;
				}
				else
				{
					elevate = false;
				}
				using (System.ServiceProcess.ServiceController controller = new System.ServiceProcess.ServiceController(serviceName))
				{
					switch (controller.Status)
					{
						case System.ServiceProcess.ServiceControllerStatus.Paused:
						{
							changed = true;
							if (elevate)
							{
								return RequestServiceChange(controller, ServiceAction.Contune);
							}
							controller.Continue();
							// After Continue or Start, control falls into the wait, so the
							// returned task reflects the state after up to 30 seconds.
							goto case System.ServiceProcess.ServiceControllerStatus.StartPending;
						}
						case System.ServiceProcess.ServiceControllerStatus.Stopped:
						{
							changed = true;
							if (elevate)
							{
								return RequestServiceChange(controller, ServiceAction.Start);
							}
							controller.Start();
							goto case System.ServiceProcess.ServiceControllerStatus.StartPending;
						}
						case System.ServiceProcess.ServiceControllerStatus.StartPending:
						case System.ServiceProcess.ServiceControllerStatus.ContinuePending:
						{
							// If Running is not reached within 30 seconds, WaitForStatus throws
							// and the catch below returns null rather than a false task.
							controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, System.TimeSpan.FromSeconds(30));
							break;
						}
					}
					// For states not handled above, such as Running, nothing is changed and the
					// task just reports whether the service is running.
					return new TTK(controller.Status == System.ServiceProcess.ServiceControllerStatus.Running, (ZALRELIN.Device.SyncCompletedHandler)null, DefaultObject.Value);
				}
			}
			catch (System.Exception exception)
			{
				VPK.I(NCE.I(6637), exception);
			}
			return null;
		}

		/// <summary>
		/// Mirrors StartService: every active or paused state is asked to stop, StopPending only
		/// waits, and the task reports whether the service is Stopped. A timeout or any other
		/// exception is logged and gives null.
		/// </summary>
		public static IDeviceTask StopService(System.String serviceName, out System.Boolean changed)
		{
			changed = false;
			try
			{
				System.Boolean elevate;
				if (SOK.Z)
				{
					elevate = !SOK.Z;
				}
				else
				{
					elevate = false;
				}
				using (System.ServiceProcess.ServiceController controller = new System.ServiceProcess.ServiceController(serviceName))
				{
					switch (controller.Status)
					{
						case System.ServiceProcess.ServiceControllerStatus.StartPending:
						case System.ServiceProcess.ServiceControllerStatus.Running:
						case System.ServiceProcess.ServiceControllerStatus.ContinuePending:
						case System.ServiceProcess.ServiceControllerStatus.PausePending:
						case System.ServiceProcess.ServiceControllerStatus.Paused:
						{
							changed = true;
							if (elevate)
							{
								return RequestServiceChange(controller, ServiceAction.Stop);
							}
							controller.Stop();
							// After Stop, control falls into the StopPending wait, so the returned
							// task reflects the state after up to 30 seconds.
							goto case System.ServiceProcess.ServiceControllerStatus.StopPending;
						}
						case System.ServiceProcess.ServiceControllerStatus.StopPending:
						{
							controller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, System.TimeSpan.FromSeconds(30));
							break;
						}
					}
					return new TTK(controller.Status == System.ServiceProcess.ServiceControllerStatus.Stopped, (ZALRELIN.Device.SyncCompletedHandler)null, DefaultObject.Value);
				}
			}
			catch (System.Exception exception)
			{
				VPK.I(NCE.I(6637), exception);
			}
			return null;
		}

		/// <summary>
		/// Hands the change to the helper process. The service name and the action's enum name fill
		/// the format, for example ServiceAction.Start becomes "Start".
		/// </summary>
		private static IDeviceTask RequestServiceChange(System.ServiceProcess.ServiceController controller, ServiceAction action)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			startInfo.Arguments = System.String.Format(NCE.I(6678), controller.ServiceName, action);
			return Launch(startInfo);
		}

		/// <summary>
		/// Launches the helper with fixed arguments when SOK.Z is true. Otherwise it returns a task
		/// built with false and starts nothing.
		/// </summary>
		public static IDeviceTask kj()
		{
			if (SOK.Z)
			{
				System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
				startInfo.Arguments = NCE.I(6721);
				return Launch(startInfo);
			}
			return new TTK(false, (ZALRELIN.Device.SyncCompletedHandler)null, DefaultObject.Value);
		}

		/// <summary>
		/// A null or empty target selects the fixed argument string NCE.I(6761) instead of the
		/// formatted one.
		/// </summary>
		public static IDeviceTask Z(System.String target)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			if (!System.String.IsNullOrEmpty(target))
			{
				startInfo.Arguments = System.String.Format(NCE.I(6736), target);
			}
			else
			{
				startInfo.Arguments = NCE.I(6761);
			}
			return Launch(startInfo);
		}

		/// <summary>
		/// When no elevation is needed, the drivers are rescanned in process on an ITK
		/// task instead of launching the helper.
		/// </summary>
		public static IDeviceTask RescanDrivers(System.String deviceId)
		{
			System.Boolean elevate;
			if (SOK.Z)
			{
				elevate = !SOK.Z;
			}
			else
			{
				elevate = false;
			}
			if (elevate)
			{
				return Z(deviceId);
			}
			if (readyCheck == null)
			{
				readyCheck = new USK(IsDeviceReady);
			}
			// The device id travels as the task's state and is read back in IsDeviceReady.
			ITK task = new ITK(readyCheck, (System.Object)deviceId);
			task.IB(true);
			return task;
		}

		/// <summary>
		/// Returns null without launching anything when target is null or empty.
		/// </summary>
		public static IDeviceTask BB(System.String target)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(ZALRELIN.Configuration.BaseConfig.Instance.Drivers.DriverHelperPath);
			if (!System.String.IsNullOrEmpty(target))
			{
				startInfo.Arguments = System.String.Format(NCE.I(6774), target);
			}
			else
			{
				return null;
			}
			return Launch(startInfo);
		}

		public static IDeviceTask CB(System.String target)
		{
			return BB(target);
		}

		/// <summary>
		/// Runs fileName directly. Null or empty arguments give null without launching, and the
		/// window is hidden only on the launch path.
		/// </summary>
		public static IDeviceTask CreateIpodConfig(System.String arguments, System.String fileName)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(fileName);
			if (!System.String.IsNullOrEmpty(arguments))
			{
				startInfo.Arguments = arguments;
				startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			}
			else
			{
				return null;
			}
			return Launch(startInfo);
		}

		/// <summary>
		/// StringTryCast gives null when state is not a string, and that null is passed on to
		/// DeviceHelper.RescanDrivers.
		/// </summary>
		private static System.Boolean IsDeviceReady(ITK task, System.Object state)
		{
			System.String deviceId = StringTryCast.From(state);
			return DeviceHelper.RescanDrivers(deviceId);
		}

		/// <summary>
		/// GetProcessById throws ArgumentException when no process has that id, and the exception
		/// reaches the caller.
		/// </summary>
		public static void KillProcess(System.Int32 processId)
		{
			System.Diagnostics.Process.GetProcessById(processId).Kill();
		}

		/// <summary>
		/// The name argument is replaced with an empty string on entry, so the log message holds a
		/// name only if ProcessName was read before the failure. Any exception, for example from an
		/// exited or inaccessible process, is logged here and not rethrown.
		/// </summary>
		public static void KillProcess(System.Diagnostics.Process process, System.String name)
		{
			name = System.String.Empty;
			try
			{
				if (SOK.Z)
				{
					if (!process.HasExited)
					{
						if (System.String.IsNullOrEmpty(name))
						{
							name = process.ProcessName;
						}
						process.Kill();
						// The process object is disposed only on this branch; the other branch
						// kills by id through a fresh Process object.
						process.Dispose();
					}
				}
				else
				{
					KillProcess(process.Id);
				}
			}
			catch (System.Exception exception)
			{
				VPK.I(System.String.Format(NCE.I(6817), name), exception);
			}
		}
	}

	[TNK]
	public static class ServiceHelper
	{
		public static IDeviceTask StartService(System.String serviceName, out System.Boolean changed)
		{
			return DriverInstallerUtils.StartService(serviceName, out changed);
		}

		public static IDeviceTask StopService(System.String serviceName, out System.Boolean changed)
		{
			return DriverInstallerUtils.StopService(serviceName, out changed);
		}

		[TNK]
		public static ServiceStartType GetStartType(System.ServiceProcess.ServiceController controller)
		{
			// Goes through the service name, so the result comes from the registry and not from
			// the controller's own state.
			return GetStartType(controller.ServiceName);
		}

		/// <summary>
		/// Reads the service's start value from the registry and casts it to ServiceStartType. A missing key or
		/// value, or any exception, gives ServiceStartType.I; exceptions are logged through VPK.Z.
		/// </summary>
		public static ServiceStartType GetStartType(System.String serviceName)
		{
			try
			{
				// The key path comes from NCE.I(6872) with the service name inserted. OpenSubKey
				// returns null when the key is absent, which falls through to ServiceStartType.I.
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(System.String.Format(NCE.I(6872), serviceName)))
				{
					if (key != null)
					{
						System.Object value = key.GetValue(NCE.I(6947));
						if (value != null)
						{
							// Unboxing succeeds only when the boxed registry value has the enum's
							// underlying type. A mismatch throws InvalidCastException, which the
							// catch turns into ServiceStartType.I.
							return (ServiceStartType) value;
						}
					}
				}
			}
			catch (System.Exception exception)
			{
				VPK.Z(NCE.I(6958), exception);
			}
			return ServiceStartType.I;
		}
	}

	internal sealed class IntPtrArrayNativeLength
	{
		/// <summary>
		/// The length goes through UInt32 before UIntPtr, so a 3-element array gives 3 and an empty
		/// one gives 0. A null array throws NullReferenceException.
		/// </summary>
		internal static System.UIntPtr Of(System.IntPtr[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class DoubleArrayNativeLength
	{
		internal static System.UIntPtr Of(System.Double[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class NullableInt64TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			// Returns the handle of Nullable<Int64>, which is a different type from Int64.
			return typeof(System.Nullable<System.Int64>).TypeHandle;
		}
	}

	internal sealed class DateTimeArrayTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.DateTime[]).TypeHandle;
		}
	}

	internal sealed class Int32ArrayFactory
	{
		internal static System.Int32[] Create(System.Int32 length)
		{
			// Each element starts at zero. A negative length throws OverflowException.
			return new System.Int32[length];
		}
	}

	internal sealed class UInt64ArrayNativeLength
	{
		internal static System.UIntPtr Of(System.UInt64[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class DateTimeArrayTryCast
	{
		internal static System.DateTime[] From(System.Object value)
		{
			// An as-cast gives null both for null and for an object of another type, and never
			// throws.
			return value as System.DateTime[];
		}
	}

	internal sealed class LibMtpPlaylistStructTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(LIBMTP_playlist_struct).TypeHandle;
		}
	}

	internal sealed class CEE
	{
		internal static LZD I(System.Object value)
		{
			// Unlike the as-casts in this file, this direct cast throws InvalidCastException when
			// value has another type.
			return (LZD)value;
		}
	}

	internal sealed class Int64ArrayNativeLength
	{
		internal static System.UIntPtr Of(System.Int64[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class NullableUInt64TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Nullable<System.UInt64>).TypeHandle;
		}
	}

	internal sealed class BooleanArrayTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Boolean[]).TypeHandle;
		}
	}

	internal sealed class StringPairConcatenation
	{
		internal static System.String Of(System.String first, System.String second)
		{
			// String concatenation treats a null operand as empty, so ("a", null) gives "a".
			return first + second;
		}
	}

	internal sealed class Int32ArrayNativeLength
	{
		internal static System.UIntPtr Of(System.Int32[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class BooleanArrayTryCast
	{
		internal static System.Boolean[] From(System.Object value)
		{
			return value as System.Boolean[];
		}
	}

	internal sealed class StringTripleConcatenation
	{
		internal static System.String Of(System.String first, System.String second, System.String third)
		{
			// Null parts act as empty strings, so (null, "b", null) gives "b".
			return first + second + third;
		}
	}

	internal sealed class EEE
	{
		internal static System.Boolean I(System.String left, System.String right)
		{
			// Uses string equality, which compares characters ordinally; two nulls are equal and
			// null never equals "".
			return left == right;
		}
	}

	internal sealed class UInt16ArrayNativeLength
	{
		internal static System.UIntPtr Of(System.UInt16[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class NullableDoubleTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Nullable<System.Double>).TypeHandle;
		}
	}

	internal sealed class NullableGuidReset
	{
		internal static void Reset(ref System.Nullable<System.Guid> value)
		{
			// Clears the caller's variable through ref, leaving it with no value.
			value = null;
		}
	}

	internal sealed class IPortableDeviceValuesCast
	{
		internal static IPortableDeviceValues From(System.Object value)
		{
			return (IPortableDeviceValues)value;
		}
	}

	internal sealed class Int16ArrayNativeLength
	{
		internal static System.UIntPtr Of(System.Int16[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class LibMtpDevicestorageStructTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(LIBMTP_devicestorage_struct).TypeHandle;
		}
	}

	internal sealed class GEE
	{
		internal static MZD I(System.Object value)
		{
			return (MZD)value;
		}
	}

	internal sealed class BooleanArrayNativeLength
	{
		internal static System.UIntPtr Of(System.Boolean[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class NullableDecimalTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Nullable<System.Decimal>).TypeHandle;
		}
	}

	internal sealed class IntPtrEquality
	{
		internal static System.Boolean AreEqual(System.IntPtr left, System.IntPtr right)
		{
			return left == right;
		}
	}

	internal sealed class UInt32ArrayNativeLength
	{
		internal static System.UIntPtr Of(System.UInt32[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class HHE
	{
		internal static SAE I(System.Object value)
		{
			return (SAE)value;
		}
	}

	internal sealed class LibMtpFolderStructTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(LIBMTP_folder_struct).TypeHandle;
		}
	}

	internal sealed class ObjectArrayFactory
	{
		internal static System.Object[] Create(System.Int32 length)
		{
			return new System.Object[length];
		}
	}

	internal sealed class IntPtrFromInt32
	{
		internal static System.IntPtr From(System.Int32 value)
		{
			// Any Int32 fits in IntPtr on both 32-bit and 64-bit processes, so this never throws.
			return new System.IntPtr(value);
		}
	}

	internal sealed class DecimalTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Decimal).TypeHandle;
		}
	}

	internal sealed class LibMtpFileStructTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(LIBMTP_file_struct).TypeHandle;
		}
	}

	internal sealed class Int16TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Int16).TypeHandle;
		}
	}

	internal sealed class PROPVARIANTReset
	{
		internal static void Reset(ref PROPVARIANT value)
		{
			// Replaces the caller's struct with its default, which zeroes every field.
			value = default(PROPVARIANT);
		}
	}

	internal sealed class NullableDateTimeTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Nullable<System.DateTime>).TypeHandle;
		}
	}

	internal sealed class JHE
	{
		internal static QAE I(System.Object value)
		{
			return (QAE)value;
		}
	}

	internal sealed class CharArrayFactory
	{
		internal static System.Char[] Create(System.Int32 length)
		{
			return new System.Char[length];
		}
	}

	internal sealed class UInt16TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.UInt16).TypeHandle;
		}
	}

	internal sealed class NullableBooleanTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Nullable<System.Boolean>).TypeHandle;
		}
	}

	internal sealed class KHE
	{
		internal static JAE[] I(System.Int32 length)
		{
			return new JAE[length];
		}
	}

	internal sealed class LDE
	{
		internal static System.UIntPtr I(System.String[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class Int32TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Int32).TypeHandle;
		}
	}

	internal sealed class LHE
	{
		internal static YAE[] I(System.Int32 length)
		{
			return new YAE[length];
		}
	}

	internal sealed class LibMtpRawDeviceStructReset
	{
		internal static void Reset(ref LIBMTP_raw_device_struct value)
		{
			value = default(LIBMTP_raw_device_struct);
		}
	}

	internal sealed class UInt32TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.UInt32).TypeHandle;
		}
	}

	internal sealed class NullableByteTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Nullable<System.Byte>).TypeHandle;
		}
	}

	internal sealed class StringArrayTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.String[]).TypeHandle;
		}
	}

	internal sealed class MHE
	{
		internal static ZAE[] I(System.Int32 length)
		{
			return new ZAE[length];
		}
	}

	internal sealed class LibMtpMtpdeviceStructReset
	{
		internal static void Reset(ref LIBMTP_mtpdevice_struct value)
		{
			value = default(LIBMTP_mtpdevice_struct);
		}
	}

	internal sealed class Int64TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Int64).TypeHandle;
		}
	}

	internal sealed class StringArrayTryCast
	{
		internal static System.String[] From(System.Object value)
		{
			return value as System.String[];
		}
	}

	internal sealed class NHE
	{
		internal static System.UIntPtr I(YAE[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class IOObjectHandleCast
	{
		internal static IOObjectHandle From(System.Object value)
		{
			return (IOObjectHandle)value;
		}
	}

	internal sealed class LibMtpMtpdeviceStructTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(LIBMTP_mtpdevice_struct).TypeHandle;
		}
	}

	internal sealed class UInt64TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.UInt64).TypeHandle;
		}
	}

	internal sealed class ByteTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Byte).TypeHandle;
		}
	}

	internal sealed class Int16ArrayTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Int16[]).TypeHandle;
		}
	}

	internal sealed class OHE
	{
		internal static VAE I(System.Object value)
		{
			return value as VAE;
		}
	}

	internal sealed class AndroidVenderIdsTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(ZALRELIN.Device.Interop.AndroidVenderIds).TypeHandle;
		}
	}

	internal sealed class Int32FromIntPtr
	{
		internal static System.Int32 From(System.IntPtr value)
		{
			// The explicit conversion is checked: in a 64-bit process, a value outside the Int32
			// range throws OverflowException.
			return (System.Int32)value;
		}
	}

	internal sealed class DateTimeTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.DateTime).TypeHandle;
		}
	}

	internal sealed class NullableSByteTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Nullable<System.SByte>).TypeHandle;
		}
	}

	internal sealed class Int16ArrayTryCast
	{
		internal static System.Int16[] From(System.Object value)
		{
			return value as System.Int16[];
		}
	}

	internal sealed class IntPtrFromInt64
	{
		internal static System.IntPtr From(System.Int64 value)
		{
			// In a 32-bit process a value outside the Int32 range throws OverflowException; in a
			// 64-bit process every value fits.
			return new System.IntPtr(value);
		}
	}

	internal sealed class BooleanTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Boolean).TypeHandle;
		}
	}

	internal sealed class UInt16ArrayTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.UInt16[]).TypeHandle;
		}
	}

	internal sealed class USBDeviceChangedHandlerCast
	{
		internal static USBDeviceChangedHandler From(System.Object value)
		{
			return (USBDeviceChangedHandler)value;
		}
	}

	internal sealed class IntPtrInequality
	{
		internal static System.Boolean AreDifferent(System.IntPtr left, System.IntPtr right)
		{
			// Used with Guid-free pointer checks such as comparing IOKit handles against
			// IntPtr.Zero in MacUsbNotifier.
			return left != right;
		}
	}

	internal sealed class LibMtpRawDeviceStructTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(LIBMTP_raw_device_struct).TypeHandle;
		}
	}

	internal sealed class DoubleTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Double).TypeHandle;
		}
	}

	internal sealed class SByteTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.SByte).TypeHandle;
		}
	}

	internal sealed class UInt16ArrayTryCast
	{
		internal static System.UInt16[] From(System.Object value)
		{
			return value as System.UInt16[];
		}
	}

	internal sealed class SCE
	{
		internal static System.UIntPtr I(System.Byte[] values)
		{
			return new System.UIntPtr((System.UInt32)values.Length);
		}
	}

	internal sealed class LibMtpFileStructReset
	{
		internal static void Reset(ref LIBMTP_file_struct value)
		{
			value = default(LIBMTP_file_struct);
		}
	}

	internal sealed class StringTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.String).TypeHandle;
		}
	}

	internal sealed class NullableInt16TypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Nullable<System.Int16>).TypeHandle;
		}
	}

	internal sealed class Int32ArrayTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.Int32[]).TypeHandle;
		}
	}

	internal sealed class IntPtrFromPointer
	{
		internal static unsafe System.IntPtr From(void* pointer)
		{
			// Wraps the raw pointer value without copying anything it points to.
			return new System.IntPtr(pointer);
		}
	}

	internal sealed class TDE
	{
		internal static System.Byte[] I(System.Int32 length)
		{
			return new System.Byte[length];
		}
	}

	internal sealed class FILETIMEReset
	{
		internal static void Reset(ref System.Runtime.InteropServices.ComTypes.FILETIME value)
		{
			value = default(System.Runtime.InteropServices.ComTypes.FILETIME);
		}
	}

	internal sealed class Int32ArrayTryCast
	{
		internal static System.Int32[] From(System.Object value)
		{
			return value as System.Int32[];
		}
	}

	internal sealed class GuidInequality
	{
		internal static System.Boolean AreDifferent(System.Guid left, System.Guid right)
		{
			// Compares all 128 bits; InstallInfDriver's class-id overload uses it against
			// Guid.Empty to choose the format.
			return left != right;
		}
	}

	internal sealed class StringTryCast
	{
		internal static System.String From(System.Object value)
		{
			return value as System.String;
		}
	}

	internal sealed class UEE
	{
		internal static System.Double[] I(System.Int32 length)
		{
			return new System.Double[length];
		}
	}

	internal sealed class UFE
	{
		internal static System.RuntimeTypeHandle I()
		{
			return typeof(System.Nullable<System.UInt16>).TypeHandle;
		}
	}

	internal sealed class UInt32ArrayTypeHandle
	{
		internal static System.RuntimeTypeHandle Get()
		{
			return typeof(System.UInt32[]).TypeHandle;
		}
	}

	internal sealed class StringArrayConcatenation
	{
		internal static System.String Of(System.String[] parts)
		{
			// String.Concat treats null elements as empty, but a null array throws
			// ArgumentNullException.
			return System.String.Concat(parts);
		}
	}

	internal sealed class StringBuilderTryCast
	{
		internal static System.Text.StringBuilder From(System.Object value)
		{
			return value as System.Text.StringBuilder;
		}
	}

	internal sealed class UInt64ArrayFactory
	{
		internal static System.UInt64[] Create(System.Int32 length)
		{
			return new System.UInt64[length];
		}
	}
}
