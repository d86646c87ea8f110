/*
 * Wraps a cash-desk domain Receipt so that callers get boolean results and a readable LastMessage
 * instead of domain events and polling. The constructor makes sure one shared DataHolder exists
 * and refreshes its connection, and subclasses supply the Receipt itself. Each operation clears
 * DomainMessageFlag, calls the domain, and then checks the flag, which OnDomainMessageEvent raises
 * when DomainCommon reports an error. Payment, Print and CancelReceipt poll the receipt every 100
 * ms until it finishes or publishes an error or question, and the caller answers such a question
 * through ResetReceiptError. Money crosses this boundary as decimal units, while the Receipt works
 * in hundredths.
 */
using System;
using System.Collections;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.CashDesk.CashDeskSys.DataBaseGateway;
using QuaneRen.MP2003.CashDesk.Globals.CashProfile;
using QuaneRen.MP2003.Globals.CashDesk;
using System.Threading;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.Globals.Units;

namespace ServerPosBcService.ReceiptWrapper
{
    public abstract class ReceiptWrapperBase
    {
        /// <summary>
        /// Mirrors the domain MessageType; ToActionMessageType maps each member one to one.
        /// </summary>
        public enum ActionMessageType
        {
            None,
            Info,
            Warning,
            Error,
            Question,
            ErrorQuestion,
            WarningQuestion
        }

        /// <summary>
        /// Set to Error when an operation reports a receipt message; the timeout paths change only
        /// LastMessage and leave this as it was.
        /// </summary>
        public ActionMessageType LastMessageType { get; protected set; }
        internal DomainCommon DomainCommon { get; set; }

        /// <summary>
        /// Handler for DomainCommon.MessageEvent, which subclasses attach. It acts only on errors.
        /// An error sets DomainMessageFlag, stores the text and type, and asks DomainCommon to
        /// break the running operation, so the wrapper method in progress returns false. Every
        /// other type is ignored. A type that ToActionMessageType does not know makes it throw from
        /// inside the event.
        /// </summary>
        internal void OnDomainMessageEvent(object sender, DomainCommon.MessageEventArgs arg)
        {
            var messageType = ToActionMessageType(arg.MessageType);
            switch (messageType)
            {
                case ActionMessageType.Question:
                case ActionMessageType.WarningQuestion: break;
                case ActionMessageType.Error:
                    DomainMessageFlag = true;
                    LastMessage = arg.Message;
                    LastMessageType = messageType;
                    DomainCommon.SetBreakByError();
                    break;
            }
        }

        /// <summary>
        /// Linear search by ItemId; it throws MPException instead of returning null when nothing
        /// matches.
        /// </summary>
        protected Receipt.ReceiptItem GetCashDeskReceiptItem(int itemId)
        {
            CheckCreated();
            foreach (var receiptItem in Receipt.ReceiptItems)
            {
                if (receiptItem.ItemId == itemId) return receiptItem;
            }
            throw new MPException("Товар не найден");
        }

        protected SystemType SystemType { get; set; }
        /// <summary>
        /// Raised by OnDomainMessageEvent on a domain error and cleared by each operation just
        /// before it calls the domain, so reading it afterwards tells whether that call failed.
        /// </summary>
        protected bool DomainMessageFlag { get; set; }
        /// <summary>
        /// The constructor falls back to the shared holder when this is still null after Init.
        /// </summary>
        protected DataHolder ReceiptDataHolder { get; set; }
        /// <summary>
        /// May be null; CheckCreated guards the operations that need it.
        /// </summary>
        protected abstract Receipt Receipt { get; }
        protected abstract void SetReceiptToNull();
        public string LastMessage { get; protected set; } = "";

        /// <summary>
        /// Init runs first so that the shared DataHolder exists before it is used as the fallback
        /// and before RefreshConnection touches it.
        /// </summary>
        protected ReceiptWrapperBase(Hashtable dbParam, SystemType systemType, DomainCommon domainCommon)
        {
            SystemType = systemType;
            Init(dbParam, domainCommon);
            if (ReceiptDataHolder == null)
            {
                ReceiptDataHolder = SharedDataHolder.Instance.DataHolder;
            }
            RefreshConnection();
        }

        /// <summary>
        /// Called by operations before they touch the receipt; a missing receipt becomes an
        /// MPException rather than a null dereference.
        /// </summary>
        protected virtual void CheckCreated()
        {
            if (Receipt == null)
            {
                throw new MPException("Невозможно открыть чек");
            }
        }

        /// <summary>
        /// Works under SharedDataHolder.Guard, so wrappers built at the same time create only one
        /// holder. Connection parameters are loaded through RDMSCommon only when the caller passed
        /// null.
        /// </summary>
        protected void Init(Hashtable dbParam, DomainCommon domainCommon)
        {
            lock (SharedDataHolder.Guard)
            {
                if (dbParam == null)
                {
                    dbParam = RDMSCommon.LoadConnectionParams();
                }
                if (SharedDataHolder.Instance.DataHolder == null)
                {
                    SharedDataHolder.Instance.InitDataHolder(dbParam);
                }
            }
        }

        /// <summary>
        /// One-to-one mapping; an unknown value throws MPException, and the value is shown in its
        /// text.
        /// </summary>
        protected static ActionMessageType ToActionMessageType(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Error:
                    return ActionMessageType.Error;
                case MessageType.ErrorQuestion:
                    return ActionMessageType.ErrorQuestion;
                case MessageType.Info:
                    return ActionMessageType.Info;
                case MessageType.Question:
                    return ActionMessageType.Question;
                case MessageType.Warning:
                    return ActionMessageType.Warning;
                case MessageType.WarningQuestion:
                    return ActionMessageType.WarningQuestion;
                default:
                    throw new MPException(string.Format("Неизвестный тип сообщения {0}", messageType));
            }
        }

        /// <summary>
        /// Refreshes the shared holder first, then the receipt's own holder if one is set.
        /// </summary>
        public void RefreshConnection()
        {
            SharedDataHolder.Instance.DataHolder.RefreshConnection();
            if (ReceiptDataHolder != null)
                ReceiptDataHolder.RefreshConnection();
        }

        /// <summary>
        /// Refuses while the domain service blocks receipt opening or when the receipt is already
        /// open. A domain error raised during Receipt.Open is rethrown as MPException carrying
        /// LastMessage.
        /// </summary>
        public virtual void Open()
        {
            if (CashDeskDomainService.GetUniqueInstance().IsBlockReceiptOpening)
            {
                throw new MPException("Нужно закрыть смену!");
            }
            if (!IsOpen)
            {
                DomainMessageFlag = false;
                Receipt.Open();
                if (DomainMessageFlag)
                {
                    throw new MPException(LastMessage);
                }
            }
            else
            {
                throw new MPException("Чек уже открыт!");
            }
        }

        public virtual bool IsOpen
        {
            get
            {
                return Receipt != null && Receipt.IsOpen;
            }
        }

        public virtual bool IsPaymenting
        {
            get
            {
                return Receipt != null && Receipt.IsCancelPaymenting;
            }
        }

        public virtual bool IsPrinting
        {
            get
            {
                return Receipt != null && Receipt.IsPrinting;
            }
        }

        /// <summary>
        /// Has three modes. With isCancel set, payments are cancelled. In the normal mode, the type
        /// is set and the sum is paid. With replay set, nothing is sent and the method only waits
        /// for the result of the payment already under way. Every mode then polls for the outcome
        /// and reports it the same way.
        /// </summary>
        public virtual bool Payment(CashDeskPaymentType? paymentType, decimal sum, bool isCancel, bool replay, out bool isPrintError)
        {
            isPrintError = false;
            CheckCreated();
            DomainMessageFlag = false;
            if (isCancel)
            {
                // With a null type only CancelPayment runs, because the switch below then matches
                // no case; with a type, every listed payment goes through the cancel call for that
                // type under its cashier permission, and Card, Debit and Credit share the card
                // call.
                if (paymentType == null)
                {
                    Receipt.CancelPayment();
                }
                foreach (var paymentData in Receipt.Payments)
                {
                    switch (paymentType)
                    {
                        case CashDeskPaymentType.Cash:
                            Receipt.CancelCashPayment(paymentData, CashierPermissions.CancelCashPayment);
                            break;
                        case CashDeskPaymentType.Card:
                        case CashDeskPaymentType.Debit:
                        case CashDeskPaymentType.Credit:
                            Receipt.CancelCardPayment(paymentData, CashierPermissions.CancelCardPayment);
                            break;
                        case CashDeskPaymentType.Bonus:
                            Receipt.CancelBonusPayment(paymentData, CashierPermissions.CancelBonusPayment);
                            break;
                    }
                }
            }
            else if (!replay)
            {
                if (paymentType != null)
                {
                    Receipt.CurrentPaymentType = (CashDeskPaymentType)paymentType;
                }
                // Setting CurrentPaymentType can itself raise a domain error, in which case no
                // payment is sent.
                if (DomainMessageFlag)
                {
                    return false;
                }
                // The decimal sum is converted to hundredths: 12.34 becomes Money(1234).
                Receipt.Payment(new Money(100 * sum), null, null, null);
            }
            var bankTerminalErrorMessage = Receipt.BankTerminalErrorMessage;
            var printErrorInfo = Receipt.PrintErrorInfo;
            var question = Receipt.PaymentQuestion;
            var receiptQuestion = Receipt.ReceiptErrorQuestionInfo;
            int waitRounds = 0;
            // Waits in 100 ms steps while the receipt is paying and nothing has been reported.
            while (!DomainMessageFlag && Receipt.IsPaymenting && string.IsNullOrEmpty(bankTerminalErrorMessage)
                   && string.IsNullOrEmpty(printErrorInfo) && string.IsNullOrEmpty(question) && string.IsNullOrEmpty(receiptQuestion))
            {
                Thread.Sleep(100);
                bankTerminalErrorMessage = Receipt.BankTerminalErrorMessage;
                printErrorInfo = Receipt.PrintErrorInfo;
                question = Receipt.PaymentQuestion;
                receiptQuestion = Receipt.ReceiptErrorQuestionInfo;
                waitRounds++;
                // After more than 600 polls (about 60 s) the wait gives up, but only when neither
                // printing nor cancel-payment is in progress; while either is, it keeps waiting
                // with no limit.
                if (waitRounds > 600 && !IsPrinting && !IsPaymenting)
                {
                    LastMessage = "Не удается совершить операцию.";
                    return false;
                }
            }
            // Only one message is shown, checked in this order: bank terminal, print error,
            // payment question, receipt question. isPrintError is set only if the receipt is still
            // printing. The payment question is wrapped in a yes/no prompt, and the answer goes to
            // ResetReceiptError.
            if (!string.IsNullOrEmpty(printErrorInfo) || !string.IsNullOrEmpty(question) || !string.IsNullOrEmpty(receiptQuestion)
                || !string.IsNullOrEmpty(bankTerminalErrorMessage))
            {
                LastMessageType = ActionMessageType.Error;
                if (!string.IsNullOrEmpty(bankTerminalErrorMessage))
                {
                    LastMessage = bankTerminalErrorMessage;
                }
                else
                {
                    if (!string.IsNullOrEmpty(printErrorInfo))
                    {
                        LastMessage = printErrorInfo;
                        if (Receipt.IsPrinting)
                        {
                            isPrintError = true;
                        }
                    }
                    else if (!string.IsNullOrEmpty(question))
                    {
                        LastMessage = string.Format("Ошибка печати чека. {0} Если фискальный чек был напечатан, нажмите \"Да\". Если фискальный чек не был напечатан, нажмите \"Нет\".", question);
                    }
                    else if (!string.IsNullOrEmpty(receiptQuestion))
                    {
                        LastMessage = receiptQuestion;
                    }
                }
                return false;
            }
            // True when polling ended with no message and no domain error.
            return !DomainMessageFlag;
        }

        /// <summary>
        /// Waits for the receipt to be printed or closed and reports messages in the same order as
        /// Payment, minus the bank terminal. It does not call CheckCreated, so a Receipt must
        /// already exist.
        /// </summary>
        public virtual bool Print(out bool isPrintError)
        {
            isPrintError = false;
            var printError = Receipt.PrintErrorInfo;
            var question = Receipt.PaymentQuestion;
            var receiptQuestion = Receipt.ReceiptErrorQuestionInfo;
            DomainMessageFlag = false;
            int waitRounds = 0;
            // The loop ends once the receipt is printed, the receipt is closed, a domain error
            // arrives or any message appears.
            while (!DomainMessageFlag && !Receipt.IsPrinted && Receipt.IsOpen && string.IsNullOrEmpty(printError)
                   && string.IsNullOrEmpty(question) && string.IsNullOrEmpty(receiptQuestion))
            {
                Thread.Sleep(100);
                printError = Receipt.PrintErrorInfo;
                question = Receipt.PaymentQuestion;
                receiptQuestion = Receipt.ReceiptErrorQuestionInfo;
                waitRounds++;
                // The same 60-second limit as in Payment, again waived while printing or
                // cancel-payment is in progress.
                if (waitRounds > 600 && !IsPrinting && !IsPaymenting)
                {
                    LastMessage = "Не удается напечатать чек.";
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(printError) || !string.IsNullOrEmpty(question) || !string.IsNullOrEmpty(receiptQuestion))
            {
                LastMessageType = ActionMessageType.Error;
                if (!string.IsNullOrEmpty(printError))
                {
                    LastMessage = printError;
                    if (Receipt.IsPrinting)
                    {
                        isPrintError = true;
                    }
                }
                else if (!string.IsNullOrEmpty(question))
                {
                    LastMessage = string.Format("Ошибка печати чека. {0} Если фискальный чек был напечатан, нажмите \"Да\". Если фискальный чек не был напечатан, нажмите \"Нет\".", question);
                }
                else if (!string.IsNullOrEmpty(receiptQuestion))
                {
                    LastMessage = receiptQuestion;
                }
                return false;
            }
            return !DomainMessageFlag;
        }

        /// <summary>
        /// Answers the pending message in the order Print checks them. A print error is reset with
        /// result. A payment question maps true to Retry and false to RollBack. A receipt question
        /// is reset with result. Only the first pending one is answered per call, and a bank
        /// terminal message is not touched.
        /// </summary>
        public virtual void ResetReceiptError(bool result)
        {
            if (!string.IsNullOrEmpty(Receipt.PrintErrorInfo))
            {
                Receipt.ResetPrintErrorInfo(result);
            }
            else
            {
                if (!string.IsNullOrEmpty(Receipt.PaymentQuestion))
                {
                    Receipt.ResetPaymentQuestion(result ? PaymentQuestionAction.Retry : PaymentQuestionAction.RollBack);
                }
                else if (!string.IsNullOrEmpty(Receipt.ReceiptErrorQuestionInfo))
                {
                    Receipt.ResetReceiptErrorQuestionInfo(result);
                }
            }
        }

        public virtual CashDeskPaymentType PaymentType
        {
            get
            {
                // Needs an existing receipt.
                CheckCreated();
                return Receipt.CurrentPaymentType;
            }
        }

        /// <summary>
        /// Joins the session id and the system number padded to four digits: SessId 12 and
        /// SystemNumber 7 give "120007", which parses to 120007. The joined digits must fit in an
        /// int for int.Parse to succeed.
        /// </summary>
        public int GetTarsactionId()
        {
            SessionInfo sessionInfo = default;
            try
            {
                sessionInfo = Receipt.DomainCommon.SessionInfo;
            }
            catch (Exception)
            {
            }
            return int.Parse(String.Format("{0}{1:0000}", sessionInfo.SessId, Receipt.SystemNumber));
        }

        /// <summary>
        /// Adds an item by code with a default device and then switches info mode off, whatever the
        /// outcome. It returns true only when the domain returned true and no error event arrived.
        /// After an error event, LastMessage already holds the event text. A plain false gets a
        /// generic unknown-error message.
        /// </summary>
        public bool AddReceiptItem(string code)
        {
            CheckCreated();
            DomainMessageFlag = false;
            var result = Receipt.AddReceiptItem(code, default(Device), null, false, true);
            if (Receipt.IsReceiptItemInfoMode)
            {
                Receipt.IsReceiptItemInfoMode = false;
            }
            if (result && !DomainMessageFlag) return true;
            if (DomainMessageFlag) return false;
            if (!result)
            {
                LastMessageType = ActionMessageType.Error;
                LastMessage = "Неизвестная ошибка";
            }
            return result;
        }

        /// <summary>
        /// Same result pattern as AddReceiptItem, but for loading a discount card.
        /// </summary>
        public virtual bool AddDiscountCard(string code)
        {
            CheckCreated();
            DomainMessageFlag = false;
            var result = Receipt.LoadDiscountCard(code, default(Device), false);
            if (result && !DomainMessageFlag) return true;
            if (DomainMessageFlag) return false;
            if (!result)
            {
                LastMessageType = ActionMessageType.Error;
                LastMessage = "Неизвестная ошибка";
            }
            return false;
        }

        /// <summary>
        /// Cancels by item id with no cancel reason.
        /// </summary>
        public virtual bool CancelReceiptItem(int itemId)
        {
            return CancelReceiptItem(itemId, null);
        }

        /// <summary>
        /// Cancels the first item whose BarCode equals code and that is not yet cancelled, clearing
        /// any earlier cancel reason, and makes that item current. If none matches, a not-found
        /// error is reported.
        /// </summary>
        public virtual bool CancelReceiptItem(string code)
        {
            CheckCreated();
            DomainMessageFlag = false;
            foreach (var receiptItem in Receipt.ReceiptItems)
            {
                if (receiptItem.IsCancel ||
                    (receiptItem.BarCode.Equals(code) == false))
                    continue;

                Receipt.CancelReason = null;
                receiptItem.Cancel();
                if (DomainMessageFlag) return false;
                Receipt.CurrentReceiptItem = receiptItem;
                return true;
            }
            LastMessageType = ActionMessageType.Error;
            LastMessage = "Товар не найден";
            return false;
        }

        /// <summary>
        /// Unlike the barcode overload, this one does not skip already cancelled items, and it
        /// stores txtBinInfo as the cancel reason.
        /// </summary>
        internal virtual bool CancelReceiptItem(int itemId, TxtBinInfo txtBinInfo)
        {
            CheckCreated();
            DomainMessageFlag = false;
            for (int i = 0; i < Receipt.ReceiptItems.Length; i++)
            {
                var receiptItem = Receipt.ReceiptItems[i];
                if (receiptItem.ItemId == itemId)
                {
                    Receipt.CancelReason = txtBinInfo;
                    receiptItem.Cancel();
                    if (DomainMessageFlag) return false;
                    Receipt.CurrentReceiptItem = receiptItem;
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Repeats the domain cancel on every pass while the receipt stays open; a false return
        /// from Receipt.CancelReceipt counts as a domain error. isQuestion is set only for the two
        /// question kinds, which the caller answers through ResetReceiptError.
        /// </summary>
        public virtual bool CancelReceipt(out bool isQuestion)
        {
            isQuestion = false;
            CheckCreated();
            int cancelRounds = 0;
            DomainMessageFlag = false;
            while (Receipt.IsOpen)
            {
                Receipt.CancelReason = null;
                if (!Receipt.CancelReceipt())
                {
                    DomainMessageFlag = true;
                }
                var bankTerminalErrorMessage = Receipt.BankTerminalErrorMessage;
                var printError = Receipt.PrintErrorInfo;
                var question = Receipt.PaymentQuestion;
                var receiptQuestion = Receipt.ReceiptErrorQuestionInfo;
                // The inner wait is capped at 300 polls (about 30 s), with the same exemption
                // while printing or cancel-payment is in progress.
                int waitRounds = 0;
                while (!DomainMessageFlag && Receipt.IsPaymenting && string.IsNullOrEmpty(bankTerminalErrorMessage)
                       && string.IsNullOrEmpty(printError) && string.IsNullOrEmpty(question) && string.IsNullOrEmpty(receiptQuestion))
                {
                    Thread.Sleep(100);
                    bankTerminalErrorMessage = Receipt.BankTerminalErrorMessage;
                    printError = Receipt.PrintErrorInfo;
                    question = Receipt.PaymentQuestion;
                    receiptQuestion = Receipt.ReceiptErrorQuestionInfo;
                    waitRounds++;
                    if (waitRounds > 300 && !IsPrinting && !IsPaymenting)
                    {
                        LastMessage = "Не удается отменить чек";
                        return false;
                    }
                }
                if (!string.IsNullOrEmpty(printError) || !string.IsNullOrEmpty(question)
                    || !string.IsNullOrEmpty(receiptQuestion) || !string.IsNullOrEmpty(bankTerminalErrorMessage))
                {
                    LastMessageType = ActionMessageType.Error;
                    if (!string.IsNullOrEmpty(bankTerminalErrorMessage))
                    {
                        LastMessage = bankTerminalErrorMessage;
                    }
                    else if (!string.IsNullOrEmpty(printError))
                    {
                        LastMessage = printError;
                    }
                    else if (!string.IsNullOrEmpty(question))
                    {
                        LastMessage = string.Format("Ошибка печати чека. {0} Если фискальный чек был напечатан, нажмите \"Да\". Если фискальный чек не был напечатан, нажмите \"Нет\".", question);
                        isQuestion = true;
                    }
                    else if (!string.IsNullOrEmpty(receiptQuestion))
                    {
                        LastMessage = receiptQuestion;
                        isQuestion = true;
                    }
                    return false;
                }

                // After the first pass with no pending message, the wrapper detaches from
                // DomainCommon and drops it. From then on only a false return from
                // Receipt.CancelReceipt can raise DomainMessageFlag.
                if (this.DomainCommon != null)
                {
                    this.DomainCommon.MessageEvent -= this.OnDomainMessageEvent;
                    this.DomainCommon = null;
                }

                if (DomainMessageFlag) return !DomainMessageFlag;
                Thread.Sleep(100);
                cancelRounds++;
                // The outer loop also stops after more than 300 passes of at least 100 ms each,
                // unless printing or cancel-payment is in progress.
                if (cancelRounds > 300 && !IsPrinting && !IsPaymenting)
                {
                    LastMessage = "Не удается отменить чек";
                    return false;
                }
            }
            // A receipt that was already closed returns true at once without any domain call.
            return !DomainMessageFlag;
        }

        /// <summary>
        /// Converts hundredths to units: 1234 becomes 12.34. These sums do not null-check Receipt.
        /// </summary>
        public virtual decimal ReceiptSum => Receipt.ReceiptSum.DecimalAmount / 100;
        public virtual decimal RestSum => Receipt.RestSum.DecimalAmount / 100;
        public virtual decimal ChangeSum => Receipt.ChangeSum.DecimalAmount / 100;
        public virtual decimal PaymentedSum => Receipt.PaymentedSum.DecimalAmount / 100;
        public virtual decimal BonusPaymentSum => Receipt.BonusPaymentSum.DecimalAmount / 100;

        /// <summary>
        /// These use null-conditional access and yield 0 or null when the receipt, discount or
        /// client is absent.
        /// </summary>
        public virtual int CountReceiptItems => Receipt?.ReceiptItems?.Length ?? 0;
        public virtual string DiscountClientName => Receipt?.ReceiptDiscount?.Client?.ClientName;
        public virtual Money? ClientBonusSumma => Receipt?.ReceiptDiscount?.Client?.ClientBonusSumma;
        public virtual Money? RestBonusPayment => Receipt?.RestBonusPayment;
        public virtual int? DiscountClientId => Receipt?.ReceiptDiscount?.Client?.ClientId;

        public virtual Receipt.ReceiptItem CurentReceiptItem => Receipt?.CurrentReceiptItem;
        public virtual Receipt.ReceiptItem[] ReceiptItems => Receipt?.ReceiptItems;
    }
}
