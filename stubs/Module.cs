// Stand-in for the RenleLix.NORSARIX platform (not served by any registry): data sources, metadata
// services, entity managers and the module loader, written from the calls that the project makes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using NHibernate;
using NHibernate.Criterion;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Model.Common;
using RenleLix.NORSARIX.Model.Entities;
using RenleLix.NORSARIX.Model.Metadata;
using RenleLix.NORSARIX.Model.Ranges;
using RenleLix.NORSARIX.Runtime.NH;
using RenleLix.NORSARIX.Services;

namespace RenleLix.NORSARIX.DataSource
{
    /// <summary>Runs queries on an external data source.</summary>
    public interface IExternalDataSourceExecutor
    {
        DataTable ExecuteQuery(string query, IDictionary<string, object> parameters);
    }
}

namespace RenleLix.NORSARIX.DataSource.ExtensionPoints
{
    public interface IExternalDataSourceExecutorCreator
    {
        string Name { get; }
        Guid TypeUid { get; }
        IExternalDataSourceExecutor Create(string connectionString);
    }

    /// <summary>The data-source layer: picks the [Component] creator of a source type.</summary>
    public static class ExternalDataSources
    {
        public static IExternalDataSourceExecutor CreateExecutor(Guid typeUid, string connectionString)
        {
            var creator = ComponentModel.ComponentManager.GetExtensions<IExternalDataSourceExecutorCreator>().FirstOrDefault(c => c.TypeUid == typeUid);
            if (creator == null) throw new InvalidOperationException(SR.T("Неизвестный тип источника данных {0}", typeUid));
            return creator.Create(connectionString);
        }
    }
}

namespace RenleLix.NORSARIX.Model.Services
{
    public interface IRuntimeEntityType
    {
        IProjection PropertyProjection(string entityName, string propertyName, bool useAlias, out string refColumnName,
            out EntityMetadata refEntityMetadata, out EntityPropertyMetadata propertyMetadata);
    }

    public interface IMetadataRuntimeService
    {
        IRuntimeEntityType GetTypeByUid(Guid uid, bool throwIfNotFound);
    }
}

namespace RenleLix.NORSARIX.Utils.Paging
{
    public class PageInfo
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}

namespace RenleLix.NORSARIX.Model
{
    /// <summary>The modules that are loaded: their info, entities and managers.</summary>
    public static class ModuleLoader
    {
        public class ModuleInfo
        {
            public string Id { get; set; }
            public Guid Uid { get; set; }
            public Guid AssemblyUid { get; set; }
            public string LocalizedName { get; set; }
            public List<EntityMetadata> Entities { get; } = new List<EntityMetadata>();
        }

        private static readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();
        public static readonly List<ModuleInfo> Modules = new List<ModuleInfo>();

        public static Type Implementation(Type entityInterface)
        {
            Type type;
            return implementations.TryGetValue(entityInterface, out type) ? type : entityInterface;
        }

        /// <summary>Reads a module's info, registers its entity classes and its managers.</summary>
        public static ModuleInfo Load(Assembly assembly, Configuration.RuntimeConfiguration configuration)
        {
            var types = assembly.GetTypes();
            var moduleType = types.Single(t => t.Name == "__ModuleInfo");
            var assemblyType = types.Single(t => t.Name == "__AssemblyInfo");
            var module = new ModuleInfo
            {
                Id = (string)moduleType.GetField("ModuleId").GetValue(null),
                Uid = (Guid)moduleType.GetField("UID").GetValue(null),
                LocalizedName = (string)moduleType.GetField("LocalizedName").GetValue(null),
                AssemblyUid = new Guid(assemblyType.GetCustomAttribute<UidAttribute>().Uid),
            };
            foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract))
            {
                var entity = type.GetInterfaces().FirstOrDefault(i => i.IsDefined(typeof(EntityAttribute), false));
                if (entity != null)
                {
                    var metadata = EntityMetadata.For(type);
                    if (new Guid(entity.GetCustomAttribute<ImplementationUidAttribute>().Uid) != metadata.ImplementationUid) continue;
                    implementations[entity] = type;
                    module.Entities.Add(metadata);
                    if (!configuration.EntityTypes.Contains(type)) configuration.EntityTypes.Add(type);
                    if (metadata.Properties.Any(p => p.IsReference || p.RelationTableName != null) && !configuration.EntityTypes.Contains(typeof(Security.Models.User)))
                        configuration.EntityTypes.Insert(0, typeof(Security.Models.User));
                }
                if (typeof(Managers.IEntityManager).IsAssignableFrom(type) && !type.IsGenericTypeDefinition)
                    Locator.AddService(type, Activator.CreateInstance(type));
            }
            Modules.Add(module);
            return module;
        }
    }
}

namespace RenleLix.NORSARIX.Model.Managers
{
    public interface IEntityManager { }

    /// <summary>Saves, loads, lists and filters entities through the provider's NHibernate session.</summary>
    public class EntityManager<T, TId> : IEntityManager where T : class, IEntity<TId>
    {
        protected ISession Session { get { return Locator.GetServiceNotNull<ISessionProvider>().GetSession(""); } }

        protected Type ImplementationType { get { return ModuleLoader.Implementation(typeof(T)); } }

        public virtual T Create() { return (T)Activator.CreateInstance(ImplementationType); }

        public virtual void Save(T entity)
        {
            foreach (var property in EntityMetadata.For(ImplementationType).Properties.Where(p => p.SetCurrentDate))
            {
                var info = typeof(T).GetProperty(property.Name);
                if ((DateTime)info.GetValue(entity) == default(DateTime)) info.SetValue(entity, DateTime.Now);
            }
            using (var tx = Session.BeginTransaction())
            {
                Session.SaveOrUpdate(entity);
                tx.Commit();
            }
        }

        public virtual T Load(TId id) { return (T)Session.Get(ImplementationType, id); }

        public virtual IList<T> Find(IEntityFilter filter = null)
        {
            var criteria = Session.CreateCriteria(ImplementationType);
            var provider = Locator.GetServiceNotNull<Runtime.Providers.NHProvider>();
            var metadata = EntityMetadata.For(ImplementationType);
            if (filter != null)
            {
                var filterInterface = filter.GetType().GetInterfaces().First(i => typeof(IEntityFilter).IsAssignableFrom(i) && i != typeof(IEntityFilter));
                foreach (var property in filterInterface.GetProperties())
                {
                    var value = property.GetValue(filter);
                    var range = value as DateTimeRange;
                    if (value == null || value is System.Collections.IEnumerable && !(value is string)) continue;
                    if (value is string) criteria.Add(Restrictions.InsensitiveLike(provider.GenerateComparableStringProjection(Projections.Property(property.Name)), (string)value, MatchMode.Anywhere));
                    else if (value is Guid) criteria.Add(Expression.Sql("{alias}." + metadata.Properties.First(p => p.Name == property.Name).FieldName + " = " + provider.GuidQuerySintaxis((Guid)value)));
                    else if (range != null)
                    {
                        if (range.From.HasValue) criteria.Add(Restrictions.Ge(property.Name, range.From.Value));
                        if (range.To.HasValue) criteria.Add(Restrictions.Le(property.Name, range.To.Value));
                    }
                    else if (value is IEntity) criteria.Add(Restrictions.Eq(property.Name + ".Id", ((IEntity)value).GetId()));
                    else criteria.Add(Restrictions.Eq(property.Name, value));
                }
            }
            if (metadata.TitleProperty != null) criteria.AddOrder(Order.Asc(provider.GenerateOrderByProjection(metadata, metadata.TitleProperty)));
            return criteria.AddOrder(Order.Asc("Id")).List().Cast<T>().ToList();
        }
    }
}
