/*
 * Base contract for device items: an IWH value, two object values, a flag, and nine parameterless
 * or GWH-taking actions.
 */
namespace A
{
	public interface IDeviceItem
	{
		IWH FAB
		{
			get;
		}

		object JGB
		{
			get;
		}

		object BT
		{
			get;
		}

		bool CAB
		{
			get;
		}

		void VZ(GWH I);

		void WZ();

		void XZ();

		void YZ();

		void ZZ();

		void AU();

		void AAB();

		void GF();

		void BAB();
	}
}
