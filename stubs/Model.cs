// Stand-in for the RenleLix.NORSARIX platform (not served by any registry): entity metadata, its
// attributes, entities, filters, ranges and users, written from the calls that the project makes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using RenleLix.NORSARIX.ComponentModel;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Model.Entities;
using RenleLix.NORSARIX.Model.Metadata.Settings;
using RenleLix.NORSARIX.Model.Types.Settings;
using RenleLix.NORSARIX.Security.Types.Settings;

namespace RenleLix.NORSARIX.Model.Entities
{
    public interface IEntity
    {
        object GetId();
    }

    public interface IEntity<TId> : IEntity
    {
        TId Id { get; set; }
    }
}

namespace RenleLix.NORSARIX.Model.Common
{
    public interface IEntityFilter { }

    public class FetchOptions
    {
        public static readonly FetchOptions All = new FetchOptions();
        public int FirstResult { get; set; }
        public int MaxResults { get; set; }
        public string SortExpression { get; set; }
        public System.ComponentModel.ListSortDirection SortDirection { get; set; }
    }
}

namespace RenleLix.NORSARIX.Model.Ranges
{
    public class DateTimeRange
    {
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
    }
}

namespace RenleLix.NORSARIX.Model.Views
{
    [Flags]
    public enum ViewType { Default = 1, Add = 2, Edit = 4, Search = 8, ExpandedRow = 16, System = 31 }
    public enum ItemType { Property = 0 }
    public enum Visibility { Invisible = 0, Visible = 1 }
}

namespace RenleLix.NORSARIX.Model.Metadata
{
    public enum MetadataAccessLevel { Module = 100, Administration = 500, User = 1000 }
    public enum EntityMetadataType { Entity = 1 }
    public class AssemblyInfoMetadata { }

    public class PropertyMetadata
    {
        public string Name { get; set; }
        public Guid TypeUid { get; set; }
    }

    public class EntityPropertyMetadata : PropertyMetadata
    {
        public string FieldName { get; set; }
        public Type ClrType { get; set; }
        public DbType DbType { get; set; }
        public int Length { get; set; }
        public bool Nullable { get; set; }
        public bool IsReference { get; set; }
        public bool SetCurrentDate { get; set; }
        public string RelationTableName { get; set; }
        public string ParentColumnName { get; set; }
        public string ChildColumnName { get; set; }
    }

    /// <summary>What the attributes of an entity interface say about it and its table.</summary>
    public class EntityMetadata
    {
        public Guid Uid { get; set; }
        public Guid ImplementationUid { get; set; }
        public string Name { get; set; }
        public string TableName { get; set; }
        public string DisplayName { get; set; }
        public Type Type { get; set; }
        public Type FilterType { get; set; }
        public List<EntityPropertyMetadata> Properties { get; } = new List<EntityPropertyMetadata>();
        public EntityPropertyMetadata TitleProperty { get; set; }

        public static EntityMetadata For(Type type)
        {
            var entityType = new[] { type }.Concat(type.GetInterfaces()).First(t => t.IsDefined(typeof(EntityAttribute), false));
            var metadata = new EntityMetadata
            {
                Type = entityType,
                Name = entityType.GetCustomAttribute<EntityAttribute>().Name,
                Uid = new Guid(entityType.GetCustomAttribute<UidAttribute>().Uid),
                ImplementationUid = new Guid(entityType.GetCustomAttribute<ImplementationUidAttribute>()?.Uid ?? Guid.Empty.ToString()),
                DisplayName = entityType.GetCustomAttribute<DisplayNameAttribute>()?.Text,
                FilterType = entityType.GetCustomAttribute<FilterTypeAttribute>()?.Type,
            };
            metadata.TableName = metadata.Name;
            foreach (var property in entityType.GetProperties())
            {
                var settings = property.GetCustomAttribute<FieldSettingsAttribute>();
                if (settings == null) continue;
                var user = settings as EntityUserSettings;
                var clr = System.Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                var isUser = typeof(Security.Models.IUser).IsAssignableFrom(clr);
                metadata.Properties.Add(new EntityPropertyMetadata
                {
                    Name = property.Name,
                    TypeUid = new Guid(property.GetCustomAttribute<PropertyAttribute>()?.TypeUids[0] ?? Guid.Empty.ToString()),
                    FieldName = settings.FieldName,
                    ClrType = clr,
                    DbType = isUser ? DbType.Int64 : settings.DbType(clr),
                    Length = settings is TextSettings ? int.MaxValue : 255,
                    Nullable = !property.IsDefined(typeof(NotNullAttribute), false),
                    IsReference = isUser,
                    SetCurrentDate = (settings as DateTimeSettings)?.SetCurrentDate ?? false,
                    RelationTableName = user != null && user.RelationType == RelationType.ManyToMany ? user.RelationTableName : null,
                    ParentColumnName = user?.ParentColumnName,
                    ChildColumnName = user?.ChildColumnName,
                });
                if (property.GetCustomAttribute<UidAttribute>()?.Uid == entityType.GetCustomAttribute<TitlePropertyAttribute>()?.Uid)
                    metadata.TitleProperty = metadata.Properties.Last();
            }
            return metadata;
        }
    }
}

namespace RenleLix.NORSARIX.Model.Metadata.Settings
{
    public enum CascadeMode { None, DeleteOrphans }
    public enum RelationType { ManyToOne, ManyToMany }
}

namespace RenleLix.NORSARIX.Model.Types.Settings
{
    /// <summary>The column an entity property is kept in.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class FieldSettingsAttribute : Attribute
    {
        public string FieldName { get; set; }

        public virtual DbType DbType(Type clrType)
        {
            if (clrType == typeof(Guid)) return System.Data.DbType.Guid;
            if (clrType == typeof(DateTime)) return System.Data.DbType.DateTime;
            if (clrType == typeof(bool)) return System.Data.DbType.Boolean;
            return System.Data.DbType.String;
        }
    }

    public class GuidSettings : FieldSettingsAttribute { }
    public class StringSettings : FieldSettingsAttribute { }
    public class TextSettings : FieldSettingsAttribute { }
    public class BoolSettings : FieldSettingsAttribute { }
    public class DateTimeSettings : FieldSettingsAttribute { public bool SetCurrentDate { get; set; } }
}

namespace RenleLix.NORSARIX.Model.Types.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredFieldAttribute : Attribute { }
}

namespace RenleLix.NORSARIX.Model.Types
{
    public static class StringDescriptor { public static readonly Guid UID = new Guid("9b9aac17-22bb-425c-aa93-9c02c5146965"); }
    public static class TextDescriptor { public static readonly Guid UID = new Guid("317e3d72-9c47-4b68-926d-ba77a2579bc2"); }
    public static class UrlDescriptor { public static readonly Guid UID = new Guid("2c3b5bf4-8aa2-4e5a-9bd1-51f3b2f7e0a1"); }
    public static class HtmlStringDescriptor { public static readonly Guid UID = new Guid("a1d3c0e2-6f4b-4b8e-9c55-0e7d9a3f21b4"); }
}

namespace RenleLix.NORSARIX.Model.Attributes
{
    using RenleLix.NORSARIX.Model.Metadata;
    using RenleLix.NORSARIX.Model.Views;

    public class UidAttribute : Attribute { public UidAttribute(string uid) { Uid = uid; } public string Uid { get; } }
    public class ImplementationUidAttribute : Attribute { public ImplementationUidAttribute(string uid) { Uid = uid; } public string Uid { get; } }
    public class IdTypeAttribute : Attribute { public IdTypeAttribute(string uid) { } }
    public class EntityAttribute : Attribute { public EntityAttribute(string name) { Name = name; } public string Name { get; } }
    public class EntityMetadataTypeAttribute : Attribute { public EntityMetadataTypeAttribute(EntityMetadataType type) { } }
    public class MetadataTypeAttribute : Attribute { public MetadataTypeAttribute(Type type) { } }
    public class MetadataAccessLevelAttribute : Attribute { public MetadataAccessLevelAttribute(MetadataAccessLevel level) { } }
    public class TitlePropertyAttribute : Attribute { public TitlePropertyAttribute(string uid) { Uid = uid; } public string Uid { get; } }
    public class TableViewAttribute : Attribute { public TableViewAttribute(string xml) { } }
    public class DisplayFormatAttribute : Attribute { public DisplayFormatAttribute(string format) { } }
    public class ShowInCatalogListAttribute : Attribute { }
    public class FilterableAttribute : Attribute { }
    public class FilterTypeAttribute : Attribute { public FilterTypeAttribute(Type type) { Type = type; } public Type Type { get; } }
    public class FilterForAttribute : Attribute { public FilterForAttribute(Type type) { } }
    public class EntityPropertyAttribute : Attribute { }
    public class SystemPropertyAttribute : Attribute { }
    public class PropertyAttribute : Attribute { public PropertyAttribute(params string[] typeUids) { TypeUids = typeUids; } public string[] TypeUids { get; } }
    public class PropertyHandlerAttribute : Attribute { public PropertyHandlerAttribute(string uid) { } }
    public class OrderAttribute : Attribute { public OrderAttribute(int order) { } }
    public class FastSearchAttribute : Attribute { public FastSearchAttribute(bool value) { } }
    public class RequiredAttribute : Attribute { public RequiredAttribute(bool value) { } }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ViewAttribute : Attribute
    {
        public ViewType ViewType { get; set; }
        public ItemType ItemType { get; set; }
        public Visibility Visibility { get; set; }
        public bool ReadOnly { get; set; }
    }

    /// <summary>A display name read from a property of a resource class.</summary>
    public class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(Type resourceType, string resourceName)
        {
            ResourceType = resourceType;
            ResourceName = resourceName;
        }
        public Type ResourceType { get; }
        public string ResourceName { get; }
        public string Text
        {
            get { return (string)ResourceType.GetProperty(ResourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }
    }
}

namespace RenleLix.NORSARIX.Security
{
    public static class SecurityConstants { public const string AdminLogin = "admin"; }
}

namespace RenleLix.NORSARIX.Security.Model
{
    public static class RoleColumns { public const string IsGroup = "IsGroup"; }
}

namespace RenleLix.NORSARIX.Security.Models
{
    public interface IUser : IEntity<long>
    {
        string Name { get; set; }
    }

    /// <summary>A user of the platform, kept in the Users table.</summary>
    [Entity("Users")]
    [Uid("cfdeb03c-35e9-45e7-aad8-037d83888f73")]
    public class User : IUser
    {
        public virtual long Id { get; set; }
        [StringSettings(FieldName = "Name")]
        public virtual string Name { get; set; }
        public virtual object GetId() { return Id; }
    }
}

namespace RenleLix.NORSARIX.Security.Types.Settings
{
    using RenleLix.NORSARIX.Model.Metadata.Settings;

    public class EntityUserSettings : FieldSettingsAttribute
    {
        public bool ShowBlock { get; set; }
        public CascadeMode CascadeMode { get; set; }
        public RelationType RelationType { get; set; }
        public string RelationTableName { get; set; }
        public string ParentColumnName { get; set; }
        public string ChildColumnName { get; set; }
    }
}

namespace RenleLix.NORSARIX.Security.Services
{
    public interface ISecurityService { Security.Models.IUser CurrentUser { get; } }
}

namespace RenleLix.NORSARIX.Security.Principal
{
    public interface INorsarixPrincipal : System.Security.Principal.IPrincipal { }
}
