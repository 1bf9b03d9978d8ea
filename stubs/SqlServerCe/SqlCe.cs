// Stand-in for SQL Server Compact 3.5, the phone's database engine: the ADO.NET classes that LINQ to SQL
// asks for, handing the work on to SQLite (Mono.Data.Sqlite). The SQL is run as LINQ to SQL writes it,
// except for four statements that SQLite does not take, which Translate rewrites.
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Every call from connection through command to reader goes to the matching SQLite object, and
    /// only CommandText is changed on the way, each time the command is prepared or executed.
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection();
        }
    }

    public sealed class SqlCeEngine
    {
        readonly string file;

        public SqlCeEngine(string connectionString)
        {
            file = SqlCeConnection.FileOf(connectionString);
        }

        public void CreateDatabase()
        {
            if (File.Exists(file))
                throw new IOException("The database file already exists: " + file);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            SqliteConnection.CreateFile(file);
        }
    }

    public sealed class SqlCeConnection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();
        string connectionString;

        internal static string FileOf(string connectionString)
        {
            return (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["data source"];
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                // Only the data source key is kept; other keys that SQL Server Compact reads, such
                // as a password or a maximum database size, are dropped here.
                Inner.ConnectionString = "Data Source=" + FileOf(value);
            }
        }

        public override string Database => Inner.Database;
        public override string DataSource => FileOf(connectionString);
        public override string ServerVersion => "3.5";
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel));
        protected override DbCommand CreateDbCommand() => new SqlCeCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        readonly SqlCeConnection connection;
        internal readonly DbTransaction Inner;

        internal SqlCeTransaction(SqlCeConnection connection, DbTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();
    }

    public sealed class SqlCeCommand : DbCommand
    {
        readonly SqliteCommand inner = new SqliteCommand();
        SqlCeConnection connection;
        SqlCeTransaction transaction;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbParameterCollection DbParameterCollection => inner.Parameters;
        protected override DbParameter CreateDbParameter() => inner.CreateParameter();
        public override void Cancel() => inner.Cancel();
        public override void Prepare() => Prepared().Prepare();
        public override int ExecuteNonQuery() => Prepared().ExecuteNonQuery();
        public override object ExecuteScalar() => Prepared().ExecuteScalar();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new SqlCeDataReader(Prepared().ExecuteReader(behavior));

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set
            {
                connection = (SqlCeConnection)value;
                inner.Connection = connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set
            {
                transaction = (SqlCeTransaction)value;
                inner.Transaction = (SqliteTransaction)transaction?.Inner;
            }
        }

        SqliteCommand Prepared()
        {
            inner.CommandText = Translate(CommandText);
            return inner;
        }

        /// <summary>
        /// An identity column becomes SQLite's row id, @@IDENTITY its last_insert_rowid(), TOP a
        /// LIMIT, and a cascading foreign key a trigger that deletes the child rows.
        /// </summary>
        static string Translate(string sql)
        {
            sql = sql.Replace("BigInt NOT NULL IDENTITY", "INTEGER NOT NULL").Replace("CONVERT(BigInt,@@IDENTITY)", "last_insert_rowid()");
            // Only the delete cascade survives: the whole ALTER TABLE is replaced by a trigger
            // named after the constraint, so SQLite keeps no foreign key and takes a child row
            // whose parent is missing, which SQL Server Compact refuses.
            Match fk = Regex.Match(sql, @"^ALTER TABLE (\[\w+\])\s+ADD CONSTRAINT (\[\w+\]) FOREIGN KEY \((\[\w+\])\) REFERENCES (\[\w+\])\((\[\w+\])\)\s+ON DELETE CASCADE");
            if (fk.Success)
                return string.Format("CREATE TRIGGER {1} AFTER DELETE ON {3} BEGIN DELETE FROM {0} WHERE {2} = old.{4}; END",
                    fk.Groups[1], fk.Groups[2], fk.Groups[3], fk.Groups[4], fk.Groups[5]);
            // Only a TOP that opens the statement is moved: SELECT TOP (1) [t0].[Name] FROM
            // [Person] AS [t0] becomes SELECT [t0].[Name] FROM [Person] AS [t0] LIMIT 1.
            Match top = Regex.Match(sql, @"^SELECT TOP \(([^)]+)\)");
            return top.Success ? "SELECT" + sql.Substring(top.Length) + " LIMIT " + top.Groups[1] : sql;
        }
    }

    /// <summary>Reads SQLite's values as the types that LINQ to SQL asks for.</summary>
    public sealed class SqlCeDataReader : DbDataReader
    {
        readonly DbDataReader inner;

        internal SqlCeDataReader(DbDataReader inner)
        {
            this.inner = inner;
        }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override bool Read() => inner.Read();
        public override bool NextResult() => inner.NextResult();
        public override void Close() => inner.Close();
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);
        public override object GetValue(int ordinal) => inner.GetValue(ordinal);
        public override int GetValues(object[] values) => inner.GetValues(values);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override Collections.IEnumerator GetEnumerator() => inner.GetEnumerator();
        /// <summary>
        /// These getters convert whatever SQLite returns through Convert, so a text column read by
        /// GetInt32 is parsed here, where SQL Server Compact's reader does no conversion.
        /// </summary>
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal), Globalization.CultureInfo.InvariantCulture);
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal), Globalization.CultureInfo.InvariantCulture);
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal), Globalization.CultureInfo.InvariantCulture);
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal), Globalization.CultureInfo.InvariantCulture);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal));
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
