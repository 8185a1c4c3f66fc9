/*
 * Immutable pair of the previous and new WipeStep, fixed at construction; it is a plain class, not
 * an EventArgs subclass.
 */
namespace ZALRELIN.Device
{
    public class WipeStepChangedEventArgs
    {
        private WipeStep step;
        private WipeStep oldStep;
        
        
        /// <summary>
        /// Arguments are the old step first, then the new one.
        /// </summary>
        public WipeStepChangedEventArgs(WipeStep oldStep, WipeStep step)
        {
            this.oldStep = oldStep;
            this.step = step;
        }
        
        public WipeStep OldStep
        {
            get { return oldStep; }
        }
        public WipeStep Step
        {
            get { return step; }
        }
    }
}
