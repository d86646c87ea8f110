// Stand-in for the host platform's data layer (QuaneRen.MP2003.DataProviders.MPBaseMediator): one
// connection to PostgreSQL through Npgsql, with at most one open transaction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;
using NpgsqlTypes;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.DataProviders
{
	public class MPBaseMediator : IMPDataBase, IMPDbCommandExecuter
	{
		private NpgsqlConnection _connection;
		private NpgsqlTransaction _transaction;

		public void Open(Hashtable connectionParams, bool flag, bool flag2 = false)
		{
			Close();
			Hashtable p = connectionParams ?? RDMSCommon.LoadConnectionParams();
			// The server is "host" or "host:port".
			string[] server = Convert.ToString(p[DBConst.srvLocation]).Split(':');
			NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
			builder.Host = server[0];
			if (server.Length > 1)
			{
				builder.Port = int.Parse(server[1]);
			}
			builder.Database = Convert.ToString(p[DBConst.dbName]);
			builder.Username = Convert.ToString(p[DBConst.login]);
			builder.Password = Convert.ToString(p[DBConst.psw]);
			builder.Pooling = false;
			NpgsqlConnection connection = new NpgsqlConnection(builder.ConnectionString);
			connection.Open();
			_connection = connection;
		}

		public void Close()
		{
			if (_connection == null)
			{
				return;
			}
			EndTransaction(false);
			_connection.Dispose();
			_connection = null;
		}

		public bool IsOpened()
		{
			return _connection != null && _connection.State == ConnectionState.Open;
		}

		public DataTable GetDir(string table, string sqlWhere, string orderBy, string fields, bool flag)
		{
			string sql = string.Format("select {0} from {1}", string.IsNullOrEmpty(fields) ? "*" : fields, table);
			if (!string.IsNullOrEmpty(sqlWhere))
			{
				sql += " where " + sqlWhere;
			}
			if (!string.IsNullOrEmpty(orderBy))
			{
				sql += " order by " + orderBy;
			}
			DataTable result = new DataTable(table);
			using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(CreateCommand(sql)))
			{
				adapter.Fill(result);
			}
			return result;
		}

		public DataTable GetDirSchema(string table)
		{
			DataTable result = new DataTable(table);
			using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(CreateCommand("select * from " + table + " where 1=0")))
			{
				adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				adapter.Fill(result);
			}
			return result;
		}

		public void UpdateDir(DataTable table)
		{
			string[] key = GetPrimaryKey(table.TableName);
			foreach (DataRow row in table.Rows)
			{
				NpgsqlCommand command;
				if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
				{
					// Insert, or update the row whose primary key is already there.
					List<string> columns = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
					string sql = string.Format("insert into {0} ({1}) values ({2})", table.TableName,
						string.Join(",", columns), string.Join(",", columns.Select((c, i) => "@p" + i)));
					List<string> others = columns.Where(c => !key.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
					if (key.Length > 0)
					{
						sql += string.Format(" on conflict ({0}) do {1}", string.Join(",", key), others.Count == 0 ? "nothing" :
							"update set " + string.Join(",", others.Select(c => c + "=excluded." + c)));
					}
					command = CreateCommand(sql);
					for (int i = 0; i < columns.Count; i++)
					{
						command.Parameters.AddWithValue("p" + i, row[i]);
					}
				}
				else if (row.RowState == DataRowState.Deleted)
				{
					command = CreateCommand(string.Format("delete from {0} where {1}", table.TableName,
						string.Join(" and ", key.Select((c, i) => c + "=@k" + i))));
					for (int i = 0; i < key.Length; i++)
					{
						command.Parameters.AddWithValue("k" + i, row[key[i], DataRowVersion.Original]);
					}
				}
				else
				{
					continue;
				}
				using (command)
				{
					command.ExecuteNonQuery();
				}
			}
			table.AcceptChanges();
		}

		public void ModifyDir(string table, Hashtable values, string sqlWhere)
		{
			List<string> columns = values.Keys.Cast<string>().ToList();
			string sql = string.Format("update {0} set {1}", table, string.Join(",", columns.Select((c, i) => c + "=@v" + i)));
			if (!string.IsNullOrEmpty(sqlWhere))
			{
				sql += " where " + sqlWhere;
			}
			using (NpgsqlCommand command = CreateCommand(sql))
			{
				for (int i = 0; i < columns.Count; i++)
				{
					// The values come as text; sent untyped, the server reads them as the column's type.
					command.Parameters.Add(new NpgsqlParameter("v" + i, NpgsqlDbType.Unknown) { Value = Convert.ToString(values[columns[i]]) });
				}
				command.ExecuteNonQuery();
			}
		}

		public object GetScalar(string sql)
		{
			using (NpgsqlCommand command = CreateCommand(sql))
			{
				return command.ExecuteScalar() ?? DBNull.Value;
			}
		}

		public void BeginTransaction()
		{
			_transaction = Connection.BeginTransaction();
		}

		public void EndTransaction(bool commit)
		{
			if (_transaction == null)
			{
				return;
			}
			NpgsqlTransaction transaction = _transaction;
			_transaction = null;
			using (transaction)
			{
				if (commit)
				{
					transaction.Commit();
				}
				else if (!transaction.IsCompleted)
				{
					transaction.Rollback();
				}
			}
		}

		public bool InTransaction()
		{
			return _transaction != null;
		}

		private NpgsqlConnection Connection
		{
			get
			{
				if (_connection == null)
				{
					throw new InvalidOperationException("The database is not open.");
				}
				return _connection;
			}
		}

		private NpgsqlCommand CreateCommand(string sql)
		{
			return new NpgsqlCommand(sql, Connection, _transaction);
		}

		private string[] GetPrimaryKey(string table)
		{
			const string sql = "select a.attname from pg_index i join pg_attribute a on a.attrelid = i.indrelid and a.attnum = any(i.indkey) " +
				"where i.indisprimary and i.indrelid = to_regclass(@table)";
			List<string> key = new List<string>();
			using (NpgsqlCommand command = CreateCommand(sql))
			{
				command.Parameters.AddWithValue("table", table);
				using (NpgsqlDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						key.Add(reader.GetString(0));
					}
				}
			}
			return key.ToArray();
		}
	}
}
