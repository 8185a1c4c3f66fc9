namespace Multimedia.Converter
{
	using System;

	/// <summary>
	/// Provides methods for common things.
	/// </summary>
	/// <remarks>Objects of this type can neither be instantiated nor derived.</remarks>
	public static class Utility
	{
		/// <summary>
		/// Creates and returns a new instance of a class that implements <see cref="IRemoteMediaConverter"/>.
		/// </summary>
		public static IRemoteMediaConverter CreateRemoteMediaConverter()
		{
			// On Windows the converter is obtained through a local COM server; elsewhere an
			// in-process instance is created directly.
			if (SystemUtility.IsRunningOnWindows)
			{
				return (IRemoteMediaConverter)new LocalComRemoteMediaConverter();
			}
			else
			{
				BatchLog.PrintLine(String.Empty);
				return new RemoteMediaConverter();
			}
		}
	}
}
