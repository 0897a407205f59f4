using System.Data;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
    public partial class FirebirdTransformationProvider
    {
        /// <summary>
        /// Inserts the rows of a DataTable with batched INSERT statements: one template a table,
        /// whose placeholders take each row's values as SQL literals.
        /// </summary>
        /// <param name="quoteNames">Whether the table and column names are quoted where needed</param>
        public void BulkInsert(string tableName, DataTable data, bool quoteNames)
        {
            var columns = data.Columns.Cast<DataColumn>().Select(c => quoteNames ? QuoteName(c.ColumnName) : c.ColumnName).ToArray();
            var template = string.Format("INSERT INTO {0} ({1}) VALUES ({2});", quoteNames ? QuoteName(tableName) : tableName,
                string.Join(", ", columns), string.Join(", ", Enumerable.Range(0, columns.Length).Select(FormatPlaceholder)));
            using (var cnn = (FbConnection)ConnectionCreateFunc())
            {
                var scriptOp = new FbBatchExecution(cnn);
                foreach (DataRow row in data.Rows)
                {
                    var stmt = new FbScript(string.Format(template, row.ItemArray.Select(ToSqlValue).ToArray()));
                    stmt.Parse();
                    scriptOp.AppendSqlStatements(stmt);
                }
                if (scriptOp.Statements.Count > 0)
                {
                    scriptOp.Execute(true);
                }
            }
        }
    }
}
