// Stand-in for the mobile data server's service plug-in contract
// (QuaneRen.MP2003.MobileDataServer.Service.IMDSServiceProvider): what the data server reads from a
// service it loads.
using QuaneRen.MP2003.Globals.LicManager;
using QuaneRen.MP2003.Globals.ServiceInterfaces;

namespace QuaneRen.MP2003.MobileDataServer.Service
{
	public interface IMDSServiceProvider
	{
		ErrorBounds[] ErrorBounds { get; }

		string ServiceID { get; }

		string ServiceFriendlyName { get; }

		IServiceSettingsProvider ServiceSettingsProvider { get; }

		IServiceExportProvider ServiceExportProvider { get; }

		IRunableService RunableService { get; }

		ILicConsumer LicConsumer { get; }

		void RegisterServiceContainer(IServiceContainer serviceContainer);
	}
}
