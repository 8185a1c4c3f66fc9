/*
 * One rubbish-file entry exposing two strings, a long, its RubbishFileType and its AppIgnoreType.
 */
using ZALRELIN.Device;

namespace A
{
	public interface IRubbishFile
	{
		string I
		{
			get;
		}

		long Z
		{
			get;
		}

		string AB
		{
			get;
		}

		RubbishFileType BB
		{
			get;
		}

		AppIgnoreType CB
		{
			get;
		}
	}
}
