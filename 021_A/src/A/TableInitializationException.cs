/*
 * Exception for a table that could not be initialized, keeping the table name beside the message
 * and error code passed to KUD.
 */
namespace A
{
    using GMK.Z;

    public sealed class TableInitializationException : KUD
    {
        private string tableName;

        internal TableInitializationException(string message, string tableName, int errorCode) : base(message, errorCode)
        {
            this.tableName = tableName;
        }

        public string TableName
        {
            get
            {
                return this.tableName;
            }
        }
    }
}
