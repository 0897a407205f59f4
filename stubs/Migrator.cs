// Stand-in for the RenleLix.NORSARIX platform (not served by any registry): the migrator's
// framework and provider bases, written from the calls that the project makes. They do the
// real work on the connection that the provider's factory opens.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenleLix.NORSARIX.Model.Common;
using RenleLix.NORSARIX.Model.Metadata;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Providers;

namespace RenleLix.NORSARIX.Runtime.Db.Migrator
{
    public class MigrationException : Exception { public MigrationException(string message, Exception inner) : base(message, inner) { } }
}

namespace RenleLix.NORSARIX.Runtime.Db.Migrator.Framework.Extensions
{
    public static class ColumnExtensions
    {
        public static bool Has(this ColumnProperty properties, ColumnProperty flag) { return (properties & flag) == flag; }
    }
}

namespace RenleLix.NORSARIX.Runtime.Db.Migrator.Framework
{
    using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework.Extensions;

    [Flags]
    public enum ColumnProperty { None = 0, Null = 1, NotNull = 2, PrimaryKey = 4, Identity = 8, Unique = 16 }

    public class ColumnType
    {
        public ColumnType(DbType dataType, int? length = null, int? scale = null) { DataType = dataType; Length = length; Scale = scale; }
        public DbType DataType { get; set; }
        public int? Length { get; set; }
        public int? Scale { get; set; }
    }

    public class Column
    {
        public Column(string name, DbType type) : this(name, type, ColumnProperty.None) { }
        public Column(string name, DbType type, int size) : this(name, type, size, ColumnProperty.None) { }
        public Column(string name, DbType type, ColumnProperty property, object defaultValue = null)
        {
            Name = name; ColumnType = new ColumnType(type); ColumnProperty = property; DefaultValue = defaultValue;
        }
        public Column(string name, DbType type, int size, ColumnProperty property, object defaultValue = null)
            : this(name, type, property, defaultValue) { ColumnType.Length = size; }
        public string Name { get; set; }
        public ColumnType ColumnType { get; set; }
        public ColumnProperty ColumnProperty { get; set; }
        public object DefaultValue { get; set; }
        public bool IsPrimaryKey { get { return ColumnProperty.Has(ColumnProperty.PrimaryKey); } }
        public bool IsIdentity { get { return ColumnProperty.Has(ColumnProperty.Identity); } }
    }

    public class ForeignKey
    {
        public string Name { get; set; }
        public string TableName { get; set; }
        public string RefTableName { get; set; }
        public List<string> Columns { get; } = new List<string>();
        public List<string> RefColumns { get; } = new List<string>();
    }

    public class Index
    {
        public string Name { get; set; }
        public string TableName { get; set; }
        public string[] Columns { get; set; }
    }

    /// <summary>A value that goes into SQL as the expression it holds, not as a parameter.</summary>
    public class SqlExpressionParameter
    {
        public SqlExpressionParameter(string expression) { Expression = expression; }
        public string Expression { get; }
    }

    public class DbStructureException : Exception { public DbStructureException(string message) : base(message) { } }

    public interface ITransformationProvider : IDisposable
    {
        Guid Uid { get; }
        Dialect Dialect { get; }
        int ExecuteNonQuery(string sql, Dictionary<string, object> parameters = null);
        object ExecuteScalar(string sql, Dictionary<string, object> parameters = null);
        IDataReader ExecuteQuery(string sql, Dictionary<string, object> parameters = null);
        void BeginTransaction();
        void Commit();
        void Rollback();
        ITransformationProvider CreateWithNewConnection();
        bool IsUnrecoverableException(Exception ex);
        T ExecuteWithRetry<T>(Func<ITransformationProvider, T> work, int attempts);
        void CheckPrerequisites();
        string GetDatabaseServerVersion();
        string GuidQuerySintaxis(Guid guid);
        string SetupFetchOptions(string query, FetchOptions fetchOptions, bool quoteIfNeededSortExpression);
        string Count(string query);
        string GetSqlOrderBy(PropertyMetadata propertyMetadata, string columnName);
        string GetSqlHierarchicalChilds(string tableName, string parentColumnName, string nameColumnName, long? parentId, int indent, int deep);
        string BitAndExpression(string idcolumn, long mask);
        int Insert(string table, string[] columns, object[] values, bool isNeedInsertId);
        void BackupTables(string[] tableNames, string[] newTableNames);
        bool TableExists(string table);
        void AddTable(string name, params Column[] columns);
        void RemoveTable(string tableName, bool removeSequence);
        void AddTableSequence(string tableName);
        void RemoveTableSequence(string tableName);
        void RenameTable(string oldTableName, string newTableName);
        int GetTableColumnsSize(string table);
        int TableRecordMaxSize { get; }
        bool ColumnExists(string table, string column);
        void AddColumn(string table, Column column);
        void ChangeColumn(string table, Column column);
        void RenameColumn(string table, string oldColumnName, string newColumnName);
        void RemoveColumn(string table, string column);
        void RemoveColumnConstraints(string table, string column);
        int GetColumnSize(Column column);
        bool ConstraintExists(string table, string name);
        void AddUniqueConstraint(string name, string table, params string[] columns);
        void AddCheckConstraint(string name, string table, string checkSql);
        void RemoveConstraint(string table, string name);
        void AddForeignKey(string name, string table, string column, string refTable, string refColumn);
        void RemoveForeignKey(string table, string name);
        List<ForeignKey> GetForeignKeys(string tableName);
        List<string> GetIndexes(string tableName);
        void AddUniqueIndex(Index index);
        void AddIndex(Index index);
        bool IndexExists(string tableName, string indexName);
        List<KeyValuePair<string, string>> Triggers { get; }
        List<string> Procedures { get; }
        List<string> Views { get; }
        string BackupDatabase(string connectionString, string outputPath);
        string BackupDemoDatabase(string connectionString, string outputPath, string fileName);
        string RestoreDemoDatabase(string connectionString, string backupFileName, string outputPath, string fileName);
        DateTime GetDateTimeNow();
        void BulkInsert(string tableName, DataTable data);
        void BulkUpdate(string tableName, DataTable data);
    }
}

namespace RenleLix.NORSARIX.Runtime.Db.Migrator.Providers
{
    using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework;

    /// <summary>How a database names its types and writes its DDL fragments.</summary>
    public abstract class Dialect
    {
        private readonly Dictionary<DbType, SortedList<int, Tuple<string, int?>>> types = new Dictionary<DbType, SortedList<int, Tuple<string, int?>>>();
        private readonly Dictionary<DbType, string> defaultTypes = new Dictionary<DbType, string>();
        private readonly Dictionary<ColumnProperty, string> properties = new Dictionary<ColumnProperty, string>();

        protected Dialect(List<string> reservedWords) { ReservedWords = reservedWords ?? new List<string>(); }

        public List<string> ReservedWords { get; }

        protected void RegisterColumnType(DbType type, string name) { defaultTypes[type] = name; }
        protected void RegisterColumnType(DbType type, int capacity, string name) { RegisterColumnType(type, capacity, name, null); }
        protected void RegisterColumnType(DbType type, int capacity, string name, int? defaultScale)
        {
            if (!types.ContainsKey(type)) types[type] = new SortedList<int, Tuple<string, int?>>();
            types[type][capacity] = Tuple.Create(name, defaultScale);
        }
        protected void RegisterProperty(ColumnProperty property, string sql) { properties[property] = sql; }
        public string SqlForProperty(ColumnProperty property) { string sql; return properties.TryGetValue(property, out sql) ? sql : null; }
        protected void AddReservedWord(string word) { if (!IsReservedWord(word)) ReservedWords.Add(word); }
        public bool IsReservedWord(string word) { return ReservedWords.Any(w => string.Equals(w, word, StringComparison.OrdinalIgnoreCase)); }

        /// <summary>The type for a length: the smallest registered capacity that holds it, else the plain entry.</summary>
        public string GetTypeName(ColumnType type)
        {
            SortedList<int, Tuple<string, int?>> sized;
            if (type.Length.HasValue && types.TryGetValue(type.DataType, out sized))
            {
                foreach (var entry in sized)
                    if (type.Length.Value <= entry.Key)
                        return entry.Value.Item1.Replace("$l", type.Length.Value.ToString())
                            .Replace("$s", (type.Scale ?? entry.Value.Item2 ?? 0).ToString());
            }
            string name;
            if (defaultTypes.TryGetValue(type.DataType, out name)) return name;
            throw new ArgumentException(SR.T("Тип {0} не поддерживается", type.DataType));
        }

        public virtual int MaxTableNameLength { get { return 30; } }
        public virtual string QuoteSymbol() { return "\""; }
        public virtual string QuoteString(string text) { return "'" + text.Replace("'", "''") + "'"; }
        public virtual string QuoteIfNeeded(string name) { return IsReservedWord(name) ? "\"" + name.ToUpper() + "\"" : name; }

        public virtual string Default(object defaultValue)
        {
            if (defaultValue is string) return "DEFAULT " + QuoteString((string)defaultValue);
            if (defaultValue is DateTime) return "DEFAULT " + DateTimeToSql((DateTime)defaultValue);
            return "DEFAULT " + Convert.ToString(defaultValue, System.Globalization.CultureInfo.InvariantCulture);
        }

        public string ColumnSql(Column column, bool compoundPrimaryKey)
        {
            var vals = new List<string>();
            BuildColumnSql(vals, column, compoundPrimaryKey);
            return string.Join(" ", vals);
        }

        protected virtual void BuildColumnSql(List<string> vals, Column column, bool compoundPrimaryKey)
        {
            AddColumnName(vals, column);
            AddColumnType(vals, column);
            AddNotNullSql(vals, column);
            AddPrimaryKeySql(vals, column, compoundPrimaryKey);
            AddDefaultValueSql(vals, column);
            AddUniqueSql(vals, column);
        }

        protected void AddColumnName(List<string> vals, Column column) { vals.Add(QuoteIfNeeded(column.Name)); }
        protected void AddColumnType(List<string> vals, Column column) { vals.Add(GetTypeName(column.ColumnType)); }
        protected void AddDefaultValueSql(List<string> vals, Column column) { if (column.DefaultValue != null) vals.Add(Default(column.DefaultValue)); }
        protected void AddNotNullSql(List<string> vals, Column column)
        {
            if (column.ColumnProperty.HasFlag(ColumnProperty.NotNull) || column.IsPrimaryKey) vals.Add("NOT NULL");
        }
        protected void AddPrimaryKeySql(List<string> vals, Column column, bool compoundPrimaryKey) { if (column.IsPrimaryKey && !compoundPrimaryKey) vals.Add("PRIMARY KEY"); }
        protected void AddUniqueSql(List<string> vals, Column column) { if (column.ColumnProperty.HasFlag(ColumnProperty.Unique)) vals.Add("UNIQUE"); }

        public virtual string DateToSql(DateTime date) { return "'" + date.ToString("yyyy-MM-dd") + "'"; }
        public virtual string DateTimeToSql(DateTime date) { return "'" + date.ToString("yyyy-MM-dd HH:mm:ss") + "'"; }
        public abstract string GuidToCharFromSql(string parametrName);
        public abstract string CharToGuidFromSql(string parametrName);
        public virtual string CurrentTimestamp { get { return "CURRENT_TIMESTAMP"; } }
        public abstract string AddSecond(string arg, string second);
        public virtual string ConcatenateSymbol() { return "+"; }
        public virtual string IsNull(string checkExpression, string replacementValue) { return "COALESCE(" + checkExpression + ", " + replacementValue + ")"; }
        public virtual string GetIsNullFunctionName() { return "COALESCE"; }
    }

    /// <summary>
    /// Runs a database's DDL and SQL on one connection from the factory that it is given, with
    /// named parameters and an optional transaction.
    /// </summary>
    public abstract class TransformationProvider : ITransformationProvider
    {
        private IDbConnection connection;
        private IDbTransaction transaction;

        protected TransformationProvider() { }
        protected TransformationProvider(Func<IDbConnection> connectionCreateFunc) { ConnectionCreateFunc = connectionCreateFunc; }

        protected Func<IDbConnection> ConnectionCreateFunc { get; }
        public abstract Guid Uid { get; }
        public abstract Dialect Dialect { get; }

        protected IDbConnection Connection
        {
            get
            {
                if (connection == null) { connection = ConnectionCreateFunc(); connection.Open(); }
                return connection;
            }
        }

        protected virtual List<string> GetReservedWords()
        {
            return new List<string> { "Order", "User", "Key", "Value", "Position", "Type", "Date", "Time", "Timestamp", "Count", "Password", "Role", "Parent" };
        }

        public string QuoteIfNeeded(string name) { return Dialect.QuoteIfNeeded(name); }

        private IDbCommand Command(string sql, Dictionary<string, object> parameters)
        {
            var command = Connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            if (parameters != null)
                foreach (var pair in parameters)
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@" + pair.Key;
                    parameter.Value = pair.Value ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
            return command;
        }

        public int ExecuteNonQuery(string sql, Dictionary<string, object> parameters = null)
        {
            using (var command = Command(sql, parameters)) return command.ExecuteNonQuery();
        }

        public object ExecuteScalar(string sql, Dictionary<string, object> parameters = null)
        {
            using (var command = Command(sql, parameters)) return command.ExecuteScalar();
        }

        public IDataReader ExecuteQuery(string sql, Dictionary<string, object> parameters = null)
        {
            return Command(sql, parameters).ExecuteReader();
        }

        public void BeginTransaction() { if (transaction == null) transaction = Connection.BeginTransaction(); }
        public void Commit() { if (transaction != null) { transaction.Commit(); transaction = null; } }
        public void Rollback() { if (transaction != null) { transaction.Rollback(); transaction = null; } }

        public abstract ITransformationProvider CreateWithNewConnection();
        protected abstract bool CanRetryAfterException(Exception ex);
        public virtual bool IsUnrecoverableException(Exception ex) { return false; }

        /// <summary>
        /// Runs work in a transaction, again while the error allows a retry; after an
        /// unrecoverable error the next attempt runs on a new connection.
        /// </summary>
        public T ExecuteWithRetry<T>(Func<ITransformationProvider, T> work, int attempts)
        {
            ITransformationProvider provider = this;
            try
            {
                for (int attempt = 1; ; attempt++)
                {
                    try
                    {
                        provider.BeginTransaction();
                        var result = work(provider);
                        provider.Commit();
                        return result;
                    }
                    catch (Exception ex)
                    {
                        provider.Rollback();
                        if (attempt >= attempts || !CanRetryAfterException(ex)) throw;
                        if (IsUnrecoverableException(ex))
                        {
                            if (provider != this) provider.Dispose();
                            provider = CreateWithNewConnection();
                        }
                    }
                }
            }
            finally
            {
                if (provider != this) provider.Dispose();
            }
        }

        public virtual void CheckPrerequisites() { }
        public abstract string GetDatabaseServerVersion();
        public abstract string GuidQuerySintaxis(Guid guid);
        public abstract string SetupFetchOptions(string query, FetchOptions fetchOptions, bool quoteIfNeededSortExpression);
        public abstract string Count(string query);
        public abstract string GetSqlOrderBy(PropertyMetadata propertyMetadata, string columnName);
        public abstract string GetSqlHierarchicalChilds(string tableName, string parentColumnName, string nameColumnName, long? parentId, int indent, int deep);
        public abstract string BitAndExpression(string idcolumn, long mask);

        /// <summary>Inserts a row; with isNeedInsertId the new Id comes back, else the count of rows.</summary>
        public virtual int Insert(string table, string[] columns, object[] values, bool isNeedInsertId)
        {
            var parameters = new Dictionary<string, object>();
            var sqlValues = new List<string>();
            for (int i = 0; i < values.Length; i++)
            {
                var expression = values[i] as SqlExpressionParameter;
                if (expression != null) { sqlValues.Add(expression.Expression); continue; }
                parameters["p" + i] = values[i];
                sqlValues.Add("@p" + i);
            }
            var sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", QuoteIfNeeded(table), string.Join(", ", columns), string.Join(", ", sqlValues));
            if (!isNeedInsertId) return ExecuteNonQuery(sql, parameters);
            return Convert.ToInt32(ExecuteScalar(sql + " RETURNING " + QuoteIfNeeded("Id"), parameters));
        }

        public abstract void BackupTables(string[] tableNames, string[] newTableNames);
        public abstract bool TableExists(string table);

        public virtual void AddTable(string name, params Column[] columns)
        {
            bool compound = columns.Count(c => c.IsPrimaryKey) > 1;
            var sql = string.Join(", ", columns.Select(c => Dialect.ColumnSql(c, compound)));
            if (compound) sql += ", PRIMARY KEY (" + string.Join(", ", columns.Where(c => c.IsPrimaryKey).Select(c => QuoteIfNeeded(c.Name))) + ")";
            AddTable(name, sql, columns.Any(c => c.IsIdentity), false);
        }

        protected abstract void AddTable(string table, string columns, bool sequence, bool isTemporary);
        public virtual void RemoveTable(string tableName, bool removeSequence) { ExecuteNonQuery("DROP TABLE " + QuoteIfNeeded(tableName)); }
        public abstract void AddTableSequence(string tableName);
        public abstract void RemoveTableSequence(string tableName);
        public abstract void RenameTable(string oldTableName, string newTableName);
        public abstract int GetTableColumnsSize(string table);
        public abstract int TableRecordMaxSize { get; }
        public abstract bool ColumnExists(string table, string column);
        public void AddColumn(string table, Column column) { AddColumn(table, Dialect.ColumnSql(column, false)); }
        protected abstract void AddColumn(string table, string sqlColumn);

        public virtual void ChangeColumn(string table, Column column)
        {
            ExecuteNonQuery(string.Format("ALTER TABLE {0} ALTER COLUMN {1} TYPE {2}", QuoteIfNeeded(table), QuoteIfNeeded(column.Name), Dialect.GetTypeName(column.ColumnType)));
        }

        public abstract void RenameColumn(string table, string oldColumnName, string newColumnName);
        public virtual void RemoveColumn(string table, string column) { }
        public abstract void RemoveColumnConstraints(string table, string column);

        public virtual int GetColumnSize(Column column)
        {
            switch (column.ColumnType.DataType)
            {
                case DbType.Boolean: case DbType.Byte: case DbType.Int16: return 2;
                case DbType.Int32: case DbType.Single: case DbType.Date: return 4;
                case DbType.Guid: return 16;
                default: return 8;
            }
        }

        public abstract bool ConstraintExists(string table, string name);

        public void AddUniqueConstraint(string name, string table, params string[] columns)
        {
            ExecuteNonQuery(string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} UNIQUE ({2})", QuoteIfNeeded(table), QuoteIfNeeded(name), string.Join(", ", columns.Select(QuoteIfNeeded))));
        }

        public void AddCheckConstraint(string name, string table, string checkSql)
        {
            ExecuteNonQuery(string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} CHECK ({2})", QuoteIfNeeded(table), QuoteIfNeeded(name), checkSql));
        }

        public void RemoveConstraint(string table, string name)
        {
            ExecuteNonQuery(string.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", QuoteIfNeeded(table), QuoteIfNeeded(name)));
        }

        public void AddForeignKey(string name, string table, string column, string refTable, string refColumn)
        {
            ExecuteNonQuery(string.Format("ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3} ({4})",
                QuoteIfNeeded(table), QuoteIfNeeded(name), QuoteIfNeeded(column), QuoteIfNeeded(refTable), QuoteIfNeeded(refColumn)));
        }

        public void RemoveForeignKey(string table, string name) { RemoveConstraint(table, name); }
        public abstract List<ForeignKey> GetForeignKeys(string tableName);
        protected abstract List<KeyValuePair<string, string>> GetForeignKeys();
        protected abstract List<KeyValuePair<string, string>> GetTriggers();
        protected abstract List<string> GetProcedures();
        protected abstract List<string> GetViews();
        protected abstract List<KeyValuePair<string, string>> GetIndexes();
        public List<KeyValuePair<string, string>> Triggers { get { return GetTriggers(); } }
        public List<string> Procedures { get { return GetProcedures(); } }
        public List<string> Views { get { return GetViews(); } }
        public abstract List<string> GetIndexes(string tableName);
        public abstract void AddUniqueIndex(Index index);
        public abstract void AddIndex(Index index);
        public abstract bool IndexExists(string tableName, string indexName);
        public abstract string BackupDatabase(string connectionString, string outputPath);
        public abstract string BackupDemoDatabase(string connectionString, string outputPath, string fileName);
        public abstract string RestoreDemoDatabase(string connectionString, string backupFileName, string outputPath, string fileName);
        public abstract DateTime GetDateTimeNow();
        public abstract void BulkInsert(string tableName, DataTable data);
        public abstract void BulkUpdate(string tableName, DataTable data);

        public void Dispose()
        {
            Rollback();
            if (connection != null) { connection.Dispose(); connection = null; }
        }
    }
}
