using System;

using OPMD = ZALRELIN.Device.SyncCompletedHandler;

namespace A
{
    /// <summary> The base class for connection types that run their
    /// operations synchronously. </summary>
    public abstract class ZNB : CNB
    {
        #region SynchronousMethods
        /// <summary> Handles synchronous methods. </summary>
        /// <param name="Operation"> The operation. </param>
        /// <param name="AccessChoke"> The access choke. </param>
        /// <param name="Flags"> The flags. </param>
        /// <param name="CallerID"> The caller identifier. </param>
        /// <returns> True if it succeeds, false if it fails. </returns>
        protected abstract bool MB(KGK Operation, BWD AccessChoke, nint Flags, MWD CallerID);
        #endregion SynchronousMethods

        /// <summary> Initializes a new instance of the <see cref="ZNB" />
        /// class. </summary>
        /// <param name="device"> The device. </param>
        /// <param name="state"> The state. </param>
        #region Constructor aC
        public ZNB(DNB device, XVD state) : base(device, state) { }
        #endregion Constructor aC

        /// <summary> Gets the proxy type of the underlying transport. </summary>
        /// <returns> The proxy type. </returns>
        #region Method cC
        public override CWD BB() { return CWD.MobileDevice; }
        #endregion Method cC

        #region AsynchronousMethods
        /// <summary>
        /// Wraps the synchronous MB in a request that can be awaited or given a completion handler,
        /// so derived types implement only MB.
        /// </summary>
        public override ITK NB(BWD AccessChoke, nint Flags, MWD CallerID,
         OPMD CompletionHandler, object UserInfo)
        {
            // The delegate captures AccessChoke, Flags and CallerID, so the synchronous MB call
            // sees the values given here even if it runs later. The userState argument is ignored.
            USK operation = new USK(
                (Operation, userState) => MB(Operation, AccessChoke, Flags, CallerID));
            // The null second argument means this request is built with no parameter of its own;
            // UserInfo travels with the completion handler instead.
            return new ITK(operation, null, CompletionHandler, UserInfo);
        }
        #endregion AsynchronousMethods
    }
}
