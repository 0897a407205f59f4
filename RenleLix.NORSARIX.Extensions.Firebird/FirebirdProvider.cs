/*
 * Plugs Firebird into the platform's NHibernate provider. Configure stores the settings section,
 * and InitInternal runs once to drop, create and check the database and then declare the date
 * UDFs. The fluent Configure and CreateTransformationProvider build connections from
 * ConnectionString, which adds pool and charset defaults to the configured string.
 * CreateTransformationProvider and CheckConnection call each other, and the initialized flag stops
 * that loop after the first pass.
 */
using System;
using System.IO;
using System.Threading;
using RenleLix.NORSARIX.Configuration;
using RenleLix.NORSARIX.Logging;
using RenleLix.NORSARIX.Model.Metadata;
using RenleLix.NORSARIX.Model.Services;
using RenleLix.NORSARIX.Model.Types;
using RenleLix.NORSARIX.Runtime.Db;
using RenleLix.NORSARIX.Runtime.Db.Migrator.Framework;
using RenleLix.NORSARIX.Runtime.Providers;
using RenleLix.NORSARIX.Services;
using FirebirdSql.Data.FirebirdClient;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Type;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
	public class FirebirdProvider : NHProvider
	{
		public static readonly Guid UID = new Guid("{6077BB03-E9E3-4ED6-A667-9F44972C415D}");
		/// <summary>
		/// Holds the same value as UID, as a compile-time string.
		/// </summary>
		public const string UID_S = "{6077BB03-E9E3-4ED6-A667-9F44972C415D}";
		/// <summary>
		/// Assigned only by Configure(settings, configuration). InitInternal and the fluent
		/// Configure reject a null value, so that call must come first.
		/// </summary>
		protected IDataBaseSettingsSection fbSettings;
		protected ITransformationProvider _provider;
		/// <summary>
		/// Set before any work in InitInternal, so a later call returns at once, even if the first
		/// run threw part way.
		/// </summary>
		private bool initialized;

		public override string ConnectionString
		{
			get
			{
				// Recomputed on every read, so a change to the settings section shows up in the
				// next connection.
				return UpdateConnectionString(fbSettings.ConnectionString);
			}
		}
		/// <summary>
		/// Adds only keys the raw text lacks, found by a case-insensitive substring search. A key
		/// name that appears anywhere in the string, even inside a value, counts as present. A null
		/// string fails at ToUpper.
		/// </summary>
		internal static string UpdateConnectionString(string connectionStringFromSettings)
		{
			FbConnectionStringBuilder connectionStringBuilder = new FbConnectionStringBuilder(connectionStringFromSettings);
			if (!connectionStringFromSettings.ToUpper().Contains("Max Pool Size".ToUpper()))
			{
				int maxThreads, completionThreads;
				ThreadPool.GetMaxThreads(out maxThreads, out completionThreads);
				// The maximum worker-thread count is doubled while it stays below 536870911;
				// otherwise the cap is 1073741823. For example, 1023 threads give a Max Pool Size
				// of 2046.
				int maxPoolSize = maxThreads < 536870911 ? maxThreads * 2 : 1073741823;
				connectionStringBuilder.MaxPoolSize = maxPoolSize;
			}
			if (!connectionStringFromSettings.ToUpper().Contains("Charset".ToUpper()))
			{
				// Matches the charset default in FirebirdConnectionSettings.
				connectionStringBuilder.Charset = "UNICODE_FSS";
			}
			return connectionStringBuilder.ToString();
		}

		public override string DataProviderName { get { return "Firebird"; } }

		public override IProjection GenerateOrderByProjection(EntityMetadata metadata, PropertyMetadata propertyMetadata, string entityName = null, string si = null)
		{
			var rs = Locator.GetService<IMetadataRuntimeService>();
			string refColumnName;
			EntityMetadata refEntityMetadata;
			EntityPropertyMetadata epm;

			// Uses the runtime type's projection only when an entity name is given and the
			// metadata service exists. Otherwise it projects the property named by si, or the
			// metadata name when si is null.
			var propertyProjection =
				!string.IsNullOrEmpty(entityName) && rs != null
				? rs.GetTypeByUid(metadata.Uid, true).PropertyProjection(entityName, si, true, out refColumnName,
																   out refEntityMetadata, out epm)
				: Projections.Property(si ?? propertyMetadata.Name);

			if (propertyMetadata.TypeUid == StringDescriptor.UID ||
				propertyMetadata.TypeUid == TextDescriptor.UID ||
				propertyMetadata.TypeUid == UrlDescriptor.UID ||
				propertyMetadata.TypeUid == HtmlStringDescriptor.UID)
			{
				// For string-like types, orders by lower(cast(substring(value, 1, 100))). Sorting
				// is case-insensitive and looks only at the first 100 characters.
				return Projections.SqlFunction("lower", NHibernateUtil.String,
					Projections.Cast(
						TypeFactory.GetStringType(100),
						Projections.SqlFunction("substring",
							NHibernateUtil.String,
							propertyProjection,
							Projections.SqlProjection("1 as From_Index_", new[] { "From_Index_" }, new IType[] { NHibernateUtil.Int32 }),
							Projections.SqlProjection("100 as Length_Index_", new[] { "Length_Index_" }, new IType[] { NHibernateUtil.Int32 })))
					);
			}
			return propertyProjection;
		}

		public override IProjection GenerateComparableStringProjection(IProjection propertyProjection,
																	   int maxLength = 255)
		{
			// Same truncation as the ordering projection, with a variable length. maxLength 50
			// yields substring(value, 1, 50) cast to a 50-character string.
			return Projections.Cast(
				TypeFactory.GetStringType(maxLength),
				Projections.SqlFunction("substring",
					NHibernateUtil.String,
					propertyProjection,
					Projections.SqlProjection("1 as From_Index_", new[] { "From_Index_" }, new IType[] { NHibernateUtil.Int32 }),
					Projections.SqlProjection($"{maxLength} as Length_Index_", new[] { "Length_Index_" }, new IType[] { NHibernateUtil.Int32 })));
		}

		public override string GuidQuerySintaxis(Guid guid)
		{
			return FirebirdTransformationProvider.GuidQuerySintaxisStatic(guid);
		}

		public override Guid Uid { get { return UID; } }
		public override string Name { get { return "Firebird"; } }

		public override ProviderSettingsSection CreateSettings()
		{
			// Returns a new settings section tagged with this provider's type.
			var settings = new MainBaseSettingsSection();
			settings.ProviderType = typeof(FirebirdProvider);
			return settings;
		}

		protected override void InitInternal()
		{
			Contract.ArgumentNotNull(fbSettings, "fbSettings");

			if (initialized)
				return;

			initialized = true;

			FbConnectionStringBuilder builder = new FbConnectionStringBuilder(ConnectionString);

			// File.Exists checks this machine's disk, so dropping only happens when the server is
			// named localhost or 127.0.0.1. Any other name counts as remote.
			if (fbSettings.DropDatabaseOnStart && !string.IsNullOrEmpty(builder.DataSource))
			{
				if (builder.DataSource.ToUpper() == "LOCALHOST" ||
					builder.DataSource == "127.0.0.1")
				{
					if (File.Exists(builder.Database))
					{
						Logger.Log.Info("Dropping database...");
						try
						{
							FbConnection.DropDatabase(ConnectionString);
							Logger.Log.Info("Database dropped");
						}
						catch (Exception ex)
						{
							Logger.Log.Error("Drop database error", ex);
							throw new InvalidOperationException(SR.T("Ошибка при удалении базы данных"), ex);
						}
					}
				}
			}
			bool isLocalDatabase = !string.IsNullOrEmpty(builder.DataSource) && (builder.DataSource.ToUpper() == "LOCALHOST" || builder.DataSource == "127.0.0.1");

			// For a local server, a missing file is created before the first connection check.
			if (isLocalDatabase && !File.Exists(builder.Database))
			{
				CreateDatabase();
			}

			bool connected = false;

			try
			{
				// With a count of 1, a failure throws at once, with no wait.
				CheckConnection(1);
				connected = true;
			}
			catch (InvalidOperationException)
			{
				// A remote server's file cannot be checked, so creation is tried after a failed
				// connection. Its errors are ignored, and the retry loop below decides the outcome.
				if (!isLocalDatabase)
				{
					try
					{
						CreateDatabase();
					}
					catch
					{
					}
				}
			}
			if (!connected)
			{				
				// With a count of zero or less, the loop makes no attempt and the code goes
				// straight on to declaring the functions.
				CheckConnection(fbSettings.ConnectionAttemptCount);
			}
		}

		protected override IMapIdentityProvider MapIdentityProvider
		{
			get { return new FirebirdMapIdentityProvider(); }
		}

		public override void Configure(ProviderSettingsSection settings, RuntimeConfiguration configuration)
		{
			base.Configure(settings, configuration);
			// A settings object that does not implement IDataBaseSettingsSection makes this cast
			// throw InvalidCastException.
			fbSettings = (IDataBaseSettingsSection)settings;
		}

		protected override FluentConfiguration Configure(FluentConfiguration fluentConfig)
		{
			Contract.ArgumentNotNull(fbSettings, "fbSettings");

			string connectionString = ConnectionString;
			FirebirdConfiguration configuration = new FirebirdConfiguration()
				.ConnectionString(c => c.Is(connectionString))
				.Dialect(typeof(FirebirdNHDialect).AssemblyQualifiedName)
				.UseReflectionOptimizer();
			ConfigureCacheProvider<FirebirdConfiguration, ConnectionStringBuilder>(fluentConfig, configuration);
			return fluentConfig.Database(configuration);
		}

		protected override Type TransformationProviderType
		{
			get
			{
				return typeof(FirebirdTransformationProvider);
			}
		}

		public override ITransformationProvider CreateTransformationProvider()
		{
			InitInternal();
			// The factory reads ConnectionString again for every new connection. During
			// InitInternal this InitInternal call returns at once.
			return new FirebirdTransformationProvider(() => new FbConnection(ConnectionString));
		}

		#region Private

		/// <summary>
		/// Tries up to attemptCount opens and waits ConnectionAttemptInverval seconds after each
		/// failure except the last, which throws. For example, 3 attempts at 5 seconds allow two
		/// 5000 ms sleeps. After success it declares the UDFs through a short-lived transformation
		/// provider.
		/// </summary>
		private void CheckConnection(int attemptCount)
		{
			int currAttemptCount = 0;
			bool connected = false;
			while (!connected && currAttemptCount < attemptCount)
			{
				currAttemptCount++;
				try
				{
					Logger.Log.Debug("Checking database connection...");
					using (var connection = new FbConnection(ConnectionString))
					{
						connection.Open();
					}
					Logger.Log.Debug("Database connection OK");
					connected = true;
				}
				catch (Exception ex)
				{
					if (currAttemptCount >= attemptCount)
					{
						Logger.Log.Error("Error connecting to database", ex);
						throw new InvalidOperationException(SR.T("Не удалось подключиться к базе данных"), ex);
					}
					Logger.Log.Warn("Attempt fault connecting to database", ex);
					Thread.Sleep(fbSettings.ConnectionAttemptInverval * 1000);
				}
			}

			using (var transform = CreateTransformationProvider())
			{
				CreateDBReservedFunctions(transform);
			}
		}

		private void CreateDatabase()
		{
			Logger.Log.Info("Creating new database...");
			try
			{
				// overwrite: true replaces any file already at that path. The database gets
				// 16384-byte pages and forced writes.
				FbConnection.CreateDatabase(ConnectionString, pageSize: 16384, forcedWrites: true, overwrite: true);
				Logger.Log.Info("Database created");
			}
			catch (Exception ex)
			{
				Logger.Log.Error("Create database error", ex);
				throw new InvalidOperationException(SR.T("Ошибка при создании базы данных"), ex);
			}
		}

		/// <summary>
		/// Each function is declared only if RDB$FUNCTIONS lacks it. All of them bind to entry
		/// points in the fbudf module, which the server must be able to load.
		/// </summary>
		private void CreateDBReservedFunctions(ITransformationProvider transform)
		{
			#region addSecond
			if (!SystemFunctionExist(transform, "addSecond"))
			{
				transform.ExecuteNonQuery(
				@"declare external function addSecond
      timestamp, int
      returns timestamp
      entry_point 'addSecond' module_name 'fbudf';");
			}
			#endregion
			#region addMinute
			if (!SystemFunctionExist(transform, "addMinute"))
			{
				transform.ExecuteNonQuery(
				@"declare external function addMinute
      timestamp, int
      returns timestamp
      entry_point 'addMinute' module_name 'fbudf';");
			}
			#endregion
			#region addHour
			if (!SystemFunctionExist(transform, "addHour"))
			{
				transform.ExecuteNonQuery(
				@"declare external function addHour
      timestamp, int
      returns timestamp
      entry_point 'addHour' module_name 'fbudf';");
			}
			#endregion
			#region addDay
			if (!SystemFunctionExist(transform, "addDay"))
			{
				transform.ExecuteNonQuery(
				@"declare external function addDay
      timestamp, int
      returns timestamp
      entry_point 'addDay' module_name 'fbudf';");
			}
			#endregion
			#region addWeek
			if (!SystemFunctionExist(transform, "addWeek"))
			{
				transform.ExecuteNonQuery(
				@"declare external function addWeek
      timestamp, int
      returns timestamp
      entry_point 'addWeek' module_name 'fbudf';");
			}
			#endregion
			#region addMonth
			if (!SystemFunctionExist(transform, "addMonth"))
			{
				transform.ExecuteNonQuery(
				@"declare external function addMonth
      timestamp, int
      returns timestamp
      entry_point 'addMonth' module_name 'fbudf';");
			}
			#endregion
			#region addYear
			if (!SystemFunctionExist(transform, "addYear"))
			{
				transform.ExecuteNonQuery(
				@"declare external function addYear
      timestamp, int
      returns timestamp
      entry_point 'addYear' module_name 'fbudf';");
			}
			#endregion
		}

		private bool SystemFunctionExist(ITransformationProvider transform, string funcName)
		{
			bool result = false;
			try
			{
				// The match ignores case because both sides are upper-cased. The name is bound
				// through the Func parameter.
				int cnt = Convert.ToInt32(transform.ExecuteScalar("select count(*) from RDB$FUNCTIONS where Upper(RDB$FUNCTION_NAME) = Upper(@Func)", new System.Collections.Generic.Dictionary<string, object>() { { "Func", funcName } }));
				if (cnt > 0)
				{
					result = true;
				}
			}
			catch (Exception ex)
			{
				// Any error is logged and treated as "absent", so the declare statement runs
				// anyway and may fail in its turn.
				Logger.Log.Warn("ExecError", ex);
			}
			return result;
		}

		#endregion
	}
}
