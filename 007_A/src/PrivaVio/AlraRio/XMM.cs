using System;

namespace PrivaVio.AlraRio
{
    /// <summary>Provides data for the player's StateChanged event.</summary>
    public class XMM: EventArgs
    {
        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.XMM class.</summary>
        /// <param name="oldState">A value of the old player state.</param>
        /// <param name="newState">A value of the new player state.</param>
        public XMM(YMM oldState, YMM newState) {
            // Both states are fixed at construction. When raised by UMM.State, OldState never
            // equals NewState.
            this.oldState = oldState;
            this.newState = newState;
        }

        /// <summary>Gets the old state of the player.</summary>
        public YMM OldState {
            get {
                return oldState;
            }
        }

        /// <summary>Gets the new state of the player.</summary>
        public YMM NewState {
            get {
                return newState;
            }
        }

        private YMM oldState;
        private YMM newState;
    }
}
