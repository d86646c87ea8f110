// Stand-in for the host platform's connection settings reader (QuaneRen.MP2003.DataProviders.RDMSCommon):
// the default connection, read from the settings file (FileSettings).
using System.Collections;
using QuaneRen.Globals;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.DataProviders
{
	public static class RDMSCommon
	{
		public static Hashtable LoadConnectionParams()
		{
			Hashtable result = new Hashtable();
			foreach (string key in new[] { DBConst.dbType, DBConst.srvLocation, DBConst.dbName, DBConst.login, DBConst.psw })
			{
				result[key] = FileSettings.GetString(key);
			}
			return result;
		}
	}
}
