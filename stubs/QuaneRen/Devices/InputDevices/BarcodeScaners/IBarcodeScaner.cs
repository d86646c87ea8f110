// Stand-in for the host platform's barcode scanner contract (QuaneRen.Devices.InputDevices.BarcodeScaners):
// a device whose scans reach the cash-desk program as text input, polled by the host through CheckMessage.
namespace QuaneRen.Devices.InputDevices.BarcodeScaners
{
	public interface IBarcodeScaner : IDevice
	{
		event StringDataInputedEventHandler StringDataInputed;

		void Open(Port port, string prefix);

		bool OnKeyDown(char symbol);

		void CheckMessage();

		void ClearMessage();
	}
}
