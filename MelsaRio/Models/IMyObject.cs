namespace MelsaRio.Models
{
    using RenleLix.NORSARIX.Model.Entities;
    using RenleLix.NORSARIX.Security.Models;
    using System;

    /// <summary>
    /// Моя сущность
    /// </summary>
    [RenleLix.NORSARIX.Model.Attributes.UidAttribute("f343853f-9151-41a1-ba09-aec48fdb6462")] 
    [RenleLix.NORSARIX.Model.Attributes.DisplayFormatAttribute(null)] 
    [RenleLix.NORSARIX.Model.Attributes.IdTypeAttribute("d90a59af-7e47-48c5-8c4c-dad04834e6e3")] 
    [RenleLix.NORSARIX.Model.Attributes.ImplementationUidAttribute("4fcb1dba-23b2-4d0f-b278-eee2c3b0058e")]
    [RenleLix.NORSARIX.Model.Attributes.MetadataTypeAttribute(typeof(RenleLix.NORSARIX.Model.Metadata.EntityMetadata))] 
    [RenleLix.NORSARIX.Model.Attributes.MetadataAccessLevelAttribute((RenleLix.NORSARIX.Model.Metadata.MetadataAccessLevel)(1000))] 
    [RenleLix.NORSARIX.Model.Attributes.DisplayNameAttribute(typeof(__Resources_IMyObject), "DisplayName")] 
    [RenleLix.NORSARIX.Model.Attributes.TitlePropertyAttribute("44f779fc-a709-475a-be43-64d42003dcd8")] 
    [RenleLix.NORSARIX.Model.Attributes.TableViewAttribute("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<TableView xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance" +
    "\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <Uid>8296cb3f-78fa-4a8e-ab9e-5334a53" +
    "37df0</Uid>\r\n  <ViewType>List</ViewType>\r\n  <SortDescriptors />\r\n  <GroupDescriptors /" +
    ">\r\n</TableView>")] 
    [RenleLix.NORSARIX.Model.Attributes.EntityAttribute("MyObject")] 
    [RenleLix.NORSARIX.Model.Attributes.EntityMetadataTypeAttribute((RenleLix.NORSARIX.Model.Metadata.EntityMetadataType)(1))] 
    public interface IMyObject : RenleLix.NORSARIX.Model.Entities.IEntity<long>
    {

        /// <summary>
        /// Уникальный идентификатор записи
        /// </summary>
        [RenleLix.NORSARIX.Model.Attributes.MetadataAccessLevelAttribute((RenleLix.NORSARIX.Model.Metadata.MetadataAccessLevel)(1000))] 
        [RenleLix.NORSARIX.Model.Attributes.UidAttribute("d9f543f3-efce-4c87-9a62-24749a0a2c5a")] 
        [RenleLix.NORSARIX.Model.Attributes.DisplayNameAttribute(typeof(__Resources_IMyObject), "P_Uid_DisplayName")] 
        [RenleLix.NORSARIX.Model.Attributes.PropertyAttribute("eb6e8ddc-fafe-4e0e-9018-1a7667012579")]
        [RenleLix.NORSARIX.ComponentModel.NotNullAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(31), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.EntityPropertyAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.SystemPropertyAttribute()]
        [RenleLix.NORSARIX.Model.Types.Settings.GuidSettings(FieldName="Uid")]
        System.Guid Uid { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        [RenleLix.NORSARIX.Model.Attributes.OrderAttribute(1)] 
        [RenleLix.NORSARIX.Model.Attributes.MetadataAccessLevelAttribute((RenleLix.NORSARIX.Model.Metadata.MetadataAccessLevel)(1000))] 
        [RenleLix.NORSARIX.Model.Attributes.UidAttribute("44f779fc-a709-475a-be43-64d42003dcd8")] 
        [RenleLix.NORSARIX.Model.Attributes.DisplayNameAttribute(typeof(__Resources_IMyObject), "P_Name_DisplayName")] 
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(1), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(2), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(4), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(8), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.FastSearchAttribute(true)] 
        [RenleLix.NORSARIX.Model.Attributes.FilterableAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.PropertyAttribute("9b9aac17-22bb-425c-aa93-9c02c5146965")]
        [RenleLix.NORSARIX.Model.Attributes.RequiredAttribute(true)]
        [RenleLix.NORSARIX.Model.Attributes.EntityPropertyAttribute()]
        [RenleLix.NORSARIX.Model.Types.Validation.RequiredFieldAttribute()]
        [RenleLix.NORSARIX.Model.Types.Settings.StringSettings(FieldName="Name")]
        string Name { get; set; }

        /// <summary>
        /// Дата создания
        /// </summary>
        [RenleLix.NORSARIX.Model.Attributes.OrderAttribute(2)] 
        [RenleLix.NORSARIX.Model.Attributes.MetadataAccessLevelAttribute((RenleLix.NORSARIX.Model.Metadata.MetadataAccessLevel)(1000))] 
        [RenleLix.NORSARIX.Model.Attributes.UidAttribute("efccf8c8-b2ad-481e-b3b5-0901dea79032")] 
        [RenleLix.NORSARIX.Model.Attributes.DisplayNameAttribute(typeof(__Resources_IMyObject), "P_CreationDate_DisplayName")] 
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(1), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(2), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(4), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(8), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.FilterableAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.PropertyAttribute("dac9211e-e02b-47cd-8868-89a3bfc0f749")]
        [RenleLix.NORSARIX.ComponentModel.NotNullAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.EntityPropertyAttribute()]
        [RenleLix.NORSARIX.Model.Types.Settings.DateTimeSettings(FieldName="CreationDate", SetCurrentDate=true)]
        [RenleLix.NORSARIX.Model.Attributes.PropertyHandlerAttribute("d0c00d8a-e003-427d-9942-f52cfb77b0f0")]
        System.DateTime CreationDate { get; set; }

        /// <summary>
        /// Кем создано
        /// </summary>
        [RenleLix.NORSARIX.Model.Attributes.OrderAttribute(3)] 
        [RenleLix.NORSARIX.Model.Attributes.MetadataAccessLevelAttribute((RenleLix.NORSARIX.Model.Metadata.MetadataAccessLevel)(1000))] 
        [RenleLix.NORSARIX.Model.Attributes.UidAttribute("eb33a472-9a62-468e-a3ab-54ef0235e542")] 
        [RenleLix.NORSARIX.Model.Attributes.DisplayNameAttribute(typeof(__Resources_IMyObject), "P_CreationAuthor_DisplayName")] 
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(1), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(2), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(4), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(8), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.FilterableAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.PropertyAttribute("72ed98ca-f260-4671-9bcd-ff1d80235f47", "cfdeb03c-35e9-45e7-aad8-037d83888f73")]
        [RenleLix.NORSARIX.Model.Attributes.EntityPropertyAttribute()]
        [RenleLix.NORSARIX.Security.Types.Settings.EntityUserSettings(FieldName="CreationAuthor")]
        [RenleLix.NORSARIX.Model.Attributes.PropertyHandlerAttribute("b05ac6bd-eb8b-474a-a796-b53831a9967e")]
        RenleLix.NORSARIX.Security.Models.IUser CreationAuthor { get; set; }

        /// <summary>
        /// Дата изменения
        /// </summary>
        [RenleLix.NORSARIX.Model.Attributes.OrderAttribute(4)] 
        [RenleLix.NORSARIX.Model.Attributes.MetadataAccessLevelAttribute((RenleLix.NORSARIX.Model.Metadata.MetadataAccessLevel)(1000))] 
        [RenleLix.NORSARIX.Model.Attributes.UidAttribute("6ceb829a-2264-4d4e-857c-7498dc9cd017")] 
        [RenleLix.NORSARIX.Model.Attributes.DisplayNameAttribute(typeof(__Resources_IMyObject), "P_ChangeDate_DisplayName")] 
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(1), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(2), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(4), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(8), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.FilterableAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.PropertyAttribute("dac9211e-e02b-47cd-8868-89a3bfc0f749")]
        [RenleLix.NORSARIX.ComponentModel.CanBeNullAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.EntityPropertyAttribute()]
        [RenleLix.NORSARIX.Model.Types.Settings.DateTimeSettings(FieldName="ChangeDate")]
        [RenleLix.NORSARIX.Model.Attributes.PropertyHandlerAttribute("12a6c5c4-12f8-4b2e-b7ea-5438974a2d25")]
        System.Nullable<System.DateTime> ChangeDate { get; set; }

        /// <summary>
        /// Кем изменено
        /// </summary>
        [RenleLix.NORSARIX.Model.Attributes.OrderAttribute(5)] 
        [RenleLix.NORSARIX.Model.Attributes.MetadataAccessLevelAttribute((RenleLix.NORSARIX.Model.Metadata.MetadataAccessLevel)(1000))] 
        [RenleLix.NORSARIX.Model.Attributes.UidAttribute("517183ef-32b8-446f-b97f-b1fbc0061e6e")] 
        [RenleLix.NORSARIX.Model.Attributes.DisplayNameAttribute(typeof(__Resources_IMyObject), "P_ChangeAuthor_DisplayName")] 
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(1), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(2), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(4), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(1), ReadOnly = true)]
        [RenleLix.NORSARIX.Model.Attributes.ViewAttribute(ItemType = (RenleLix.NORSARIX.Model.Views.ItemType)(0), ViewType = (RenleLix.NORSARIX.Model.Views.ViewType)(8), Visibility = (RenleLix.NORSARIX.Model.Views.Visibility)(0), ReadOnly = false)]
        [RenleLix.NORSARIX.Model.Attributes.FilterableAttribute()]
        [RenleLix.NORSARIX.Model.Attributes.PropertyAttribute("72ed98ca-f260-4671-9bcd-ff1d80235f47", "cfdeb03c-35e9-45e7-aad8-037d83888f73")]
        [RenleLix.NORSARIX.Model.Attributes.EntityPropertyAttribute()]
        [RenleLix.NORSARIX.Security.Types.Settings.EntityUserSettings(FieldName="ChangeAuthor")]
        [RenleLix.NORSARIX.Model.Attributes.PropertyHandlerAttribute("d152e660-1ee9-4b5f-a614-df280e5b3f98")]
        RenleLix.NORSARIX.Security.Models.IUser ChangeAuthor { get; set; }
    }
}
