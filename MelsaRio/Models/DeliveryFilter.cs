/*
 * Carries search criteria for deliveries. The dates are ranges rather than single values, and
 * IsComplete is a nullable bool. With no constructor, every property starts out null, including
 * the InformTo set.
 */
using System;
using Iesi.Collections.Generic;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Model.Ranges;
using RenleLix.NORSARIX.Security.Models;

namespace MelsaRio.Models
{
	/// <summary>
	/// Фильтр сущности "Доставка"
	/// </summary>
	[FilterFor(typeof(IDelivery))]
	public class DeliveryFilter : IDeliveryFilter
	{
		public string Name { get; set; }
		public DateTimeRange CreationDate { get; set; }
		public IUser CreationAuthor { get; set; }
		public DateTimeRange ChangeDate { get; set; }
		public IUser ChangeAuthor { get; set; }
		public string Adress { get; set; }
		public DateTimeRange StartDate { get; set; }
		public DateTimeRange FinishDate { get; set; }
		public IUser Executor { get; set; }
		public ISet<IUser> InformTo { get; set; }
		public bool? IsComplete { get; set; }
	}
}
