/*
 * Supplies the display name of the delivery entity and of each of its properties as static
 * read-only properties, each returning what SR.T gives for one fixed text. Nothing is cached:
 * every read calls SR.T again, so the value is worked out at the moment of the call.
 */
using RenleLix.NORSARIX.Utils.Paging;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Model.Services;
namespace MelsaRio.Models
{
	internal class __Resources_IDelivery
	{
		/// <summary>
		/// Entity-level name; the property names below follow the pattern
		/// P_&lt;property&gt;_DisplayName, with the entity property name kept as spelled, e.g.
		/// Adress.
		/// </summary>
		public static string DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Delivery");
			}
		}
		public static string P_Uid_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Уникальный идентификатор");
			}
		}
		public static string P_Name_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Наименование");
			}
		}
		public static string P_CreationDate_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Дата создания");
			}
		}
		public static string P_CreationAuthor_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Автор создания");
			}
		}
		public static string P_ChangeDate_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Дата изменения");
			}
		}
		public static string P_ChangeAuthor_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Автор изменения");
			}
		}
		/// <summary>
		/// From here on the texts belong only to deliveries; the six above are the same texts as
		/// the generic object resources use, so both give equal results.
		/// </summary>
		public static string P_Adress_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Адрес");
			}
		}
		public static string P_StartDate_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Дата начала");
			}
		}
		public static string P_FinishDate_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Дата завершения");
			}
		}
		public static string P_Executor_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Исполнитель");
			}
		}
		public static string P_InformTo_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Информировать");
			}
		}
		public static string P_IsComplete_DisplayName
		{
			get
			{
				return RenleLix.NORSARIX.SR.T("Доставлено");
			}
		}
	}
}
