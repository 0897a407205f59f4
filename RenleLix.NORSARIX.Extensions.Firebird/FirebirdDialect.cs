/*
 * Tells the migration framework how to write Firebird DDL and SQL fragments. The constructor maps
 * each DbType to a Firebird column type, and the overrides render default values, date literals,
 * GUID conversions, string quoting and null replacement in Firebird syntax. BuildColumnSql fixes
 * the order of the column clauses, using helpers from the base Dialect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework.Extensions;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Providers;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
	/// <summary>
	/// Диалект для FireBird
	/// </summary>
	public class FirebirdDialect : Dialect
	{
		public FirebirdDialect(List<string> reservedWords) 
			: base(reservedWords)
		{
			// Most types get a plain entry and a second entry with a size bound, whose $l (and $s
			// for Decimal) placeholders take the column's length and scale.
			RegisterColumnType(DbType.AnsiStringFixedLength, "CHAR(255)");
			RegisterColumnType(DbType.AnsiStringFixedLength, 1024, "CHAR($l)");
			RegisterColumnType(DbType.AnsiString, "VARCHAR(255)");
			RegisterColumnType(DbType.AnsiString, 1024, "VARCHAR($l)");
			RegisterColumnType(DbType.AnsiString, int.MaxValue, "BLOB SUB_TYPE 1");
			RegisterColumnType(DbType.Binary, "BLOB");
			RegisterColumnType(DbType.Binary, int.MaxValue, "BLOB");
			// Booleans are stored as SMALLINT, which is why Default turns bool values into 1 or 0.
			RegisterColumnType(DbType.Boolean, "SMALLINT");
			RegisterColumnType(DbType.Byte, "SMALLINT");
			RegisterColumnType(DbType.Currency, "NUMERIC(18,4)");
			RegisterColumnType(DbType.Date, "DATE");
			RegisterColumnType(DbType.DateTime, "TIMESTAMP");
			RegisterColumnType(DbType.Decimal, "DECIMAL");
			RegisterColumnType(DbType.Decimal, 38, "DECIMAL($l, $s)", 2);
			RegisterColumnType(DbType.Double, "DOUBLE PRECISION");
			// GUIDs are kept as 16 raw bytes, not as text, so converting them to and from strings
			// goes through GuidToCharFromSql and CharToGuidFromSql.
			RegisterColumnType(DbType.Guid, "CHAR(16) CHARACTER SET OCTETS");
			RegisterColumnType(DbType.Int16, "SMALLINT");
			RegisterColumnType(DbType.Int32, "INTEGER");
			RegisterColumnType(DbType.Int64, "BIGINT");
			RegisterColumnType(DbType.Single, "FLOAT(24)");
			RegisterColumnType(DbType.StringFixedLength, "VARCHAR(255)");
			RegisterColumnType(DbType.StringFixedLength, 512, "VARCHAR($l)");
			RegisterColumnType(DbType.String, "VARCHAR(255)");
			RegisterColumnType(DbType.String, 512, "VARCHAR($l)");
			RegisterColumnType(DbType.String, int.MaxValue, "BLOB SUB_TYPE 1");
			RegisterColumnType(DbType.Xml, "BLOB SUB_TYPE 1");
			RegisterColumnType(DbType.Time, "TIMESTAMP");
			RegisterProperty(ColumnProperty.PrimaryKey, "IDENTITY");
			// Adds to the reserved-word list passed into the constructor.
			AddReservedWord("Start");
		}

		/// <summary>
		/// Нет логического типа в FireBird
		/// </summary>
		public override string Default(object defaultValue)
		{
			// true becomes 1 and false becomes 0 before the base class formats the value, to match
			// the SMALLINT column type.
			if (defaultValue is bool)
				defaultValue = ((bool)defaultValue) ? 1 : 0;
			return base.Default(defaultValue);
		}
		
		public override int MaxTableNameLength
		{
			// FirebirdMapIdentityProvider names sequences "G_" plus the table name, so a
			// 29-character table name gives a 31-character sequence name.
			get { return 29; }
		}

		protected override void BuildColumnSql(List<string> vals, Column column, bool compoundPrimaryKey)
		{
			AddColumnName(vals, column);
			AddColumnType(vals, column);
			// DEFAULT is emitted before NOT NULL, the order Firebird's column definition expects.
			AddDefaultValueSql(vals, column);
			AddNotNullSql(vals, column);
			AddPrimaryKeySql(vals, column, compoundPrimaryKey);
			AddUniqueSql(vals, column);
		}

		public override string DateToSql(DateTime date)
		{
			// Day-first and without zero padding: day 5 of month 3 produces '5.3.' followed by the
			// year, inside a CAST to DATE.
			return string.Format("CAST('{0}.{1}.{2}' AS DATE)", date.Day, date.Month, date.Year);
		}

		public override string DateTimeToSql(DateTime date)
		{
			// Keeps whole seconds only. Milliseconds are dropped, and fields are not padded, so
			// 9:05:07 becomes '9:5:7'.
			return string.Format("CAST('{0}.{1}.{2} {3}:{4}:{5}' AS TIMESTAMP)", date.Day, date.Month, date.Year,
				date.Hour, date.Minute, date.Second);
		}

		public override string GuidToCharFromSql(string parametrName)
		{
			// Wraps a call to the GUID_TO_CHAR_SQL procedure in a subselect that reads its
			// ReturnStr output. Both names go through QuoteIfNeeded.
			return string.Format("(select {1} from GUID_TO_CHAR_SQL({0}))", QuoteIfNeeded(parametrName), QuoteIfNeeded("ReturnStr"));
		}

		public override string CharToGuidFromSql(string parametrName)
		{
			return string.Format("(select {1} from CHAR_TO_GUID_SQL({0}))", QuoteIfNeeded(parametrName), QuoteIfNeeded("Uid"));
		}

		public override string CurrentTimestamp
		{
			get { return "CURRENT_TIMESTAMP"; }
		}

		public override string AddSecond(string arg, string second)
		{
			// Calls the addSecond external function that FirebirdProvider declares in the database
			// at startup.
			return string.Format("addSecond({0},{1})", arg, second);
		}

		public override string ConcatenateSymbol()
		{
			return "||";
		}

		public override string IsNull(string checkExpression, string replacementValue)
		{
			return string.Format("COALESCE({0}, {1})", checkExpression, replacementValue);
		}

		public override string QuoteSymbol()
		{
			return "'";
		}

		public override string QuoteString(string text)
		{
			// Doubles each embedded quote: it's becomes 'it''s'. A null text throws at Replace.
			return this.QuoteSymbol() + text.Replace(QuoteSymbol(), QuoteSymbol() + QuoteSymbol()) + this.QuoteSymbol();
		}

		public override string GetIsNullFunctionName()
		{
			return "COALESCE";
		}
	}
}
