/*
 * Exception that passes a message and an integer error code to KUD.
 */
namespace A
{
    using GMK.Z;

    public sealed class DatabaseException : KUD
    {
        public DatabaseException(string message, int errorCode) : base(message, errorCode)
        {
        }
    }
}
