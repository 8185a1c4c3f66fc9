using System;

namespace ZALRELIN.Device.Symbian
{
    /// <summary>
    /// Callback for a CEPOOM item.
    /// </summary>
    /// <remarks>
    /// Enables sending notifications to the registered client when items in the database are added, deleted, or changed.
    /// </remarks>
    /// <param name="action">
    /// One of the <see cref="CAItemNotifyReason"/> items.
    /// </param>
    /// <param name="itemId">
    /// Identifier of the item gating action.
    /// </param>
    internal delegate void CAItemNotify(CAItemNotifyReason action, ZALRELIN.ThirdParty.Nokia.CA_ITEM_ID itemId);

    /// <summary>
    /// Reports the progress of an item operation in percent.
    /// </summary>
    internal delegate void ItemProgressChanged(int percent);

    /// <summary>
    /// Flags for callbacks when items are changed in a database.
    /// </summary>
    internal enum CAItemNotifyReason : int
    {
        /// <summary>
        /// Gating created new item.
        /// </summary>
        Added = 2,

        /// <summary>
        /// Gating deleted the item.
        /// </summary>
        Deleted = 3,

        /// <summary>
        /// Gating updated the item.
        /// </summary>
        Updated = 4,

        /// <summary>
        /// Gating moved the item to different folder.
        /// </summary>
        Moved = 5,

        /// <summary>
        /// Gating created a shallow copy of an object.
        /// </summary>
        Replaced = 6
    }
}
