// Stand-in for the data server's service interfaces (QuaneRen.MP2003.Globals.ServiceInterfaces): the
// start/stop contract of a hosted service, its settings dialog and the parts the host hands over.
using System;
using QuaneRen.Globals.Threads;

namespace QuaneRen.MP2003.Globals.ServiceInterfaces
{
	public interface IRunableService
	{
		bool IsRunning { get; }

		event EventHandler<SafeThread.EndEventArgs> EndService;

		void Start();

		void Stop();
	}

	public interface IServiceSettingsProvider
	{
		/// <summary>Shows the service's settings; true when they were changed and saved.</summary>
		bool ShowSettings(bool isReadonly);
	}

	public interface IServiceExportProvider
	{
	}

	public interface IServiceContainer
	{
	}

	public class ErrorBounds
	{
	}
}
