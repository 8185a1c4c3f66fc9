/*
 * Lets a sync operation report completion for a single item. One constructor keeps an item and an
 * item handler and gives the base no completion handler. The other passes a plain completion
 * handler and leaves both null. HB raises the item handler, if there is one, before the base
 * handling.
 */
using ZALRELIN = Mobile.MobileDevice;

using WUL.Localization;
using System.Windows.Forms;
using Forms = System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.IO.IsolatedStorage;

using WUL.Logging;
using WUL.Settings;

using A;
using B;
using C;
using D;
using E;
using F;
using G;
using H;
using I;
using J;
using K;
using L;
using M;
using N;
using O;

namespace A
{
    class SyncItemOperation : ITK
    {
        JHK item;
        ZALRELIN.Device.SyncItemCompletedHandler itemCompleted;

        public SyncItemOperation(JHK item,
                USK connection,
                object owner,
            ZALRELIN.Device.SyncItemCompletedHandler itemCompletedHandler,
                object state)
                : base(connection, owner, null, state)
        {
            this.item = item;
            itemCompleted = itemCompletedHandler;
        }

        //---------------------------------------------------------------------
        public SyncItemOperation(USK connection,
                   object owner,
                   ZALRELIN.Device.SyncCompletedHandler completedHandler,
                   object state)
                   : base(connection, owner, completedHandler, state)
        {
        }

        //---------------------------------------------------------------------
        protected override void HB(ZALRELIN.Device.SyncCompletedEventArgs args)
        {
            // Read once into a local so the null check and the call use the same handler.
            var handler = itemCompleted;
            if (handler != null)
            {
                // The item args wrap the base args together with the item, and this operation is
                // the sender.
                ZALRELIN.Device.SyncItemCompletedEventArgs itemArgs = new ZALRELIN.Device.SyncItemCompletedEventArgs(args, this.item);
                handler(this, itemArgs);
            }

            base.HB(args);
        }

        /// <summary>
        /// Null when the operation was built with the constructor that takes no item.
        /// </summary>
        public JHK VF
        {
            get { return item; }
        }
    }
}
