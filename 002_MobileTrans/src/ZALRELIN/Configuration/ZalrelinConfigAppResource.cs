using System.IO;

namespace ZALRELIN.Configuration
{
	/// <summary>
	/// The settings the program ships with, from AppResource.ini in its folder: the business
	/// licence's device limit and the e-mail it is registered to, and the product's web pages.
	/// </summary>
	public class ZalrelinConfigAppResource : IniConfig
	{
		private static ZalrelinConfigAppResource appConfigAppResource;
		private static readonly object syncRoot = new object ();

		public static ZalrelinConfigAppResource AppConfigAppResource {
			get {
				lock (syncRoot) {
					if (appConfigAppResource == null)
						appConfigAppResource = new ZalrelinConfigAppResource (Path.Combine (BaseConfig.AppPath, "AppResource.ini"));
					return appConfigAppResource;
				}
			}
		}

		public ZalrelinConfigAppResource (string fileName)
			: base (fileName)
		{
			System = new BusinessSystemSettings (this);
		}

		public BusinessSystemSettings System { get; private set; }

		public class BusinessSystemSettings : BaseConfig.Settings
		{
			public BusinessSystemSettings (IniConfig config) : base (config, "System") { }

			/// <summary>How many destination phones the business licence allows; empty when none.</summary>
			public string BusinesslimitDeviceNum { get { return Read ("BusinesslimitDeviceNum", string.Empty); } }

			/// <summary>The business licence's e-mail, as LimitCommonUtil encodes it; empty when none.</summary>
			public string BusinesslimitDeviceEmail { get { return Read ("BusinesslimitDeviceEmail", string.Empty); } }
		}
	}
}
