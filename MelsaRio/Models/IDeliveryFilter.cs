namespace MelsaRio.Models
{
    using RenleLix.NORSARIX.Security.Models;
    using System;

    /// <summary>
    /// Фильтр сущности "Доставка"
    /// </summary>
    [RenleLix.NORSARIX.Model.Attributes.FilterForAttribute(typeof(MelsaRio.Models.IDelivery))]
    public interface IDeliveryFilter : RenleLix.NORSARIX.Model.Common.IEntityFilter
    {

        /// <summary>
        /// Фильтрация по полю 'Наименование'
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Дата создания'
        /// </summary>
        RenleLix.NORSARIX.Model.Ranges.DateTimeRange CreationDate { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Кем создано'
        /// </summary>
        RenleLix.NORSARIX.Security.Models.IUser CreationAuthor { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Дата изменения'
        /// </summary>
        RenleLix.NORSARIX.Model.Ranges.DateTimeRange ChangeDate { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Кем изменено'
        /// </summary>
        RenleLix.NORSARIX.Security.Models.IUser ChangeAuthor { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Адрес'
        /// </summary>
        string Adress { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Дата начала'
        /// </summary>
        RenleLix.NORSARIX.Model.Ranges.DateTimeRange StartDate { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Дата окончания'
        /// </summary>
        RenleLix.NORSARIX.Model.Ranges.DateTimeRange FinishDate { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Исполнитель'
        /// </summary>
        RenleLix.NORSARIX.Security.Models.IUser Executor { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Оповещать по окончанию'
        /// </summary>
        Iesi.Collections.Generic.ISet<RenleLix.NORSARIX.Security.Models.IUser> InformTo { get; set; }

        /// <summary>
        /// Фильтрация по полю 'Завершено'
        /// </summary>
        System.Nullable<bool> IsComplete { get; set; }
    }
}
