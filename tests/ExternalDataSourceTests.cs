/*
 * Runs the external data source executor against a real Firebird server. A one-time setup creates
 * a fresh database with a Parcel table of three rows, weighing 10, 20 and 30, and each test sends
 * its query through an executor made for that database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using NUnit.Framework;
using RenleLix.NORSARIX.DataSource;
using RenleLix.NORSARIX.DataSource.ExtensionPoints;

namespace Tests
{
    public class ExternalDataSourceTests
    {
        private static readonly Guid FirebirdSource = new Guid("8EA66767-3F99-4919-BF45-4FDDC2FFA33E");
        private string connectionString;

        [OneTimeSetUp]
        public void CreateSource()
        {
            connectionString = FirebirdProviderTests.NewDatabase();
            FbConnection.CreateDatabase(connectionString);
            using (var connection = new FbConnection(connectionString))
            {
                connection.Open();
                foreach (var sql in new[] { "create table Parcel (Id integer, Weight integer)", "insert into Parcel values (1, 10)", "insert into Parcel values (2, 20)", "insert into Parcel values (3, 30)" })
                    new FbCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each read builds a new executor from the Guid and the test database's connection string,
        /// so tests share no executor.
        /// </summary>
        private IExternalDataSourceExecutor Executor
        {
            get { return ExternalDataSources.CreateExecutor(FirebirdSource, connectionString); }
        }

        [Test]
        public void QueryWithAParameterGivesBackTheRows()
        {
            // With min = 15 only weights 20 and 30 pass, giving ids 2 and 3. Firebird stores
            // unquoted identifiers in upper case, so the column names come back upper-case.
            // r["Id"] still finds ID because DataTable falls back to a case-insensitive lookup
            // when no name matches exactly.
            var table = Executor.ExecuteQuery("select Id, Weight from Parcel where Weight > @min order by Id", new Dictionary<string, object> { { "min", 15 } });
            CollectionAssert.AreEqual(new[] { "ID", "WEIGHT" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            CollectionAssert.AreEqual(new[] { 2, 3 }, table.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r["Id"])));
        }

        [Test]
        public void BadQueryGivesTheServersError()
        {
            // The unknown column reaches the caller as the client's own FbException, whose message
            // names the column in upper case.
            var error = Assert.Throws<FbException>(() => Executor.ExecuteQuery("select Nothing from Parcel", null));
            StringAssert.Contains("NOTHING", error.Message);
        }
    }
}
