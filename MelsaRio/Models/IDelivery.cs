/*
 * Declares the Delivery entity as an interface whose members carry only metadata attributes, so no
 * logic runs here. The attributes give each property its storage field name, nullability, display
 * order, filtering, and how it appears in the Default, Add, Edit, Search and ExpandedRow views.
 * Four audit properties (creation and change date and author) are bound to property handlers and
 * shown read-only on Add and Edit. The descriptive fields (name, address, start and finish dates,
 * executor, informed users, completion flag) are editable on Add. Every property that has an Edit
 * view is read-only there, and Name is the only one visible in Search.
 */
using System;
using System.Collections.Generic;
using RenleLix.NORSARIX.Security.Models;
using RenleLix.NORSARIX.Model.Entities;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Model.Views;
using RenleLix.NORSARIX.Model.Metadata;
using RenleLix.NORSARIX.Model.Types.Settings;
using RenleLix.NORSARIX.Model.Metadata.Settings;
using RenleLix.NORSARIX.Model.Types.Validation;
using Iesi.Collections.Generic;
using RenleLix.NORSARIX.ComponentModel;
using RenleLix.NORSARIX.ComponentModel.Validation;
using RenleLix.NORSARIX.Security.Types.Settings;

namespace MelsaRio.Models
    {
    /// <summary>
    /// Entity-level metadata. The TitleProperty value equals the Uid of the Name property, so Name
    /// is the entity's title. The embedded TableView XML declares a List view with empty sort and
    /// group descriptors. Filtering is enabled and bound to IDeliveryFilter. The key type comes
    /// from IEntity&lt;long&gt; and is separate from the Guid Uid property below. Display names are
    /// looked up in __Resources_IDelivery by key, so renaming a key means updating the resources
    /// too.
    /// </summary>
    [EntityMetadataType(EntityMetadataType.Entity)]
    [EntityAttribute("Delivery")]
    [ImplementationUid("75de66df-8eec-4d4a-b44d-dfbb3b379fc7")]
    [IdType("d90a59af-7e47-48c5-8c4c-dad04834e6e3")]
    [Uid("98dbd4f5-e3c5-4ac1-8639-5af0ba7c9f89")]
    [MetadataType(typeof(EntityMetadata))]
    [MetadataAccessLevel(MetadataAccessLevel.User)]
    [TitleProperty("17f1cd6a-db84-4f96-bcc4-3b43e318b027")]
    [TableView("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<TableView xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <Uid>486a7404-b946-4827-b745-f60d76f9e978</Uid>\r\n  <ViewType>List</ViewType>\r\n  <SortDescriptors />\r\n  <GroupDescriptors />\r\n</TableView>")]
    [DisplayName(typeof(__Resources_IDelivery), "DisplayName")]
    [DisplayFormat(null)]
	[ShowInCatalogList]
	[Filterable]
    [FilterType(typeof(IDeliveryFilter))]
    public interface IDelivery : IEntity<long>
        {
        #region Properties
		
		/// <summary>
		/// Identifying Guid held next to the long key. Its only View is the System one, where it is
		/// invisible and read-only. It is NotNull and stored in field "Uid". Unlike every other
		/// property here it has no Order and no Filterable mark.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [Property("eb6e8ddc-fafe-4e0e-9018-1a7667012579")]
        [Uid("9e6ad7e9-57bc-432e-8d9a-6735f53f8356")]
        [View(ViewType = ViewType.System, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = true)]
		[SystemProperty]
		[NotNull]
        [GuidSettings(FieldName = "Uid")]
        [DisplayName(typeof(__Resources_IDelivery),"P_Uid_DisplayName")]
        Guid Uid { get; set; }
				
		/// <summary>
		/// Title property: its Uid is the value named by TitleProperty on the interface, so
		/// changing this Uid breaks that link. It is marked both Required(true) and RequiredField,
		/// takes part in fast search, and comes first by Order. It is visible in all four views. It
		/// is editable on Default, Add and Search and read-only on Edit.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [Property("9b9aac17-22bb-425c-aa93-9c02c5146965")]
        [Uid("17f1cd6a-db84-4f96-bcc4-3b43e318b027")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]		
		[FastSearch(true)]
		[Filterable]
		[Required(true)]
		[Order(1)]
        [StringSettings(FieldName = "Name")]
        [RequiredField]
        [DisplayName(typeof(__Resources_IDelivery),"P_Name_DisplayName")]
        string Name { get; set; }
				
		/// <summary>
		/// Creation timestamp, NotNull, with SetCurrentDate so the current date is declared as its
		/// value. It is hidden in Default and Search and shown read-only on Add and Edit. Its
		/// Property identifier is the same as on ChangeDate, StartDate and FinishDate, the other
		/// date properties. It also has its own PropertyHandler.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [PropertyHandler("d0c00d8a-e003-427d-9942-f52cfb77b0f0" )]
        [Property("dac9211e-e02b-47cd-8868-89a3bfc0f749")]
        [Uid("8395cece-0801-4961-94e7-5ddb3a79d419")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]		
		[NotNull]
		[Order(2)]
		[Filterable]
        [DateTimeSettings(SetCurrentDate = true, FieldName = "CreationDate")]
        [DisplayName(typeof(__Resources_IDelivery),"P_CreationDate_DisplayName")]
        System.DateTime CreationDate { get; set; }
				
		/// <summary>
		/// User who created the record, stored in field "CreationAuthor". ShowBlock is false. It
		/// has the same visibility pattern and the same Property identifier pair as the other IUser
		/// properties. It differs from CreationDate in that no NotNull or CanBeNull mark is given.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [PropertyHandler("b05ac6bd-eb8b-474a-a796-b53831a9967e" )]
        [Property("72ed98ca-f260-4671-9bcd-ff1d80235f47", "cfdeb03c-35e9-45e7-aad8-037d83888f73")]
        [Uid("5a3b46b9-ff52-4267-ac6d-8a324cc648d4")]        
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]		
		[Order(3)]
		[Filterable]		
        [EntityUserSettings( FieldName = "CreationAuthor", ShowBlock=false )]
        [DisplayName(typeof(__Resources_IDelivery),"P_CreationAuthor_DisplayName")]
        RenleLix.NORSARIX.Security.Models.IUser CreationAuthor { get; set; }
				
		/// <summary>
		/// Last-change timestamp and the only nullable date here: DateTime? together with
		/// CanBeNull. Unlike CreationDate it has no SetCurrentDate, so no current-date value is
		/// declared for it. It is bound to its own PropertyHandler and is shown read-only on Add
		/// and Edit.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [PropertyHandler("12a6c5c4-12f8-4b2e-b7ea-5438974a2d25" )]
        [Property("dac9211e-e02b-47cd-8868-89a3bfc0f749")]
        [Uid("4bf7dd6e-c6c3-47b8-8e0a-2d1ef725dbe8")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]		
		[Filterable]		
		[CanBeNull]
		[Order(4)]
        [DateTimeSettings(FieldName = "ChangeDate")]
        [DisplayName(typeof(__Resources_IDelivery), "P_ChangeDate_DisplayName")]
        DateTime? ChangeDate { get; set; }
				
		/// <summary>
		/// User who last changed the record. It mirrors CreationAuthor, with its own handler, field
		/// "ChangeAuthor" and Order 5. Its Default and Search views are invisible, and it is
		/// visible but read-only on Add and Edit.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [PropertyHandler("d152e660-1ee9-4b5f-a614-df280e5b3f98" )]
        [Property("72ed98ca-f260-4671-9bcd-ff1d80235f47", "cfdeb03c-35e9-45e7-aad8-037d83888f73")]
        [Uid("d3baa05b-be60-4e70-b86a-8208f257c35f")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]		
		[Filterable]		
		[Order(5)]
        [EntityUserSettings(FieldName = "ChangeAuthor", ShowBlock = false)]
        [DisplayName(typeof(__Resources_IDelivery), "P_ChangeAuthor_DisplayName")]
        RenleLix.NORSARIX.Security.Models.IUser ChangeAuthor { get; set; }
				
		/// <summary>
		/// Address text, with the field name spelled "Adress" as in the property name. Changing the
		/// FieldName would bind it to a different storage field. It uses TextSettings where Name
		/// uses StringSettings. It is one of the six properties given an ExpandedRow view. It has
		/// no NotNull mark.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [Property("317e3d72-9c47-4b68-926d-ba77a2579bc2")]
        [Uid("66005882-ac2b-4d38-a642-98b59ef073b5")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.ExpandedRow, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
		[Filterable]		
		[Order(6)]
        [TextSettings(FieldName = "Adress")]
        [DisplayName(typeof(__Resources_IDelivery), "P_Adress_DisplayName")]
        string Adress { get; set; }
				
		/// <summary>
		/// Start date. It is NotNull with SetCurrentDate, and editable on Default and Add. It
		/// differs from the audit dates in having no PropertyHandler and in being visible in
		/// Default and ExpandedRow.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [Property("dac9211e-e02b-47cd-8868-89a3bfc0f749")]
        [Uid("3d377ce9-258c-4ea1-80ea-824c59393392")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.ExpandedRow, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]		
		[NotNull]
		[Order(7)]
		[Filterable]
        [DateTimeSettings(SetCurrentDate = true, FieldName = "StartDate")]
        [DisplayName(typeof(__Resources_IDelivery), "P_StartDate_DisplayName")]
        DateTime StartDate { get; set; }
				
		/// <summary>
		/// Finish date, configured exactly like StartDate apart from its Uid, field name and Order
		/// 8. Nothing in these attributes ties its value to StartDate, so no ordering between the
		/// two dates is declared here.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [Property("dac9211e-e02b-47cd-8868-89a3bfc0f749")]
        [Uid("f2935008-d038-47ba-b8fc-e5c108246f2c")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.ExpandedRow, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]		
		[NotNull]
		[Order(8)]
		[Filterable]
        [DateTimeSettings(SetCurrentDate = true, FieldName = "FinishDate")]
        [DisplayName(typeof(__Resources_IDelivery), "P_FinishDate_DisplayName")]
        DateTime FinishDate { get; set; }
				
		/// <summary>
		/// Single user assigned to carry out the delivery, stored in field "Executor". Its
		/// EntityUserSettings adds CascadeMode.DeleteOrphans on top of ShowBlock false. The Order
		/// and Filterable attributes appear before the View attributes here, which makes no
		/// difference because C# attribute order carries no meaning.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [Property("72ed98ca-f260-4671-9bcd-ff1d80235f47", "cfdeb03c-35e9-45e7-aad8-037d83888f73")]
        [Uid("c1faae71-43c3-4328-a4d3-419e1b6d15fa")]
		[Order(9)]
		[Filterable]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.ExpandedRow, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [EntityUserSettings(FieldName="Executor", ShowBlock=false, CascadeMode = CascadeMode.DeleteOrphans )]		
        [DisplayName(typeof(__Resources_IDelivery), "P_Executor_DisplayName")]
        RenleLix.NORSARIX.Security.Models.IUser Executor { get; set; }
				
		/// <summary>
		/// Users to be informed, held as an Iesi ISet, so a given user can appear at most once. The
		/// many-to-many relation is stored in table M_Delivery_InformTo, with the owning delivery
		/// in column Parent and the user in column Child. These names must match the database
		/// schema. The relation uses CascadeMode.DeleteOrphans, like Executor.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [Property("72ed98ca-f260-4671-9bcd-ff1d80235f47", "cfdeb03c-35e9-45e7-aad8-037d83888f73")]
        [Uid("6a578e82-483c-4593-b04d-c0e284f21b95")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.ExpandedRow, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]        
		[Filterable]		
		[Order(10)]
        [EntityUserSettings(RelationType = RelationType.ManyToMany, RelationTableName = "M_Delivery_InformTo", ParentColumnName = "Parent", ChildColumnName = "Child", ShowBlock = false, CascadeMode = CascadeMode.DeleteOrphans)]
        [DisplayName(typeof(__Resources_IDelivery), "P_InformTo_DisplayName")]
        Iesi.Collections.Generic.ISet<RenleLix.NORSARIX.Security.Models.IUser> InformTo { get; set; }
				
		/// <summary>
		/// Completion flag, stored in field "IsComplete" and marked NotNull. As a non-nullable bool
		/// it has only two states. It is last by Order (11), is editable on Default and Add, and is
		/// shown in ExpandedRow.
		/// </summary>
		[EntityProperty]
		[MetadataAccessLevel(MetadataAccessLevel.User)]
        [Property("9cd56a40-6192-4d8a-840c-c4bd4dfb88eb")]
        [Uid("bca8b99e-2042-4a63-b5f7-83674968bb1c")]
        [View(ViewType = ViewType.Default, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Add, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
        [View(ViewType = ViewType.Edit, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = true)]
        [View(ViewType = ViewType.Search, ItemType = ItemType.Property, Visibility = Visibility.Invisible, ReadOnly = false)]
        [View(ViewType = ViewType.ExpandedRow, ItemType = ItemType.Property, Visibility = Visibility.Visible, ReadOnly = false)]
		[NotNull]
		[Order(11)]
		[Filterable]
        [BoolSettings(FieldName="IsComplete")]
        [DisplayName(typeof(__Resources_IDelivery), "P_IsComplete_DisplayName")]
        bool IsComplete { get; set; }
				
        #endregion
        }
    }
