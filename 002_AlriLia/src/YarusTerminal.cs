/*
 * Drives a LAN bank terminal behind the IBankTerminal interface. Settings arrive through the
 * Parameters setter, which also fixes the working folder, so the setter must run before Open. Open
 * then builds the virtual TCP printer and the BankOperations object, and every later transaction,
 * report or close goes through that object. Printer output returns through ProcessPrinterMessage
 * and is raised as StatusMessage and PrintMessage events. The IsStop flag, set by Stop, is checked
 * inside ExecuteTransaction and cleared when the transaction ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlriLia.BaseTypes;
using AlriLia.Configuration;
using QuaneRen.Devices;
using QuaneRen.Devices.BankTerminals;
using QuaneRen.Globals;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.Domain.ValueObjects;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;

namespace AlriLia
{
    public class YarusTerminal : IBankTerminal
    {
        #region типы и константы

        /// <summary>
        /// Values start at 1 and serve as Parameter keys, which the Parameters setter switches on,
        /// so renumbering them changes which stored setting maps to which field.
        /// </summary>
        protected enum SettingsParameter
        {
            BankName = 1,
            WidthChechLine,
            TimoutForConnection,
            AttemptsCount,
            Mfo,
            TransactionMode,
            DiscountBlock,
            VirtualPrinterPort,
            VirtualPrinterTimeout,
            Master,
            IsLoging,
            IsPrintCashierReceipt
        }

        /// <summary>
        /// Appended after each non-empty printer line, so it acts as the line separator in text
        /// passed to PrintMessage.
        /// </summary>
        const char EndLineSymbol = (char)0x1A;
       
        #endregion
        
        #region поля

        /// <summary>
        /// Built once in the constructor from the fields' initial values. The Parameters getter
        /// returns this same array, and the setter copies values into fields without changing it.
        /// </summary>
        private readonly Parameter[] _parametersDefault;

        private bool _isOpen;
        /// <summary>
        /// Set by Stop and read at several points in ExecuteTransaction, whose finally block resets
        /// it to false.
        /// </summary>
        protected bool IsStop;
        /// <summary>
        /// Decides which transaction groups CanExecuteTransaction accepts.
        /// </summary>
        protected BankTerminalTransactionMode TransactionMode = BankTerminalTransactionMode.RetailSale;
        /// <summary>
        /// These three fields stay 0 until the Parameters setter assigns them. The constructor's
        /// values 39, 1000 and 20 exist only in the Parameter list.
        /// </summary>
        private int _checkLineLength;
        private int _timeOutForConnection;
        private int _attemptCounts;        
        private IBank _bank;
        private  VirtualTcpPrinter _virtualPrinter;
        private bool _isBlockDiscount;

        /// <summary>
        /// These initial values appear in the default parameter list and are passed to the virtual
        /// printer in Open unless the setter replaces them.
        /// </summary>
        private int _virtualPrinterPort = 5758;
        private int _virtualPrinterTimeout = 100;
        private bool _isMaster = true;
        private bool _isPrintCashierReceipt = true;

        private const string ErrorNotSupportStr = "Данная транзакция не поддерживается";
        private const string ErrorStopStr = "Операция прервана";
        /// <summary>
        /// Null until the Parameters setter runs, and Open needs it to be set before it can create
        /// the folder.
        /// </summary>
        private string _bankWorkingFolder;
        /// <summary>
        /// Written by user commands 1 and 2, then read back by command 5 for a reprint.
        /// </summary>
        private string _bankReportCopyFile;
        private string _bankName = "Банк";
        private string _mfo = "";
        protected string Yes = "Да";
        protected string No = "Нет";
        private bool _isLoging;
        #endregion
               
        #region конструкторы
        
        /// <summary>
        /// Each Parameter gets its key, current value, a numeric range or a list of allowed
        /// strings, and a caption. The IsLoging and IsPrintCashierReceipt lists put No before Yes,
        /// while the other lists put Yes first.
        /// </summary>
        public YarusTerminal()
        {
            _parametersDefault = new[]{
                                          new Parameter((int)SettingsParameter.BankName, _bankName, 0, 50, "Название банка"),
                                          new Parameter((int)SettingsParameter.Mfo, _mfo, 0, 50, "МФО"),
                                          new Parameter((int)SettingsParameter.TransactionMode,
                                                        BankTerminalHelper.BankTerminalTransactionModeToString(TransactionMode),
                                                        GetBankTerminalTransactionModeDescriptions(), "Режим работы"),
                                          new Parameter((int)SettingsParameter.WidthChechLine, 39, 28, 47, "Ширина чека(банк.закр.смены)", false),
                                          new Parameter((int)SettingsParameter.TimoutForConnection, 1000, 1000, 5000, "Задержка ожидания, мск", false),
                                          new Parameter((int)SettingsParameter.AttemptsCount, 20, 3, 100, "Количество попыток", false),
                                          new Parameter((int)SettingsParameter.VirtualPrinterPort, _virtualPrinterPort, 0, 10000, "Порт виртуального принтера", false),
                                          new Parameter((int)SettingsParameter.DiscountBlock, _isBlockDiscount? Yes:No, new[]{Yes,No}, "Запрет скидки"),
                                          new Parameter((int)SettingsParameter.VirtualPrinterTimeout, _virtualPrinterTimeout, 10, 5000, "Задержка вирт. принтера, мск", false),
                                          new Parameter((int)SettingsParameter.Master, _isMaster ? Yes: No, new[]{Yes,No}, "Режим Мастер"),
                                          new Parameter((int)SettingsParameter.IsLoging, _isLoging ? Yes: No, new[]{No,Yes}, "Включить логирование"),
                                          new Parameter((int)SettingsParameter.IsPrintCashierReceipt, _isPrintCashierReceipt ? Yes: No, new[]{No,Yes}, "Печатать чек для кассира")
                                      };
        }

        #endregion

        #region методы

        /// <summary>
        /// Requires the Parameters setter to have run. Open must come before Close,
        /// ExecuteTransaction and the user commands, because those use _bank and _virtualPrinter.
        /// </summary>
        public void Open(Port port)
        {
            // The folder is created first because the printer and BankOperations both receive this
            // path.
            if (!Directory.Exists(_bankWorkingFolder))
            {
                Directory.CreateDirectory(_bankWorkingFolder);
            }
            // ProcessPrinterMessage is passed as the callback that receives printer text.
            _virtualPrinter = new VirtualTcpPrinter(ProcessPrinterMessage, _virtualPrinterPort, _virtualPrinterTimeout, _isLoging, _bankWorkingFolder);
            _bank = new BankOperations(new PosConfigurationInfo
            {
                BankFolderPath = _bankWorkingFolder,
                IpAddress = port.IPAddress,
                Port = port.Number,
                TimerInterval = _timeOutForConnection,
                AttemptCounts = _attemptCounts,
                IsLoging = _isLoging
            });            
            // The flag is set only after both objects have been built, so if either constructor
            // throws, the terminal stays closed.
            _isOpen = true;
        }

        /// <summary>
        /// The first character is a status code and the rest is the body with every \x4 removed.
        /// Status 0 and unknown codes print, 2 prints only when cashier receipts are on, 3 always
        /// prints, and 6 shows the body as status text. An empty message throws on the first index.
        /// </summary>
        private void ProcessPrinterMessage(string message)
        {
            char status = message[0];
            message = message.Substring(1);
            message = message.Replace("\x4", "");
            switch (status)
            {
                case '0':
                default:
                    message = message.Replace("\x4", "");
                    // A body made only of whitespace prints nothing.
                    if(message.Trim().Length != 0)
                    {
                        // Example: "A\r\n\r\nB" splits into "A\r", "\r" and "B". The blank "\r" is
                        // dropped and the result is "A " followed by 0x1A, then "B" followed by
                        // 0x1A.
                        List<string> lines = new List<string>(message.Split('\n'));
                        string mess = string.Empty;
                        foreach(string line in lines)
                        {
                            if(!string.IsNullOrEmpty(line.Trim()))
                            {
                                mess += line.Replace('\r', ' ') + EndLineSymbol;
                            }
                        }
                        PrintMessageInFiscal(mess);
                    }
                    break;
                case '2':
                    OnStatusMessage("     Операция завершена.");
                    if(_isPrintCashierReceipt)
                    {
                        // Jumps into the print branch, so the receipt text prints after the status
                        // message.
                        goto case '0';
                    }
                    break;
                case '3':
                    OnStatusMessage("     Оторвите чек. Нажмите ВВОД на банковском терминале.");
                    goto case '0';
                case '6':
                    OnStatusMessage(message);
                    break;
            }
        }

        /// <summary>
        /// Must follow Open, because _bank and _virtualPrinter are only created there.
        /// </summary>
        public void Close()
        {
            _bank.Dispose();
            _virtualPrinter.Dispose();
            _isOpen = false;
        }

        /// <summary>
        /// Ignores portType and returns the same array as the Parameters getter, and
        /// GetDefaultParameters returns it too.
        /// </summary>
        public Parameter[] GetParameters(PortType portType)
        {
            return Parameters;
        }

        public Parameter[] GetDefaultParameters(PortType portType)
        {
            return GetParameters(portType);
        }

        public bool IsPortSupported(PortType portType)
        {
            // PortTypes holds only LAN, so this returns true for LAN alone.
            foreach (PortType t in PortTypes)
            {
                if (t == portType) return true;
            }
            return false;
        }

        #endregion


        #region Implementation of IBankTerminal

        #region Implementation of IDevice

        public PortType[] PortTypes
        {
            get
            {
                return new PortType[] { PortType.LAN };
            }
        }

        public string DeviceName
        {
            get
            {
                return "YARUS";
            }
        }

        public string DeviceFriendlyName
        {
            get
            {
                return "YARUS P2100";
            }
        }

        public Port DefaultPort
        {
            get
            {
                return new Port(PortType.LAN, 5757, "192.168.1.2");
            }
        }

        public Parameter[] Parameters
        {
            get
            {
                return _parametersDefault;
            }
            set
            {
                // Keys not listed below are ignored, and settings missing from value keep their
                // previous field values. DiscountBlock is true only for the exact Yes string,
                // while Master, IsLoging and IsPrintCashierReceipt are true for anything except
                // the exact No string, so an empty string counts as true.
                foreach (Parameter p in value)
                {
                    switch(p.Key)
                    {
                        case (int)SettingsParameter.BankName:
                            _bankName = p.StringValue;
                            break;
                        case (int)SettingsParameter.WidthChechLine:
                            _checkLineLength = p.IntValue;
                            break;
                        case (int)SettingsParameter.TimoutForConnection:
                            _timeOutForConnection = p.IntValue;
                            break;
                        case (int)SettingsParameter.AttemptsCount:
                            _attemptCounts = p.IntValue;
                            break;
                        case (int)SettingsParameter.Mfo:
                            _mfo = p.StringValue;
                            break;
                        case (int)SettingsParameter.TransactionMode:
                            TransactionMode = BankTerminalHelper.StringToBankTerminalTransactionMode(p.StringValue);
                            break;
                        case (int)SettingsParameter.DiscountBlock:
                            _isBlockDiscount = p.StringValue == Yes;
                            break;
                        case (int)SettingsParameter.VirtualPrinterPort:
                            _virtualPrinterPort = p.IntValue;
                            break;
                        case (int)SettingsParameter.VirtualPrinterTimeout:
                            _virtualPrinterTimeout = p.IntValue;
                            break;
                        case (int)SettingsParameter.Master:
                            _isMaster = p.StringValue != No;
                        break;
                        case (int)SettingsParameter.IsLoging:
                            _isLoging = (p.StringValue != No);
                            break;
                        case (int)SettingsParameter.IsPrintCashierReceipt:
                            _isPrintCashierReceipt = (p.StringValue != No);
                            break;
                    }
                }
                // Example: with base directory "C:\App\" and MFO "123", the path is
                // "C:\App\Yarus\123\". An empty MFO gives "C:\App\Yarus\\".
                _bankWorkingFolder = AppDomain.CurrentDomain.BaseDirectory + @"Yarus" + Path.DirectorySeparatorChar + _mfo + Path.DirectorySeparatorChar;
                _bankReportCopyFile = _bankWorkingFolder + "BankReport.cur";
            }
        }        

        public bool IsOpened
        {
            get { return _isOpen; }
        }

        /// <summary>
        /// Each group of three types is allowed in one mode only, and every other type is refused.
        /// CardBalance, ClientInfo and ChangeDebitAccount need MultiAccountsSupport here, although
        /// ExecuteTransaction handles them alongside payments, cancels and refunds.
        /// </summary>
        public bool CanExecuteTransaction(TransactionType transactionType)
        {
            switch (transactionType)
            {
               case TransactionType.Pay:
               case TransactionType.CancelPayment:
               case TransactionType.Payoff: 
                    return TransactionMode == BankTerminalTransactionMode.RetailSale;
                case TransactionType.OfflinePay:
                case TransactionType.CancelOfflinePayment:
                case TransactionType.OfflinePayoff:
                    return TransactionMode == BankTerminalTransactionMode.OffLineExchange;
                case TransactionType.BalancePayment:
                case TransactionType.BalancePaymentCancel:
                case TransactionType.BalancePayoff:
                    return TransactionMode == BankTerminalTransactionMode.MobilePhoneAuthotication;
                case TransactionType.CardBalance:
                case TransactionType.ClientInfo:
                case TransactionType.ChangeDebitAccount:
                    return TransactionMode == BankTerminalTransactionMode.MultiAccountsSupport;
            }
            return false;
        }

        /// <summary>
        /// Throws when either the result is Error or an Error object is present. This is stricter
        /// than TestResult, which needs both conditions.
        /// </summary>
        private void TestTransactionResult(TransactionResult transactionResult)
        {
            if (transactionResult.Result == ResultType.Error || transactionResult.Error != null)
            {
                throw new DeviceException("Невозможно выполнить операцию.\n Обратитесь к администратору.\n" + transactionResult.Error.ErrorDescription);
            }
        }

        /// <summary>
        /// No extended parameters are offered, and CheckExtendedParameters accepts whatever it
        /// receives.
        /// </summary>
        public TransactionInfoParameter[] GetExtendedParameters(TransactionType transactionType)
        {
            return new TransactionInfoParameter[]{};
        }

        public void CheckExtendedParameters(TransactionInfoParameter[] extParameters,TransactionType transactionType)
        {
        }

        #endregion

        public void Init(int sareaId, int systemId, int currencyId, int deviceId)
        {
        }        

        public AccountInfo[] GetAccountsInfo(string cardCode)
        {
            return null;
        }

        /// <summary>
        /// Only sets the flag. ExecuteTransaction reads it before the bank call and again after
        /// Payment or Return.
        /// </summary>
        public void Stop()
        {
            IsStop = true;
        }

        public void OfflineAuthorization(string authorizationCode)
        {
        }

        public void VirtualPort(string message)
        {
        }

        public void OpenWorkDay()
        {            
        }

        /// <summary>
        /// Raised on the caller's thread, and does nothing when there are no subscribers.
        /// </summary>
        protected void OnStatusMessage(string message)
        {
            MessageEventArgs e = new MessageEventArgs(message);
            if (StatusMessage != null)
                StatusMessage(this, e);
        }

        /// <summary>
        /// Runs only in master mode and does nothing otherwise. The outcome is reported as a status
        /// message and is never thrown.
        /// </summary>
        public void CloseWorkDay()
        {
            if (_isMaster)
            {
                TransactionResult res = _bank.SessionClose(BankName);
                OnStatusMessage(res.Result == ResultType.Error
                                    ? res.Error.ErrorDescription
                                    : "Смена по банку закрыта успешно.");
            }
        }

        /// <summary>
        /// Returns a string in the form "code|text": 2 for a failed report or close, 1 for a
        /// failure to save or read the report file, and 0 for a successful close. It returns an
        /// empty string when a report succeeds or the command id is unknown.
        /// </summary>
        public object ExecuteUserCommand(int commandId, object commandData)
        {
            string msg = "";
            switch (commandId)
            {
                case 1:
                    // Short report: the copy is saved to the report file and then printed.
                    // Printing still happens when saving fails, and msg then carries the 1 code.
                    TransactionResult res = _bank.SessionReport(ReportType.ShortReport, BankName, _checkLineLength);
                    if (res.Result == ResultType.Error)
                    {
                        msg = "2|Отчёт не получен ошибка:\n" + res.Error.ErrorDescription;
                    }
                    else
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(res.Check))
                            {
                                File.WriteAllText(_bankReportCopyFile, res.Check);
                            }
                        }
                        catch (Exception e)
                        {
                            msg = "1|Ошибка сохранения отчета.\n" + e.Message;
                        }
                        if (!string.IsNullOrEmpty(res.Check))
                            PrintMessageInFiscal(res.Check);
                    }
                    break;
                case 2:
                    // Operation register report, handled the same way as command 1.
                    res = _bank.SessionReport(ReportType.OperationRegister, BankName, _checkLineLength);
                    if (res.Result == ResultType.Error)
                    {
                        msg = "2|Отчёт не получен ошибка:\n" + res.Error.ErrorDescription;
                    }
                    else
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(res.Check))
                            {
                                File.WriteAllText(_bankReportCopyFile, res.Check);
                            }
                        }
                        catch (Exception e)
                        {
                            msg = "1|Ошибка сохранения отчета.\n" + e.Message;
                        }
                        if (!string.IsNullOrEmpty(res.Check))
                            PrintMessageInFiscal(res.Check);
                    }
                    break;
                // Sends nothing to the terminal and only returns manual instructions.
                case 3:
                    msg =
                        "2| Проверка свсязи выполняется вручном  режиме. Для этого:\n 1) На терминале нажмите \"ВЫХОД\"\n" +
                        "2) Затем кнопкой вниз выберите \"Проверка связи\"\n3) Затем нажмите \"Ввод\"";
                    OnStatusMessage("Проверка выполгяется вручную");
                    break;
                // Works like CloseWorkDay but reports the result in the return string, and refuses
                // when the terminal is not in master mode. Appending to the empty msg is the same
                // as assigning it.
                case 4:
                    if (_isMaster)
                    {
                        res = _bank.SessionClose(BankName);
                        if (res.Result == ResultType.Error)
                        {
                            msg = "2|Смена не закрыта:\n" + res.Error.ErrorDescription;
                        }
                        else
                        {
                            msg += "0|Смена по банку закрыта успешно.";
                        }
                    }
                    else
                    {
                        msg = "2|Смена не закрыта:\nНе доступно в режиме дополнительной кассы";
                    }
                    break;
                // Reprints the last saved report under a centred copy header that is
                // _checkLineLength wide. A missing or unreadable file returns the 1 code, and an
                // empty file prints nothing.
                case 5:
                    try
                    {
                        string report = File.ReadAllText(_bankReportCopyFile);
                        if (!string.IsNullOrEmpty(report))
                        {
                            PrintMessageInFiscal(
                                AlriLia.JournalOfOperations.JournalOperationsManagerTxt.CreateMidLine("!!! К О П И Я !!!", _checkLineLength)+
                                report);
                        }
                    }
                    catch (Exception)
                    {
                        msg = "1|Отчет не найден.";
                    }
                    break;
            }
            return msg;
        }

        /// <summary>
        /// This name is sent with SessionClose and SessionReport, and it shares its field with the
        /// BankName setting.
        /// </summary>
        public string BankName
        {
            get
            {
                return _bankName;
            }
            set
            {
                _bankName = value;
            }
        }

        public bool IsOfflineMode
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Throws only when the result is Error and an Error object is present, so an Error result
        /// with a null Error passes.
        /// </summary>
        private void TestResult(TransactionResult result)
        {
            if(result.Result == ResultType.Error && result.Error != null)
            {
                throw new DeviceException(result.Error.ErrorDescription);
            }
        }

      
        /// <summary>
        /// The amount sent to the bank comes from currencySum: with decimalPlace 2, 12.345 becomes
        /// 1234.5 and is truncated to 1234, and with any other value, 12.99 becomes 12. The summa
        /// argument is only copied into the returned PaymentParameters, and currencyCode is sent as
        /// its integer text, such as "980".
        /// </summary>
        public PaymentParameters ExecuteTransaction(Money summa, PaymentParameters paymentParameters, 
            TransactionType transactionType, TransactionInfoParameter[] extParameters, 
            decimal currencySum, int currencyCode, 
            byte decimalPlace)
        {
            try
            {
                // When discounts are blocked, any discount on the current receipt refuses the
                // payment before the terminal is contacted.
                if (_isBlockDiscount)
                {
                    if (CashDeskDomainService.GetUniqueInstance().Market.CurrentReceipt.TotalDiscount.DecimalAmount > 0)
                    {
                        throw new DeviceException("Чек содержит скидки. Использование типа оплаты запрещено.");
                    }
                }
                TransactionResult result;
                switch (transactionType)
                {
                    case TransactionType.Pay:
                    case TransactionType.BalancePayment:
                    case TransactionType.OfflinePay:
                    case TransactionType.CardBalance:
                        #region Pay
                        // A stop requested before the call aborts without contacting the terminal.
                        if (IsStop)
                        {
                            throw new DeviceException(ErrorStopStr);
                        }
                        OnStatusMessage("Оплата Картой. Ожидание карты.");
                        result = _bank.Payment(decimalPlace == 2 ? (int)(currencySum * 100) : (int)currencySum, currencyCode.ToString("0"));
                        TestTransactionResult(result);
                        // If a stop arrives while the payment runs, the completed payment is
                        // rolled back. A failed rollback throws its own error in place of the stop
                        // message.
                        if (IsStop)
                        {
                            OnStatusMessage("Операция прервана.\n Необходимо выполнить отмену.");
                            TransactionResult cancel = _bank.RollbackTransaction(result);
                            TestResult(cancel);
                            throw new DeviceException(ErrorStopStr);
                        }
                        TestResult(result);
                        // The operation code is returned as plain integer text, together with RRN,
                        // PAN and the configured MFO.
                        return new PaymentParameters(summa, result.ResponseCode.UN.ToString("0"), result.ResponseCode.RRN, result.ResponseCode.Pan, _mfo, transactionType);
                        #endregion
                    case TransactionType.CancelPayment:
                    case TransactionType.BalancePaymentCancel:
                    case TransactionType.CancelOfflinePayment:
                    case TransactionType.ClientInfo:
                        #region CancelPayment
                        if (IsStop)
                        {
                            throw new DeviceException(ErrorStopStr);
                        }
                        // Path order: a cancel flagged on payment-type parameters goes to
                        // PaymentCancel with the stored ACode. Otherwise, null parameters or
                        // payment-type parameters lead to Return, and anything else is
                        // unsupported. A flagged cancel whose original type is not a payment fails
                        // both tests.
                        if (paymentParameters != null && paymentParameters.IsCancelPayment)
                        {
                            if (paymentParameters.TransactionType == TransactionType.Pay ||
                                paymentParameters.TransactionType == TransactionType.BalancePayment ||
                                paymentParameters.TransactionType == TransactionType.OfflinePay ||
                                paymentParameters.TransactionType == TransactionType.CardBalance)
                            {
                                if (IsStop)
                                {
                                    throw new DeviceException(ErrorStopStr);
                                }
                                OnStatusMessage("Отмена по карте");
                                result = _bank.PaymentCancel(decimalPlace == 2 ? (int)(currencySum * 100) : (int)currencySum, paymentParameters.ACode, currencyCode.ToString("0"));
                                TestTransactionResult(result);
                                TestResult(result);
                                return new PaymentParameters(summa, result.ResponseCode.UN.ToString("0"), result.ResponseCode.RRN, result.ResponseCode.Pan, _mfo, transactionType);
                            }
                        }
                        if (paymentParameters == null ||
                            paymentParameters.TransactionType == TransactionType.Pay ||
                            paymentParameters.TransactionType == TransactionType.BalancePayment ||
                            paymentParameters.TransactionType == TransactionType.OfflinePay ||
                            paymentParameters.TransactionType == TransactionType.CardBalance)
                        {
                            if (IsStop)
                            {
                                throw new DeviceException(ErrorStopStr);
                            }
                            OnStatusMessage("Возврат по карте. Ожидание карты.");
                            result = _bank.Return(decimalPlace == 2 ? (int)(currencySum * 100) : (int)currencySum, currencyCode.ToString("0"));
                            TestTransactionResult(result);
                            if (IsStop)
                            {
                                OnStatusMessage("Операция прервана.\n Необходимо выполнить отмену.");
                                TransactionResult cancel = _bank.RollbackTransaction(result);
                                TestResult(cancel);
                                throw new DeviceException(ErrorStopStr);
                            }
                            TestResult(result);
                            return new PaymentParameters(summa, result.ResponseCode.UN.ToString("0"), result.ResponseCode.RRN, result.ResponseCode.Pan, _mfo, transactionType);

                        }
                        throw new DeviceException(ErrorNotSupportStr);
                        #endregion

                    case TransactionType.Payoff:
                    case TransactionType.BalancePayoff:
                    case TransactionType.OfflinePayoff:
                    case TransactionType.ChangeDebitAccount:
                        #region Refund
                        // paymentParameters is read without a null check, so null fails here with
                        // NullReferenceException, which the catch block wraps.
                        if (paymentParameters.TransactionType == TransactionType.Pay ||
                            paymentParameters.TransactionType == TransactionType.BalancePayment ||
                            paymentParameters.TransactionType == TransactionType.OfflinePay ||
                            paymentParameters.TransactionType == TransactionType.CardBalance)
                        {
                            if (IsStop)
                            {
                                throw new DeviceException(ErrorStopStr);
                            }
                            OnStatusMessage("Отмена по карте");
                            result = _bank.PaymentCancel(decimalPlace == 2 ? (int)(currencySum * 100) : (int)currencySum, paymentParameters.ACode, currencyCode.ToString("0"));
                            TestTransactionResult(result);
                            TestResult(result);
                            return new PaymentParameters(summa, result.ResponseCode.UN.ToString("0"), result.ResponseCode.RRN, result.ResponseCode.Pan, _mfo, transactionType);
                        }
                        throw new DeviceException(ErrorNotSupportStr);
                        #endregion

                    default:
                        throw new DeviceException(ErrorNotSupportStr);
                }

            }
            catch (Exception e)
            {
                throw new DeviceException("Ошибка при проведении операции!" + Environment.NewLine + e.Message);
            }
            finally
            {
                // Clearing the flag here means a stop affects only the transaction that was
                // running or the next one to start.
                IsStop = false;
            }
        }
        /// <summary>
        /// Key presses are never consumed.
        /// </summary>
        public bool OnKeyDown(char symbol)
        {
            return false;
        }

        public void CheckMessage()
        {
        }

        public void ClearMessage()
        {
        }
        #region Events

        public event StringDataInputedEventHandler StringDataInputed;

        public event StatusMessageEventHandler StatusMessage;

        public event PrintMessageEventHandler PrintMessage;

        /// <summary>
        /// The waiting status message is raised before the text is handed to PrintMessage
        /// subscribers unchanged.
        /// </summary>
        private void PrintMessageInFiscal(string text)
        {
            OnStatusMessage("Ожидайте! Идет печать чека.");
            MessageEventArgs e = new MessageEventArgs(text);
            if (PrintMessage != null)
                PrintMessage(this, e);
        }

        #endregion

        /// <summary>
        /// Lists every transaction mode except OnLineExchange and CardReplenishing, in the order
        /// Enum.GetValues returns them, which is by numeric value. This list becomes the allowed
        /// values for the TransactionMode setting.
        /// </summary>
        private string[] GetBankTerminalTransactionModeDescriptions()
        {
            List<string> strings=new List<string>();
            Array values = Enum.GetValues(typeof(BankTerminalTransactionMode));
            foreach(BankTerminalTransactionMode value in values)
            {
                if(BankTerminalTransactionMode.OnLineExchange!=value && BankTerminalTransactionMode.CardReplenishing!=value)
                {
                    strings.Add(BankTerminalHelper.BankTerminalTransactionModeToString(value));    
                }
            }
            return strings.ToArray();
        }
        #endregion
    }

}
