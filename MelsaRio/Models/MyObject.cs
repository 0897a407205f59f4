/*
 * Holds a minimal entity: a name with its creation and change authorship. The constructor only
 * gives each new instance its own Uid, and GetId returns Id boxed as an object.
 */
using System;
using RenleLix.NORSARIX.Model.Attributes;
using RenleLix.NORSARIX.Security.Models;

namespace MelsaRio.Models
{
	/// <summary>
	/// Моя сущность (реализация IMyObject)
	/// </summary>
	[ImplementationUid("4fcb1dba-23b2-4d0f-b278-eee2c3b0058e")]
	public class MyObject : IMyObject
	{
		public MyObject()
		{
			Uid = Guid.NewGuid();
		}

		public virtual long Id { get; set; }
		public virtual Guid Uid { get; set; }
		public virtual string Name { get; set; }
		public virtual DateTime CreationDate { get; set; }
		public virtual IUser CreationAuthor { get; set; }
		public virtual DateTime? ChangeDate { get; set; }
		public virtual IUser ChangeAuthor { get; set; }

		public virtual object GetId()
		{
			return Id;
		}
	}
}
