namespace A
{
    /// <summary>
    /// Holds no state.
    /// </summary>
    internal class DMC
    {
        #region Class Methods
        #region Constructors
        public DMC()
        {
        }
        #endregion
        #endregion
    }
}
