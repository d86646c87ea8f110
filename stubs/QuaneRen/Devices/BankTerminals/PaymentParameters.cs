// Stand-in for the host platform's QuaneRen.Devices.BankTerminals.PaymentParameters: what a card
// operation gave back, kept with the receipt's payment.
namespace QuaneRen.Devices.BankTerminals
{
	public class PaymentParameters
	{
	}
}
