using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// Wipe progress event data holding the step just reached and the one that follows.
	/// </summary>
	public class AQC
	{
		private WipeStep nextStep;
		private WipeStep currentStep;

		public AQC(WipeStep current, WipeStep next)
		{
			this.currentStep = current;
			this.nextStep = next;
		}

		public WipeStep I
		{
			get { return currentStep; }
		}

		public WipeStep Z
		{
			get { return nextStep; }
		}
	}
}
