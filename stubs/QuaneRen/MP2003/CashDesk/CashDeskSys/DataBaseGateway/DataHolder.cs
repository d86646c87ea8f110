// Stand-in for the host cash desk's database gateway
// (QuaneRen.MP2003.CashDesk.CashDeskSys.DataBaseGateway.DataHolder): the one connection to the local
// database.
using System.Collections;
using QuaneRen.MP2003.DataProviders;

namespace QuaneRen.MP2003.CashDesk.CashDeskSys.DataBaseGateway
{
	public class DataHolder
	{
		private static readonly DataHolder _instance = new DataHolder();
		private Hashtable _connectionParams;

		public static DataHolder GetUniqueInstance()
		{
			return _instance;
		}

		public IMPDataBase LocalDB { get; private set; }

		/// <summary>Null parameters take the default connection of the settings file.</summary>
		public void Connect(Hashtable connectionParams)
		{
			_connectionParams = connectionParams;
			var dataBase = new MPBaseMediator();
			dataBase.Open(connectionParams, false, false);
			LocalDB = dataBase;
		}

		/// <summary>Opens the connection again when it was closed.</summary>
		public void RefreshConnection()
		{
			if (!LocalDB.IsOpened())
			{
				LocalDB.Open(_connectionParams, false, false);
			}
		}
	}
}
