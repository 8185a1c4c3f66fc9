namespace A
{
    using System;

    public class DatabaseSession : IDisposable
    {
        private GCF connection;
        private OCF database;
        private bool isOpen;

        public DatabaseSession(GCF connection)
        {
            this.connection = connection;
            this.database = new OCF(connection);
        }

        ~DatabaseSession()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path closes and replaces the database; a finalizer call passes
        /// false and does nothing, so finalization alone never closes the database.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
                this.database = PGF.I;
            }
        }

        public void Close()
        {
            OCF database = this.database;
            if (database != null)
            {
                database.GB();
                database.I();
            }
            this.isOpen = false;
        }

        public PCF Open()
        {
            return this.Open(false);
        }

        /// <summary>
        /// Returns PCF.I at once when already open, without touching the database, and returns the
        /// initial PCF.Z when there is no connection.
        /// </summary>
        internal PCF Open(bool suppressErrors)
        {
            PCF result = PCF.Z;
            if (this.isOpen)
            {
                return PCF.I;
            }
            if (this.connection != null)
            {
                result = this.database.AB();
                if (result == default(PCF))
                {
                    try
                    {
                        result = this.database.I(this.connection.AB);
                        if (result == default(PCF))
                        {
                            this.isOpen = true;
                        }
                    }
                    catch (Exception)
                    {
                        // DB is called on the connection on both failure paths, before the
                        // exception is rethrown or PCF.SE is returned.
                        this.connection.DB();
                        if (suppressErrors)
                        {
                            // With suppressErrors, the session is closed and AB is called on the
                            // database once more, and its result is ignored in favour of PCF.SE.
                            this.Close();
                            this.database.AB();
                            return PCF.SE;
                        }
                        throw;
                    }
                }
            }
            return result;
        }

        public PCF OpenTable(string name, bool createIfMissing, out AppleSocket table)
        {
            return this.database.I(name, createIfMissing, out table);
        }

        internal VQK Query(string section)
        {
            // The key defaults to an empty string and is passed on to the two-argument form.
            return this.Query(section, string.Empty);
        }

        /// <summary>
        /// Wraps whatever the database returns for the section and key in a new VQK; QueryRaw
        /// returns the same value unwrapped.
        /// </summary>
        internal VQK Query(string section, string key)
        {
            return new VQK(this.database.I(section, key));
        }

        internal TQK QueryTable(string section)
        {
            return this.QueryTable(section, string.Empty);
        }

        internal TQK QueryTable(string section, string key)
        {
            VQK vqk = this.Query(section, key);
            if (vqk != null)
            {
                return vqk.I;
            }
            return null;
        }

        internal object QueryRaw(string section, string key)
        {
            return this.database.I(section, key);
        }

        /// <summary>
        /// Each SetValue overload forwards to the OCF.I overload for its value type and returns its
        /// PCF result unchanged.
        /// </summary>
        internal PCF SetValue(string section, string key, string value)
        {
            return this.database.I(section, key, value);
        }

        internal PCF SetValue(string section, string key, int value)
        {
            return this.database.I(section, key, value);
        }

        internal PCF SetValue(string section, string key, double value)
        {
            return this.database.I(section, key, value);
        }

        internal PCF SetValue(string section, string key, bool value)
        {
            return this.database.I(section, key, value);
        }

        internal PCF SetValue(string section, string key, TQK value)
        {
            return this.database.I(section, key, value);
        }

        internal PCF SetValue(string section, string key, RQK value)
        {
            return this.database.I(section, key, value);
        }

        /// <summary>
        /// Reflects only the flag set by a successful Open and cleared by Close; it does not ask
        /// the database.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this.isOpen;
            }
        }

        public OCF Database
        {
            get
            {
                return this.database;
            }
        }
    }
}
