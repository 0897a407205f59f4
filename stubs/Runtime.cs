// Stand-in for the RenleLix.NORSARIX platform (not served by any registry): settings, the runtime
// application and the NHibernate provider base, written from the calls that the project makes.
using System;
using System.Collections.Generic;
using System.Linq;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Criterion;
using RenleLix.NORSARIX.ComponentModel;
using RenleLix.NORSARIX.Configuration;
using RenleLix.NORSARIX.Model.Metadata;
using RenleLix.NORSARIX.Runtime.Db;
using RenleLix.NORSARIX.Runtime.Db.ExtensionPoints;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework;
using RenleLix.NORSARIX.Runtime.NH;
using RenleLix.NORSARIX.Services;

namespace RenleLix.NORSARIX.Configuration
{
    public class ProviderSettingsSection
    {
        public Type ProviderType { get; set; }
    }

    public interface IDataBaseSettingsSection
    {
        string ConnectionString { get; }
        bool DropDatabaseOnStart { get; }
        int ConnectionAttemptCount { get; }
        int ConnectionAttemptInverval { get; }
    }

    public class MainBaseSettingsSection : ProviderSettingsSection, IDataBaseSettingsSection
    {
        public MainBaseSettingsSection() { ConnectionAttemptCount = 3; ConnectionAttemptInverval = 5; }
        public string ConnectionString { get; set; }
        public bool DropDatabaseOnStart { get; set; }
        public int ConnectionAttemptCount { get; set; }
        public int ConnectionAttemptInverval { get; set; }
    }

    public class RuntimeConfiguration
    {
        /// <summary>Entity classes that the session factory maps.</summary>
        public List<Type> EntityTypes { get; } = new List<Type>();
    }
}

namespace RenleLix.NORSARIX.Runtime
{
    public interface IRuntimeApplication
    {
        ITransformationProvider TransformationProvider { get; }
    }

    /// <summary>
    /// Sets the platform going: creates the provider named by its settings section, initialises
    /// and updates the database, registers the services and builds the session factory.
    /// </summary>
    public class RuntimeApplication : IRuntimeApplication, ISessionProvider
    {
        private ITransformationProvider transformationProvider;
        private ISession session;

        public RuntimeApplication(ProviderSettingsSection settings, RuntimeConfiguration configuration)
        {
            Configuration = configuration;
            Provider = (Providers.NHProvider)Activator.CreateInstance(settings.ProviderType);
            Provider.Configure(settings, configuration);
        }

        public Providers.NHProvider Provider { get; private set; }
        public RuntimeConfiguration Configuration { get; private set; }
        public ISessionFactory SessionFactory { get; private set; }

        public ITransformationProvider TransformationProvider
        {
            get { return transformationProvider ?? (transformationProvider = Provider.CreateTransformationProvider()); }
        }

        public void Start()
        {
            Locator.AddService<IRuntimeApplication>(this);
            Locator.AddService<ISessionProvider>(this);
            Locator.AddService<Providers.NHProvider>(Provider);
            Provider.Init();
            Locator.AddService<ITransformationProvider>(TransformationProvider);
            DbUpdateRunner.Update(Provider.Uid, TransformationProvider, Configuration.EntityTypes);
            SessionFactory = Provider.BuildSessionFactory(Configuration.EntityTypes);
        }

        public ISession GetSession(string name)
        {
            if (session == null || !session.IsOpen) session = SessionFactory.OpenSession();
            return session;
        }
    }
}

namespace RenleLix.NORSARIX.Runtime.NH
{
    public interface ISessionProvider
    {
        ISession GetSession(string name);
    }
}

namespace RenleLix.NORSARIX.Runtime.Providers
{
    public abstract class NHProvider
    {
        public ProviderSettingsSection Settings { get; private set; }
        public RuntimeConfiguration RuntimeConfiguration { get; private set; }

        public abstract string ConnectionString { get; }
        public abstract string DataProviderName { get; }
        public abstract Guid Uid { get; }
        public abstract string Name { get; }
        protected abstract IMapIdentityProvider MapIdentityProvider { get; }
        protected abstract Type TransformationProviderType { get; }

        public virtual IProjection GenerateOrderByProjection(EntityMetadata metadata, PropertyMetadata propertyMetadata, string entityName = null, string si = null)
        {
            return Projections.Property(si ?? propertyMetadata.Name);
        }

        public virtual IProjection GenerateComparableStringProjection(IProjection propertyProjection, int maxLength = 255)
        {
            return propertyProjection;
        }

        public abstract string GuidQuerySintaxis(Guid guid);
        public abstract ProviderSettingsSection CreateSettings();
        protected abstract void InitInternal();
        protected abstract FluentConfiguration Configure(FluentConfiguration fluentConfig);
        public abstract ITransformationProvider CreateTransformationProvider();

        public virtual void Configure(ProviderSettingsSection settings, RuntimeConfiguration configuration)
        {
            Settings = settings;
            RuntimeConfiguration = configuration;
        }

        public void Init()
        {
            InitInternal();
        }

        /// <summary>The platform keeps no second-level cache: the hook turns it off.</summary>
        protected void ConfigureCacheProvider<TConfiguration, TBuilder>(FluentConfiguration fluentConfig, TConfiguration configuration)
            where TConfiguration : PersistenceConfiguration<TConfiguration, TBuilder>
            where TBuilder : ConnectionStringBuilder, new()
        {
            configuration.Raw(NHibernate.Cfg.Environment.UseSecondLevelCache, "false");
        }

        /// <summary>Builds the session factory with a mapping for each entity class.</summary>
        public ISessionFactory BuildSessionFactory(IEnumerable<Type> entityTypes)
        {
            EntityMapContext.IdentityProvider = MapIdentityProvider;
            var fluent = Configure(Fluently.Configure());
            fluent.Mappings(m =>
            {
                foreach (var type in entityTypes)
                    m.FluentMappings.Add(typeof(EntityMap<>).MakeGenericType(type));
            });
            return fluent.BuildSessionFactory();
        }
    }
}
