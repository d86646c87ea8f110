// Stand-in for the host platform's data layer contract (QuaneRen.MP2003.DataProviders.IMPDataBase):
// the directory (table) calls that the parts make; MPBaseMediator hands them on to PostgreSQL.
using System.Collections;
using System.Data;

namespace QuaneRen.MP2003.DataProviders
{
	public interface IMPDataBase
	{
		/// <summary>
		/// Connects with the given parameters (DBConst keys); null takes them from the settings file.
		/// The two flags are the platform's own; the stand-in ignores them.
		/// </summary>
		void Open(Hashtable connectionParams, bool flag, bool flag2 = false);

		void Close();

		bool IsOpened();

		/// <summary>
		/// select fields (empty: all) from table [where sqlWhere] [order by orderBy]; the result's
		/// TableName is table.
		/// </summary>
		DataTable GetDir(string table, string sqlWhere, string orderBy, string fields, bool flag);

		/// <summary>
		/// An empty, typed table with the primary key of the table.
		/// </summary>
		DataTable GetDirSchema(string table);

		/// <summary>
		/// Writes the added and modified rows (insert, or update on a primary key already there) and
		/// deletes the deleted ones of table.TableName.
		/// </summary>
		void UpdateDir(DataTable table);

		/// <summary>
		/// update table set column = value ... [where sqlWhere] for the column/value pairs of values.
		/// </summary>
		void ModifyDir(string table, Hashtable values, string sqlWhere);

		void BeginTransaction();

		/// <summary>
		/// Commits or rolls back the open transaction; does nothing when none is open.
		/// </summary>
		void EndTransaction(bool commit);

		bool InTransaction();
	}

	public interface IMPDbCommandExecuter
	{
		/// <summary>
		/// The first column of the first row; DBNull.Value for SQL NULL.
		/// </summary>
		object GetScalar(string sql);
	}
}
