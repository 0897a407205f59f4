/*
 * Makes mapped identifiers use FirebirdSequenceHiLoGenerator, with a per-table sequence named "G_"
 * plus the table name and max_lo set to 100.
 */
using RenleLix.NORSARIX.Runtime.Db;
using FluentNHibernate.Mapping;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
	internal class FirebirdMapIdentityProvider : MapIdentityProvider
	{
		public override IdentityPart SetGenerator(IdentityPart identityPart, string tableName, string idColumnName)
		{
			return identityPart.GeneratedBy.Custom<FirebirdSequenceHiLoGenerator>((param =>
				param.AddParam("max_lo", "100").AddParam("sequence", "G_" + tableName)));
		}
	}
}
