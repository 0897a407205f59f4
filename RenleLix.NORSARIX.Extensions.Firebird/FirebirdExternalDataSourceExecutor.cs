/*
 * Runs queries on an external Firebird data source: each call opens a connection from the
 * connection string that the creator was given, binds the named parameters and gives back the
 * rows and columns of the result. A failed query throws the server's FbException.
 */
using System.Collections.Generic;
using System.Data;
using RenleLix.NORSARIX.DataSource;
using FirebirdSql.Data.FirebirdClient;

namespace RenleLix.NORSARIX.Extensions.Firebird
{
	/// <summary>
	/// Исполнитель запросов к FireBird
	/// </summary>
	public class FirebirdExternalDataSourceExecutor : IExternalDataSourceExecutor
	{
		private readonly string _connectionString;

		public FirebirdExternalDataSourceExecutor(string connectionString)
		{
			_connectionString = connectionString;
		}

		public DataTable ExecuteQuery(string query, IDictionary<string, object> parameters)
		{
			using (var connection = new FbConnection(_connectionString))
			using (var command = new FbCommand(query, connection))
			{
				if (parameters != null)
				{
					foreach (var parameter in parameters)
					{
						command.Parameters.AddWithValue("@" + parameter.Key, parameter.Value);
					}
				}
				connection.Open();
				var result = new DataTable();
				using (var adapter = new FbDataAdapter(command))
				{
					adapter.Fill(result);
				}
				return result;
			}
		}
	}
}
