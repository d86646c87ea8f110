/*
 * Adapts the cash-desk domain's callbacks for a service with no user interface. The constructor
 * prepares the shared data holder, cash profile, device settings and cashier. Operations such as
 * closing the work day or printing a report follow one pattern: clear DomainMessageFlag, call the
 * CashDeskDomainService singleton, then report failure if an Error message arrived during the call
 * through ShowDomainMessage or OnShowMessage, which also store its text in LastMessage. Every
 * question the domain raises through OnShowMessage is answered yes. The IDiscount implementation
 * is found by scanning DLLs in the base directory, and its type is cached for all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QuaneRen.Devices;
using QuaneRen.Devices.BankTerminals;
using QuaneRen.Globals;
using QuaneRen.MP2003.CashDesk.CashDeskSys;
using QuaneRen.MP2003.CashDesk.CashDeskSys.DataBaseGateway;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using QuaneRen.MP2003.CashDesk.CashDeskSys.OnlineServices;
using QuaneRen.MP2003.CashDesk.Globals;
using QuaneRen.MP2003.CashDesk.Globals.CashProfile;
using QuaneRen.MP2003.Globals.CashDesk;
using QuaneRen.Retail.Globals.PosTerminalModel;
using CashDeskDomainService = QuaneRen.MP2003.CashDesk.CashDeskSys.Domain.CashDeskDomainService;
using IDeviceAction = QuaneRen.MP2003.Globals.CashDesk.IDeviceAction;

namespace ServerPosBcService.ReceiptWrapper
{
    public class DomainCommon : IDomainCommon
    {
        #region Constants, Properties, Indexers & Delegate Definitions

        /// <summary>
        /// Static lock for DiscountLib, so concurrent callers serialize on reading or setting the
        /// shared cached discount type and never run two DLL scans at once.
        /// </summary>
        private static readonly object DiscountSyncObj = new object();

        #region Nested Type: DomainActionParametersMode

        private enum DomainActionParametersMode
        {
            None = 0,
            BreakByError = 3
        }

        #endregion

        #region Nested type: MessageEventArgs

        /// <summary>
        /// Immutable payload handed to MessageEvent subscribers, built from both ShowDomainMessage
        /// calls and domain service messages.
        /// </summary>
        public class MessageEventArgs : EventArgs
        {
            #region Properties & Indexers

            public MessageType MessageType { get; }
            public string Message { get; }

            #endregion

            #region Constructors and destructors

            public MessageEventArgs(MessageType messageType, string message)
            {
                MessageType = messageType;
                Message = message;
            }

            #endregion
        }

        #endregion

        #region Nested type: MessageEventHandler

        public delegate void MessageEventHandler(object sender, MessageEventArgs arg);

        #endregion

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Everything after the device settings runs under SharedDataHolder.Guard. That way only
        /// one constructor creates the shared data holder, and it exists before GetProfile and
        /// InitCashProfileForDevices read its LocalDB.
        /// </summary>
        public DomainCommon(int sareaId,
            int systemId,
            string cashierPsw,
            int cashProfileId,
            string dataServerAdress,
            bool loadHall,
            DeviceSettingInfo printer,
            DeviceSettingInfo bankTerminal,
            DeviceSettingInfo bonusTerminal
        )
        {
            Printer = printer;
            BankTerminal = bankTerminal;
            BonusTerminal = bonusTerminal;
            lock (SharedDataHolder.Guard)
            {
                if (SharedDataHolder.Instance.DataHolder == null)
                {
                    SharedDataHolder.Instance.InitDataHolder(null);
                }
                CurrentCashProfile = ReceiptProfileFactory.GetProfile(cashProfileId,
                    sareaId,
                    systemId,
                    dataServerAdress,
                    printer,
                    bankTerminal,
                    bonusTerminal,
                    SharedDataHolder.Instance.DataHolder.LocalDB,
                    loadHall);
                ReceiptProfileFactory.InitCashProfileForDevices(SharedDataHolder.Instance.DataHolder.LocalDB,
                    cashProfileId,
                    sareaId,
                    systemId,
                    dataServerAdress,
                    printer,
                    bankTerminal,
                    bonusTerminal);
                _cashier = SimpleCashierLoader.Load(cashierPsw, sareaId);
            }
        }

        #endregion

        #region Class Methods

        #region Internal methods

        /// <summary>
        /// Arms the next RunDomainAction(action, extData) call to return false. The arming is
        /// one-shot because that call resets the mode in its finally block.
        /// </summary>
        internal void SetBreakByError()
        {
            _domainActionParametersMode = DomainActionParametersMode.BreakByError;
        }

        #endregion

        #endregion

        #region Public methods, Properties & Indexers

        #region IDomainCommon Members

        public int CurrentCashierId
        {
            get { return _cashier.CashierId; }
        }

        public string CurrentCashierName
        {
            get { return _cashier.Name; }
        }

        /// <summary>
        /// Every permission is granted, so no cashier right can block a domain operation through
        /// this adapter.
        /// </summary>
        public bool CheckPermission(CashierPermissions pvg)
        {
            return true;
        }

        public bool CheckPermissionNotRisePermissions(CashierPermissions pvg)
        {
            return true;
        }

        /// <summary>
        /// Always returns true; an Error message is still recorded by OnMessage, so the operation
        /// that triggered it reports failure.
        /// </summary>
        public bool ShowDomainMessage(MessageType msgType, string message)
        {
            OnMessage(new MessageEventArgs(msgType, message));
            return true;
        }

        /// <summary>
        /// useStackMsg is ignored; the message takes the same path as the two-argument overload.
        /// </summary>
        public bool ShowDomainMessage(MessageType msgType, bool useStackMsg, string message)
        {
            return ShowDomainMessage(msgType, message);
        }

        public void CloseAllMessageForm()
        {
        }

        /// <summary>
        /// Only RunCashIO has an effect: it is reported to the domain service as ended at once.
        /// Other actions are ignored.
        /// </summary>
        public void RunDomainAction(DomainActions action)
        {
            if (action == DomainActions.RunCashIO)
            {
                CashDeskDomainService.GetUniqueInstance().CashIOEnded();
            }
        }

        /// <summary>
        /// Throws unless SetBreakByError was called first. With BreakByError armed, the result is
        /// the one-element array {false}. The finally block resets the mode to None even when
        /// CashIOEnded throws, so a second call without re-arming throws.
        /// </summary>
        public object[] RunDomainAction(DomainActions action, object extData)
        {
            if (_domainActionParametersMode == DomainActionParametersMode.None)
            {
                throw new InvalidOperationException("DomainActionParametersMode=None");
            }

            try
            {
                if (action == DomainActions.RunCashIO)
                {
                    CashDeskDomainService.GetUniqueInstance().CashIOEnded();
                }
                if (_domainActionParametersMode == DomainActionParametersMode.BreakByError)
                {
                    return new object[] {false};
                }
                return new object[] {true};
            }
            finally
            {
                _domainActionParametersMode = DomainActionParametersMode.None;
            }
        }

        /// <summary>
        /// Event handler form of RunDomainAction: a RunCashIO request raised by the domain service
        /// is ended immediately.
        /// </summary>
        public void OnRunAction(object sender, CashDeskDomainService.RunActionEventArgs arg)
        {
            if (arg.Action == DomainActions.RunCashIO)
            {
                CashDeskDomainService.GetUniqueInstance().CashIOEnded();
            }
        }

        public SessionInfo GetSeesionInfo(int sessionId)
        {
            return CashDeskDomainService.GetUniqueInstance().GetSeesionInfo(sessionId);
        }

        /// <summary>
        /// Never returns null: an empty list is returned when the service instance or its currency
        /// list is null.
        /// </summary>
        public List<CurrencyInfo> AllCurrencies
        {
            get
            {
                if (CashDeskDomainService.GetUniqueInstance()?.AllCurrencies != null)
                    return CashDeskDomainService.GetUniqueInstance().AllCurrencies;
                return new List<CurrencyInfo>();
            }
        }

        /// <summary>
        /// Wait indicators and reopening the work day have no counterpart in this service, so these
        /// members do nothing.
        /// </summary>
        public void ShowWait(string message)
        {
        }

        public void HideWait()
        {
        }

        public void ReOpenWorkDay()
        {
        }

        public SessionInfo SessionInfo
        {
            get { return CashDeskDomainService.GetUniqueInstance().SessionInfo; }
        }

        /// <summary>
        /// The first call scans DLLs and returns the instance found there. Later calls build a
        /// fresh instance of the cached type through its parameterless constructor. If the scan
        /// finds nothing, null is returned and nothing is cached, so the next call scans again.
        /// </summary>
        public IDiscount DiscountLib
        {
            get
            {
                lock (DiscountSyncObj)
                {
                    if (_discountLibType == null)
                    {
                        IDiscount discount = LoadDiscountLib();
                        if (discount != null)
                            _discountLibType = discount.GetType();
                        return discount;
                    }
                    return (IDiscount) Activator.CreateInstance(_discountLibType);
                }
            }
        }

        /// <summary>
        /// No terminal is driven here: the payment data just receives the parameters last assigned
        /// through PaymentParameters, or null if none were set.
        /// </summary>
        public void BankTerminalPayment(PaymentData paymentData)
        {
            paymentData.CardPaymentParameters = _paymentParameters;
        }

        public IPrintManager PrintManager
        {
            get { return DeviceManager.GetUniqueInstance().PrintManager; }
        }

        public DataHolder DataHolder
        {
            get { return SharedDataHolder.Instance.DataHolder; }
        }

        public PaymentParameters PaymentParameters
        {
            get { return _paymentParameters; }
            set { _paymentParameters = value; }
        }

        public DeviceSettingInfo Printer { get; }
        public DeviceSettingInfo BankTerminal { get; }
        public DeviceSettingInfo BonusTerminal { get; }
        public CashProfile CurrentCashProfile { get; }

        /// <summary>
        /// There is no online service in this adapter, and receipt opening is never blocked.
        /// </summary>
        public ICashDeskOnlineService CashDeskOnlineService { get { return null; } }

        public bool IsBlockReceiptOpening { get { return false; } }

        #endregion

        #endregion

        #region Enums

        #region public enums

        #endregion

        #endregion

        #region Переменные, Properties and Indexers

        private readonly SimpleCashier _cashier;
        private PaymentParameters _paymentParameters;
        /// <summary>
        /// Static, so the discovered discount type is shared by all DomainCommon instances; read
        /// and written only under DiscountSyncObj.
        /// </summary>
        private static Type _discountLibType;
        /// <summary>
        /// Starts as None, which makes RunDomainAction(action, extData) throw until SetBreakByError
        /// is called.
        /// </summary>
        private DomainActionParametersMode _domainActionParametersMode;
        public event MessageEventHandler MessageEvent;

        /// <summary>
        /// Set by an Error message or by a local check inside an operation. Each operation clears
        /// it before calling the domain service.
        /// </summary>
        protected bool DomainMessageFlag { get; set; }

        /// <summary>
        /// Holds the text of the latest error. It is not cleared when an operation starts, so it
        /// may still show an older message when the flag is false.
        /// </summary>
        public string LastMessage { get; protected set; } = "";

        #endregion

        #region Общие методы

        /// <summary>
        /// The search indicator is shown around the lookup. Whatever FindArtExt returns is still
        /// assigned to article, but the method returns false if an error message was raised during
        /// the lookup.
        /// </summary>
        public bool GetArtInfo(string barcode, out Article article)
        {
            DomainMessageFlag = false;
            CashDeskDomainService.GetUniqueInstance().ShowFindArticleExt();
            article = CashDeskDomainService.GetUniqueInstance().FindArtExt(barcode);
            CashDeskDomainService.GetUniqueInstance().HideFindArticleExt();
            if (DomainMessageFlag)
                return false;
            return true;
        }

        /// <summary>
        /// Закрытие рабочего дня
        /// </summary>
        /// <returns></returns>
        public bool CloseWorkDay()
        {
            DomainMessageFlag = false;
            CashDeskDomainService.GetUniqueInstance().CloseWorkDay();
            if (DomainMessageFlag)
                return false;
            return true;
        }

        public bool PrintXReport()
        {
            DomainMessageFlag = false;
            CashDeskDomainService.GetUniqueInstance().PrintReport(ReportType.XReport);
            if (DomainMessageFlag)
                return false;
            return true;
        }

        public bool SavePostponedReceipt()
        {
            DomainMessageFlag = false;
            CashDeskDomainService.GetUniqueInstance().SavePostponedReceipt();
            if (DomainMessageFlag)
                return false;
            return true;
        }

        /// <summary>
        /// If CheckOpenSession fails without raising an error message, a generic text is stored, so
        /// a false result always comes with a LastMessage.
        /// </summary>
        public bool OpenWorkDay()
        {
            DomainMessageFlag = false;
            var openSession = CashDeskDomainService.GetUniqueInstance().CheckOpenSession();

            if (!openSession)
            {
                if (!DomainMessageFlag)
                {
                    DomainMessageFlag = true;
                    LastMessage = "Не удалось открыть рабочий день!";
                }
            }
            if (DomainMessageFlag)
                return false;
            return true;
        }

        public bool PrintCopyReceipt(int lastTrans)
        {
            DomainMessageFlag = false;
            var lastRecNum = CashDeskDomainService.GetUniqueInstance().LastRecNum;
            // lastTrans counts back from the last receipt number. With LastRecNum "120", lastTrans
            // 1 gives 120 and lastTrans 3 gives 118. A blank number counts as 0, so any lastTrans
            // of 1 or more gives recId 0 or less and is rejected below.
            var recId = int.Parse(string.IsNullOrEmpty(lastRecNum.Trim()) ? "0" : lastRecNum) - lastTrans + 1;
            if (recId < 1)
            {
                DomainMessageFlag = true;
                LastMessage = "Не найден чек для печати!";
            }
            if (DomainMessageFlag)
                return false;
            // Printing errors arrive as domain messages, so the flag is checked again after the
            // call.
            CashDeskDomainService.GetUniqueInstance().PrintCopyReceipt(recId);
            if (DomainMessageFlag)
                return false;
            return true;

        }
        /// <summary>
        /// An Error message sets LastMessage and the flag before subscribers run, so a handler that
        /// throws cannot stop the operation from seeing the failure. Every message type is
        /// forwarded and logged.
        /// </summary>
        protected virtual void OnMessage(MessageEventArgs arg)
        {
            if (arg.MessageType == MessageType.Error)
            {
                LastMessage = arg.Message;
                DomainMessageFlag = true;
            }

            MessageEvent?.Invoke(this, arg);

            Log.Write(arg.MessageType.ToString() + ": " + arg.Message, Log.MessageType.Service);
        }

        /// <summary>
        /// Handler for domain service messages. Errors are recorded as in OnMessage, and Answer is
        /// forced to true, so confirmations the domain asks for always go ahead.
        /// </summary>
        public virtual void OnShowMessage(object sender, CashDeskDomainService.ShowMessageEventArgs arg)
        {
            if (arg.MsgType == MessageType.Error)
            {
                LastMessage = arg.Message;
                DomainMessageFlag = true;
            }

            // Всегда даем согласие на любой вопрос, считаем сами 
            arg.Answer = true;

            MessageEvent?.Invoke(this, new MessageEventArgs(arg.MsgType, arg.Message));

            Log.Write(arg.MsgType.ToString() + ": " + arg.Message, Log.MessageType.Service);
        }

        #endregion

        #region Внутренние методы

        /// <summary>
        /// Зарузка описания скидки.
        /// </summary>
        /// <returns>Возвращает тип IDiscount.</returns>
        private static IDiscount LoadDiscountLib()
        {
            // Loads every DLL in the application base directory and instantiates each exported
            // type that implements IDiscount. A type is kept when its DiscountName equals the
            // profile's DiscountName. The break leaves only the type loop of the current DLL, so
            // later DLLs are still scanned and a later match replaces an earlier one. Any
            // exception while loading a file, listing its types or creating an instance skips that
            // file or type without notice. Returns null when nothing matches.
            IDiscount discount = null;
            DirectoryInfo dirInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            foreach (FileInfo fileInfo in dirInfo.GetFiles("*.dll"))
            {
                try
                {
                    Assembly appAssembly = Assembly.LoadFile(fileInfo.FullName);
                    try
                    {
                        foreach (Type type in appAssembly.GetExportedTypes())
                        {
                            try
                            {
                                // The interface is matched by full name, so a type in a DLL
                                // implementing an interface with the same full name also
                                // qualifies.
                                if (type.GetInterface(typeof(IDiscount).FullName) != null)
                                {
                                    IDiscount iDiscount = (IDiscount) Activator.CreateInstance(type);
                                    if (iDiscount.DiscountName == CashProfile.GetUniqueInstance().Parameters.DiscountName)
                                    {
                                        discount = iDiscount;
                                        break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }
            }

            return discount;
        }

        #endregion
    }
}
