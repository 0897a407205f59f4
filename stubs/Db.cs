// Stand-in for the RenleLix.NORSARIX platform (not served by any registry): database structure,
// update handlers and the entity mappings, written from the calls that the project makes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using FluentNHibernate.Mapping;
using RenleLix.NORSARIX.ComponentModel;
using RenleLix.NORSARIX.Model.Metadata;
using RenleLix.NORSARIX.Runtime.Db.ExtensionPoints;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework;
using RenleLix.NORSARIX.Services;

namespace RenleLix.NORSARIX.Model.Db
{
    /// <summary>The platform's core tables: a role table whose IsGroup column follows its Parent column.</summary>
    public class CoreDbStructure
    {
        public const string RolesTable = "Roles";

        public virtual void Create(ITransformationProvider transform)
        {
            if (transform.TableExists(RolesTable)) return;
            transform.AddTable(RolesTable,
                new Column("Id", DbType.Int64, ColumnProperty.PrimaryKey | ColumnProperty.Identity),
                new Column("Name", DbType.String, 255),
                new Column("Parent", DbType.Int64, ColumnProperty.Null),
                new Column("IsGroup", DbType.Boolean, ColumnProperty.NotNull, false));
        }
    }
}

namespace RenleLix.NORSARIX.Runtime.Db.ExtensionPoints
{
    public interface IUpdateIsGroupColumnExtension
    {
        Guid ProviderUid { get; }
        void Execute(string tableName, string isGroupColumnName, string parentColumnName);
    }
}

namespace RenleLix.NORSARIX.Runtime.Db
{
    public interface IMapIdentityProvider
    {
        IdentityPart SetGenerator(IdentityPart identityPart, string tableName, string idColumnName);
    }

    public abstract class MapIdentityProvider : IMapIdentityProvider
    {
        public abstract IdentityPart SetGenerator(IdentityPart identityPart, string tableName, string idColumnName);
    }

    /// <summary>A provider's part of a database structure, named by the structure type it extends.</summary>
    public abstract class DbStructureExtension
    {
        public abstract Guid ProviderUid { get; }
        public abstract Type Parent { get; }
    }

    public abstract class DbUpdateHandler
    {
        public ITransformationProvider Transform { get; set; }
        public abstract Guid ProviderUid { get; }
        public abstract bool HasChanges { get; }
        public abstract bool NeedRecreateConstraints { get; }
        public virtual void Init() { }
        public virtual void OnProceduresCreated() { }
    }

    /// <summary>
    /// Runs a database update for a provider: its handlers are initialised, the structures that
    /// its extensions name are created with the entity tables, the handlers hear that procedures
    /// are created, and the IsGroup column is brought up to date.
    /// </summary>
    public static class DbUpdateRunner
    {
        public static bool Update(Guid providerUid, ITransformationProvider transform, IEnumerable<Type> entityTypes)
        {
            Locator.AddService<ITransformationProvider>(transform);
            var types = ComponentManager.Types().Where(t => !t.IsAbstract).ToList();
            var handlers = Create<DbUpdateHandler>(types).Where(h => h.ProviderUid == providerUid).ToList();
            var structures = Create<DbStructureExtension>(types).Where(s => s.ProviderUid == providerUid).ToList();
            foreach (var handler in handlers)
            {
                handler.Transform = transform;
                handler.Init();
            }
            bool changes = handlers.Any(h => h.HasChanges);
            foreach (var structure in structures)
                ((Model.Db.CoreDbStructure)Activator.CreateInstance(structure.Parent)).Create(transform);
            foreach (var type in entityTypes)
                changes |= EntitySchema.Create(transform, EntityMetadata.For(type));
            foreach (var handler in handlers)
                handler.OnProceduresCreated();
            foreach (var extension in ComponentManager.GetExtensions<IUpdateIsGroupColumnExtension>().Where(e => e.ProviderUid == providerUid))
                extension.Execute(Model.Db.CoreDbStructure.RolesTable, "IsGroup", "Parent");
            return changes;
        }

        private static IEnumerable<T> Create<T>(IEnumerable<Type> types)
        {
            return types.Where(t => typeof(T).IsAssignableFrom(t)).Select(t => (T)Activator.CreateInstance(t, true));
        }
    }

    /// <summary>Creates the table of an entity from its metadata.</summary>
    public static class EntitySchema
    {
        public static bool Create(ITransformationProvider transform, EntityMetadata metadata)
        {
            if (transform.TableExists(metadata.TableName)) return false;
            var columns = new List<Column> { new Column("Id", DbType.Int64, ColumnProperty.PrimaryKey | ColumnProperty.Identity) };
            foreach (var property in metadata.Properties.Where(p => p.RelationTableName == null))
                columns.Add(new Column(property.FieldName, property.DbType, property.Length, property.Nullable ? ColumnProperty.Null : ColumnProperty.NotNull));
            transform.AddTable(metadata.TableName, columns.ToArray());
            foreach (var property in metadata.Properties.Where(p => p.RelationTableName != null))
                transform.AddTable(property.RelationTableName,
                    new Column(property.ParentColumnName, DbType.Int64, ColumnProperty.PrimaryKey),
                    new Column(property.ChildColumnName, DbType.Int64, ColumnProperty.PrimaryKey));
            return true;
        }
    }

    public static class EntityMapContext
    {
        public static IMapIdentityProvider IdentityProvider { get; set; }
    }

    /// <summary>The NHibernate mapping of an entity class, read from its metadata.</summary>
    public class EntityMap<T> : ClassMap<T>
    {
        public EntityMap()
        {
            var metadata = EntityMetadata.For(typeof(T));
            Table(metadata.TableName);
            Not.LazyLoad();
            EntityMapContext.IdentityProvider.SetGenerator(Id(Member<object>("Id")).Column("Id"), metadata.TableName, "Id");
            foreach (var property in metadata.Properties)
            {
                if (property.RelationTableName != null)
                    HasManyToMany<Security.Models.User>(Member<object>(property.Name)).Table(property.RelationTableName)
                        .ParentKeyColumn(property.ParentColumnName).ChildKeyColumn(property.ChildColumnName).Not.LazyLoad().AsSet();
                else if (property.IsReference)
                    References<Security.Models.User>(Member<object>(property.Name)).Column(property.FieldName).Not.LazyLoad();
                else if (property.ClrType == typeof(bool))
                    Map(Member<object>(property.Name)).Column(property.FieldName).CustomType<BoolAsSmallIntType>();
                else if (property.ClrType == typeof(Guid))
                    Map(Member<object>(property.Name)).Column(property.FieldName).CustomType<GuidAsNetBytesType>();
                else
                    Map(Member<object>(property.Name)).Column(property.FieldName);
            }
        }

        private static Expression<Func<T, TResult>> Member<TResult>(string name)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            Expression body = Expression.Property(parameter, typeof(T).GetProperty(name));
            if (body.Type != typeof(TResult)) body = Expression.Convert(body, typeof(TResult));
            return Expression.Lambda<Func<T, TResult>>(body, parameter);
        }
    }

    /// <summary>Keeps a bool in the SMALLINT column that the dialects give booleans.</summary>
    public class BoolAsSmallIntType : NHibernate.UserTypes.IUserType
    {
        public virtual NHibernate.SqlTypes.SqlType[] SqlTypes { get { return new[] { new NHibernate.SqlTypes.SqlType(DbType.Int16) }; } }
        public virtual Type ReturnedType { get { return typeof(bool); } }
        public bool IsMutable { get { return false; } }
        public new bool Equals(object x, object y) { return object.Equals(x, y); }
        public int GetHashCode(object x) { return x.GetHashCode(); }
        public virtual object NullSafeGet(IDataReader rs, string[] names, object owner)
        {
            var value = rs[rs.GetOrdinal(names[0])];
            return value != DBNull.Value && Convert.ToInt32(value) != 0;
        }
        public virtual void NullSafeSet(IDbCommand cmd, object value, int index)
        {
            ((IDataParameter)cmd.Parameters[index]).Value = (short)(value is bool && (bool)value ? 1 : 0);
        }
        public object DeepCopy(object value) { return value; }
        public object Replace(object original, object target, object owner) { return original; }
        public object Assemble(object cached, object owner) { return cached; }
        public object Disassemble(object value) { return value; }
    }

    /// <summary>
    /// Keeps a Guid's bytes in the order of Guid.ToByteArray(), the order that the providers' Guid
    /// query syntax expects; the client itself writes the RFC 4122 order, so values pass it swapped.
    /// </summary>
    public class GuidAsNetBytesType : BoolAsSmallIntType
    {
        public override NHibernate.SqlTypes.SqlType[] SqlTypes { get { return new[] { new NHibernate.SqlTypes.SqlType(DbType.Guid) }; } }
        public override Type ReturnedType { get { return typeof(Guid); } }
        public override object NullSafeGet(IDataReader rs, string[] names, object owner)
        {
            var value = rs[rs.GetOrdinal(names[0])];
            return value == DBNull.Value ? null : (object)Swap((Guid)value);
        }
        public override void NullSafeSet(IDbCommand cmd, object value, int index)
        {
            ((IDataParameter)cmd.Parameters[index]).Value = value == null ? DBNull.Value : (object)Swap((Guid)value);
        }
        private static Guid Swap(Guid guid)
        {
            var bytes = guid.ToByteArray();
            Array.Reverse(bytes, 0, 4);
            Array.Reverse(bytes, 4, 2);
            Array.Reverse(bytes, 6, 2);
            return new Guid(bytes);
        }
    }
}
