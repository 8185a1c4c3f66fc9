using System;

namespace A
{
    /// <summary> A asynchronous request. </summary>
    #region Class AOB
    internal class AOB : ITK
    {
        /// <summary> Initializes a new instance of the <see cref="AOB" />
        /// class. </summary>
        /// <param name="Connection"> The connection. </param>
        public AOB(SNB Connection) { connection = Connection; }

        /// <summary> Runs the request on the connection and waits for it to
        /// finish. </summary>
        /// <param name="Parameter"> The request parameter. </param>
        /// <returns> True if it succeeds, false if it fails. </returns>
        #region Method Handling 
        protected override bool I(object Parameter)
        {
            EVD connectionState = connection.DE.KBB;
            // A request started while the connection is already in the IJK state begins as
            // canceled instead of waiting for a cancel event.
            canceled = connectionState.IC == IVD.IJK;
            // Handlers are attached before IC starts the work, so a finish or cancel raised right
            // away is not missed.
            connection.WD += OnFinished;
            connection.XD += OnCancelRequested;
            connection.IC(SVD.lJK);
            // BE blocks until ZE is called, by OnFinished with true or by OnTimeout with false.
            try { return base.BE(); }
            finally
            {
                // Handlers are removed even when BE throws, so the connection keeps no reference
                // to this request.
                connection.WD -= OnFinished;
                connection.XD -= OnCancelRequested;
                connection.JC(true);
            }
        }

        /// <summary> Ends the request as failed when the timeout elapses.
        /// </summary>
        /// <param name="State"> The timer state. </param>
        private void OnTimeout(object State)
        {
            base.ZE(false);
        }

        /// <summary> Ends the request as succeeded. </summary>
        /// <param name="Sender"> The connection. </param>
        /// <param name="Args"> The event arguments. </param>
        private void OnFinished(object Sender, EventArgs Args)
        {
            base.ZE(true);
        }

        /// <summary> Marks the request as canceled and starts the timeout.
        /// </summary>
        /// <param name="Sender"> The connection. </param>
        /// <param name="Args"> The event arguments. </param>
        private void OnCancelRequested(object Sender, EventArgs Args)
        {
            canceled = true;
            // After a cancel request the connection gets 20000 ms (20 s) to finish; the timer
            // fires once, then ends the request as failed. The timer is kept in a field so it
            // stays alive until it fires.
            timeoutTimer = new System.Threading.Timer(
             OnTimeout, null, 20000, System.Threading.Timeout.Infinite);
        }

        /// <summary> Gets the is canceled. </summary>
        public bool IsCanceled
        {
            get { return canceled; }
        }
        #endregion Method Handling 


        #region Fields
        private SNB connection;
        private bool canceled;
        private System.Threading.Timer timeoutTimer;
        #endregion Fields
    }
    #endregion Class AOB
}
