using System;
using System.Linq;
using System.Threading;
using QuaneRen.Globals;
using QuaneRen.MP2003.MobileDataServer.Service;
using ServerPosBcService;

namespace Examples
{
	/// <summary>
	/// The data server's part for the POSBC service (008): the settings file names the database, the
	/// service's own settings live in that database.
	/// </summary>
	public static class PosBcExample
	{
		/// <summary>
		/// posbc SETTINGS_FILE [--settings|--view-settings]: prints the service's id and name, shows its settings
		/// dialog when asked (--view-settings read-only, as the data server shows them), starts it and runs
		/// until Enter or Ctrl+C, then stops it.
		/// </summary>
		public static int Run(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: Examples.exe posbc SETTINGS_FILE [--settings|--view-settings]");
				return 2;
			}
			IMDSServiceProvider provider = Create(args[0]);
			Console.WriteLine("ServiceID: " + provider.ServiceID);
			Console.WriteLine("ServiceFriendlyName: " + provider.ServiceFriendlyName);
			if (args.Contains("--settings"))
			{
				Console.WriteLine(provider.ServiceSettingsProvider.ShowSettings(false) ? "Настройки сохранены" : "Настройки не изменены");
			}
			if (args.Contains("--view-settings"))
			{
				provider.ServiceSettingsProvider.ShowSettings(true);
			}
			var stopped = new ManualResetEvent(false);
			provider.RunableService.EndService += (sender, e) =>
				Console.WriteLine(e.IsError ? "EndService: ошибка: " + e.Exception.Message : "EndService: остановлена");
			try
			{
				provider.RunableService.Start();
			}
			catch (Exception ex)
			{
				Console.WriteLine("Служба не запущена: " + ex.Message);
				return 1;
			}
			Console.WriteLine("Служба запущена; Enter или Ctrl+C останавливает её");
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stopped.Set();
			};
			// End of input alone does not stop the service, so that it can run in the background.
			new Thread(() =>
			{
				if (Console.In.ReadLine() != null)
				{
					stopped.Set();
				}
			}) { IsBackground = true }.Start();
			stopped.WaitOne();
			provider.RunableService.Stop();
			return 0;
		}

		/// <summary>Reads the settings file (the database to use) and creates the service.</summary>
		public static IMDSServiceProvider Create(string settingsFile)
		{
			FileSettings.Init(settingsFile);
			return new PosBcServiceProvider();
		}
	}
}
