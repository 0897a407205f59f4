/*
 * Starts the web host under mono as a separate process once for the whole fixture and waits until
 * the home page answers. It then inserts one MyObject row straight through Firebird, so the grid
 * and entity pages have a known object to show. Each test fetches a page over HTTP with Get and
 * looks for fixed markup or text. The host process is killed after all tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using FirebirdSql.Data.FirebirdClient;
using NUnit.Framework;

namespace Tests
{
    /// <summary>The web application as its start command runs it, asked for each page over HTTP.</summary>
    public class WebTests
    {
        private const string Url = "http://localhost:8089/";
        private Process host;
        private long objectId;

        [OneTimeSetUp]
        public void StartTheApplication()
        {
            // The web folder is found four levels above the test output directory.
            var root = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../web"));
            // Host.exe receives the web root and port 8089, which must match Url.
            host = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}/bin/Host.exe\" \"{0}\" 8089", root)) { UseShellExecute = false });
            // This first request also waits out the host's startup through Get's retries.
            StringAssert.Contains("Добро пожаловать", Get("Home/Index"), "the application starts");
            using (var connection = new FbConnection("DataSource=localhost;Database=/var/lib/firebird/3.0/data/melsario.fdb;User=SYSDBA;Password=" + FirebirdProviderTests.Password))
            {
                connection.Open();
                // The new Id is the current maximum plus 1000, or 1000 on an empty table, and
                // returning Id hands it back for the page URLs.
                var insert = new FbCommand("insert into MyObject (Id, Uid, Name, CreationDate) select coalesce(max(Id), 0) + 1000, gen_uuid(), @name, @date from MyObject returning Id", connection);
                insert.Parameters.AddWithValue("@name", "Object of the web test");
                insert.Parameters.AddWithValue("@date", new DateTime(2026, 3, 4, 5, 6, 7));
                objectId = Convert.ToInt64(insert.ExecuteScalar());
            }
        }

        [OneTimeTearDown]
        public void Stop() { host.Kill(); }

        private static string Get(string path)
        {
            // Only a failure with no HTTP response, such as a refused connection while the host
            // starts, is retried, once a second for up to 61 attempts. HTTP error responses and
            // the last failure propagate.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    using (var client = new WebClient { Encoding = Encoding.UTF8 }) return client.DownloadString(Url + path);
                }
                catch (WebException ex) when (ex.Response == null && attempt < 60) { System.Threading.Thread.Sleep(1000); }
            }
        }

        [Test]
        public void IndexShowsItsHeading()
        {
            StringAssert.Contains("Добро пожаловать в разработку модулей", Get("Home/Index"));
        }

        [Test]
        public void ViewItemShowsItsText()
        {
            StringAssert.Contains("привет", Get("Home/ViewItem"));
        }

        [Test]
        public void GridLinksToTheObjectsEntityPage()
        {
            StringAssert.Contains("<a href=/Home/Entity/" + objectId + ">", Get("Home/Grid/" + objectId));
        }

        [Test]
        public void EntityShowsHeaderToolbarAndTheObjectInItsForm()
        {
            var page = Get("Home/Entity/" + objectId);
            StringAssert.Contains("<h1 class=\"header\">Мой объект</h1>", page);
            StringAssert.Contains("id=\"toolbar\"", page);
            StringAssert.Contains("<form action=\"/Home/Entity/" + objectId + "\" id=\"GlobalForm\"", page);
            StringAssert.Contains("Object of the web test", page);
            // The CreationDate inserted above is expected rendered with two-digit month, then day,
            // four-digit year and time, so a culture change in the host alters this text.
            StringAssert.Contains("03/04/2026 05:06:07", page);
        }
    }
}
