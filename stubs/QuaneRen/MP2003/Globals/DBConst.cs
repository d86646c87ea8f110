// Stand-in for the host platform's database constants (QuaneRen.MP2003.Globals.DBConst, DBType): the
// settings keys of the connection and the kinds of server.
namespace QuaneRen.MP2003.Globals
{
	public static class DBConst
	{
		public const string dbType = "DBType";
		public const string srvLocation = "SrvLocation";
		public const string dbName = "DBName";
		public const string login = "Login";
		public const string psw = "Psw";
	}

	/// <summary>
	/// The stand-in's data layer always talks to PostgreSQL, whatever the type.
	/// </summary>
	public enum DBType
	{
		dbMSql,
		dbPgSql
	}
}
