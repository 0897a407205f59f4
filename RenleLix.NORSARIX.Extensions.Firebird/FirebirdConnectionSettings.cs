/*
 * Holds Firebird connection settings as XML-serializable properties that read and write straight
 * through to one FbConnectionStringBuilder, so the builder is the only store of state. The
 * constructor seeds defaults for a local server, dialect 3 and the UNICODE_FSS charset. Setters
 * then overwrite single keys, and BuildConnectionString renders whatever the builder holds at the
 * moment it is called.
 */
using System;
using System.Xml.Serialization;
using FirebirdSql.Data.FirebirdClient;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
	public class FirebirdConnectionSettings
	{
		private readonly FbConnectionStringBuilder _builder = new FbConnectionStringBuilder();

		public FirebirdConnectionSettings()
		{
			_builder.DataSource = "localhost";
			_builder.Database = @"{CONFIGDIR}\base.fdb";
			_builder.UserID = "sysdba";
			_builder.Password = "masterkey";
			_builder.Charset = "UNICODE_FSS";
			_builder.Dialect = 3;
			_builder.ServerType = FbServerType.Default;
		}

		[XmlElement]
		public Guid ProviderUid
		{
			// Get-only, and always the fixed FirebirdProvider.UID, so it does not depend on any
			// setter.
			get { return FirebirdProvider.UID; }
		}

		[XmlElement]
		public string Host
		{
			get { return _builder.DataSource; }
			set { _builder.DataSource = value; }
		}

		[XmlElement]
		public int Port
		{
			// Port is never set in the constructor, so until a value is assigned it is whatever
			// the builder reports by default.
			get { return _builder.Port; }
			set { _builder.Port = value; }
		}

		[XmlElement]
		public string Path
		{
			get { return _builder.Database; }
			set { _builder.Database = value; }
		}

		[XmlElement]
		public string UserName
		{
			get { return _builder.UserID; }
			set { _builder.UserID = value; }
		}

		[XmlElement]
		public string Password
		{
			get { return _builder.Password; }
			set { _builder.Password = value; }
		}

		[XmlElement]
		public string Charset
		{
			get { return _builder.Charset; }
			set { _builder.Charset = value; }
		}

		[XmlElement]
		public int Dialect
		{
			get { return _builder.Dialect; }
			set { _builder.Dialect = value; }
		}

		[XmlElement]
		public FirebirdServerType ServerType
		{
			get { return (FirebirdServerType)_builder.ServerType; }
			set { _builder.ServerType = (FbServerType)value; }
		}

		/// <summary>
		/// Reflects every setter call made so far, because the values are kept nowhere but in the
		/// builder.
		/// </summary>
		public string BuildConnectionString()
		{
			return _builder.ConnectionString;
		}
	}
}
