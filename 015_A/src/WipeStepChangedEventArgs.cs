/*
 * Reports a WipeStep transition. The constructor takes the current step first, which OldStep
 * returns, and then the next step, which Step returns; swapping the arguments swaps the two
 * properties.
 */
using ZALRELIN.Device;

namespace A
{
	public class WipeStepChangedEventArgs
	{
		private WipeStep nextStep;
		private WipeStep currentStep;

		public WipeStepChangedEventArgs(WipeStep current, WipeStep next)
		{
			this.currentStep = current;
			this.nextStep = next;
		}

		public WipeStep OldStep
		{
			get { return currentStep; }
		}

		public WipeStep Step
		{
			get { return nextStep; }
		}
	}
}
