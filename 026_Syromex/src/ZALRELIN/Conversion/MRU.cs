using System;
using ZALRELIN.Configuration;

namespace ZALRELIN.Conversion
{
	/// <summary>
	/// The converter choices in use, kept in the [Converter] section of the program's Config.ini:
	/// the extensions of converted video and audio files and the video quality.
	/// </summary>
	public class MRU
	{
		private static readonly MRU singleton = new MRU();

		public static MRU Singleton
		{
			get { return singleton; }
		}

		public ConverterConfiguration CurrentConfiguration
		{
			get { return new ConverterConfiguration(BaseConfig.Instance); }
		}

		public class ConverterConfiguration : BaseConfig.Settings
		{
			public ConverterConfiguration(IniConfig config) : base(config, "Converter") { }

			public string ExtensionOfVideoFile { get { return Read("ExtensionOfVideoFile", ".mp4"); } }

			/// <summary>
			/// The audio profile writes a raw AAC stream (container and encoder "adaa").
			/// </summary>
			public string ExtensionOfAudioFile { get { return Read("ExtensionOfAudioFile", ".aac"); } }

			public VideoQuality VideoQuality
			{
				get
				{
					VideoQuality quality;
					return Enum.TryParse(Read("VideoQuality", "Normal"), true, out quality) ? quality : VideoQuality.Normal;
				}
			}
		}
	}
}

namespace ZALRELIN.Configuration
{
	public enum VideoQuality
	{
		Normal,
		Best,
		Worst
	}
}
