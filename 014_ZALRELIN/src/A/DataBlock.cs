/*
 * Empty type with a no-op constructor and no state.
 */
namespace A
{
    internal class DataBlock
    {
        #region Class Methods
        #region Constructors
        public DataBlock()
        {
        }
        #endregion
        #endregion
    }
}
