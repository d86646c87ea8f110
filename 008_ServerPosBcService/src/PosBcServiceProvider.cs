/*
 * Describes the service to the host: a fixed ID, a localized display name, no error bounds, no
 * export provider and no license consumer. The settings provider and the runnable service are
 * created on first access under one lock and then cached. The runnable service is the shared
 * PosBcServiceManager instance, so every provider returns the same manager.
 */
using QuaneRen.MP2003.Globals.LicManager;
using QuaneRen.MP2003.Globals.ServiceInterfaces;
using QuaneRen.MP2003.MobileDataServer.Service;

namespace ServerPosBcService
{
    public class PosBcServiceProvider:IMDSServiceProvider
    {

        private readonly object _guard = new object();

        private ServerPosBcService.Settings.SettingsProvider _settingsProvider;
        private IRunableService _runableService;

        public ErrorBounds[] ErrorBounds
        {
            // Returns a new empty array on each call.
            get { return new ErrorBounds[0]; }
        }

        public string ServiceID
        {
            get
            {
                return "POSBC_TOSHIBA_SERVISE";
            }
        }

        public string ServiceFriendlyName
        {
            get
            {
                return ServerPosBcService.Settings.CultureStrings.ServiceFriendlyName;
            }
        }

        public IServiceSettingsProvider ServiceSettingsProvider
        {
            get
            {
                lock (_guard)
                {
                    return _settingsProvider ?? (_settingsProvider = new Settings.SettingsProvider());
                }
            }
        }

        public IServiceExportProvider ServiceExportProvider
        {
            get { return null; }
        }

        public IRunableService RunableService
        {
            get
            {
                lock (_guard)
                {
                    // Caches the process-wide manager instance, not a new object.
                    return _runableService ?? (_runableService = PosBcServiceManager.GetUniqueInstance());
                }
            }
        }

        /// <summary>
        /// Intentionally empty; the container is not kept.
        /// </summary>
        public void RegisterServiceContainer(IServiceContainer serviceContainer)
        {
        }

        public ILicConsumer LicConsumer
        {
            get { return null; }
        }

    }
}
