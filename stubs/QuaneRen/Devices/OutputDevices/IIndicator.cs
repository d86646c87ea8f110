// Stand-in for the host platform's indicator contract (QuaneRen.Devices.OutputDevices.IIndicator): a
// customer display that the cash-desk program loads, with text rows and, for an additional monitor,
// messages, QR codes and the current receipt.
using System.Drawing;
using QuaneRen.Devices.Printers;

namespace QuaneRen.Devices.OutputDevices
{
	public interface IIndicator : IDevice
	{
		int RowCount { get; }

		int RowLength { get; }

		bool IsAddDisplay { get; }

		void SetDefaultMessage(string message);

		void SetDefaultMessage(string message, int row);

		void SetDefaultMessage(string[] messages);

		void ShowMessage(string message);

		void ShowMessage(string message, int row);

		void ShowMessage(string[] messages);

		void Clear();

		void ShowAddDisplayMessage(Image image, string message);

		void ShowAddDisplayQr(string qr, string message);

		void ShowAddDisplayReceipt(ReceiptInfo receiptInfo);
	}
}
