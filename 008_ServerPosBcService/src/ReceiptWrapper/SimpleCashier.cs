/*
 * Resolves a cashier through the domain Cashier from a password and a sareaId against the shared
 * DataHolder, and keeps only the id and name in an immutable SimpleCashier.
 */
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;

namespace ServerPosBcService.ReceiptWrapper
{
    public class SimpleCashier
    {
        public SimpleCashier(int cashierId, string name)
        {
            CashierId = cashierId;
            Name = name;
        }

        public int CashierId { get; }
        public string Name { get; }
    }

    public class SimpleCashierLoader
    {
        public static SimpleCashier Load(string cashierPsw,int sareaId)
        {
            var cashier = new Cashier(SharedDataHolder.Instance.DataHolder, cashierPsw, sareaId);
            return new SimpleCashier(cashier.CashierId, cashier.CashierName);
        }
    }
}
