/*
 * Adapts the shared migration and query layer to Firebird by turning its generic requests into
 * Firebird SQL and catalog queries, and into service calls for backup and restore. Schema
 * questions are answered by reading the RDB$ system tables. Names are upper-cased for those
 * lookups, and the results are trimmed because Firebird pads its CHAR catalog columns with spaces.
 * The dialect is created lazily and cached per instance; CheckPrerequisites adds server-specific
 * reserved words to it. Bulk updates, like the bulk-insert overload given true here, render each
 * value as an inline SQL literal through one shared value mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RenleLix.NORSARIX.Model.Common;
using RenleLix.NORSARIX.Model.Metadata;
using RenleLix.NORSARIX.Model.Types;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using RenleLix.NORSARIX.Runtime.Db.Migrator;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Providers;
using RenleLix.NORSARIX.Services;
using RenleLix.NORSARIX.Runtime.NH;
using System.Globalization;
using FirebirdSql.Data.Services;
using System.IO;
using RenleLix.NORSARIX.Runtime.Db;
using RenleLix.NORSARIX.Logging;
using SR = RenleLix.NORSARIX.SR;
using System.Data.Common;
using System.Text;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
    /// <summary>
    /// Firebird database transformation provider
    /// </summary>
    public partial class FirebirdTransformationProvider : TransformationProvider
    {
        #region Declarations

        /// <summary>
        /// Database UID for registration as NORSARIX extension
        /// </summary>
        public static string UidString = "{8B8314B8-1B49-4B49-955C-89E094A66785}";
        /// <summary>
        /// Database UID
        /// </summary>
        public override Guid Uid { get { return new Guid(UidString); } }
        /// <summary>
        /// Deadlock errors ids
        /// </summary>
        const int DeadlockErrorNumber = 335544336;
        /// <summary>
        /// Locking errors ids
        /// </summary>
        const int LockingErrorNumber = 335544345;
        /// <summary>
        /// Update conflict errors ids
        /// </summary>
        const int UpdateConflictErrorNumber = 335544451;
        /// <summary>
        /// Dialect
        /// </summary>
        private Dialect dialect;

        #endregion

        #region TransformationProvider

        /// <summary>
        /// The constructor also checks the target database provider version.
        /// </summary>
        [Obsolete("Не использовать", true)]
        public FirebirdTransformationProvider()
        { }

        /// <summary>
        /// The constructor also checks the target database provider version.
        /// </summary>
        public FirebirdTransformationProvider(Func<IDbConnection> connectionCreateFunc)
            : base(connectionCreateFunc)
        { }

        /// <summary>
        /// Create transformation provider with new connection
        /// </summary>
        public override ITransformationProvider CreateWithNewConnection()
        {
            // The new provider keeps the same connection factory but starts with no cached
            // dialect, so reserved words added to this instance by CheckPrerequisites are not
            // carried over to it.
            return new FirebirdTransformationProvider(ConnectionCreateFunc);
        }
        #endregion

        #region Dialect
        /// <summary>
        /// Returns the dialect for the Firebird.
        /// </summary>
        public override Dialect Dialect
        {
            // Built on first access from GetReservedWords and then reused; later additions such as
            // those from AddReservedWord change this cached instance's list in place.
            get { return dialect ?? (dialect = new FirebirdDialect(GetReservedWords())); }
        }
        #endregion

        #region SQL Query Syntax Visitor

        /// <summary>
        /// Checks for the possibility of retries on a transaction
        /// </summary>
        protected override bool CanRetryAfterException(Exception ex)
        {
            // Unlike IsUnrecoverableException, a null argument is rejected here instead of
            // returning false.
            Contract.ArgumentNotNull(ex, "ex");
            Exception internalException = ex;
            // Walks down the InnerException chain until the first FbException, so a Firebird error
            // wrapped by an ORM or ADO layer is still recognised; the walk stops with null if none
            // is found.
            while (internalException != null && !(internalException is FbException))
            {
                internalException = internalException.InnerException;
            }
            FbException fbException = internalException as FbException;
            if (fbException == null)
            {
                return false;
            }
            // Only the deadlock, lock-conflict and update-conflict codes declared on this class
            // count as transient; any other Firebird error code returns false and is not retried.
            if (fbException.ErrorCode != DeadlockErrorNumber && fbException.ErrorCode != LockingErrorNumber && fbException.ErrorCode != UpdateConflictErrorNumber)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks for  unrecoverable exceptions
        /// </summary>
        public override bool IsUnrecoverableException(Exception ex)
        {
            // A null exception is treated as recoverable rather than thrown, so callers can pass
            // whatever they caught without checking it first.
            if (ex == null)
            {
                return false;
            }
            Exception internalException = ex;
            while (internalException != null && !(internalException is FbException))
            {
                internalException = internalException.InnerException;
            }
            FbException fbException = internalException as FbException;
            if (fbException == null)
            {
                return false;
            }
            // Only the deadlock code is unrecoverable; the lock and update-conflict codes that
            // CanRetryAfterException accepts still return false here.
            return fbException.ErrorCode == DeadlockErrorNumber;
        }

        /// <summary>
        /// Analyze ServerVersion. If ServerVersion3 - add reserved words.
        /// </summary>
        public override void CheckPrerequisites()
        {
            // The base checks run first; then a separate connection from the factory is opened
            // only to read the server version string, and it is disposed at the end of the block.
            base.CheckPrerequisites();
            using (var cnn = (FbConnection)ConnectionCreateFunc())
            {
                cnn.Open();
                // A plain substring test: any ServerVersion text containing "V3" adds the three
                // trigger-context words, so the quoting logic will quote column or table names
                // that match them.
                if (cnn.ServerVersion != null && cnn.ServerVersion.Contains("V3"))
                {
                    AddReservedWord("DELETING");
                    AddReservedWord("INSERTING");
                    AddReservedWord("UPDATING");
                }
            }
        }

        /// <summary>
        /// Add reserved word for Firebird 3 (temporary decision)
        /// </summary>
        /// <param name="word">word</param>
        private void AddReservedWord(string word)
        {
            // The word is trimmed before the duplicate check, so " DELETING " and "DELETING" are
            // stored once; reading Dialect here also creates the dialect if it does not exist yet.
            string reservedWord = word.Trim();
            if (!Dialect.IsReservedWord(reservedWord))
            {
                Dialect.ReservedWords.Add(reservedWord);
            }
        }

        /// <summary>
        /// Getting the version of the database server
        /// </summary>
        public override string GetDatabaseServerVersion()
        {
            // rdb$database always has exactly one row, so the scalar is a single string such as
            // "FireBird v." followed by the ENGINE_VERSION context value.
            var ver = Convert.ToString(ExecuteScalar(@"SELECT 'FireBird v.' || rdb$get_context('SYSTEM', 'ENGINE_VERSION') from rdb$database"));
            // Line breaks at either end are removed so the version can be logged or shown on one
            // line.
            return ver.Trim('\r', '\n');
        }

        /// <summary>
        /// Guid expression in the Firebird notation
        /// </summary>
        public override string GuidQuerySintaxis(Guid guid)
        {
            return GuidQuerySintaxisStatic(guid);
        }

        /// <summary>
        /// Guid expression in the Firebird notation (byte order of the first three groups is reversed)
        /// </summary>
        internal static string GuidQuerySintaxisStatic(Guid guid)
        {
            // Guid.ToString() gives the lower-case 36-character "D" form, so the fixed offsets
            // below always point at the same hex pairs.
            string guidString = guid.ToString();
            string[] groups = guidString.Split('-');
            // Reverses the byte pairs of the first three groups. For example,
            // 00112233-4455-6677-8899-aabbccddeeff becomes 33221100-5544-7766-8899-aabbccddeeff;
            // the last two groups are copied unchanged from the split.
            string reordered = string.Format("{0}{1}{2}{3}-{4}{5}-{6}{7}-{8}-{9}",
                guidString.Substring(6, 2),
                guidString.Substring(4, 2),
                guidString.Substring(2, 2),
                guidString.Substring(0, 2),
                guidString.Substring(11, 2),
                guidString.Substring(9, 2),
                guidString.Substring(16, 2),
                guidString.Substring(14, 2),
                groups[3],
                groups[4]);
            // CHAR_TO_UUID reads the hex text in written order, so after the swap the stored 16
            // bytes follow the order of Guid.ToByteArray(), which keeps the first three fields
            // little-endian.
            return string.Format("char_to_uuid('{0}')", reordered);
        }

        /// <summary>
        /// Reformat the query with pagination and sorting for the Firebird notation
        /// </summary>
        public override string SetupFetchOptions(string query, FetchOptions fetchOptions, bool quoteIfNeededSortExpression)
        {
            // The caller passes the query without its leading SELECT, because the paging clause
            // must come straight after that keyword in Firebird.
            StringBuilder result = new StringBuilder();
            result.Append("SELECT");
            // Paging is left out when there are no options or when the options compare equal to
            // FetchOptions.All by the != operator; ordering depends only on a non-empty
            // SortExpression.
            bool needFetch = fetchOptions != null && fetchOptions != FetchOptions.All;
            bool needOrder = fetchOptions != null && !string.IsNullOrEmpty(fetchOptions.SortExpression);
            if (needFetch)
            {
                // With MaxResults 10 and FirstResult 20 and a query "* FROM T", the output starts
                // "SELECT FIRST 10 SKIP 20 * FROM T".
                result.Append(" FIRST ");
                result.Append(fetchOptions.MaxResults);
                result.Append(" SKIP ");
                result.Append(fetchOptions.FirstResult);
            }
            result.Append(" ");
            result.Append(query);
            if (needOrder)
            {
                result.Append(" ORDER BY ");
                // The sort expression is quoted only when the caller asks for it, because an
                // already composed expression such as a function call must stay as written.
                result.Append(quoteIfNeededSortExpression ? Dialect.QuoteIfNeeded(fetchOptions.SortExpression) : fetchOptions.SortExpression);
                // Any direction other than Descending adds nothing, so the server's default
                // ascending order applies; with SortExpression "Name" the tail reads " ORDER BY
                // Name DESC".
                if (fetchOptions.SortDirection == ListSortDirection.Descending)
                {
                    result.Append(" DESC");
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Add to query counter records, in the Firebird hook
        /// </summary>
        public override string Count(string query)
        {
            // Firebird requires an alias on a derived table, so the inner query is wrapped and
            // given the name count_tabl, quoted if the dialect needs it.
            return string.Format("SELECT COUNT(*) FROM ({0}) {1}", query, Dialect.QuoteIfNeeded("count_tabl"));
        }

        /// <summary>
        /// Getting the order, taking into account the length of the values in the field, in the Firebird usage SUBSTRING
        /// </summary>
        public override string GetSqlOrderBy(PropertyMetadata propertyMetadata, string columnName)
        {
            // Only the four text-like descriptors get the special order expression; every other
            // type is ordered by the plain column.
            if (propertyMetadata.TypeUid == StringDescriptor.UID
                || propertyMetadata.TypeUid == TextDescriptor.UID
                || propertyMetadata.TypeUid == UrlDescriptor.UID
                || propertyMetadata.TypeUid == HtmlStringDescriptor.UID)
            {
                // Sorting uses only the first 100 characters, lower-cased and cast to
                // varchar(255), so text and blob-backed columns sort case-insensitively; for
                // column NAME the result is lower(cast(substring(NAME from 1 for 100) as
                // varchar(255))).
                var orderExpression = "lower(cast(substring({0} from 1 for 100) as varchar(255)))";
                return string.Format(orderExpression, columnName);
            }
            return columnName;
        }

        /// <summary>
        /// Generates an expression for a table hierarchical structure for the Firebird database
        /// </summary>
        /// <param name="tableName">Name of the hierarchical table</param>
        /// <param name="parentColumnName">The name of the parent column</param>
        /// <param name="parentId">id the parent element. If parentId = null - get items from the root</param>
        /// <param name="indent">Indentation. 0 - The first item, 1 - lower than its child</param>
        /// <param name="deep">The number of levels of the hierarchical structure that you want to download</param>
        /// <returns>expression</returns>
        public override string GetSqlHierarchicalChilds(string tableName, string parentColumnName, string nameColumnName,
            long? parentId, int indent, int deep)
        {
            // All three names are checked against the catalog first, so an unknown table or column
            // fails with a readable message instead of an SQL error; the name column is optional.
            if (!TableExists(tableName))
            {
                throw new Exception(SR.T("Таблица {0} не существует", tableName));
            }
            if (!ColumnExists(tableName, parentColumnName))
            {
                throw new Exception(SR.T("Колонка {1} в таблице {0} не существует", tableName, parentColumnName));
            }
            if(!string.IsNullOrWhiteSpace(nameColumnName) && !ColumnExists(tableName, nameColumnName))
            {
                throw new Exception(SR.T("Колонка {1} в таблице {0} не существует", tableName, nameColumnName));
            }
            // The 0 fallback is only a value for the format call; when parentId is null the
            // template uses IS NULL and never uses placeholder {4}.
            long parentIdV = parentId ?? 0;
            // The recursive CTE starts with the rows under the requested parent at level 0 and
            // adds each child at its parent's level plus one; it assumes the key column is named
            // Id.
            string queryTemplate =
                @"WITH recursive Rec(Id, Lvl) as (
     SELECT tLvl0.{0}, 0 lvl
     FROM {2} tLvl0 " + (parentId == null ? "WHERE tLvl0.{1} is NULL " : "WHERE tLvl0.{1} = {4} ")
     + @"    UNION ALL 
     SELECT tLvl1.{0}, lvl + 1 lvl
     FROM {2} tLvl1 
     INNER JOIN Rec on Rec.{0} = tLvl1.{1} ) " +
     (!string.IsNullOrWhiteSpace(nameColumnName) ? "SELECT tM.{0}, tM.{5} " : "SELECT tM.{0} ")
     + @"FROM {2} tM WHERE tM.{0} in ( SELECT Id FROM Rec WHERE Lvl >= {6} and Lvl < {3} )";
            // The outer filter keeps levels from indent up to indent+deep-1. With parentId null,
            // indent 1 and deep 2, roots are level 0 and only levels 1 and 2 are returned.
            string result = string.Format(queryTemplate, 
                Dialect.QuoteIfNeeded("Id"),
                Dialect.QuoteIfNeeded(parentColumnName),
                Dialect.QuoteIfNeeded(tableName),
                deep + indent,
                parentIdV,
                !string.IsNullOrWhiteSpace(nameColumnName) ? Dialect.QuoteIfNeeded(nameColumnName) : "",
                indent);
            return result;
        }

        /// <summary>
        /// Returns the bitwise expression of the specified column with a mask.
        /// </summary>
        /// <param name="idcolumn">The name of the column storing the object's permissions</param>
        /// <param name="mask">Bitmask</param>
        /// <returns>expression</returns>
        public override string BitAndExpression(string idcolumn, long mask)
        {
            // Firebird uses the BIN_AND function rather than an & operator; column perm with mask
            // 5 gives BIN_AND(perm, 5).
            return string.Format("BIN_AND({0}, {1})", idcolumn, mask);
        }

        /// <summary>
        /// Insert for Firebird creates a a new identifier for the inserted string
        /// </summary>
        public override int Insert(string table, string[] columns, object[] values, bool isNeedInsertId)
        {
            // The caller's arrays are copied into lists, so appending the Id column below does not
            // change them.
            var columnsTemp = new List<string>(columns);
            var valuesTemp = new List<object>(values);
            if (isNeedInsertId)
            {
                // When an Id is wanted, the value is a raw SQL expression rather than a bound
                // parameter, so the server takes the next value from the table's sequence during
                // the insert.
                columnsTemp.Add(Dialect.QuoteIfNeeded("Id"));
                // The sequence is named G_ plus the table name, the same prefix AddTableSequence
                // uses; unquoted, Firebird resolves the name in upper case.
                var value = new SqlExpressionParameter(string.Format("gen_id({0}, 1 )", "G_" + table));
                valuesTemp.Add(value);
            }

            // The flag is still passed on, so the base implementation sees the augmented column
            // and value lists together with the original request.
            return base.Insert(table, columnsTemp.ToArray(), valuesTemp.ToArray(), isNeedInsertId);
        }

        /// <summary>
        /// Create the tables with the fields from the list of another tables
        /// </summary>
        /// <param name="tableNames">Array with names of tables from which it is necessary to take fields</param>
        /// <param name="newTableNames">Array with names of tables which should be created</param>
        private void CreateTablesFrom(string[] tableNames, string[] newTableNames)
        {
            // Requires a registered ISessionProvider; a transaction is opened on the default ""
            // session before any table is created and committed after the whole loop.
            ISessionProvider sessionProvider = Locator.GetServiceNotNull<ISessionProvider>();
            NHibernate.ITransaction tx = sessionProvider.GetSession("").BeginTransaction();

            // The two arrays are paired by index, so newTableNames must have at least as many
            // entries as tableNames.
            for (int i = 0; i < tableNames.Length; i++)
            {
                string tableName = tableNames[i];
                string newTableName = newTableNames[i];

                // Firebird wants tables in upper case, to make them case insensitive
                tableName = tableName.ToUpper();
                newTableName = newTableName.ToUpper();

                // Lists the columns of one user base table (system flag 0, not a view) in
                // field-position order, together with the RDB$TYPES name of each column's storage
                // type, its subtype and its byte length.
                var commandText = @"SELECT RDB$RELATION_FIELDS.RDB$FIELD_NAME FieldName,
                                      RDB$TYPES.RDB$TYPE_NAME TypeName,
                                      RDB$FIELDS.RDB$FIELD_SUB_TYPE SubType,
                                      RDB$FIELDS.RDB$FIELD_LENGTH FieldLength
                                      FROM RDB$RELATIONS
                                      INNER JOIN RDB$RELATION_FIELDS ON 
                                      (RDB$RELATIONS.RDB$RELATION_NAME = 
                                      RDB$RELATION_FIELDS.RDB$RELATION_NAME)
                                      INNER JOIN RDB$FIELDS ON 
                                      (RDB$RELATION_FIELDS.RDB$FIELD_SOURCE =
                                      RDB$FIELDS.RDB$FIELD_NAME)
                                      INNER JOIN RDB$TYPES ON (RDB$FIELDS.RDB$FIELD_TYPE = 
                                      RDB$TYPES.RDB$TYPE)
                                      WHERE 
                                      (
                                      (RDB$RELATIONS.RDB$RELATION_NAME = @tableName) and
                                      (RDB$RELATIONS.RDB$SYSTEM_FLAG = 0) and
                                      (RDB$RELATIONS.RDB$VIEW_SOURCE IS NULL ) and
                                      (RDB$TYPES.RDB$FIELD_NAME = 'RDB$FIELD_TYPE'))
                                      ORDER BY RDB$RELATIONS.RDB$RELATION_NAME, 
                                      RDB$RELATION_FIELDS.RDB$FIELD_POSITION";

                // We should collect column pairs. For example Id: smallint.
                List<Pair<string, string>> columnNamesTypes = new List<Pair<string, string>>();
                // The name is upper-cased again for the parameter, so the match against
                // RDB$RELATION_NAME is exact on the upper-case form.
                using (IDataReader reader = ExecuteQuery(commandText, new Dictionary<string, object> { { "tableName", tableName.ToUpper() } }))
                    while (reader.Read())
                    {
                        string columnName = reader["FieldName"].ToString().Trim();
                        // Turns catalog type names into DDL keywords, for example SHORT to
                        // SMALLINT, LONG to INTEGER, INT64 to BIGINT, TEXT to CHAR and VARYING to
                        // VARCHAR.
                        string columnType = reader["TypeName"].ToString().Trim().ToUpper()
                                .Replace("INT64", "BIGINT")
                                .Replace("SHORT", "SMALLINT")
                                .Replace("LONG", "INTEGER")
                                .Replace("TEXT", "CHAR")
                                .Replace("VARYING", "VARCHAR")
                                .Replace("DOUBLE", "DOUBLE PRECISION");
                        // A missing subtype or length counts as 0, which adds no SUB_TYPE clause
                        // and, for CHAR or VARCHAR, a length of 0.
                        int columnSubType = reader["SubType"] != DBNull.Value ? Convert.ToInt32(reader["SubType"]) : 0;
                        int columnLength = reader["FieldLength"] != DBNull.Value ? Convert.ToInt32(reader["FieldLength"]) : 0;
                        // Only CHAR and VARCHAR get a length: a VARYING column of length 100
                        // becomes VARCHAR(100), a TEXT column of length 16 becomes CHAR(16)
                        // CHARACTER SET OCTETS, and a blob with subtype 1 becomes BLOB SUB_TYPE 1.
                        string columnTypeForStatement = columnType
                            + (
                                string.Equals(columnType, "CHAR", StringComparison.OrdinalIgnoreCase) 
                                    ? string.Format("({0})  CHARACTER SET OCTETS", columnLength)
                                    : string.Equals(columnType, "VARCHAR", StringComparison.OrdinalIgnoreCase)
                                    ? string.Format("({0})", columnLength)
                                    : string.Empty
                            )
                            + (columnSubType != 0 
                                ? string.Format(" SUB_TYPE {0}", columnSubType)
                                :string.Empty);
                        columnNamesTypes.Add(new Pair<string, string>(columnName, columnTypeForStatement));
                    }

                string columns = string.Empty, colNames = string.Empty;

                // Builds a comma-separated column definition list and a matching name list; each
                // part ends in a comma that is removed below.
                columnNamesTypes.ForEach(a =>
                    {
                        columns += Dialect.QuoteIfNeeded(a.First) + " " + a.Second + ",";
                        colNames += Dialect.QuoteIfNeeded(a.First.Trim()) + ",";
                    }
                );

                // Cutting the last character only when something was appended keeps an empty list
                // as an empty string rather than failing on Substring.
                if(columns.Length > 0) 
                {
                    columns = columns.Substring(0, columns.Length - 1);
                }

                if(colNames.Length > 0)
                {
                    colNames = colNames.Substring(0, colNames.Length - 1);
                }

                // Create the table using generated information
                commandText = string.Format("create table {0} ({1})", newTableName, columns);
                // The new table name is upper-cased but not quoted, and a source table with no
                // user columns produces "create table NAME ()".
                ExecuteNonQuery(commandText, null);
            }
            // The commit covers the transaction started on the NHibernate session before the loop.
            if (tx != null)
                tx.Commit();
        }

        /// <summary>
        /// Copy of tables
        /// </summary>
        /// <param name="tableNames">Names of tables that must be copied</param>
        /// <param name="newTableNames">Respective new tables names</param>
        public override void BackupTables(string[] tableNames, string[] newTableNames)
        {
            // The target tables are all created first from the source column definitions, so the
            // copy loop below can assume they exist.
            CreateTablesFrom(tableNames, newTableNames);

            // The copy loop pairs the arrays by index in the same way, so each source table fills
            // the table created for it at the same position.
            for (int i = 0; i < tableNames.Length; i++)
            {
                string tableName = tableNames[i];
                string newTableName = newTableNames[i];

                // Firebird wants tables in upper case, to make them case insensitive
                tableName = tableName.ToUpper();
                newTableName = newTableName.ToUpper();

                // The catalog query is repeated here only to get the ordered list of column names
                // that the INSERT ... SELECT below needs.
                var commandText = @"SELECT RDB$RELATION_FIELDS.RDB$FIELD_NAME FieldName,
                                      RDB$TYPES.RDB$TYPE_NAME TypeName,
                                      RDB$FIELDS.RDB$FIELD_SUB_TYPE SubType,
                                      RDB$FIELDS.RDB$FIELD_LENGTH FieldLength
                                      FROM RDB$RELATIONS
                                      INNER JOIN RDB$RELATION_FIELDS ON 
                                      (RDB$RELATIONS.RDB$RELATION_NAME = 
                                      RDB$RELATION_FIELDS.RDB$RELATION_NAME)
                                      INNER JOIN RDB$FIELDS ON 
                                      (RDB$RELATION_FIELDS.RDB$FIELD_SOURCE =
                                      RDB$FIELDS.RDB$FIELD_NAME)
                                      INNER JOIN RDB$TYPES ON (RDB$FIELDS.RDB$FIELD_TYPE = 
                                      RDB$TYPES.RDB$TYPE)
                                      WHERE 
                                      (
                                      (RDB$RELATIONS.RDB$RELATION_NAME = @tableName) and
                                      (RDB$RELATIONS.RDB$SYSTEM_FLAG = 0) and
                                      (RDB$RELATIONS.RDB$VIEW_SOURCE IS NULL ) and
                                      (RDB$TYPES.RDB$FIELD_NAME = 'RDB$FIELD_TYPE'))
                                      ORDER BY RDB$RELATIONS.RDB$RELATION_NAME, 
                                      RDB$RELATION_FIELDS.RDB$FIELD_POSITION";

                // We should collect column pairs. For example Id: smallint.
                List<Pair<string, string>> columnNamesTypes = new List<Pair<string, string>>();
                using (IDataReader reader = ExecuteQuery(commandText, new Dictionary<string, object> { { "tableName", tableName.ToUpper() } }))
                    while (reader.Read())
                    {
                        string columnName = reader["FieldName"].ToString().Trim();
                        string columnType = reader["TypeName"].ToString().Trim().ToUpper()
                                .Replace("INT64", "BIGINT")
                                .Replace("SHORT", "SMALLINT")
                                .Replace("LONG", "INTEGER")
                                .Replace("TEXT", "CHAR")
                                .Replace("VARYING", "VARCHAR")
                                .Replace("DOUBLE", "DOUBLE PRECISION");
                        int columnSubType = reader["SubType"] != DBNull.Value ? Convert.ToInt32(reader["SubType"]) : 0;
                        int columnLength = reader["FieldLength"] != DBNull.Value ? Convert.ToInt32(reader["FieldLength"]) : 0;
                        // The computed type text is kept in the pair, but only the column names
                        // are used in this loop.
                        string columnTypeForStatement = columnType
                            + (
                                string.Equals(columnType, "CHAR", StringComparison.OrdinalIgnoreCase)
                                    ? string.Format("({0}) CHARACTER SET OCTETS", columnLength)
                                    : string.Empty
                            )
                            + (columnSubType != 0
                                ? string.Format(" SUB_TYPE {0}", columnSubType)
                                : string.Empty);
                        columnNamesTypes.Add(new Pair<string, string>(columnName, columnTypeForStatement));
                    }

                // Quoted column names are joined with commas; the trailing comma is removed only
                // when at least one name was added.
                string columns = string.Empty, colNames = string.Empty;

                columnNamesTypes.ForEach(a =>
                {
                    columns += Dialect.QuoteIfNeeded(a.First) + " " + a.Second + ",";
                    colNames += Dialect.QuoteIfNeeded(a.First.Trim()) + ",";
                }
                );

                if (columns.Length > 0)
                {
                    columns = columns.Substring(0, columns.Length - 1);
                }

                if (colNames.Length > 0)
                {
                    colNames = colNames.Substring(0, colNames.Length - 1);
                }

                // copy data
                commandText = string.Format("insert into {0} ({1}) SELECT {1} FROM {2}", Dialect.QuoteIfNeeded(newTableName), colNames, Dialect.QuoteIfNeeded(tableName));
                // Both sides of the copy use the same column list, so values move by name in
                // field-position order regardless of how the new table's definition was built.
                ExecuteNonQuery(commandText, null);
            }
        }

        #endregion

        #region Table & Columns

        /// <summary>
        /// Checks whether the table
        /// </summary>
        /// <param name="table">International Table Name</param>
        public override bool TableExists(string table)
        {
            // Both calls reject the name; the second also rejects an empty string.
            Contract.ArgumentNotNull(table, "table");
            Contract.ArgumentNotNullOrEmpty(table, "table");
            // The lookup is case-insensitive on both sides and also matches views, because
            // RDB$RELATIONS holds views as well as tables.
            using (var reader = ExecuteQuery("select count(*) from RDB$RELATIONS where Upper(RDB$RELATION_NAME)=@table",
                new Dictionary<string, object> { { "table", table.ToUpper() } }))
            {
                if (reader.Read())
                {
                    // COUNT(*) always yields one row, so the final false is reached only if the
                    // reader returns no row at all.
                    return reader.GetInt32(0) > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Create a simple table. Used to create all other tables.
        /// </summary>
        protected override void AddTable(string table, string columns, bool sequence, bool isTemporary)
        {
            // The temporary form produces CREATE GLOBAL TEMPORARY TABLE name (cols) ON COMMIT
            // PRESERVE ROWS, whose rows last for the connection; otherwise both optional parts are
            // empty strings.
            var statement = string.Format("CREATE {2} TABLE {0} ({1}) {3}", QuoteIfNeeded(table), columns,
                isTemporary ? "GLOBAL TEMPORARY" : "", isTemporary ? "ON COMMIT PRESERVE ROWS" : "");
            ExecuteNonQuery(statement);
            // The sequence is created after the table, so if CREATE TABLE fails no orphan sequence
            // is left behind.
            if (sequence)
            {
                AddTableSequence(table);
            }
        }

        /// <summary>
        /// Removing table with sequence
        /// </summary>
        public override void RemoveTable(string tableName, bool removeSequence)
        {
            // The base removal runs first; the G_ sequence is dropped only when asked, and only
            // after the table.
            base.RemoveTable(tableName, removeSequence);
            if (removeSequence)
            {
                RemoveTableSequence(tableName);
            }
        }

        /// <summary>
        /// Add Table Sequence with tableName as parametr
        /// </summary>
        public override void AddTableSequence(string tableName)
        {
            // The name is upper-cased, so table "orders" gets sequence G_ORDERS; Insert refers to
            // the same G_ prefix.
            ExecuteNonQuery(string.Format("CREATE SEQUENCE G_{0}", tableName.ToUpper()));
        }

        /// <summary>
        /// Remove Table Sequence with tableName as parametr
        /// </summary>
        public override void RemoveTableSequence(string tableName)
        {
            ExecuteNonQuery(string.Format("DROP SEQUENCE G_{0}", tableName.ToUpper()));
        }

        /// <summary>
        /// Table rename operation
        /// </summary>
        public override void RenameTable(string oldTableName, string newTableName)
        {
            // Always throws; callers have to recreate and copy a table instead of renaming it on
            // this provider.
            throw new InvalidOperationException(SR.T("Операция переименования таблицы недоступна для СУБД Firebird (старое имя таблицы: {0}, новое имя таблицы: {1})", oldTableName, newTableName));
        }

        /// <summary>
        /// Get the size in bytes of columns in a table
        /// </summary>
        /// <param name="table">International Table Name</param>
        public override int GetTableColumnsSize(string table)
        {
            int result = 0;
            // Adds up the declared byte lengths of all fields of the table, joining the field
            // domains case-insensitively.
            string query = @"select sum(f.rdb$field_length)
                                from rdb$relation_fields rf
                                left join rdb$fields f on (UPPER(f.RDB$FIELD_NAME) = UPPER(rf.rdb$field_source))
                                where (UPPER(rf.rdb$relation_name) = @table)";
            // A null table name is replaced by an empty string, so it matches nothing instead of
            // throwing on ToUpper.
            using (var reader = ExecuteQuery(query, new Dictionary<string, object> { { "table", (table ?? string.Empty).ToUpper() } }))
            {
                if (reader.Read())
                {
                    // The first column of the single aggregate row is converted to int.
                    result = Convert.ToInt32(reader[0]);
                }
            }
            return result;
        }

        /// <summary>
        /// Estimated number of bytes per entry
        /// </summary>
        public override int TableRecordMaxSize
        {
            get { return 60000; }
        }

        /// <summary>
        /// Checks if the column in the table
        /// </summary>
        /// <param name="table">Source table</param>
        /// <param name="column">Target column</param>
        public override bool ColumnExists(string table, string column)
        {
            // Null and empty names are both rejected before the catalog is queried.
            Contract.ArgumentNotNull(table, "table");
            Contract.ArgumentNotNull(column, "column");
            Contract.ArgumentNotNullOrEmpty(table, "table");
            Contract.ArgumentNotNullOrEmpty(column, "column");
            // The table and column names are both compared in upper case, so the check is
            // case-insensitive.
            using (var reader = ExecuteQuery("select count(*) from RDB$RELATION_FIELDS where Upper(RDB$RELATION_NAME)=@table and Upper(RDB$FIELD_NAME)=@column",
                new Dictionary<string, object> { { "table", table.ToUpper() }, { "column", column.ToUpper() } }))
            {
                if (reader.Read())
                {
                    return reader.GetInt32(0) > 0;
                }
            }
            return false;
        }

        #endregion

        #region Columns

        /// <summary>
        /// Adds a column
        /// </summary>
        /// <param name="table">the name of the table in which a new column</param>
        /// <param name="sqlColumn">definition of the column in SQL</param>
        protected override void AddColumn(string table, string sqlColumn)
        {
            // The column definition text is inserted as given; only the table name passes through
            // QuoteIfNeeded.
            ExecuteNonQuery(string.Format("ALTER TABLE {0} ADD {1}", QuoteIfNeeded(table), sqlColumn));
        }

        /// <summary>
        /// Rename column in the table
        /// </summary>
        /// <param name="table">Foreign key constraints of the column are removed before renaming.
        /// </param>
        public override void RenameColumn(string table, string oldColumnName, string newColumnName)
        {
            // Foreign keys on the old column are dropped first, so the ALTER COLUMN ... TO
            // statement is not blocked by constraints that depend on the column.
            RemoveColumnConstraints(table, oldColumnName);
            ExecuteNonQuery(string.Format("ALTER TABLE {0} ALTER COLUMN {1} TO {2}",
                QuoteIfNeeded(table),
                QuoteIfNeeded(oldColumnName),
                QuoteIfNeeded(newColumnName)));
        }

        /// <summary>
        /// Removes column in the table
        /// </summary>
        /// <param name="table">Source table</param>
        /// <param name="column">Target column</param>
        public override void RemoveColumn(string table, string column)
        {
            Contract.ArgumentNotNull(table, "table");
            Contract.ArgumentNotNull(column, "column");
            Contract.ArgumentNotNullOrEmpty(table, "table");
            Contract.ArgumentNotNullOrEmpty(column, "column");
            // The drop runs only when the column exists, so removing a missing column raises no
            // Firebird error.
            if (ColumnExists(table, column))
            {
                // Foreign keys are removed before DROP, because Firebird refuses to drop a column
                // that a constraint still depends on.
                RemoveColumnConstraints(table, column);
                var command = string.Format("ALTER TABLE {0} DROP {1} ", QuoteIfNeeded(table), QuoteIfNeeded(column));
                ExecuteNonQuery(command);
            }
            // The base implementation is called after the Firebird-specific drop, whether or not
            // the column was found.
            base.RemoveColumn(table, column);
        }

        /// <summary>
        /// Removes column constrains in the table
        /// </summary>
        /// <param name="table">Source table</param>
        /// <param name="column">Target column</param>
        public override void RemoveColumnConstraints(string table, string column)
        {
            Contract.ArgumentNotNull(table, "table");
            Contract.ArgumentNotNull(column, "column");
            Contract.ArgumentNotNullOrEmpty(table, "table");
            Contract.ArgumentNotNullOrEmpty(column, "column");
            // Finds foreign-key constraints of the table whose index segments include the column,
            // so a multi-column key that contains it is found too.
            var query = @"SELECT RDB$RELATION_CONSTRAINTS.rdb$constraint_name
FROM RDB$RELATION_CONSTRAINTS
inner join RDB$INDEX_SEGMENTS on RDB$INDEX_SEGMENTS.rdb$index_name =  RDB$RELATION_CONSTRAINTS.RDB$INDEX_NAME
WHERE RDB$RELATION_CONSTRAINTS.RDB$CONSTRAINT_TYPE='FOREIGN KEY'
and upper(RDB$RELATION_CONSTRAINTS.rdb$relation_name)=@table
and upper(RDB$INDEX_SEGMENTS.rdb$field_name)=@column";
            // Constraint names are gathered first and dropped only after the reader has been
            // disposed, so no DDL runs while the query reader is open.
            List<String> constrNames = new List<string>();
            using (var reader = ExecuteQuery(query, new Dictionary<string, object> { { "table", table.ToUpper() }, { "column", column.ToUpper() } }))
            {
                while (reader.Read())
                {
                    constrNames.Add(reader.GetString(0));
                }
            }
            foreach (var constrName in constrNames)
            {
                // Each matching constraint is dropped through RemoveForeignKey, one call per name.
                RemoveForeignKey(table, constrName);
            }
        }

        /// <summary>
        /// Returns the size of the column in bytes
        /// </summary>
        /// <param name="column">Parameters of the column</param>
        public override int GetColumnSize(Column column)
        {
            Contract.ArgumentNotNull(column, "column");
            Contract.ArgumentNotNull(column.ColumnType, "column.ColumnType");
            // A missing length counts as 255 characters.
            var width = column.ColumnType.Length ?? 255;
            switch (column.ColumnType.DataType)
            {
                case DbType.String:
                case DbType.StringFixedLength:
                    // Strings longer than 512 characters count as 0 bytes; shorter ones count
                    // three bytes per character, so length 100 gives 300 and the default 255 gives
                    // 765.
                    return (width > 512) ? 0 : width * 3;

                // Binary and Object columns are stored as blobs, so only the blob id is counted.
                case DbType.Binary:
                case DbType.Object:
                    //  Blob ids are returned as an 8 byte representation of a long.
                    return 8;

                case DbType.Xml:
                    //  Blob ids are returned as an 8 byte representation of a long.
                    return 8;

                // Any other type uses the size the base class computes.
                default:
                    return base.GetColumnSize(column);
            }
        }
        #endregion
                
        #region Constraints

        /// <summary>
        /// Check for the presence of the restriction in the table
        /// </summary>
        /// <param name="table">the name of the table as the table name</param>
        /// <param name="name">restriction name</param>
        public override bool ConstraintExists(string table, string name)
        {
            // Only the constraint name is checked here; the table name is upper-cased with no
            // check first.
            Contract.ArgumentNotNull(name, "name");
            Contract.ArgumentNotNullOrEmpty(name, "name");
            table = table.ToUpper();
            // Проверка, существует ли таблица
            if (!TableExists(table))
                return false;
            name = name.ToUpper();
            // Matches by both constraint name and table name, case-insensitively, and reads the
            // count through the cnt alias.
            var statement = "select count(*) cnt from RDB$RELATION_CONSTRAINTS where UPPER(RDB$CONSTRAINT_NAME)=@name and UPPER(RDB$RELATION_NAME)=@table";
            using (var reader = ExecuteQuery(statement, new Dictionary<string, object> { { "name", name.ToUpper() }, { "table", table.ToUpper() } }))
            {
                if (reader.Read())
                    return Convert.ToInt32(reader["cnt"]) > 0;
            }
            return false;
        }

        /// <summary>
        /// Getting informatioin on all external keys in the table
        /// </summary>
        /// <param name="tableName">a table name</param>
        /// <returns>detailed information about foreign keys</returns>
        public override List<ForeignKey> GetForeignKeys(string tableName)
        {
            // Null and empty names are rejected.
            Contract.ArgumentNotNullOrEmpty(tableName, "tableName");
            var result = new List<ForeignKey>();
            // Joins each foreign key's own index segments with the segments of the unique or
            // primary key it references, to give local and referenced column names.
            string query =
            @"SELECT
    detail_relation_constraints.rdb$constraint_name AS fk_name,
    detail_index_segments.rdb$field_name AS field_name,
    master_relation_constraints.rdb$relation_name AS ref_table,
    master_index_segments.rdb$field_name AS ref_field

FROM
    rdb$relation_constraints detail_relation_constraints
    JOIN rdb$index_segments detail_index_segments ON detail_relation_constraints.rdb$index_name = detail_index_segments.rdb$index_name 
    JOIN rdb$ref_constraints ON detail_relation_constraints.rdb$constraint_name = rdb$ref_constraints.rdb$constraint_name -- Master indeksas
    JOIN rdb$relation_constraints master_relation_constraints ON rdb$ref_constraints.rdb$const_name_uq = master_relation_constraints.rdb$constraint_name
    JOIN rdb$index_segments master_index_segments ON master_relation_constraints.rdb$index_name = master_index_segments.rdb$index_name 

WHERE
    detail_relation_constraints.rdb$constraint_type = 'FOREIGN KEY'
    AND Upper(detail_relation_constraints.rdb$relation_name) = @tableName";
            using (var reader = ExecuteQuery(query, new Dictionary<string, object>() { { "tableName", tableName.ToUpper() } }))
            {
                while (reader.Read())
                {
                    // Each result row becomes a separate ForeignKey holding one column and one
                    // referenced column; the names are trimmed of Firebird's CHAR padding, and
                    // TableName keeps the caller's spelling.
                    var foreignKey = new ForeignKey
                    {
                        Name = (reader["fk_name"] as string).Trim(),
                        TableName = tableName,
                        RefTableName = (reader["ref_table"] as string).Trim()
                    };
                    foreignKey.Columns.Add((reader["field_name"] as string).Trim());
                    foreignKey.RefColumns.Add((reader["ref_field"] as string).Trim());

                    result.Add(foreignKey);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a collection of key / value foreign keys
        /// </summary>
        protected override List<KeyValuePair<string, string>> GetForeignKeys()
        {
            // Lists every foreign key in the database as pairs of table name and constraint name.
            var result = new List<KeyValuePair<string, string>>();
            // The join with index segments yields one row per key column, so a multi-column key
            // appears once for each of its columns.
            using (var reader = ExecuteQuery(
            @"SELECT RDB$RELATION_CONSTRAINTS.rdb$relation_name, RDB$RELATION_CONSTRAINTS.RDB$CONSTRAINT_NAME
FROM RDB$RELATION_CONSTRAINTS
inner join RDB$INDEX_SEGMENTS on RDB$INDEX_SEGMENTS.rdb$index_name =  RDB$RELATION_CONSTRAINTS.RDB$INDEX_NAME
WHERE RDB$RELATION_CONSTRAINTS.RDB$CONSTRAINT_TYPE='FOREIGN KEY'"))
            {
                while (reader.Read())
                {
                    result.Add(new KeyValuePair<string, string>((reader["rdb$relation_name"] as string).Trim(),
                        (reader["RDB$CONSTRAINT_NAME"] as string).Trim()));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns list of key/value triggers
        /// </summary>
        protected override List<KeyValuePair<string, string>> GetTriggers()
        {
            // Lists user triggers as pairs of table name and trigger name; system-flag 1 triggers
            // and those backing CHECK constraints are left out.
            var result = new List<KeyValuePair<string, string>>();
            using (var reader = ExecuteQuery(
            @"SELECT RDB$TRIGGERS.RDB$TRIGGER_NAME, RDB$TRIGGERS.RDB$RELATION_NAME
FROM RDB$TRIGGERS
WHERE RDB$TRIGGERS.RDB$SYSTEM_FLAG <> 1 and RDB$TRIGGERS.RDB$TRIGGER_NAME not in (SELECT RDB$TRIGGER_NAME FROM RDB$CHECK_CONSTRAINTS)"))
            {
                while (reader.Read())
                {
                    result.Add(new KeyValuePair<string, string>((reader["RDB$RELATION_NAME"] as string).Trim(),
                        (reader["RDB$TRIGGER_NAME"] as string).Trim()));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the list of procedure names
        /// </summary>
        protected override List<string> GetProcedures()
        {
            // Returns only user procedures, those with system flag 0, with names trimmed of
            // padding.
            var result = new List<string>();
            using (var reader = ExecuteQuery(
            @"SELECT RDB$PROCEDURES.RDB$PROCEDURE_NAME
FROM RDB$PROCEDURES
WHERE RDB$PROCEDURES.RDB$SYSTEM_FLAG = 0"))
            {
                while (reader.Read())
                {
                    result.Add((reader["RDB$PROCEDURE_NAME"] as string).Trim());
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a list of names of views
        /// </summary>
        protected override List<string> GetViews()
        {
            // Returns only user views: relations with system flag 0 and a non-null view source.
            var result = new List<string>();
            using (var reader = ExecuteQuery(
            @"SELECT RDB$RELATIONS.RDB$RELATION_NAME
FROM RDB$RELATIONS
WHERE RDB$RELATIONS.RDB$SYSTEM_FLAG = 0 AND RDB$RELATIONS.RDB$VIEW_SOURCE IS NOT NULL"))
            {
                while (reader.Read())
                {
                    result.Add((reader["RDB$RELATION_NAME"] as string).Trim());
                }
            }
            return result;
        }

        #endregion

        #region Indexes

        /// <summary>
        /// Get a list of indexes of the table
        /// </summary>
        /// <param name="tableName">the name of the table as the table name</param>
        /// <returns>list of index names</returns>
        public override List<string> GetIndexes(string tableName)
        { 
            // The name is compared exactly against the upper-cased parameter.
            var statement = "select RDB$INDEX_NAME from RDB$INDICES where RDB$relation_name = @table";
            var result = new List<string>();
            // A null tableName throws on ToUpper.
            using (var reader = ExecuteQuery(statement, new Dictionary<string, object> { { "table", tableName.ToUpper() } }))
            {
                while (reader.Read())
                { 
                    result.Add(reader[0].ToString());
                }
            }
            return result;
        }

        
        /// <summary>
        /// Unified method for adding indexes
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="isUnique">Whether the index is unique</param>
        private void DoAddIndex(Index index, bool isUnique = false)
        {
            // Each name is passed through QuoteIfNeeded, and the columns keep their order in the
            // Index object.
            var indexName = QuoteIfNeeded(index.Name);
            var tableName = QuoteIfNeeded(index.TableName);
            var indexColumns = string.Join(", ", index.Columns.Select(c => QuoteIfNeeded(c)).ToArray());
            try
            {
                // With isUnique set, the statement reads CREATE UNIQUE INDEX name on table ( a, b
                // ); otherwise the keyword is empty.
                ExecuteNonQuery(string.Format(@"CREATE {3}INDEX {0} on {1} ( {2} )
", indexName, tableName, indexColumns, isUnique ? "UNIQUE " : ""));
            }
            catch (Exception ex)
            {
                // The original exception is logged with the statement parts and then replaced by a
                // DbStructureException that names the index, table and columns.
                Logger.Log.Error(string.Format("Can't create index {0} for table {1}", indexName, tableName), ex);
                throw new DbStructureException(string.Format(SR.T("Не удалось создать индекс \"{0}\" ({1}.{2})"), indexName, tableName, indexColumns));
            }
        }

        /// <summary>
        /// Unique key
        /// </summary>
        /// <param name="index">Index</param>
        public override void AddUniqueIndex(Index index)
        {
            // Both public entry points share DoAddIndex and differ only in the unique flag.
            DoAddIndex(index, true);
        }

        /// <summary>
        /// Index
        /// </summary>
        /// <param name="index">Index</param>
        public override void AddIndex(Index index)
        {
            DoAddIndex(index);
        }

        /// <summary>
        /// Checks for the presence index in the table
        /// </summary>
        /// <param name="tableName">the name of the table as the table name</param>
        /// <param name="indexName">Name of the index</param>
        public override bool IndexExists(string tableName, string indexName)
        {
            // Matches both names in upper case, so the check ignores case; the count row decides
            // the result.
            var statement =
@"SELECT count(*) FROM RDB$INDICES
WHERE Upper(RDB$INDICES.RDB$INDEX_NAME) = @indexName and Upper(RDB$INDICES.RDB$RELATION_NAME) = @tableName";
            using (var reader = ExecuteQuery(statement, new Dictionary<string, object> { { "indexName", indexName.ToUpper() }, { "tableName", tableName.ToUpper() } }))
            {
                if (reader.Read())
                    return reader.GetInt32(0) > 0;
            }
            return false;
        }

        /// <summary>
        /// Returns a collection of key/value indexes
        /// </summary>
        protected override List<KeyValuePair<string, string>> GetIndexes()
        {
            // Lists user indexes as pairs of table name and index name, leaving out system indexes
            // named RDB$, indexes that back foreign keys, and indexes named like a primary key
            // constraint.
            var result = new List<KeyValuePair<string, string>>();
            using (var reader = ExecuteQuery(
            @"SELECT RDB$INDICES.RDB$INDEX_NAME, RDB$INDICES.RDB$RELATION_NAME
FROM RDB$INDICES
WHERE NOT RDB$INDICES.RDB$INDEX_NAME STARTING WITH 'RDB$' AND RDB$INDICES.RDB$FOREIGN_KEY IS NULL
AND RDB$INDICES.RDB$INDEX_NAME NOT IN (SELECT RDB$CONSTRAINT_NAME FROM RDB$RELATION_CONSTRAINTS WHERE RDB$CONSTRAINT_TYPE = 'PRIMARY KEY')"))
            {
                while (reader.Read())
                {
                    result.Add(new KeyValuePair<string, string>((reader["RDB$RELATION_NAME"] as string).Trim(),
                        (reader["RDB$INDEX_NAME"] as string).Trim()));
                }
            }
            return result;
        }

        #endregion

        #region BackUp&Restore Database
        /// <summary>
        /// Database backup
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="outputPath">Output file path</param>
        /// <returns>The name of the complete output file and path</returns>
        public override string BackupDatabase(string connectionString, string outputPath)
        {
            // Only the connection string is mandatory; the output path falls back to the database
            // file's directory.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            var cnStrBuilder = new FbConnectionStringBuilder(connectionString);
            outputPath = string.IsNullOrEmpty(outputPath) ? Path.GetDirectoryName(cnStrBuilder.Database) : outputPath;
            // The file name is the database name without extension plus a local timestamp, so a
            // database main.fdb backs up to main_yyyy-MM-dd_HH-mm-ss.fbk with the current time
            // filled in.
            var outputFile =
                Path.Combine(outputPath,
                Path.GetFileName(Path.GetFileNameWithoutExtension(cnStrBuilder.Database)) + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".fbk");
            try
            {
                Logger.Log.Info("Start backup database. Output file: " + outputFile);

                // The backup runs through the Firebird service API with verbose output, and every
                // line of output goes to the debug log through backup_ServiceOutput.
                FbBackup backup = new FbBackup();
                backup.ConnectionString = connectionString;
                backup.BackupFiles.Add(new FbBackupFile(outputFile, null));
                backup.Verbose = true;
                // IgnoreLimbo makes the backup skip limbo transactions rather than stopping on
                // them.
                backup.Options = FbBackupFlags.IgnoreLimbo;
                backup.ServiceOutput += new EventHandler<ServiceOutputEventArgs>(backup_ServiceOutput);
                backup.Execute();

                Logger.Log.Info("Backup database done.");
            }
            catch (Exception ex)
            {
                // Any failure is logged in full and rethrown as InvalidOperationException naming
                // the target file.
                Logger.Log.Error("Error backup database.", ex);
                throw new InvalidOperationException(SR.T("Не удалось создать резервную копию базы данных в файл {0}", outputFile));
            }
            // The full path of the written file is returned so the caller can find the timestamped
            // name.
            return outputFile;
        }

        /// <summary>
        /// Demo-database backup
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="fileName">File name whithout extension</param>
        /// <param name="outputPath">Output file path</param>
        /// <returns>The name of the complete output file and path</returns>
        public override string BackupDemoDatabase(string connectionString, string outputPath, string fileName)
        {
            // Unlike BackupDatabase, the caller chooses a fixed file name; the .fbk extension is
            // added here.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            var cnStrBuilder = new FbConnectionStringBuilder(connectionString);
            outputPath = string.IsNullOrEmpty(outputPath) ? Path.GetDirectoryName(cnStrBuilder.Database) : outputPath;
            // The same backup options as BackupDatabase are used, so the two differ only in how
            // the output name is built.
            var outputFile = Path.Combine(outputPath, fileName + ".fbk");
            try
            {
                Logger.Log.Info("Start backup database. Output file: " + outputFile);
                FbBackup backup = new FbBackup();
                backup.ConnectionString = connectionString;
                backup.BackupFiles.Add(new FbBackupFile(outputFile, null));
                backup.Verbose = true;
                backup.Options = FbBackupFlags.IgnoreLimbo;
                backup.ServiceOutput += new EventHandler<ServiceOutputEventArgs>(backup_ServiceOutput);
                backup.Execute();
                Logger.Log.Info("Backup Demo-database done.");
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Error backup Demo-database.", ex);
                throw new InvalidOperationException(SR.T("Не удалось создать резервную копию базы данных в файл {0}", outputFile));
            }
            return outputFile;
        }

        /// <summary>
        /// Restore Demo-database
        /// </summary>
        /// <param name="connectionString">Connection String</param>
        /// <param name="backupFileName">Demo-database backup file</param>
        /// <param name="outputPath">Restore file path</param>
        /// <param name="fileName">Demo-database file name</param>
        /// <returns>The name of the backup file</returns>
        public override string RestoreDemoDatabase(string connectionString, string backupFileName, string outputPath, string fileName)
        {
            // A missing backup file or target directory is also reported as ArgumentNullException,
            // not only an empty value; fileName is not checked.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (string.IsNullOrEmpty(backupFileName) || !File.Exists(backupFileName))
            {
                throw new ArgumentNullException("backupFileName");
            }
            if (string.IsNullOrEmpty(outputPath) || !Directory.Exists(outputPath))
            {
                throw new ArgumentNullException("outputPath");
            }
            // The restore target is the connection string's settings with Database replaced by
            // outputPath combined with fileName.
            var cnStrBuilder = new FbConnectionStringBuilder(connectionString) { Database = Path.Combine(outputPath, fileName) };
            try
            {
                FbRestore restore = new FbRestore();
                restore.ConnectionString = cnStrBuilder.ToString();
                restore.BackupFiles.Add(new FbBackupFile(backupFileName, null));
                restore.Verbose = true;
                // Create together with Replace makes the restore create the database file, or
                // overwrite one that is already there.
                restore.Options = FbRestoreFlags.Create | FbRestoreFlags.Replace;
                restore.ServiceOutput += new EventHandler<ServiceOutputEventArgs>(restore_ServiceOutput);
                restore.Execute();
                Logger.Log.Info("Restore Demo-database done.");
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Error restore Demo-database.", ex);
                throw new InvalidOperationException(SR.T("Не удалось восстановить базу данных в файл {0}", backupFileName));
            }
            // Returns the backup file path that was passed in, not the path of the restored
            // database.
            return backupFileName;
        }
        
        /// <summary>
        /// Getting time on a time server
        /// </summary>
        public override DateTime GetDateTimeNow()
        {
            // Reads the server's current timestamp from the single-row rdb$database, so the result
            // follows the server clock rather than the local machine.
            var stmpQuery = @"select " + Dialect.CurrentTimestamp + @" from rdb$database";
            object stmpResult = ExecuteScalar(stmpQuery);
            return Convert.ToDateTime(stmpResult);
        }

        #endregion

        #region Pings
        /// <summary>
        /// Forwards each line of verbose service output from a backup to the debug log.
        /// </summary>
        void backup_ServiceOutput(object sender, ServiceOutputEventArgs e)
        {
            Logger.Log.Debug("Database backup: " + e.Message);
        }
        /// <summary>
        /// Forwards each line of verbose service output from a restore to the debug log.
        /// </summary>
        void restore_ServiceOutput(object sender, ServiceOutputEventArgs e)
        {
            Logger.Log.Debug("Database restore: " + e.Message);
        }
        #endregion

        #region Bulk

        /// <summary>
        /// Method implements high-speed loading DataTable into the DB using the Firebird_Spesific functionality
        /// Loading is in total only 2 requests to the database whose execution time on large volumes is significantly
        /// less than the previous version of loading data using a parameterized INSERT operators.
        /// </summary>
        /// <param name="data">Inserted data in the table</param>
        public override void BulkInsert(string tableName, DataTable data)
        {
            // Delegates to the three-argument overload with true as the last argument.
            BulkInsert(tableName, data, true);
        }

        /// <summary>
        /// Applies the same byte-pair swap as GuidQuerySintaxisStatic while keeping the hyphens, so
        /// CHAR_TO_UUID stores the bytes in the order of Guid.ToByteArray().
        /// </summary>
        private static Guid GetNormalGuid(object item)
        {
            var res = "";
            var guidstr = ((Guid)item).ToString();
            // The first group is reversed by hex pairs: 00112233 becomes 33221100.
            res += guidstr.Substring(6, 2) + guidstr.Substring(4, 2) + guidstr.Substring(2, 2) + guidstr.Substring(0, 2);
            // Offsets 8 and 13 are the hyphens; the second and third groups are reversed the same
            // way, so 4455 becomes 5544 and 6677 becomes 7766.
            res += guidstr.Substring(8, 1);
            res += guidstr.Substring(11, 2) + guidstr.Substring(9, 2);
            res += guidstr.Substring(13, 1);
            res += guidstr.Substring(16, 2) + guidstr.Substring(14, 2);
            // Everything from offset 18 on, meaning the third hyphen and the last two groups, is
            // kept, giving 33221100-5544-7766-8899-aabbccddeeff for the example value.
            res += guidstr.Substring(18);
            return new Guid(res);
        }

        /// <summary>
        /// Updates the rows of the table from a DataTable with batched UPDATE statements.
        /// The second column identifies the row, the columns from the third on are updated.
        /// </summary>
        /// <param name="data">Updated data of the table</param>
        public override void BulkUpdate(string tableName, DataTable data)
        {
            // A separate connection from the factory is used for the batch and disposed once all
            // statements have run.
            using (var cnn = (FbConnection)ConnectionCreateFunc())
            {
                var scriptOp = new FbBatchExecution(cnn);
                var columns = new List<string>();
                // Column names are read once up front; the SET and WHERE parts below use them by
                // index.
                for (int k = 0; k < data.Columns.Count; k++)
                {
                    columns.Add(data.Columns[k].ColumnName);
                }
                // Every 100000 rows the statements gathered so far are executed and cleared before
                // more are added, so at i = 100000 the rows 0 to 99999 are sent.
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    //if row count more then 100000 -> executed
                    if (i > 0 && i % 100000 == 0 && scriptOp.Statements.Count > 0)
                    {
                        //execute all
                        scriptOp.Execute(true);
                        //remove all
                        scriptOp.Statements.Clear();
                    }
                    DataRow dr = data.Rows[i];
                    // Each value becomes an inline literal: text is single-quoted with quotes
                    // doubled, dates use the invariant yyyy-MM-dd HH:mm:ss.ffff form, bools become
                    // 1 or 0, Guids go through CHAR_TO_UUID, and DBNull becomes null.
                    var itemsQ = Array.ConvertAll(dr.ItemArray, item =>
                    {
                        if (item != DBNull.Value)
                        {
                            if (item is string)
                                return "'" + item.ToString().Replace("'", "''") + "'";
                            if (item is DateTime)
                                return "'" + ((DateTime)item).ToString("yyyy-MM-dd HH:mm:ss.ffff", CultureInfo.InvariantCulture) + "'";
                            if (item is bool && item.ToString().Equals("True"))
                                return "1";
                            if (item is bool && item.ToString().Equals("False"))
                                return "0";
                            if (item is Guid)
                                return "CHAR_TO_UUID('" + GetNormalGuid(item) + "')";
                            if (item is double)
                                return ((double)item).ToString(CultureInfo.InvariantCulture);
                            return Convert.ToString(item, CultureInfo.InvariantCulture);
                        }
                        return "null";
                    });
                    // Column 0 is never used; columns from index 2 on form the SET list, and
                    // column 1 is the WHERE key.
                    string upd = "UPDATE " + Dialect.QuoteIfNeeded(tableName) + " SET ";
                    for (int k = 2; k < data.Columns.Count; k++)
                    {
                        // A comma is left off only after the last column; with only two columns
                        // the SET list is empty.
                        if (k == data.Columns.Count - 1)
                            upd += Dialect.QuoteIfNeeded(columns[k]) + "=" + itemsQ[k];
                        else upd += Dialect.QuoteIfNeeded(columns[k]) + "=" + itemsQ[k] + ",";
                    }
                    // For the columns Id, Uid, Name and row (1, g, "O'Hara") the statement is
                    // UPDATE T SET Name='O''Hara' WHERE Uid=CHAR_TO_UUID('...'); followed by a
                    // semicolon for the script parser.
                    upd += " WHERE " + Dialect.QuoteIfNeeded(columns[1]) + "=" + itemsQ[1] + ";";
                    // Each statement is parsed as its own FbScript and its parsed statements are
                    // appended to the batch.
                    var stmt = new FbScript(upd);
                    stmt.Parse();
                    //add batchStatement to the collection 
                    scriptOp.AppendSqlStatements(stmt);
                }
                //if not all statement is completed
                if (scriptOp.Statements.Count > 0)
                {
                    // Executes the rows left after the last 100000-row flush, or all rows when
                    // there were fewer.
                    scriptOp.Execute(true);
                }
            }
        }

        private string QuoteName(string name)
        {
            // Passes the name through QuoteIfNeeded with no extra logic.
            return QuoteIfNeeded(name);
        }

        /// <summary>
        /// Returns a format placeholder for the given index
        /// </summary>
        /// <param name="i">placeholder index</param>
        /// <returns>{i}</returns>
        private static string FormatPlaceholder(int i)
        {
            // Builds a composite-format placeholder, so 3 gives "{3}".
            return "{" + i + "}";
        }

        /// <summary>
        /// Converts a value into its SQL literal for bulk insert/update
        /// </summary>
        /// <param name="item">value</param>
        /// <returns>SQL literal</returns>
        private static string ToSqlValue(object item)
        {
            // Uses the same value-to-literal mapping as the lambda in BulkUpdate; any type not
            // listed falls back to an invariant-culture Convert.ToString.
            if (item != DBNull.Value)
            {
                if (item is string)
                    return "'" + item.ToString().Replace("'", "''") + "'";
                if (item is DateTime)
                    return "'" + ((DateTime)item).ToString("yyyy-MM-dd HH:mm:ss.ffff", CultureInfo.InvariantCulture) + "'";
                // A boolean is matched by its ToString text, so true gives "1" and false gives
                // "0".
                if (item is bool && item.ToString().Equals("True"))
                    return "1";
                if (item is bool && item.ToString().Equals("False"))
                    return "0";
                if (item is Guid)
                    return "CHAR_TO_UUID('" + GetNormalGuid(item) + "')";
                // Doubles are written with the invariant culture so the decimal separator is
                // always a dot, as SQL literals require.
                if (item is double)
                    return ((double) item).ToString(CultureInfo.InvariantCulture);
                return Convert.ToString(item, CultureInfo.InvariantCulture);
            }
            // DBNull is written as the SQL keyword null without quotes.
            return "null";
        }
        #endregion

    }
}
