/*
 * Starts one runtime for the whole test process and checks the MelsaRio module through its
 * managers: loading, saving with sequence ids, reloading and filtering. Start loads the module
 * into a configuration, makes settings for a new Firebird database and starts a RuntimeApplication
 * on them. Later calls to Start return at once, so every test shares that database and the rows
 * the other tests saved. Tests save entities, then clear the runtime's session, so that a Load
 * must read the row back from the database instead of returning the object already held.
 */
using System;
using System.Linq;
using MelsaRio.Managers;
using MelsaRio.Models;
using NUnit.Framework;
using RenleLix.NORSARIX.Configuration;
using RenleLix.NORSARIX.Extensions.Firebird;
using RenleLix.NORSARIX.Model;
using RenleLix.NORSARIX.Model.Common;
using RenleLix.NORSARIX.Model.Managers;
using RenleLix.NORSARIX.Runtime;
using RenleLix.NORSARIX.Security.Models;

namespace Tests
{
    /// <summary>The MelsaRio module loaded into a runtime on FirebirdProvider, as the web application starts it.</summary>
    public class ModuleTests
    {
        internal static RuntimeApplication Application;
        internal static ModuleLoader.ModuleInfo Module;

        internal static void Start()
        {
            // Application also serves as the started flag.
            if (Application != null) return;
            var configuration = new RuntimeConfiguration();
            // Module keeps the loader's result, which the metadata test reads. The same
            // configuration is then handed to the runtime.
            Module = ModuleLoader.Load(typeof(DeliveryManager).Assembly, configuration);
            // This provider instance only supplies a settings object and is then dropped.
            var settings = (MainBaseSettingsSection)new FirebirdProvider().CreateSettings();
            settings.ConnectionString = FirebirdProviderTests.NewDatabase();
            Application = new RuntimeApplication(settings, configuration);
            Application.Start();
        }

        [OneTimeSetUp]
        public void SetUp() { Start(); }

        /// <summary>
        /// A filter defined by the test itself that carries just a Uid. Find given one returns only
        /// the delivery with that Uid.
        /// </summary>
        public interface IUidFilter : IEntityFilter { Guid? Uid { get; } }
        public class UidFilter : IUidFilter { public Guid? Uid { get; set; } }

        /// <summary>
        /// Gives each delivery fixed times in whole seconds, so a reloaded StartDate can be
        /// compared exactly. An executor, when given, is also added to InformTo.
        /// </summary>
        private static IDelivery NewDelivery(string name, bool complete, User executor = null)
        {
            var delivery = DeliveryManager.Instance.Create();
            delivery.Name = name;
            delivery.Adress = "Address of " + name;
            delivery.StartDate = new DateTime(2026, 1, 2, 3, 4, 5);
            delivery.FinishDate = new DateTime(2026, 2, 3);
            delivery.IsComplete = complete;
            delivery.Executor = executor;
            if (executor != null) delivery.InformTo.Add(executor);
            DeliveryManager.Instance.Save(delivery);
            return delivery;
        }

        [Test]
        public void ModuleLoadsWithItsMetadataAndManager()
        {
            Assert.AreEqual(new Guid("75de66df-8eec-4d4a-b44d-dfbb3b379fc7"), Module.Entities.Single(e => e.Type == typeof(IDelivery)).ImplementationUid);
            Assert.AreEqual("Delivery", Module.Entities.Single(e => e.Type == typeof(IDelivery)).DisplayName);
            Assert.AreEqual(typeof(MyObject), ModuleLoader.Implementation(typeof(IMyObject)));
            Assert.IsInstanceOf<Delivery>(DeliveryManager.Instance.Create());
        }

        [Test]
        public void DeliveryIsSavedWithASequenceIdAndLoadedBack()
        {
            var executor = new User { Name = "Executor" };
            // The user is saved first, so it has an Id before the delivery refers to it.
            new EntityManager<User, long>().Save(executor);
            var saved = NewDelivery("Saved", true, executor);
            Assert.That(saved.Id, Is.GreaterThan(0));
            Assert.That(saved.CreationDate, Is.Not.EqualTo(default(DateTime)));
            // Clearing the session drops every object it holds, so the Load below builds a new
            // instance from the stored row, which AreNotSame then confirms.
            Application.GetSession("").Clear();
            Assert.AreEqual(1, Convert.ToInt32(Application.TransformationProvider.ExecuteScalar("select count(*) from RDB$GENERATORS where RDB$GENERATOR_NAME = 'G_DELIVERY'")));

            var loaded = DeliveryManager.Instance.Load(saved.Id);
            Assert.AreNotSame(saved, loaded);
            Assert.AreEqual(saved.Uid, loaded.Uid);
            Assert.AreEqual("Address of Saved", loaded.Adress);
            Assert.AreEqual(new DateTime(2026, 1, 2, 3, 4, 5), loaded.StartDate);
            Assert.IsTrue(loaded.IsComplete);
            Assert.AreEqual("Executor", loaded.Executor.Name);
            // InformTo must hold only the executor, matched by its Id.
            Assert.AreEqual(executor.Id, loaded.InformTo.Single().GetId());
        }

        [Test]
        public void FilterNarrowsByNameAndCompletion()
        {
            var zeta = NewDelivery("Filter Zeta", false);
            var alpha = NewDelivery("filter alpha", false);
            var done = NewDelivery("Filter done", true);
            NewDelivery("Other", false);

            // Name matches case-insensitively inside the title, and results are ordered by title
            // regardless of case: filter alpha, Filter done, Filter Zeta. Other does not match,
            // and neither does the Saved row of another test.
            var byName = DeliveryManager.Instance.Find(new DeliveryFilter { Name = "FILTER" });
            CollectionAssert.AreEqual(new[] { alpha.Id, done.Id, zeta.Id }, byName.Select(d => d.Id), "case-insensitive, ordered by the title");
            // Adding IsComplete = false removes Filter done, leaving alpha and zeta.
            var open = DeliveryManager.Instance.Find(new DeliveryFilter { Name = "filter", IsComplete = false });
            CollectionAssert.AreEqual(new[] { alpha.Id, zeta.Id }, open.Select(d => d.Id));
            var byUid = DeliveryManager.Instance.Find(new UidFilter { Uid = done.Uid });
            Assert.AreEqual(done.Id, byUid.Single().Id);
        }

        [Test]
        public void MyObjectIsSavedAndReadBack()
        {
            // The manager is typed on the interface, and Create gives the implementation the
            // loader maps to it.
            var manager = new EntityManager<IMyObject, long>();
            var saved = manager.Create();
            saved.Name = "Mine";
            manager.Save(saved);
            Application.GetSession("").Clear();
            var loaded = manager.Load(saved.Id);
            Assert.AreEqual("Mine", loaded.Name);
            Assert.AreEqual(saved.Uid, loaded.Uid);
            // CreationDate is compared only to the whole second, so any precision the stored value
            // loses below that does not fail the check.
            Assert.AreEqual(saved.CreationDate.ToString("s"), loaded.CreationDate.ToString("s"));
        }
    }
}
