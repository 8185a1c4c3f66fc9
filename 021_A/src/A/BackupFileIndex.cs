/*
 * Keeps a SQLite index of backup files, one row per file id, where the id is derived from a domain
 * and relative path through BackupServiceSession.wl. The constructor opens or creates the database
 * file and prepares one insert and one update command. Their parameter objects are held in fields
 * and refilled on every call. An insert that hits a constraint violation falls back to updating by
 * the same id. Callers may group work in the transaction returned by TE, and must dispose the
 * index to release both commands and the connection.
 */
namespace A {
    internal class BackupFileIndex : TMK, System.IDisposable {
        private const string InsertSql = "insert into Files(fileID, domain, relativePath, flags, file) values(@fileID, @domain, @path, @flag, @properties)";
        private const string UpdateSql = "update Files set file = @properties where fileID = @fileID";
        private const string DeleteSql = "delete from Files where fileID = @fileID";
        private static readonly string[] resetStatements;
        private static readonly string[] createStatements;
        private System.IO.FileInfo databaseFile;
        private ZKK database;
        private System.Data.SQLite.SQLiteCommand insertCommand;
        private System.Data.SQLite.SQLiteParameter fileIdParameter;
        private System.Data.SQLite.SQLiteParameter domainParameter;
        private System.Data.SQLite.SQLiteParameter pathParameter;
        private System.Data.SQLite.SQLiteParameter flagsParameter;
        private System.Data.SQLite.SQLiteParameter propertiesParameter;
        private System.Data.SQLite.SQLiteCommand updateCommand;
        private System.Data.SQLite.SQLiteParameter updateFileIdParameter;
        private System.Data.SQLite.SQLiteParameter updatePropertiesParameter;
        /// <summary>
        /// Opening happens in the constructor, so once it returns the connection is open and both
        /// commands are prepared.
        /// </summary>
        public BackupFileIndex(string path) {
            databaseFile = new System.IO.FileInfo(path);
            Open();
        }
        /// <summary>
        /// Fills the two statement batches by index; QHB runs the reset batch, and Open runs the
        /// create batch only when it builds a new file.
        /// </summary>
        static BackupFileIndex() {
            string[] reset = DHF.I(2);
            reset[0] = XDF.I(10349);
            reset[1] = XDF.I(10384);
            resetStatements = reset;
            string[] create = DHF.I(5);
            create[0] = XDF.I(10429);
            create[1] = XDF.I(10635);
            create[2] = XDF.I(10724);
            create[3] = XDF.I(10837);
            create[4] = XDF.I(10922);
            createStatements = create;
        }
        private void Open() {
            // A missing or zero-length file is treated as a new database: FailIfMissing false lets
            // SQLite create it, and two setup statements and the create batch run before any
            // command is prepared. An existing file is opened as it is, and its schema is not
            // touched.
            if (!databaseFile.Exists || databaseFile.Length == 0L) {
                System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
                builder.DataSource = databaseFile.FullName;
                builder.Pooling = false;
                builder.FailIfMissing = false;
                builder.JournalMode = System.Data.SQLite.SQLiteJournalModeEnum.Delete;
                builder.PageSize = 4096;
                System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection(builder.ToString());
                database = new ZKK(connection);
                database.I(XDF.I(9752));
                database.I(XDF.I(9803));
                database.I(createStatements, CHF.I(0));
            } else {
                database = new ZKK(databaseFile.FullName, System.Data.SQLite.SQLiteDateFormats.ISO8601, System.DateTimeKind.Unspecified, System.Data.SQLite.SQLiteJournalModeEnum.Delete, System.Data.SQLite.SQLiteConnectionFlags.LogCallbackException | System.Data.SQLite.SQLiteConnectionFlags.NoConnectionPool);
            }
            // The connection is opened here if ZKK has not already opened it, before both commands
            // are built on it.
            if (database.I.State != System.Data.ConnectionState.Open) {
                database.I.Open();
            }
            PrepareInsertCommand();
            PrepareUpdateCommand();
        }
        private void PrepareInsertCommand() {
            insertCommand = new System.Data.SQLite.SQLiteCommand();
            insertCommand.Connection = database.I;
            insertCommand.CommandText = XDF.I(9850);
            insertCommand.CommandTimeout = 30;
            System.Data.SQLite.SQLiteParameterCollection parameters = insertCommand.Parameters;
            parameters.Clear();
            // These parameter objects stay in fields, so InsertFile only sets Value on each before
            // running the prepared command.
            fileIdParameter = new System.Data.SQLite.SQLiteParameter(XDF.I(10076), System.Data.DbType.String);
            domainParameter = new System.Data.SQLite.SQLiteParameter(XDF.I(10091), System.Data.DbType.String);
            pathParameter = new System.Data.SQLite.SQLiteParameter(XDF.I(10106), System.Data.DbType.String);
            flagsParameter = new System.Data.SQLite.SQLiteParameter(XDF.I(10117), System.Data.DbType.Int32);
            propertiesParameter = new System.Data.SQLite.SQLiteParameter(XDF.I(10128), System.Data.DbType.Object);
            parameters.Add(fileIdParameter);
            parameters.Add(domainParameter);
            parameters.Add(pathParameter);
            parameters.Add(flagsParameter);
            parameters.Add(propertiesParameter);
            insertCommand.Prepare();
        }
        private void PrepareUpdateCommand() {
            updateCommand = new System.Data.SQLite.SQLiteCommand();
            updateCommand.Connection = database.I;
            updateCommand.CommandText = XDF.I(10151);
            updateCommand.CommandTimeout = 30;
            System.Data.SQLite.SQLiteParameterCollection parameters = updateCommand.Parameters;
            parameters.Clear();
            updateFileIdParameter = new System.Data.SQLite.SQLiteParameter(XDF.I(10076), System.Data.DbType.String);
            updatePropertiesParameter = new System.Data.SQLite.SQLiteParameter(XDF.I(10128), System.Data.DbType.Object);
            parameters.Add(updatePropertiesParameter);
            parameters.Add(updateFileIdParameter);
            updateCommand.Prepare();
        }
        /// <summary>
        /// Both commands are disposed before the ZKK that holds their connection, then the base
        /// class finishes disposal.
        /// </summary>
        protected override void RS(bool disposing) {
            if (insertCommand != null) {
                insertCommand.Dispose();
            }
            if (updateCommand != null) {
                updateCommand.Dispose();
            }
            if (database != null) {
                database.Dispose();
            }
            base.RS(disposing);
        }
        /// <summary>
        /// Runs the reset batch built in the static constructor in a single call to ZKK.I.
        /// </summary>
        public void QHB() {
            database.I(resetStatements, CHF.I(0));
        }
        /// <summary>
        /// The caller owns the returned transaction and must commit or dispose it.
        /// </summary>
        public System.Data.IDbTransaction TE() {
            return database.I.BeginTransaction();
        }
        /// <summary>
        /// Builds a MAF for the domain and path with a null AJL and an empty string, then stores
        /// kind and mode. Mode is cast to ushort, so only its low 16 bits survive: 70000 becomes
        /// 4464.
        /// </summary>
        public bool NHB(string domain, string relativePath, NAF kind, int mode) {
            MAF file = MAF.I((AJL)null, string.Empty, domain, relativePath);
            file.js = kind;
            file.ji = (ushort)mode;
            return NHB(file);
        }
        public bool NHB(MAF file) {
            // The id comes from the same wl derivation that OHB uses, so an insert and a later
            // update for the same domain and path address the same id.
            string fileId = BackupServiceSession.wl(file.jh, file.AB);
            byte[] properties = file.I();
            return InsertFile(fileId, file.jh, file.AB, file.jj, properties);
        }
        /// <summary>
        /// Returns true when a row was inserted, or, after a constraint violation, when the
        /// fallback update changed a row. Other SQLite errors return false without being logged,
        /// and any other exception is logged through VPK.I and also returns false. Exceptions
        /// thrown by the fallback update are not caught here and reach the caller.
        /// </summary>
        private bool InsertFile(string fileId, string domain, string relativePath, OAF flags, byte[] properties) {
            bool inserted = false;
            if (database.I.State != System.Data.ConnectionState.Open) {
                database.I.Open();
            }
            fileIdParameter.Value = fileId;
            domainParameter.Value = domain;
            pathParameter.Value = relativePath;
            flagsParameter.Value = (int)flags;
            propertiesParameter.Value = properties;
            try {
                inserted = insertCommand.ExecuteNonQuery() > 0;
            } catch (System.Data.SQLite.SQLiteException ex) {
                if (ex.ResultCode == System.Data.SQLite.SQLiteErrorCode.Constraint) {
                    inserted = UpdateFile(fileId, properties);
                }
            } catch (System.Exception ex) {
                VPK.I(ex);
            }
            return inserted;
        }
        public bool OHB(MAF file) {
            string fileId = BackupServiceSession.wl(file.jh, file.AB);
            byte[] properties = file.I();
            return UpdateFile(fileId, properties);
        }
        /// <summary>
        /// Unlike InsertFile, this catches nothing, so any exception from the update reaches the
        /// caller; the result is false when the command affects no rows.
        /// </summary>
        private bool UpdateFile(string fileId, byte[] properties) {
            if (database.I.State != System.Data.ConnectionState.Open) {
                database.I.Open();
            }
            updateFileIdParameter.Value = fileId;
            updatePropertiesParameter.Value = properties;
            return updateCommand.ExecuteNonQuery() > 0;
        }
        /// <summary>
        /// Binds the file id under the same parameter name that the insert and update commands use,
        /// and returns true only when db.I returns a value above zero.
        /// </summary>
        public bool NHB(string fileId) {
            ZKK db = database;
            string sql = XDF.I(10268);
            System.Data.SQLite.SQLiteParameter[] parameters = CHF.I(1);
            parameters[0] = new System.Data.SQLite.SQLiteParameter(XDF.I(10076), fileId);
            return db.I(sql, parameters) > 0;
        }
    }
}
