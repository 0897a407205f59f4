/*
 * Holds one delivery record: its name, who created and last changed it, the address, the start and
 * finish dates, the executor, the users to inform and whether it is complete. Each new instance
 * gets its own Uid and an empty InformTo set. GetId returns Id boxed as an object.
 */
using System;
using Iesi.Collections.Generic;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Security.Models;

namespace MelsaRio.Models
{
	/// <summary>
	/// Доставка (реализация IDelivery)
	/// </summary>
	[ImplementationUid("75de66df-8eec-4d4a-b44d-dfbb3b379fc7")]
	public class Delivery : IDelivery
	{
		public Delivery()
		{
			Uid = Guid.NewGuid();
			// Starts as an empty set rather than null, so users can be added at once.
			InformTo = new HashedSet<IUser>();
		}

		public virtual long Id { get; set; }
		public virtual Guid Uid { get; set; }
		public virtual string Name { get; set; }
		public virtual DateTime CreationDate { get; set; }
		public virtual IUser CreationAuthor { get; set; }
		public virtual DateTime? ChangeDate { get; set; }
		public virtual IUser ChangeAuthor { get; set; }
		public virtual string Adress { get; set; }
		public virtual DateTime StartDate { get; set; }
		public virtual DateTime FinishDate { get; set; }
		public virtual IUser Executor { get; set; }
		public virtual ISet<IUser> InformTo { get; set; }
		public virtual bool IsComplete { get; set; }

		public virtual object GetId()
		{
			return Id;
		}
	}
}
