/*
 * A component the data-source layer can discover to run queries against Firebird. It reports a
 * display name and a fixed type identifier, and Create wraps the given connection string in a new
 * FirebirdExternalDataSourceExecutor on every call.
 */
using System;
using RenleLix.NORSARIX.ComponentModel;
using RenleLix.NORSARIX.DataSource;
using RenleLix.NORSARIX.DataSource.ExtensionPoints;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
	/// <summary>
	/// Построитель запросов к FireBird
	/// </summary>
	[Component]
	public class FirebirdExternalDataSourceExecutorCreator : IExternalDataSourceExecutorCreator
	{
		public string Name
		{
			get { return "Firebird"; }
		}

		public Guid TypeUid
		{
			get { return new Guid("{8EA66767-3F99-4919-BF45-4FDDC2FFA33E}"); }
		}

		public IExternalDataSourceExecutor Create(string connectionString)
		{
			return new FirebirdExternalDataSourceExecutor(connectionString);
		}
	}
}
