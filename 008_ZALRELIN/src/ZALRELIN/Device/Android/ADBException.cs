/*
 * Defines the exceptions that the adb helper code throws. All of them derive from ADBException, so
 * one catch handles any adb failure while the type still tells the cases apart. Each subclass sets
 * its own message text in its constructor. Only BadADBCommandException takes an argument, and it
 * adds the rejected command to its message. Most constructors are internal, so outside code can
 * catch these types but not create them. AdbDeviceOfflineException is the exception, with a public
 * constructor.
 */
namespace ZALRELIN.Device.Android
{
	using System;

	public class ADBException : Exception
	{
		internal ADBException(string err)
			: base(err)
		{

		}
	}

	public class AdbDeviceOfflineException : ADBException
	{
		public AdbDeviceOfflineException()
			: base("adb device offline")
		{

		}
	}

	class AdbNotExistException : ADBException
	{
		internal AdbNotExistException()
			: base("error:adb.exe can not be found")
		{

		}
	}

	class ADBProblemException : ADBException
	{
		internal ADBProblemException()
			: base("error:adb.exe wrote more than 100 lines")
		{

		}
	}

	public class ADBTimeOutException : ADBException
	{
		internal ADBTimeOutException()
			: base("error:adb.exe time out")
		{

		}
	}

	class BadADBCommandException : ADBException
	{
		internal BadADBCommandException(string cmd)
			: base("error:the command can not be executed:" + cmd)
		{

		}
	}

	class DeviceOffLineException : ADBException
	{
		internal DeviceOffLineException()
			: base("error:the device is offline")
		{

		}
	}

	public class DeviceNotFoundException : ADBException
	{
		internal DeviceNotFoundException()
			: base("error: device not found")
		{
		}
	}

	public class ADBServerNoAckException : ADBException
	{
		internal ADBServerNoAckException()
			: base("error: ADB server didn't ACK")
		{
		}
	}

	public class DeviceNeedAuthException : ADBException
	{
		internal DeviceNeedAuthException()
			: base("error: device need auth")
		{
		}
	}



	public class ADBErrorClosedException : ADBException
	{
		internal ADBErrorClosedException()
			: base("error:closed")
		{

		}
	}

	class DaemonNotExistsException : ADBException
	{
		internal DaemonNotExistsException()
			: base("Daemon does not exist")
		{

		}
	}
}
