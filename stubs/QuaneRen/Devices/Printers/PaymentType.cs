// Stand-in for the host platform's payment type (QuaneRen.Devices.Printers.PaymentType).
namespace QuaneRen.Devices.Printers
{
	public enum PaymentType
	{
		PaymentCash,
		PaymentCard,
		PaymentCheck,
		PaymentBonus,
		PaymentCredit,
		PaymentServ
	}
}
