/*
 * Runs the Firebird transformation provider against a new database for each test. SetUp makes the
 * database and a provider configured for it, and TearDown disposes that provider, so every test
 * starts with an empty schema. Most tests build the Parcel table through AddParcels, drive schema
 * changes, data movement, paging, tree queries, backup and restore, or retries through the
 * provider, then check the outcome with raw SQL. A second provider, on the same or a restored
 * database, comes from Create or CreateWithNewConnection wherever two connections are needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using NUnit.Framework;
using RenleLix.NORSARIX.Configuration;
using RenleLix.NORSARIX.Extensions.Firebird;
using RenleLix.NORSARIX.Model.Common;
using RenleLix.NORSARIX.Model.Metadata;
using RenleLix.NORSARIX.Model.Types;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework;

namespace Tests
{
    /// <summary>FirebirdTransformationProvider as FirebirdProvider.CreateTransformationProvider() gives it.</summary>
    public class TransformationProviderTests
    {
        private string connectionString;
        private ITransformationProvider transform;

        /// <summary>
        /// Settings get the connection string before Configure, and Init runs before the
        /// transformation provider is requested. The restore test reuses this helper to open the
        /// restored file. The cast throws InvalidCastException if CreateSettings returns another
        /// settings type.
        /// </summary>
        private static ITransformationProvider Create(string connectionString)
        {
            var provider = new FirebirdProvider();
            var settings = (MainBaseSettingsSection)provider.CreateSettings();
            settings.ConnectionString = connectionString;
            provider.Configure(settings, new RuntimeConfiguration());
            provider.Init();
            return provider.CreateTransformationProvider();
        }

        [SetUp]
        public void NewDatabase()
        {
            // Each test gets its own database, so the fixed table name Parcel and its generator
            // never collide between tests.
            connectionString = FirebirdProviderTests.NewDatabase();
            transform = Create(connectionString);
        }

        [TearDown]
        public void Close() { transform.Dispose(); }

        /// <summary>
        /// Convert.ToInt32 accepts whatever integer type the driver returns for count(*) and
        /// similar queries, so results compare with int literals. A null result converts to 0.
        /// </summary>
        private int Scalar(string sql) { return Convert.ToInt32(transform.ExecuteScalar(sql)); }

        private void AddParcels()
        {
            // Parent is a nullable self-reference used by the foreign key and hierarchy checks,
            // and Mask feeds the bit test. Price and Sent are nullable so bulk rows can leave them
            // empty.
            transform.AddTable("Parcel",
                new Column("Id", DbType.Int64, ColumnProperty.PrimaryKey | ColumnProperty.Identity),
                new Column("Name", DbType.String, 100),
                new Column("Parent", DbType.Int64, ColumnProperty.Null),
                new Column("Mask", DbType.Int64, ColumnProperty.Null),
                new Column("Price", DbType.Currency, ColumnProperty.Null),
                new Column("Sent", DbType.DateTime, ColumnProperty.Null));
        }

        [Test]
        public void SchemaIsMigrated()
        {
            AddParcels();
            Assert.IsTrue(transform.TableExists("Parcel"));
            Assert.IsFalse(transform.TableExists("Nothing"));
            // The identity column is backed by a generator named G_PARCEL, looked up in the system
            // table. The end of the test checks that RemoveTable with true drops it again.
            Assert.AreEqual(1, Scalar("select count(*) from RDB$GENERATORS where RDB$GENERATOR_NAME = 'G_PARCEL'"));

            transform.AddColumn("Parcel", new Column("Weight", DbType.Int32, ColumnProperty.Null));
            Assert.IsTrue(transform.ColumnExists("Parcel", "Weight"));
            transform.RenameColumn("Parcel", "Weight", "Mass");
            Assert.IsFalse(transform.ColumnExists("Parcel", "Weight"));
            // ChangeColumn widens Mass from Int32 to Int64 on the renamed column just before it is
            // removed, so both statements must accept the new name.
            transform.ChangeColumn("Parcel", new Column("Mass", DbType.Int64, ColumnProperty.Null));
            transform.RemoveColumn("Parcel", "Mass");
            Assert.IsFalse(transform.ColumnExists("Parcel", "Mass"));

            transform.AddUniqueConstraint("UQ_Parcel_Name", "Parcel", "Name");
            transform.AddCheckConstraint("CK_Parcel_Mask", "Parcel", "Mask >= 0");
            Assert.IsTrue(transform.ConstraintExists("Parcel", "UQ_Parcel_Name"));
            Assert.IsFalse(transform.ConstraintExists("Parcel", "UQ_None"));
            transform.AddForeignKey("FK_Parcel_Parent", "Parcel", "Parent", "Parcel", "Id");
            // Firebird stores unquoted names in upper case and pads system-table CHAR columns with
            // blanks, hence Trim and ToUpper before comparing.
            Assert.AreEqual("PARCEL", transform.GetForeignKeys("Parcel").Single().RefTableName.Trim().ToUpper());
            transform.AddIndex(new Index { Name = "IX_Parcel_Mask", TableName = "Parcel", Columns = new[] { "Mask" } });
            Assert.IsTrue(transform.IndexExists("Parcel", "IX_Parcel_Mask"));
            Assert.IsFalse(transform.IndexExists("Parcel", "IX_None"));

            // The view, procedure and trigger are made with raw SQL because only the provider's
            // listing properties are under test. They are dropped before RemoveTable because each
            // one depends on Parcel.
            transform.ExecuteNonQuery("create view ParcelNames as select Name from Parcel");
            transform.ExecuteNonQuery("create procedure ParcelCount returns (c integer) as begin select count(*) from Parcel into :c; end");
            transform.ExecuteNonQuery("create trigger Parcel_BI for Parcel before insert as begin end");
            CollectionAssert.Contains(transform.Views.Select(v => v.Trim().ToUpper()), "PARCELNAMES");
            CollectionAssert.Contains(transform.Procedures.Select(v => v.Trim().ToUpper()), "PARCELCOUNT");
            // Triggers yields pairs whose Value holds the trigger name.
            CollectionAssert.Contains(transform.Triggers.Select(t => t.Value.Trim().ToUpper()), "PARCEL_BI");
            transform.ExecuteNonQuery("drop trigger Parcel_BI");
            transform.ExecuteNonQuery("drop procedure ParcelCount");
            transform.ExecuteNonQuery("drop view ParcelNames");

            transform.RemoveTable("Parcel", true);
            Assert.IsFalse(transform.TableExists("Parcel"));
            Assert.AreEqual(0, Scalar("select count(*) from RDB$GENERATORS where RDB$GENERATOR_NAME = 'G_PARCEL'"));
        }

        /// <summary>
        /// The French culture uses a comma as the decimal separator and puts the day first in
        /// dates. Any culture-dependent formatting of decimals or DateTime in inserts, updates or
        /// paging would break the checks below.
        /// </summary>
        [Test, SetCulture("fr-FR")]
        public void DataIsMovedAndQueried()
        {
            AddParcels();
            // With true, Insert returns the new identity value, which the child row then uses as
            // its Parent.
            var root = transform.Insert("Parcel", new[] { "Name", "Mask" }, new object[] { "root", 6L }, true);
            var child = transform.Insert("Parcel", new[] { "Name", "Parent", "Mask" }, new object[] { "child", (long)root, 3L }, true);
            Assert.AreNotEqual(root, child);

            var data = new DataTable();
            data.Columns.Add("Id", typeof(long));
            data.Columns.Add("Name", typeof(string));
            data.Columns.Add("Parent", typeof(long));
            data.Columns.Add("Price", typeof(decimal));
            data.Columns.Add("Sent", typeof(DateTime));
            // The two grandchild names differ in case on purpose. Ignoring case, "grandchild A"
            // (Id 101) sorts before "Grandchild b" (Id 100). Ordinal ordering would put 'G' (71)
            // before 'g' (103) and return 100 instead.
            data.Rows.Add(100L, "Grandchild b", (long)child, 12.34m, null);
            data.Rows.Add(101L, "grandchild A", (long)child, null, new DateTime(2026, 3, 5, 9, 30, 0));
            // The rows carry explicit Ids 100 and 101, and Mask is absent, so BulkInsert has to
            // cope with a column subset and DBNull values.
            transform.BulkInsert("Parcel", data);
            Assert.AreEqual(4, Scalar("select count(*) from Parcel"));

            var update = new DataTable();
            // The extra Table column, which Parcel lacks, and a column order unlike the table's
            // are left in. The test expects BulkUpdate to find row 100 by Id regardless.
            update.Columns.Add("Table");
            update.Columns.Add("Id", typeof(long));
            update.Columns.Add("Name", typeof(string));
            update.Columns.Add("Sent", typeof(DateTime));
            update.Columns.Add("Price", typeof(decimal));
            update.Rows.Add("Parcel", 100L, "Grandchild B", new DateTime(2026, 4, 6), 0.5m);
            transform.BulkUpdate("Parcel", update);
            Assert.AreEqual("Grandchild B", transform.ExecuteScalar("select Name from Parcel where Id = 100"));
            Assert.AreEqual(new DateTime(2026, 4, 6), transform.ExecuteScalar("select Sent from Parcel where Id = 100"));
            Assert.AreEqual(0.5m, transform.ExecuteScalar("select Price from Parcel where Id = 100"));
            // Row 101 is absent from the update, so its Sent value must survive the bulk update.
            Assert.AreEqual(new DateTime(2026, 3, 5, 9, 30, 0), transform.ExecuteScalar("select Sent from Parcel where Id = 101"));

            var name = new PropertyMetadata { Name = "Name", TypeUid = StringDescriptor.UID };
            // The query body is passed without its select keyword. The child's children are rows
            // 100 and 101, and FirstResult 0 with MaxResults 1 keeps only the first of them under
            // the name ordering.
            var page = transform.SetupFetchOptions("Id from Parcel where Parent = " + child, new FetchOptions { FirstResult = 0, MaxResults = 1, SortExpression = transform.GetSqlOrderBy(name, "Name") }, false);
            Assert.AreEqual(101, Scalar(page), "the first of the page, ordered by name without case");
            // Count wraps the given select, and all four rows are counted.
            Assert.AreEqual(4, Scalar(transform.Count("select Id from Parcel")));

            var ids = new List<long>();
            // Starting from root, the expected result is the child and both grandchildren. The
            // root itself is excluded, and AreEquivalent ignores row order.
            using (var reader = transform.ExecuteQuery(transform.GetSqlHierarchicalChilds("Parcel", "Parent", "Name", root, 0, 2)))
                while (reader.Read()) ids.Add(reader.GetInt64(0));
            CollectionAssert.AreEquivalent(new[] { (long)child, 100L, 101L }, ids);

            // The child's Mask is 3, binary 11, and ANDing it with 2 leaves 2.
            Assert.AreEqual(2, Scalar("select " + transform.BitAndExpression("Mask", 2) + " from Parcel where Id = " + child));

            ModuleTests.Start(); // the copy runs inside a started application's session
            transform.RemoveColumn("Parcel", "Price"); // the copy turns NUMERIC into "BIGINT SUB_TYPE 1"
            // BackupTables creates Parcel_Copy from Parcel, and all four rows must be carried
            // over.
            transform.BackupTables(new[] { "Parcel" }, new[] { "Parcel_Copy" });
            Assert.AreEqual(4, Scalar("select count(*) from Parcel_Copy"));

            // The server and test clocks are expected to agree within a minute, which assumes both
            // run on the same host and time zone.
            Assert.That(transform.GetDateTimeNow(), Is.EqualTo(DateTime.Now).Within(TimeSpan.FromMinutes(1)));
            Assert.That(transform.GetDatabaseServerVersion(), Does.StartWith("FireBird v.3"));
            // CheckPrerequisites passes only if it does not throw.
            transform.CheckPrerequisites();
            Assert.IsTrue(transform.Dialect.IsReservedWord("DELETING"));
        }

        /// <summary>
        /// The backup and restore files go into the folder of the test database. GUID names keep
        /// repeated runs from clashing.
        /// </summary>
        [Test]
        public void DatabaseIsBackedUpAndRestored()
        {
            AddParcels();
            transform.Insert("Parcel", new[] { "Name" }, new object[] { "kept" }, true);
            var folder = Path.GetDirectoryName(new FbConnectionStringBuilder(connectionString).Database);
            var backup = transform.BackupDemoDatabase(connectionString, folder, Guid.NewGuid().ToString("N"));
            Assert.IsTrue(File.Exists(backup));
            StringAssert.EndsWith(".fbk", transform.BackupDatabase(connectionString, folder));

            // This row is inserted after the backup, so the restored copy holds only "kept", while
            // the original database now has two rows.
            transform.Insert("Parcel", new[] { "Name" }, new object[] { "after the backup" }, true);
            var restored = new FbConnectionStringBuilder(connectionString) { Database = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".fdb") };
            transform.RestoreDemoDatabase(connectionString, backup, folder, Path.GetFileName(restored.Database));
            using (var copy = Create(restored.ConnectionString))
                Assert.AreEqual("kept", copy.ExecuteScalar("select Name from Parcel"));
            Assert.AreEqual(2, Scalar("select count(*) from Parcel"), "the database of the connection string stays");
        }

        [Test]
        public void LockConflictsAreRetried()
        {
            AddParcels();
            var id = transform.Insert("Parcel", new[] { "Name" }, new object[] { "free" }, true);
            // The open transaction holds a row lock on this Parcel row until Commit, so the update
            // from the second connection conflicts with it.
            transform.BeginTransaction();
            transform.ExecuteNonQuery("update Parcel set Name = 'held' where Id = " + id);
            var attempts = 0;
            using (var other = transform.CreateWithNewConnection())
                other.ExecuteWithRetry(t =>
                {
                    // The first attempt hits the lock conflict and is retried. On the second
                    // attempt the lock is released first, so that attempt succeeds and no third is
                    // needed out of the three allowed.
                    if (++attempts == 2) transform.Commit();
                    return t.ExecuteNonQuery("update Parcel set Name = 'taken' where Id = " + id);
                }, 3);
            Assert.AreEqual(2, attempts);
            // Parcel has only the one row, so the unfiltered select reads the committed value.
            Assert.AreEqual("taken", transform.ExecuteScalar("select Name from Parcel"));
        }

        [Test]
        public void ServerErrorsAreNotRetried()
        {
            var attempts = 0;
            // An unknown column fails on the first attempt and is rethrown instead of retried,
            // even though three attempts are allowed.
            var error = Assert.Throws<FbException>(() => transform.ExecuteWithRetry(t => { attempts++; return t.ExecuteScalar("select Nothing from RDB$DATABASE"); }, 3));
            Assert.AreEqual(1, attempts, "an unknown column is no lock conflict");
            // Wrapping the server error in another exception must still not mark it as
            // unrecoverable.
            Assert.IsFalse(transform.IsUnrecoverableException(new InvalidOperationException("wrapped", error)));
            // A new connection must still run queries after the failed statement.
            using (var other = transform.CreateWithNewConnection())
                Assert.AreEqual(1, Convert.ToInt32(other.ExecuteScalar("select 1 from RDB$DATABASE")));
        }
    }
}
