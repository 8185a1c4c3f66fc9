namespace ZALRELIN.Device
{
    /// <summary>
    /// Lets the connection hub tell a connection that its device was plugged in again or lost.
    /// </summary>
    public interface IConnectionPlugManager
    {
        void OnPlugged();

        void OnLosted();
    }
}
