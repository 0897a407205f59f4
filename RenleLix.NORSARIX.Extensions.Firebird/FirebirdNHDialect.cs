/*
 * Extends NHibernate's Firebird dialect. When constructed, it takes the reserved words from the
 * running application's transformation-provider dialect and registers, in upper case, any that are
 * not already NHibernate keywords. It also overrides how sequences are read, how an inserted id is
 * returned and how rows are locked, using Firebird syntax.
 */
using System.Collections.Generic;
using RenleLix.NORSARIX.Runtime;
using RenleLix.NORSARIX.Services;
using NHibernate.Dialect;
using NHibernate.SqlCommand;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
	public class FirebirdNHDialect : NHibernate.Dialect.FirebirdDialect
	{
		public FirebirdNHDialect()
		{
			// Requires an IRuntimeApplication to be registered with Locator before NHibernate
			// creates this dialect.
			var application = Locator.GetServiceNotNull<IRuntimeApplication>();
			RegisterExtendedKeywords(application.TransformationProvider.Dialect.ReservedWords);
		}

		private void RegisterExtendedKeywords(List<string> keywords)
		{
			keywords.ForEach(k =>
			{
				// Null and empty words are skipped, and comparing in upper case keeps duplicates
				// from being registered twice.
				if (!string.IsNullOrEmpty(k) && !Keywords.Contains(k.ToUpper()))
				{
					RegisterKeyword(k.ToUpper());
				}
			});
		}

		public override string GetSelectSequenceNextValString(string sequenceName)
		{
			// gen_id(name, 1) advances the sequence by one and returns the new value.
			return "gen_id( " + sequenceName + ", 1 )";
		}

		public override SqlString AddIdentifierOutParameterToInsert(SqlString insertString, string identifierColumnName, string parameterName)
		{
			// Appends a RETURNING clause, so the insert itself hands back the generated identifier
			// column.
			return insertString.Append(" returning " + identifierColumnName);
		}

		public override string ForUpdateString
		{
			get { return " for update with lock"; }
		}
	}
}
