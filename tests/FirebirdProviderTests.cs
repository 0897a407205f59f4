/*
 * Checks FirebirdProvider and DbUpdateRunner against a live Firebird 3 server, each test on its
 * own new database file. Most tests configure a provider with the settings from its
 * CreateSettings, call Init, which creates the database where it is missing, and inspect the
 * result through a transformation provider or a plain FbConnection. One test only reads the
 * derived connection string and needs no server. Another points at a port where it expects no
 * server, to see the retry limit end in an exception.
 */
using System;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using NUnit.Framework;
using RenleLix.NORSARIX.Configuration;
using RenleLix.NORSARIX.Extensions.Firebird;
using RenleLix.NORSARIX.Runtime.Db;

namespace Tests
{
    public class FirebirdProviderTests
    {
        /// <summary>
        /// Read from the same FIREBIRD_PASSWORD variable that the web start uses, with a fixed
        /// default when the variable is unset.
        /// </summary>
        internal static string Password { get { return Environment.GetEnvironmentVariable("FIREBIRD_PASSWORD") ?? "masterkey"; } }

        /// <summary>
        /// Returns a connection string for a file that does not exist yet, in a shared fbtests
        /// folder under the temp directory. The 32-hex-digit Guid name makes each call's file
        /// unique. Callers either create the file with FbConnection.CreateDatabase or leave that to
        /// the provider's Init.
        /// </summary>
        internal static string NewDatabase()
        {
            var dir = Path.Combine(Path.GetTempPath(), "fbtests");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                // Set only when the folder is first made. It opens the folder to every user, so a
                // server process running under another account can create files there. An existing
                // folder keeps its permissions.
                new Mono.Unix.UnixDirectoryInfo(dir).FileAccessPermissions = Mono.Unix.FileAccessPermissions.AllPermissions;
            }
            return string.Format("DataSource=localhost;Database={0};User=SYSDBA;Password={1}", Path.Combine(dir, Guid.NewGuid().ToString("N") + ".fdb"), Password);
        }

        [Test]
        public void InitCreatesTheDatabaseAndDeclaresTheUdfs()
        {
            var provider = new FirebirdProvider();
            var settings = (MainBaseSettingsSection)provider.CreateSettings();
            settings.ConnectionString = NewDatabase();
            provider.Configure(settings, new RuntimeConfiguration());
            provider.Init();
            using (var transform = provider.CreateTransformationProvider())
            {
                // After Init the ADDSECOND function must be declared exactly once. The version
                // check ties the test to a Firebird 3 server.
                Assert.AreEqual(1, Convert.ToInt32(transform.ExecuteScalar("select count(*) from RDB$FUNCTIONS where RDB$FUNCTION_NAME = 'ADDSECOND'")));
                Assert.That(transform.GetDatabaseServerVersion(), Does.StartWith("FireBird v.3"));
            }

            // A database named with its server in the path counts as remote. It connects, but a
            // trigger refuses DDL, so the UDFs cannot be declared: it is kept and the error is shown.
            // Unpooled, no open connection of the provider keeps the server from replacing it.
            var guarded = new FbConnectionStringBuilder(NewDatabase());
            FbConnection.CreateDatabase(guarded.ConnectionString);
            using (var connection = new FbConnection(guarded.ConnectionString))
            {
                connection.Open();
                // Over an ordinary local connection this adds a table to look for afterwards and a
                // trigger that raises NoDdl before any DDL statement.
                new FbCommand("create table Kept (Id integer)", connection).ExecuteNonQuery();
                new FbCommand("create exception NoDdl 'no DDL here'", connection).ExecuteNonQuery();
                new FbCommand("create trigger NoDdl before any ddl statement as begin exception NoDdl; end", connection).ExecuteNonQuery();
            }
            // Closes the pooled connections, so the disposed setup connection is no longer
            // attached to the file.
            FbConnection.ClearAllPools();
            var local = guarded.ConnectionString;
            // Moves the host into the path. DataSource localhost with Database /tmp/fbtests/x.fdb
            // becomes Database localhost:/tmp/fbtests/x.fdb with no DataSource. local keeps the
            // original form for the check below.
            guarded.Database = guarded.DataSource + ":" + guarded.Database;
            guarded.Remove("DataSource");
            guarded.Pooling = false;
            var remote = new FirebirdProvider();
            settings = (MainBaseSettingsSection)remote.CreateSettings();
            settings.ConnectionString = guarded.ConnectionString;
            remote.Configure(settings, new RuntimeConfiguration());
            // Init reaches the server, the trigger refuses its DDL, and the error surfaces as
            // FbException.
            Assert.Throws<FbException>(() => remote.Init());
            using (var connection = new FbConnection(local))
            {
                connection.Open();
                // KEPT still exists, so Init neither dropped nor recreated the guarded database.
                Assert.AreEqual(1, Convert.ToInt32(new FbCommand("select count(*) from RDB$RELATIONS where RDB$RELATION_NAME = 'KEPT'", connection).ExecuteScalar()));
            }
        }

        [Test]
        public void DropOnStartGivesAFreshDatabase()
        {
            var database = NewDatabase();
            // The same file is started twice. The first pass, without drop, creates it and adds
            // Kept. The second, with drop, must then find Kept gone.
            foreach (var drop in new[] { false, true })
            {
                var provider = new FirebirdProvider();
                var settings = (MainBaseSettingsSection)provider.CreateSettings();
                settings.ConnectionString = database;
                settings.DropDatabaseOnStart = drop;
                provider.Configure(settings, new RuntimeConfiguration());
                provider.Init();
                using (var transform = provider.CreateTransformationProvider())
                {
                    Assert.IsFalse(transform.TableExists("Kept"), "the table of the first start is dropped with its database");
                    transform.ExecuteNonQuery("create table Kept (Id integer)");
                }
                // Releases the pass's pooled connections, so the next pass's drop does not meet a
                // connection still attached to the file.
                FirebirdSql.Data.FirebirdClient.FbConnection.ClearAllPools();
            }
        }

        [Test]
        public void CoreUpdateCreatesTheSequenceOnceAndSetsIsGroupFromParent()
        {
            var provider = new FirebirdProvider();
            var settings = (MainBaseSettingsSection)provider.CreateSettings();
            settings.ConnectionString = NewDatabase();
            provider.Configure(settings, new RuntimeConfiguration());
            provider.Init();
            using (var transform = provider.CreateTransformationProvider())
            {
                // No entity types are passed, yet the first run returns true and leaves the Roles
                // table and the HIBERNATE_SEQUENCE generator behind, so both come from the runner
                // itself.
                Assert.IsTrue(DbUpdateRunner.Update(FirebirdProvider.UID, transform, new Type[0]));
                Assert.AreEqual(1, Convert.ToInt32(transform.ExecuteScalar("select count(*) from RDB$GENERATORS where RDB$GENERATOR_NAME = 'HIBERNATE_SEQUENCE'")));
                // Both roles start with IsGroup 0, and role 2 names role 1 as its Parent.
                transform.ExecuteNonQuery("insert into Roles (Id, Name, IsGroup) values (1, 'group', 0)");
                transform.ExecuteNonQuery("insert into Roles (Id, Name, Parent, IsGroup) values (2, 'member', 1, 0)");

                // The second run returns false yet still rewrites IsGroup: role 1, which is a
                // parent, becomes 1, and role 2 stays 0.
                Assert.IsFalse(DbUpdateRunner.Update(FirebirdProvider.UID, transform, new Type[0]));
                Assert.AreEqual(1, Convert.ToInt32(transform.ExecuteScalar("select IsGroup from Roles where Id = 1")));
                Assert.AreEqual(0, Convert.ToInt32(transform.ExecuteScalar("select IsGroup from Roles where Id = 2")));
            }
        }

        [Test]
        public void ConnectionStringGetsPoolAndCharsetDefaultsOnlyWhereMissing()
        {
            var provider = new FirebirdProvider();
            // Settings are built directly and Init is never called, so no server is needed.
            var settings = new MainBaseSettingsSection { ConnectionString = "DataSource=localhost;Database=x.fdb" };
            provider.Configure(settings, new RuntimeConfiguration());
            // Configure alone makes the provider's string carry a UNICODE_FSS charset and a max
            // pool size, neither of which the settings hold.
            StringAssert.Contains("UNICODE_FSS", provider.ConnectionString);
            StringAssert.Contains("max pool size", provider.ConnectionString.ToLower());
            // Changing the same settings object changes what the provider returns, so the string
            // is derived from Settings on each read. The test checks only that WIN1251 is present.
            settings.ConnectionString += ";Charset=WIN1251";
            StringAssert.Contains("WIN1251", provider.ConnectionString);
        }

        [Test]
        public void ConnectionFailureAfterItsAttemptsThrows()
        {
            var provider = new FirebirdProvider();
            var settings = (MainBaseSettingsSection)provider.CreateSettings();
            settings.ConnectionString = "DataSource=localhost;Port=1;Database=/tmp/none.fdb;User=SYSDBA;Password=x";
            settings.ConnectionAttemptCount = 2;
            // Two attempts with no pause between them keep the test short.
            settings.ConnectionAttemptInverval = 0;
            provider.Configure(settings, new RuntimeConfiguration());
            // After the last attempt fails, the error comes out as InvalidOperationException, not
            // as the client's FbException.
            Assert.Throws<InvalidOperationException>(() => provider.Init());
        }
    }
}
