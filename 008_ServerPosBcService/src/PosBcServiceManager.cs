/*
 * Runs the receipt-line service as one shared instance that the host starts and stops. Start opens
 * the database and loads and validates settings. It then builds a DomainCommon from them, hooks it
 * to CashDeskDomainService events, logs the cashier in, and starts CashDeskManager on the
 * configured port. Stop reverses this and raises EndService. GetUniqueInstance, Start and Stop all
 * serialize on the static Synq lock. A failed Start logs the error, closes the database, unhooks
 * handlers, raises EndService with the error and rethrows.
 */
using System;
using ServerPosBcService.Settings;
using QuaneRen.Globals;
using QuaneRen.Globals.Threads;
using QuaneRen.MP2003.CashDesk.CashDeskSys;
using QuaneRen.MP2003.CashDesk.CashDeskSys.DataBaseGateway;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.Globals.LicManager;
using QuaneRen.MP2003.Globals.ServiceInterfaces;
using QuaneRen.MP2003.MobileDataServer.Service;
using ServerPosBcService.ReceiptWrapper;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;

namespace ServerPosBcService
{
    public class PosBcServiceManager : IRunableService
    {
        /// <summary>
        /// Created once per instance and reused, so a Stop followed by Start closes and reopens the
        /// same mediator.
        /// </summary>
        readonly MPBaseMediator _dataBase = new MPBaseMediator();
        private static PosBcServiceManager _posBcServiceMgr = null;
        private static readonly object Synq;
        private SettingsMain _settingsMain;
        /// <summary>
        /// Invoked with an error flag of true and the exception when Start fails, and with false
        /// and null on Stop.
        /// </summary>
        private EventHandler<SafeThread.EndEventArgs> _serviceEndEvent;
        private DomainCommon _domainCommon;
        private CashDeskManager _cashDeskManager;

        private PosBcServiceManager()
        {

        }

        static PosBcServiceManager()
        {
            Synq = new object();
        }


        /// <summary>
        /// The lock ensures concurrent first callers all receive the same instance.
        /// </summary>
        internal static PosBcServiceManager GetUniqueInstance()
        {
            lock (Synq)
            {
                return _posBcServiceMgr ?? (_posBcServiceMgr = new PosBcServiceManager());
            }
        }


        public event EventHandler<SafeThread.EndEventArgs> EndService
        {
            add
            {
                _serviceEndEvent += value;
            }
            remove
            {
                if (_serviceEndEvent != null)
                {
                    _serviceEndEvent -= value;
                }
            }
        }

        public void Start()
        {
            lock (Synq)
            {
                try
                {
                    // The manager is created before anything that can throw, so a later Stop still
                    // finds it even after a failed Start.
                    _cashDeskManager = new CashDeskManager();
                    _dataBase.Open(null, false, false);

                    _settingsMain = new SettingsMain(_dataBase);
                    _settingsMain.Load();

                    // The checks run in order: profile, printer, bank terminal, then cashier
                    // password. The first missing value throws a localized MPException, which the
                    // catch block below handles.
                    if (_settingsMain.CashProfileId == null)
                    {
                        throw new MPException(CultureStrings.CashProfileNotSelected);
                    }

                    if (String.IsNullOrEmpty(_settingsMain.Printer?.DeviceName))
                    {
                        throw new MPException(CultureStrings.PrinterNotSelected);
                    }

                    if (String.IsNullOrEmpty(_settingsMain.BankTerminal?.DeviceName))
                    {
                        throw new MPException(CultureStrings.BankTerminalNotSelected);
                    }

                    if (String.IsNullOrEmpty(_settingsMain.CashierPsw))
                    {
                        throw new MPException(CultureStrings.CashierPswNotEnter);
                    }
                    

                    // CashProfileId.Value cannot be null here because the check above already
                    // threw in that case.
                    _domainCommon = new DomainCommon(_settingsMain.SareaId,
                        _settingsMain.SystemId,
                        _settingsMain.CashierPsw,
                        _settingsMain.CashProfileId.Value,
                        _settingsMain.DataServerAdress,
                        false,
                        _settingsMain.Printer,
                        _settingsMain.BankTerminal,
                        _settingsMain.BonusTerminal);

                    // The domain is set and the events are hooked before Login, and the cash-desk
                    // listener starts only after the cashier has logged in.
                    CashDeskDomainService.GetUniqueInstance().SetDomainCommon(_domainCommon, DataHolder.GetUniqueInstance());
                    CashDeskDomainService.GetUniqueInstance().ShowMessage += _domainCommon.OnShowMessage;
                    CashDeskDomainService.GetUniqueInstance().RunAction += _domainCommon.OnRunAction;
                    CashDeskDomainService.GetUniqueInstance().Login(_settingsMain.CashierPsw, default(QuaneRen.MP2003.CashDesk.Globals.CashProfile.Device));
                    _cashDeskManager.Start("0.0.0.0", _settingsMain.ServerPort, _domainCommon);
                    
                    // Set only after every step above has succeeded, so a failed Start leaves it
                    // unchanged.
                    IsRunning = true;

                    Log.Write(CultureStrings.ServiceFriendlyName + " запущен", Log.MessageType.Notification,
                        MPLogInfoHolder.GetLogInfo(LogEventCodes.PDTService.PdtServiceStarted));
                }
                catch (Exception ex)
                {
                    Log.Write(ex, this);
                    _dataBase?.Close();
                    // _domainCommon is null if the failure happened before it was built, so there
                    // may be nothing to unhook.
                    if (_domainCommon != null)
                    {
                        CashDeskDomainService.GetUniqueInstance().ShowMessage -= _domainCommon.OnShowMessage;
                        CashDeskDomainService.GetUniqueInstance().RunAction -= _domainCommon.OnRunAction;
                    }

                    _serviceEndEvent?.Invoke(this, new SafeThread.EndEventArgs(true, ex));
                    // Rethrows after notifying subscribers, so the host also sees the original
                    // exception.
                    throw;
                }
            }
        }

        public void Stop()
        {
            lock (Synq)
            {
                // The null-conditional calls let Stop run even when Start never ran.
                _cashDeskManager?.Stop();

                _dataBase?.Close();
            
                // EndService is raised before the handlers are detached and the fields are
                // cleared.
                _serviceEndEvent?.Invoke(this, new SafeThread.EndEventArgs(false, null));

                if (_domainCommon != null)
                {
                    CashDeskDomainService.GetUniqueInstance().ShowMessage -= _domainCommon.OnShowMessage;
                    CashDeskDomainService.GetUniqueInstance().RunAction -= _domainCommon.OnRunAction;
                    _domainCommon = null;
                }
                

                _cashDeskManager = null;
                IsRunning = false;
                Log.Write(CultureStrings.ServiceFriendlyName + " остановлен", Log.MessageType.Notification,
                    MPLogInfoHolder.GetLogInfo(LogEventCodes.PDTService.PdtServiceStarted));
            }
        }

        public bool IsRunning { get; private set; }
    }
}
