namespace A
{
    using GMK.Z;
    using System;
    using System.IO;

    public class TableSession : IDisposable
    {
        protected readonly GCF connection;
        private AppleSocket table;
        private string tableName;
        private bool isOpen;
        private bool verbose;

        public TableSession(XYE owner, string tableName) : this(owner.I, tableName)
        {
        }

        public TableSession(GCF connection, string tableName)
        {
            this.connection = connection;
            this.tableName = tableName;
            // Verbose starts on when VPK.I reports true for (UPK)2, and it is copied to the table
            // each time the table is opened.
            if (VPK.I((UPK)2))
            {
                this.Verbose = true;
            }
        }

        ~TableSession()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only explicit disposal closes and replaces the table with KIF.I; a finalizer call passes
        /// false and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
                this.table = KIF.I;
            }
        }

        /// <summary>
        /// Returns whether OpenTable yields PCF.I. Because throwOnError is true here, any result
        /// other than default(PCF) throws TableInitializationException instead. When already open
        /// or without a connection, it returns the stored flag.
        /// </summary>
        protected virtual bool Open(DatabaseSession database, bool createIfMissing)
        {
            if (!this.IsOpen && (this.connection != null))
            {
                return (this.OpenTable(database, createIfMissing, true) == PCF.I);
            }
            return this.isOpen;
        }

        private PCF OpenTable(DatabaseSession database, bool createIfMissing, bool throwOnError)
        {
            PCF result = PCF.Z;
            if (this.connection != null)
            {
                // The table field is assigned even when the result is an error, and the verbose
                // setting is applied to whatever table came back.
                result = database.OpenTable(this.tableName, createIfMissing, out this.table);
                if (this.table != null)
                {
                    this.table.CB = this.verbose;
                }
                if (result != default(PCF))
                {
                    // A PCF.IH result also calls EB on the connection before the error is logged.
                    if (result == PCF.IH)
                    {
                        this.connection.EB();
                    }
                    // The message carries the table name and the text OCF.AB gives for the code;
                    // it is logged at (UPK)16, and the exception keeps the numeric code.
                    string strMsg = string.Format("Unable to initialize Datatable:\"{0}\" Error Code: \"{1}\"", this.tableName, OCF.AB(result));
                    VPK.I(strMsg, (UPK)16);
                    if (throwOnError)
                    {
                        throw new TableInitializationException(strMsg, this.tableName, (int)result);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Hook for subclasses, run by OpenCore only after the table opened successfully.
        /// </summary>
        protected virtual void OnOpened()
        {
        }

        protected virtual void OnClosing()
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler handler = this.Closing;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Opens the table within a using block that disposes the DatabaseSession, but it neither
        /// sets the open flag nor calls OnOpened. It returns PCF.HG without a connection. With
        /// throwOnError false, any exception is logged and becomes PCF.SE.
        /// </summary>
        internal PCF TryOpen(bool createIfMissing, bool throwOnError)
        {
            if (this.connection != null)
            {
                try
                {
                    using (DatabaseSession database = this.connection.I)
                    {
                        return this.OpenTable(database, createIfMissing, throwOnError);
                    }
                }
                catch (Exception exception)
                {
                    if (throwOnError)
                    {
                        throw;
                    }
                    VPK.I(exception);
                    return PCF.SE;
                }
            }
            return PCF.HG;
        }

        private bool OpenCore()
        {
            // The session is taken before the try and disposed in finally even when Open throws;
            // the table handle stays in the table field after that disposal.
            DatabaseSession database = this.connection.I;
            try
            {
                this.isOpen = this.Open(database, false);
            }
            finally
            {
                if (database != null)
                {
                    database.Dispose();
                }
            }
            if (this.isOpen)
            {
                this.OnOpened();
            }
            return this.isOpen;
        }

        public bool Open()
        {
            if (!this.IsOpen && (this.connection != null))
            {
                this.OpenCore();
            }
            return this.isOpen;
        }

        /// <summary>
        /// Closing is raised only while the flag is set, so repeated calls raise it at most once,
        /// but the table's Z runs on every call while a table exists.
        /// </summary>
        public virtual void Close()
        {
            if (this.isOpen)
            {
                this.OnClosing();
            }
            AppleSocket hcf = this.table;
            if (hcf != null)
            {
                hcf.Z();
            }
            this.isOpen = false;
        }

        /// <summary>
        /// A table must first have been obtained through Open or TryOpen; otherwise Table is null
        /// and the call throws NullReferenceException.
        /// </summary>
        public bool Write(uint value)
        {
            return this.Table.Z(value);
        }

        public bool Read(out uint value)
        {
            return this.Table.Z(out value, 0);
        }

        /// <summary>
        /// Packs the values into a new RQK and writes it with the given mode.
        /// </summary>
        public bool Write(XQK mode, params object[] values)
        {
            RQK record = new RQK(values);
            return this.Write(record, mode);
        }

        public bool Write(RQK record, XQK mode)
        {
            return this.Table.Z(record, mode);
        }

        public bool Write(TQK record, XQK mode)
        {
            return this.Table.Z(record, mode);
        }

        public bool Write(VQK record, XQK mode)
        {
            return this.Table.Z(record, mode);
        }

        public bool Write(params object[] values)
        {
            RQK record = new RQK(values);
            return this.Write(record);
        }

        /// <summary>
        /// Writes that take no mode use (XQK)2.
        /// </summary>
        public bool Write(RQK record)
        {
            return this.Table.Z(record, (XQK)2);
        }

        public bool Write(TQK record)
        {
            return this.Table.Z(record, (XQK)2);
        }

        public bool Write(VQK record)
        {
            return this.Table.Z(record, (XQK)2);
        }

        /// <summary>
        /// Writes the whole buffer from offset 0, so a null buffer throws before the table is
        /// reached.
        /// </summary>
        public bool Write(byte[] buffer)
        {
            return this.Table.AB(buffer, 0, buffer.Length);
        }

        public bool Write(byte[] buffer, int offset, int count)
        {
            return this.Table.AB(buffer, offset, count);
        }

        public bool Read(out byte[] buffer)
        {
            return this.Table.Z(out buffer, 0);
        }

        /// <summary>
        /// Returns the table's int result and reports the number of bytes read through read.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count, out int read)
        {
            return this.Table.Z(buffer, offset, count, out read);
        }

        /// <summary>
        /// Reads without a mode pass 0 both as the mode and as the final argument.
        /// </summary>
        public bool Read(out VQK record)
        {
            return this.Table.Z(out record, 0, 0);
        }

        public bool Read(out TQK record)
        {
            return this.Table.Z(out record, 0, 0);
        }

        public bool Read(out RQK record)
        {
            return this.Table.Z(out record, 0, 0);
        }

        public bool Read(out VQK record, XQK mode)
        {
            return this.Table.Z(out record, mode, 0);
        }

        public bool Read(out TQK record, XQK mode)
        {
            return this.Table.Z(out record, mode, 0);
        }

        public bool Read(out RQK record, XQK mode)
        {
            return this.Table.Z(out record, mode, 0);
        }

        /// <summary>
        /// ReadDefault reads with (XQK)2, the same mode that writes use by default.
        /// </summary>
        public bool ReadDefault(out VQK record)
        {
            return this.Read(out record, (XQK)2);
        }

        public bool ReadDefault(out TQK record)
        {
            return this.Read(out record, (XQK)2);
        }

        public bool ReadDefault(out RQK record)
        {
            return this.Read(out record, (XQK)2);
        }

        public GCF Connection
        {
            get
            {
                return this.connection;
            }
        }

        public string TableName
        {
            get
            {
                return this.tableName;
            }
        }

        public AppleSocket Table
        {
            get
            {
                return this.table;
            }
        }

        /// <summary>
        /// Returns the table's Z stream and throws when no table has been obtained.
        /// </summary>
        public Stream DataStream
        {
            get
            {
                return this.table.Z;
            }
        }

        public bool IsOpen
        {
            get
            {
                // True only when the flag is set, a table exists and the table's BB reports true;
                // the protected setter changes only the flag.
                return (this.isOpen && ((this.table != null) && this.table.BB));
            }
            protected set
            {
                this.isOpen = value;
            }
        }

        public bool Verbose
        {
            get
            {
                return this.verbose;
            }
            set
            {
                this.verbose = value;
            }
        }

        public event EventHandler Closing;
    }
}
