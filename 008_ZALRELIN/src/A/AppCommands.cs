/*
 * Builds app-management requests and hands each one to client.InvokeIQ with the caller's callback,
 * progress callback and user state, returning whatever InvokeIQ returns. Queries use an IQPacket
 * of type get and changes use set. InstallApp carries an AppQuery with a source path and install
 * location; every other method carries an AppInfoQuery. No state is kept between calls.
 */
using ZALRELIN.Device.Android.Protocols.Packets;


namespace A
{
	internal static class AppCommands
	{
		public static JM GetRunningApps(HM client, IQResponseEventHandler callback, BKK progressCallback, object userState)
		{
			// An empty package name makes AppInfoQuery leave out the installedappinfo element, and
			// this constructor sets no param, so the request carries only the runningapp action.
			return client.InvokeIQ(new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.runningapp, string.Empty)), callback, progressCallback, userState);
		}
		public static JM GetInstalledApps(HM client, int pageSize, IQResponseEventHandler callback, WMH mode, BKK progressCallback, object userState)
		{
			// IQQuery packs pageSize into the query's param. issystem is set to true here, and the
			// mode argument goes to an InvokeIQ overload that the package-name calls do not use.
			return client.InvokeIQ(new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.read, pageSize, true)), callback, mode, progressCallback, userState);
		}
		public static JM GetBootApps(HM client, int pageSize, IQResponseEventHandler callback, WMH mode, BKK progressCallback, object userState)
		{
			// Same paged shape as GetInstalledApps but with the bootapp action. BootApp sends the
			// same action as a set with a package name instead.
			return client.InvokeIQ(new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.bootapp, pageSize, true)), callback, mode, progressCallback, userState);
		}
		public static JM GetAppInfo(HM client, string packname, IQResponseEventHandler callback, BKK progressCallback, object userState)
		{
			// Uses the same read action as GetInstalledApps. This request differs by carrying a
			// package element and no paging param.
			IQPacket packet = new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.read, packname));
			return client.InvokeIQ(packet, callback, progressCallback, userState);
		}
		public static JM ClearAppData(HM client, string packname, IQResponseEventHandler callback, BKK progressCallback, object userState)
		{
			IQPacket packet = new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.clearappdata, packname));
			return client.InvokeIQ(packet, callback, progressCallback, userState);
		}
		public static JM BootApp(HM client, string packname, IQResponseEventHandler callback, BKK progressCallback, object userState)
		{
			IQPacket packet = new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.bootapp, packname));
			return client.InvokeIQ(packet, callback, progressCallback, userState);
		}
		public static JM GetAppThumbnail(HM client, string packname, IQResponseEventHandler callback, BKK progressCallback, object userState)
		{
			IQPacket packet = new IQPacket(IQPacketType.get, new AppInfoQuery(MediaAction.thumbnail, packname));
			return client.InvokeIQ(packet, callback, progressCallback, userState);
		}
		public static JM InstallApp(HM client, string filePath, AppInstallLocation Destination, IQResponseEventHandler callback, BKK progressCallback, object userState)
		{
			return client.InvokeIQ(new IQPacket(IQPacketType.set, new AppQuery(MediaAction.add, filePath, Destination)), callback, progressCallback, userState);
		}
		public static JM RemoveApp(HM client, string packname, IQResponseEventHandler callback, BKK progressCallback, object userState)
		{
			return client.InvokeIQ(new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.remove, packname)), callback, progressCallback, userState);
		}
		public static JM MoveAppToSD(HM client, string packname, IQResponseEventHandler callback, BKK progressCallback, object userState)
		{
			return client.InvokeIQ(new IQPacket(IQPacketType.set, new AppInfoQuery(MediaAction.app2sd, packname)), callback, progressCallback, userState);
		}
	}
}
