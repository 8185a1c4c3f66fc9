/*
 * An IAppItem extended with three IRubbishFileList properties and two checks taking an
 * AppRubbishType.
 */
using ZALRELIN.Device;

namespace A {
	public interface IAppRubbishItem : IAppItem
	{
		long I
		{
			get;
		}

		int Z
		{
			get;
		}

		IRubbishFileList AB
		{
			get;
		}

		IRubbishFileList BB
		{
			get;
		}

		IRubbishFileList CB
		{
			get;
		}

		bool DB(AppRubbishType type);

		bool EB(AppRubbishType type);
	}
}
