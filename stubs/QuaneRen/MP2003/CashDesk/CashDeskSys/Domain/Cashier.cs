// Stand-in for the host cash desk's cashier (QuaneRen.MP2003.CashDesk.CashDeskSys.Domain.Cashier): the
// cashier with a password in a sales area, read from the database.
using System;
using System.Data;
using System.Linq;
using QuaneRen.MP2003.CashDesk.CashDeskSys.DataBaseGateway;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.CashDesk.CashDeskSys.Domain
{
	public class Cashier
	{
		/// <summary>Throws when no cashier of the area has the password.</summary>
		public Cashier(DataHolder dataHolder, string password, int sareaId)
		{
			DataRow row = Find(dataHolder, password, sareaId);
			if (row == null)
			{
				throw new MPException("Кассир с таким паролем не найден");
			}
			CashierId = Convert.ToInt32(row["CashierID"]);
			CashierName = (string)row["CashierName"];
		}

		public int CashierId { get; }

		public string CashierName { get; }

		/// <summary>The cashier's row, of any area when sareaId is null.</summary>
		internal static DataRow Find(DataHolder dataHolder, string password, int? sareaId)
		{
			return dataHolder.LocalDB.GetDir("Cashier", SyncConst.DelFlagField + "=0", "", "", false).Rows.Cast<DataRow>()
				.FirstOrDefault(r => (string)r["Password"] == password && (sareaId == null || Convert.ToInt32(r["SareaID"]) == sareaId));
		}
	}
}
