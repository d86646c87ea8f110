/*
 * Runs a TCP server for one client at a time, which exchanges request, response and event messages
 * with this service and drives a single cash-desk receipt through a sale. Start prepares the
 * receipt and the listener. Each accepted connection replaces the previous one and is read packet
 * by packet on the accept callback's thread, where DataPacketProcessing hands each request to a
 * handler that fills a prebuilt response and pushes events to the same socket first. The handlers
 * share _curentReceipt, _domainCommon and _messageManager. Every message sent or received goes
 * through AddMessage, which stamps it with the receipt's transaction id, keeps it for replay and
 * logs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using QuaneRen.Globals;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain.Receipt;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain.Receipt.PaymentModule;
using QuaneRen.MP2003.CashDesk.Globals.Forms;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.Globals.CashDesk;
using QuaneRen.MP2003.Globals.LogEventCodes;
using QuaneRen.MP2003.MDSGlobals;
using ServerPosBcService.PosBcMessages;
using ServerPosBcService.PosBcMessages.Event;
using ServerPosBcService.PosBcMessages.Request;
using ServerPosBcService.PosBcMessages.Response;
using ServerPosBcService.ReceiptWrapper;

namespace ServerPosBcService
{
    /// <summary>
    /// CashDesk manager for accepting a client connection.
    /// </summary>
    public class CashDeskManager
    {
        #region PrivateData

        /// <summary>
        /// Lock taken only by Start and Stop, so those two cannot interleave; the packet loop, the
        /// handlers and the accept callback run without it.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// History of every message passed to AddMessage, in the order recorded, each stamped with
        /// the transaction id of the receipt that was current at that moment.
        /// ReplayCurrentReceiptsResponseMessage filters it to resend receipt lines. Nothing in this
        /// class removes entries.
        /// </summary>
        private readonly List<Message> _messages = new List<Message>();
        /// <summary>
        /// The listener, null before the first Start and again after Stop; its value is handed as
        /// state to each newly queued accept.
        /// </summary>
        private TcpListener _server;
        /// <summary>
        /// The connection being served now; a newly accepted client closes it first, so only the
        /// latest connection is read.
        /// </summary>
        private TcpClient _oldClient;
        /// <summary>
        /// Reads and writes framed packets on the client socket; a new instance is created on every
        /// Start.
        /// </summary>
        private MessageManager _messageManager;
        /// <summary>
        /// While false, the accept callback returns at once and every read loop stops at its next
        /// check, including the loops that wait for an answer to a callback question.
        /// </summary>
        private bool _isRun;
        /// <summary>
        /// The receipt for the current sale. SignOff and Terminate can set it to null, and
        /// OpenReciept creates a new one on the next coupon, customer or item request.
        /// </summary>
        private SimpleReceipt _curentReceipt;
        /// <summary>
        /// Domain services given to Start and cleared by Stop; handlers that call it after Stop
        /// throw, and their catch blocks turn that into an ERROR response.
        /// </summary>
        private DomainCommon _domainCommon;
        /// <summary>
        /// Set by some handlers at their start and cleared in their finally;
        /// QueryStatusResponseMessage reports it as the processing state.
        /// </summary>
        private bool _isRunRequest;
        /// <summary>
        /// Log prefix filled by AddMessage; for transaction id 42 the prefix is "~Tr-Id=42|~"
        /// followed directly by the message text.
        /// </summary>
        private string _localTransIdFormat = "~Tr-Id={0}|~";
        #endregion PrivateData

        #region Public methods

        /// <summary>
        /// Запуск сервера
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        /// <param name="domainCommon"></param>
        public void Start(string ipAddress, int port, DomainCommon domainCommon)
        {
            // Everything in Start runs with _sync held, including the modal dialogs below, so a
            // Stop from another thread waits until the operator has answered.
            lock (_sync)
            {
                // The server counts as stopped until the listener has actually started at the end
                // of this block.
                _isRun = false;
                _domainCommon = domainCommon;
                // Creating the receipt can find a receipt left open by an earlier run (IsOpen
                // true); that one is cancelled and replaced so the session begins without a
                // pending sale.
                _curentReceipt = new SimpleReceipt(SystemType.ScmCashDeskClientApp, _domainCommon);
                if (_curentReceipt.IsOpen)
                {
                    bool isQuestion;
                    // On success a new receipt object replaces the cancelled one. On failure
                    // isQuestion tells whether the problem can be settled by a yes/no decision or
                    // only reported.
                    if (_curentReceipt.CancelReceipt(out isQuestion))
                    {
                        _curentReceipt = new SimpleReceipt(SystemType.ScmCashDeskClientApp, _domainCommon);
                    }
                    else
                    {
                        //Требуется вызвать администратора
                        if (isQuestion)
                        {
                            // The question dialog appears on the machine running this service; its
                            // answer goes to ResetReceiptError. The receipt object is kept, so it
                            // may still be open.
                            MessageForm mf = new MessageForm();
                            _curentReceipt.ResetReceiptError(mf.ShowQuestion(_curentReceipt.LastMessage));
                        }
                        else
                        {
                            // Only an error is shown here; startup goes on with the receipt in
                            // whatever state the failed cancel left it.
                            MessageForm mf = new MessageForm();
                            mf.ShowError(_curentReceipt.LastMessage);
                        }
                    }
                }

                _messageManager = new MessageManager();
                // IPAddress.Parse throws FormatException for a malformed address and
                // TcpListener.Start throws SocketException when the port is taken; nothing here
                // catches them, so Start throws with _isRun still false.
                var ep = new IPEndPoint(IPAddress.Parse(ipAddress), port);
                _server = new TcpListener(ep);
                _server.Start();
                // _isRun is set before the first accept is queued, because the callback returns
                // without serving anyone while it is false.
                _isRun = true;
                // Устанавливаем обработчики асинхронной смены подключения.
                _server.BeginAcceptTcpClient(OnAcceptTcpClient, _server);
            }
        }

        /// <summary>
        /// Остановка сервера
        /// </summary>
        public void Stop()
        {
            // Same lock as Start, so the server cannot be stopped while Start is halfway through.
            lock (_sync)
            {
                // Clearing _isRun first makes the client read loop and any wait for a callback
                // answer end at their next check, and makes the accept callback fired by stopping
                // the listener return without touching the socket.
                _isRun = false;
                // The current receipt object is kept; only the domain reference is dropped, so
                // later handler calls into _domainCommon throw and report ERROR.
                _domainCommon = null;

                // Closing the served client can fail if the socket is already gone; the error is
                // ignored so the listener is still stopped. _oldClient itself keeps its reference.
                try
                {
                    if (_oldClient != null)
                    {
                        _oldClient.Close();
                    }
                }
                catch (Exception ex)
                {
                }

                if (_server != null)
                {
                    // A listening socket is not normally connected, so Disconnect is only reached
                    // in the unusual connected case, and its failure is ignored as well.
                    if (_server.Server != null && _server.Server.Connected)
                    {
                        try
                        {
                            _server.Server.Disconnect(false);
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // Stopping the listener completes the pending accept, whose callback then sees
                    // _isRun false. Setting _server to null makes a second Stop skip this block.
                    _server.Stop();
                    _server = null;
                }
            }
        }

        #endregion Public methods

        #region Private methods
        /// <summary>
        /// Новое подключение к клиенту
        /// </summary>
        /// <param name="result"></param>
        private void OnAcceptTcpClient(IAsyncResult result)
        {
            // Runs on a thread pool thread per accepted connection and stays here for the whole
            // life of that connection, because every request is handled synchronously inside the
            // read loop below. Any exception ends the connection and is logged, not rethrown.
            try
            {
                // After Stop, the callback for the cancelled accept returns here without calling
                // EndAcceptTcpClient.
                if (!_isRun)
                {
                    return;
                }

                // AsyncState is the listener passed when this accept was queued; for accepts
                // queued from here it is _server's value at that time, so after Stop has cleared
                // _server a later callback can get null and return.
                var server = result.AsyncState as TcpListener;
                if (server == null) return;
                // The next accept is queued before this connection is served, so another client
                // can connect at any time; its callback closes _oldClient, which ends this loop
                // when the socket reports disconnected or a read throws.
                server.BeginAcceptTcpClient(OnAcceptTcpClient, _server);
                // The using block disposes the client however the loop ends, including by
                // exception.
                using (TcpClient client = server.EndAcceptTcpClient(result))
                {
                    try
                    {
                        // The previous connection may already be closed by its peer, so a failure
                        // while closing it is ignored.
                        if (_oldClient != null)
                        {
                            _oldClient.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    // From here on, Stop and the next accepted connection close this client
                    // through _oldClient.
                    _oldClient = client;
                    // Runs until the peer disconnects or Stop clears _isRun; empty reads are
                    // skipped and the loop reads again. Handlers that wait for callback answers
                    // read from this same socket inside one iteration, so those answers never
                    // reach DataPacketProcessing.
                    while (client.Client.Connected && _isRun)
                    {
                        String readPaket = _messageManager.ReadPacket(client.Client);
                        if (!string.IsNullOrEmpty(readPaket))
                        {
                            DataPacketProcessing(readPaket, client);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex, this);
            }
        }

        /// <summary>
        /// Обработчик входящих сообщений
        /// </summary>
        /// <param name="readPaket"></param>
        /// <param name="client"></param>
        private void DataPacketProcessing(string readPaket, TcpClient client)
        {
            // The incoming message is recorded before the handler runs, so it carries the
            // transaction id of the receipt as it was when the request arrived.
            Message message = MessageHelper.ParseMessage(readPaket);
            AddMessage(message);
            // The response is prepared with the request's session id; each handler sets its
            // Object.
            Message sendMessage = new Message() { MessageType = MessageType.Response, SessionId = message.SessionId };
            // Only requests are answered. Events and responses from the client, including callback
            // answers that arrive outside a wait loop, are recorded and logged by AddMessage and
            // otherwise ignored.
            if (message.MessageType == MessageType.Request)
            {
                // Dispatch is on the runtime type of the payload, and each handler gets the same
                // object cast to its own type. A request type with no case leaves
                // sendMessage.Object unset, yet a response is still sent below.
                switch (message.Object)
                {
                    case AddCouponRequest _:
                        AddCouponResponseMessage(client, message.Object as AddCouponRequest, sendMessage);
                        break;
                    case AddCustomerRequest _:
                        AddCustomerResponseMessage(client, message.Object as AddCustomerRequest, sendMessage);
                        break;
                    case AddCustomerBirthdateRequest _:
                        AddCustomerBirthdateResponseMessage(client, message.Object as AddCustomerBirthdateRequest, sendMessage);
                        break;
                    case AddItemRequest _:
                        AddItemResponseMessage(client, message.Object as AddItemRequest, sendMessage);
                        break;
                    case AddReceiptLinesRequest _:
                        AddReceiptLinesResponseMessage(client, message.Object as AddReceiptLinesRequest, sendMessage);
                        break;
                    case AddTenderRequest _:
                        AddTenderResponseMessage(client, message.Object as AddTenderRequest, sendMessage);
                        break;
                    case ArchiveCurrentReceiptsRequest _:
                        ArchiveCurrentReceiptsResponseMessage(client, message.Object as ArchiveCurrentReceiptsRequest, sendMessage);
                        break;
                    case CancelActionRequest _:
                        CancelActionResponseMessage(client, message.Object as CancelActionRequest, sendMessage);
                        break;
                    case ContinueActionRequest _:
                        ContinueActionResponseMessage(client, message.Object as ContinueActionRequest, sendMessage);
                        break;
                    case GetTotalsRequest _:
                        GetTotalsResponseMessage(client, message.Object as GetTotalsRequest, sendMessage);
                        break;
                    case InitializeRequest _:
                        InitializeResponseMessage(client, message.Object as InitializeRequest, sendMessage);
                        break;
                    case InitializePrinterRequest _:
                        InitializePrinterResponseMessage(client, message.Object as InitializePrinterRequest, sendMessage);
                        break;
                    case PrintRequest _:
                        PrintResponseMessage(client, message.Object as PrintRequest, sendMessage);
                        break;
                    case PrintArchivedReceiptsRequest _:
                        PrintArchivedReceiptsResponseMessage(client, message.Object as PrintArchivedReceiptsRequest, sendMessage);
                        break;
                    case PrintCurrentReceiptsRequest _:
                        PrintCurrentReceiptsResponseMessage(client, message.Object as PrintCurrentReceiptsRequest, sendMessage);
                        break;
                    case PurgeArchivedReceiptsRequest _:
                        PurgeArchivedReceiptsResponseMessage(client, message.Object as PurgeArchivedReceiptsRequest, sendMessage);
                        break;
                    case QueryStatusRequest _:
                        QueryStatusResponseMessage(client, message.Object as QueryStatusRequest, sendMessage);
                        break;
                    case RemoveReceiptLinesRequest _:
                        RemoveReceiptLinesResponseMessage(client, message.Object as RemoveReceiptLinesRequest, sendMessage);
                        break;
                    case ReplayCurrentReceiptsRequest _:
                        ReplayCurrentReceiptsResponseMessage(client, message.Object as ReplayCurrentReceiptsRequest, sendMessage);
                        break;
                    case ReportStatusEventsRequest _:
                        ReportStatusEventsResponseMessage(client, message.Object as ReportStatusEventsRequest, sendMessage);
                        break;
                    case ReprintReceiptsRequest _:
                        ReprintReceiptsResponseMessage(client, message.Object as ReprintReceiptsRequest, sendMessage);
                        break;
                    case SignOffRequest _:
                        SignOffResponseMessage(client, message.Object as SignOffRequest, sendMessage);
                        break;
                    case StartTransactionRequest _:
                        StartTransactionResponseMessage(client, message.Object as StartTransactionRequest, sendMessage);
                        break;
                    case SuppressPaperReceiptRequest _:
                        SuppressPaperReceiptResponseMessage(client, message.Object as SuppressPaperReceiptRequest, sendMessage);
                        break;
                    case SuspendRequest _:
                        SuspendTransactionResponseMessage(client, message.Object as SuspendRequest, sendMessage);
                        break;
                    case TerminateRequest _:
                        TerminateResponseMessage(client, message.Object as TerminateRequest, sendMessage);
                        break;
                    case VoidLastItemRequest _:
                        VoidLastItemResponseMessage(client, message.Object as VoidLastItemRequest, sendMessage);
                        break;
                    case VoidTransactionRequest _:
                        VoidTransactionResponseMessage(client, message.Object as VoidTransactionRequest, sendMessage);
                        break;
                }

                // The response is sent only after the handler returns, so every event the handler
                // emitted (status, receipt lines, totals, callback questions) reaches the client
                // before the response to the request that caused it. The response is then recorded
                // with the transaction id of the receipt as it stands after the handler.
                String strMessage = MessageHelper.GetStrMessage(sendMessage);
                _messageManager.SendPaket(client.Client, strMessage);
                AddMessage(sendMessage);
            }
        }
        
        /// <summary>
        /// Добавление купона по скидке к чеку
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void AddCouponResponseMessage(TcpClient client, AddCouponRequest request, Message sendMessage)
        {
            // The response is created with the request id up front so the finally block can always
            // return it and record the id, whichever branch fails.
            AddCouponResponse response = new AddCouponResponse() { AddCouponResult = { RequestId = request.AddCouponResult.RequestId} };
            try
            {
                // A coupon can begin a sale: with no receipt or a closed one, OpenReciept creates
                // or opens one and resets its transaction flag.
                if (_curentReceipt == null || !_curentReceipt.IsOpen)
                {
                    OpenReciept();
                }

                // The null-conditional chain turns a missing identifier, barcode or scan label
                // into an empty string, which leads to the "coupon missing" error below.
                string barcode = request.AddCouponResult.CouponIdentifier?.BarCode?.ScanDataLabel ?? string.Empty;
                if (!string.IsNullOrEmpty(barcode))
                {
                    // CheckBarcode may shorten the value to a recognised prefix before it is
                    // handed to AddDiscountCard.
                    barcode = CheckBarcode(barcode);
                    if (_curentReceipt != null)
                    {
                        // A coupon is applied through the same discount card call used for
                        // customers; success reports one coupon item whose identifier is the
                        // processed barcode.
                        if (_curentReceipt.AddDiscountCard(barcode))
                        {
                            response.AddCouponResult.CouponItem = new CouponItem()
                                {ItemIdentifier = barcode, Quantity = 1m};
                            //Старт транзакции
                            if (!_curentReceipt.IsStartTransaction)
                            {
                                // The Start event is sent once per sale:
                                // SendTransactionStatusEvent sets IsStartTransaction, so later
                                // coupons, customers or items in the same sale skip it.
                                SendTransactionStatusEvent(client, sendMessage.SessionId, request.AddCouponResult.RequestId, TransactionStatusStatus.Start);
                            }
                            //Отсылаем состояние чека
                            SendRecieptInfo(client, sendMessage.SessionId);
                            //Отсылаем сумму чека
                            SendTotalEvent(client, sendMessage.SessionId, request.AddCouponResult.RequestId, 0m);
                        }
                        else
                        {
                            // Every failure branch of this handler uses the same error code; only
                            // the message text tells them apart.
                            response.AddCouponResult.ExceptionResult = new ExceptionResponseResult()
                                { ErrorCode = "NO_ITEM_MATCH_FOR_COUPON", Message = _curentReceipt.LastMessage};
                        }
                    }
                    else
                    {
                        response.AddCouponResult.ExceptionResult = new ExceptionResponseResult()
                            { ErrorCode = "NO_ITEM_MATCH_FOR_COUPON", Message = $"Не удается открыть чек!"};
                    }
                }
                else
                {
                    response.AddCouponResult.ExceptionResult = new ExceptionResponseResult()
                        { ErrorCode = "NO_ITEM_MATCH_FOR_COUPON", Message = $"Купон отсутствует!" };
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step, OpenReciept included, become an error response instead
                // of reaching the read loop.
                response.AddCouponResult.ExceptionResult = new ExceptionResponseResult()
                    { ErrorCode = "NO_ITEM_MATCH_FOR_COUPON", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                _isRunRequest = false;
                // Recording the id lets later handlers that receive request id 0 (Initialize,
                // InitializePrinter, QueryStatus, SignOff, Terminate) fall back to it.
                RequestHelper.SetRequestId(response.AddCouponResult.RequestId);
            }
        }

        /// <summary>
        /// Добавление клиента к чеку
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void AddCustomerResponseMessage(TcpClient client, AddCustomerRequest request, Message sendMessage)
        {
            // QueryStatusResponseMessage reports processing while this flag is set; the finally
            // clears it.
            _isRunRequest = true;
            AddCustomerResponse response = new AddCustomerResponse() { AddCustomerResult = { RequestId = request.AddCustomerResult.RequestId } };
            try
            {
                if (_curentReceipt == null || !_curentReceipt.IsOpen)
                {
                    OpenReciept();
                }

                // The card number comes from the scanned barcode first and the typed customer id
                // second; with neither, the response reports that the customer is missing.
                string cardNumber = request.AddCustomerResult.CustomerIdentifier?.BarCode?.ScanDataLabel;
                if (string.IsNullOrEmpty(cardNumber))
                {
                    cardNumber = request.AddCustomerResult.CustomerIdentifier?.CustomerId;
                }
                
                if (!string.IsNullOrEmpty(cardNumber))
                {
                    cardNumber = CheckBarcode(cardNumber);
                    if (_curentReceipt != null)
                    {
                        // On success the customer id and name are read back from the receipt after
                        // AddDiscountCard and sent both in a CustomerEvent and in the response.
                        if (_curentReceipt.AddDiscountCard(cardNumber))
                        {
                            response.AddCustomerResult.CustomerInfo =
                                new CustomerInfo() {CustomerId = _curentReceipt.DiscountClientId, Name = _curentReceipt.DiscountClientName};
                            //Старт транзакции
                            if (!_curentReceipt.IsStartTransaction)
                            {
                                SendTransactionStatusEvent(client, sendMessage.SessionId, request.AddCustomerResult.RequestId, TransactionStatusStatus.Start);
                            }
                            // Clients see the events in this order: transaction start (first time
                            // only), customer, loyalty and body lines, then totals, and finally
                            // the response.
                            SendCustomerEvent(client, sendMessage.SessionId, request.AddCustomerResult.RequestId, response.AddCustomerResult.CustomerInfo);
                            //Отсылаем состояние чека
                            SendRecieptInfo(client, sendMessage.SessionId);
                            //Отсылаем сумму чека
                            SendTotalEvent(client, sendMessage.SessionId, request.AddCustomerResult.RequestId, 0m);
                        }
                        else
                        {
                            response.AddCustomerResult.ExceptionResult = new ExceptionResponseResult()
                                { ErrorCode = "ITEM_NOT_FOUND", Message = _curentReceipt.LastMessage};
                        }
                    }
                    else
                    {
                        response.AddCustomerResult.ExceptionResult = new ExceptionResponseResult()
                            { ErrorCode = "ITEM_NOT_FOUND", Message = $"Не удается открыть чек!" };
                    }
                }
                else
                {
                    response.AddCustomerResult.ExceptionResult =
                         new ExceptionResponseResult() { ErrorCode = "ITEM_NOT_FOUND", Message = $"Клиент отсутствует!" };
                }
            }
            catch (Exception ex)
            {
                response.AddCustomerResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ITEM_NOT_FOUND", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                _isRunRequest = false;
                RequestHelper.SetRequestId(response.AddCustomerResult.RequestId);
            }
        }

        /// <summary>
        /// Ввод даты рождения клиента
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void AddCustomerBirthdateResponseMessage(TcpClient client, AddCustomerBirthdateRequest request, Message sendMessage)
        {
            AddCustomerBirthdateResponse response = new AddCustomerBirthdateResponse() { AddCustomerBirthdateResult = { RequestId = request.AddCustomerBirthdateResult.RequestId } };
            try
            {
                // With no receipt object this assignment throws and the response carries ERROR.
                // OpenReciept clears the value when a new sale is opened.
                _curentReceipt.ClientBirthdate = request.AddCustomerBirthdateResult.CustomerBirthdate;
            }
            catch (Exception ex)
            {
                response.AddCustomerBirthdateResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.AddCustomerBirthdateResult.RequestId);
            }
        }

        /// <summary>
        /// Добавление товара к чеку
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void AddItemResponseMessage(TcpClient client, AddItemRequest request, Message sendMessage)
        {
            //Вес в граммах
            const int weightMultiplier = 1000;
            //Сумма в копейках
            const int currencyMultiplier = 100;
            // One handler covers both adding and voiding an item, chosen by VoidFlag. Reported
            // weights are divided by weightMultiplier and prices by currencyMultiplier; weight
            // checks and quantity rules apply only on the add path.
            _isRunRequest = true;
            AddItemResponse response = new AddItemResponse() { AddItemResult = { RequestId = request.AddItemResult.RequestId} };
            try
            {
                // As with coupons and customers, the first item of a sale opens the receipt.
                if (_curentReceipt == null || !_curentReceipt.IsOpen)
                {
                    OpenReciept();
                }
                // The scanned barcode is preferred and the keyed item id is the fallback; if both
                // are empty the response is ITEM_NOT_FOUND.
                string barcode = request.AddItemResult.ItemIdentifier?.BarCode?.ScanDataLabel;
                if (string.IsNullOrEmpty(barcode))
                {
                    barcode = request.AddItemResult.ItemIdentifier?.KeyedItemId;
                }

                if (!string.IsNullOrEmpty(barcode))
                {
                    //Оставляем первые две цифры, все остальные удаляем
                    barcode = CheckBarcode(barcode);

                    if (_curentReceipt != null)
                    {
                        //Отмена товара
                        if (request.AddItemResult.ItemIdentifier.VoidFlag != null && request.AddItemResult.ItemIdentifier.VoidFlag.Value)
                        {
                            // Void path: the line is cancelled by barcode, and the LineItem then
                            // describes CurentReceiptItem. Count items report their amount as
                            // Quantity; other types report amount divided by weightMultiplier, and
                            // weight items also carry it as Weight. ExtendedPrice is TotalCost
                            // divided by currencyMultiplier; RestrictedAge comes from the package
                            // property, 0 when there is no current item.
                            if (_curentReceipt.CancelReceiptItem(barcode))
                            {
                                response.AddItemResult.LineItem = new LineItem()
                                {
                                    ItemIdentifier = _curentReceipt.CurentReceiptItem?.BarCode ?? string.Empty,
                                    VoidFlag = true,
                                    Quantity =
                                        _curentReceipt.CurentReceiptItem?.Count.Type == Quantity.QuantityTypes.Count
                                            ? _curentReceipt.CurentReceiptItem.Count.Amount
                                            : _curentReceipt.CurentReceiptItem?.Count.Amount / weightMultiplier ?? 0,
                                    Description =
                                        _curentReceipt.CurentReceiptItem?.ArticleNameForView ?? string.Empty,
                                    ExtendedPrice =
                                        _curentReceipt.CurentReceiptItem?.TotalCost.DecimalAmount /
                                        currencyMultiplier ?? 0,
                                    Weight =
                                        _curentReceipt.CurentReceiptItem?.Count.Type == Quantity.QuantityTypes.Weight
                                            ? _curentReceipt.CurentReceiptItem.Count.Amount / weightMultiplier
                                            : 0,
                                    RestrictedAge = _curentReceipt.CurentReceiptItem?.CurrentPackage.GetNumberProperty(SyncConst.NumProperty.PropertyKey.RestrictedAge) ?? 0
                                };
                                //Отсылаем состояние чека
                                SendRecieptInfo(client, sendMessage.SessionId);
                                //Отсылаем сумму чека
                                SendTotalEvent(client, sendMessage.SessionId, request.AddItemResult.RequestId, 0m);
                            }
                            else
                            {
                                // On a failed cancel the add block below is still skipped because
                                // VoidFlag is true.
                                response.AddItemResult.ExceptionResult = new ExceptionResponseResult()
                                    { ErrorCode = "ITEM_NOT_FOUND", Message = _curentReceipt.LastMessage};
                            }
                        }
                    }

                    //Добавление товара.
                    if (_curentReceipt != null && (request.AddItemResult.ItemIdentifier.VoidFlag == null || !request.AddItemResult.ItemIdentifier.VoidFlag.Value))
                    {
                        // The article lookup here only serves the checks below; the line itself is
                        // added by barcode through AddReceiptItem.
                        Article art;
                        if (_domainCommon.GetArtInfo(barcode, out art))
                        {
                            // A weight article whose catalogue count is zero needs a weight from
                            // the request: with neither ScaleWeight nor Weight, the response is
                            // INVALID_ARGUMENT:ITEM_WEIGHT_REQUIRED and the method returns, with
                            // the finally still assigning the response.
                            if (art.Pack.QuantityType == Quantity.QuantityTypes.Weight && art.Count == new Quantity(0, Quantity.QuantityTypes.Weight))
                            {
                                if (request.AddItemResult.ItemIdentifier.ScaleWeight == null)
                                {
                                    if (request.AddItemResult.ItemIdentifier.Weight == null)
                                    {
                                        response.AddItemResult.ExceptionResult = new ExceptionResponseResult()
                                        { ErrorCode = "INVALID_ARGUMENT:ITEM_WEIGHT_REQUIRED", Message = $"Не указан вес товара!" };
                                        return;
                                    }
                                }
                            }

                            // An article with a nonzero AdditionCount property needs an explicit
                            // quantity; without one the response is
                            // INVALID_ARGUMENT:ITEM_QUANTITY_REQUIRED and nothing is added.
                            if (request.AddItemResult.ItemIdentifier.Quantity == null && art.Pack.GetNumberProperty(SyncConst.NumProperty.PropertyKey.AdditionCount) != 0)
                            {
                                response.AddItemResult.ExceptionResult = new ExceptionResponseResult()
                                { ErrorCode = "INVALID_ARGUMENT:ITEM_QUANTITY_REQUIRED", Message = $"Не указано количество товара!" };
                                return;
                            }
                        }
                        else
                        {
                            // A failed lookup sets ITEM_NOT_FOUND but does not return;
                            // AddReceiptItem below still runs, and on its failure this error is
                            // replaced, while on its success it stays in the response next to the
                            // line item.
                            response.AddItemResult.ExceptionResult = new ExceptionResponseResult()
                            { ErrorCode = "ITEM_NOT_FOUND", Message = _curentReceipt.LastMessage };
                        }

                       
                        // The code below adjusts and reports CurentReceiptItem as the line just
                        // added by barcode.
                        if (_curentReceipt.AddReceiptItem(barcode))
                        {
                            // For items not counted by weight, a request Quantity adds Quantity -
                            // 1: with Quantity 3 and a count of 1 after adding, the line ends at
                            // 3. Weight items ignore Quantity; Weight is used before ScaleWeight,
                            // each divided by weightMultiplier and added as a weight quantity.
                            if (request.AddItemResult.ItemIdentifier.Quantity != null && _curentReceipt.CurentReceiptItem.Count.Type != Quantity.QuantityTypes.Weight)
                            {
                                _curentReceipt.CurentReceiptItem.Count += new Quantity(request.AddItemResult.ItemIdentifier.Quantity.Value - 1, Quantity.QuantityTypes.Count);
                            }
                            else
                            {
                                if (request.AddItemResult.ItemIdentifier.Weight != null)
                                {
                                    _curentReceipt.CurentReceiptItem.Count += new Quantity(request.AddItemResult.ItemIdentifier.Weight.Value / weightMultiplier, Quantity.QuantityTypes.Weight);
                                }
                                else if (request.AddItemResult.ItemIdentifier.ScaleWeight != null)
                                {
                                    _curentReceipt.CurentReceiptItem.Count += new Quantity(request.AddItemResult.ItemIdentifier.ScaleWeight.Value / weightMultiplier, Quantity.QuantityTypes.Weight);
                                }
                            }

                            // The same mapping as the void path, with VoidFlag false.
                            response.AddItemResult.LineItem = new LineItem()
                            {
                                ItemIdentifier = _curentReceipt.CurentReceiptItem?.BarCode ?? string.Empty,
                                VoidFlag = false,
                                Quantity = _curentReceipt.CurentReceiptItem?.Count.Type == Quantity.QuantityTypes.Count
                                    ? _curentReceipt.CurentReceiptItem.Count.Amount
                                    : _curentReceipt.CurentReceiptItem?.Count.Amount / weightMultiplier ?? 0,
                                Description = _curentReceipt.CurentReceiptItem?.ArticleNameForView ?? string.Empty,
                                ExtendedPrice =
                                    _curentReceipt.CurentReceiptItem?.TotalCost.DecimalAmount /
                                    currencyMultiplier ?? 0,
                                Weight =
                                    _curentReceipt.CurentReceiptItem?.Count.Type == Quantity.QuantityTypes.Weight
                                        ? _curentReceipt.CurentReceiptItem.Count.Amount / weightMultiplier
                                        : 0,
                                RestrictedAge = _curentReceipt.CurentReceiptItem?.CurrentPackage.GetNumberProperty(SyncConst.NumProperty.PropertyKey.RestrictedAge) ?? 0
                            };
                            //Старт транзакции
                            if (!_curentReceipt.IsStartTransaction)
                            {
                                // The first item of a sale triggers the Start event, which also
                                // sends the header lines.
                                SendTransactionStatusEvent(client, sendMessage.SessionId, request.AddItemResult.RequestId, TransactionStatusStatus.Start);
                            }

                            //Отправка информации о продаже товара идентификатору информационного блока чека
                            List<FormattedReceiptLine> formattedReceiptLines = new List<FormattedReceiptLine>();
                            {
                                // One left-aligned ItemSale body line with the article's display
                                // name, sent as an Add. SendRecieptInfo below then resends every
                                // item's full body as a Modify.
                                var line = new FormattedReceiptLine()
                                {
                                    Feeds = 1,
                                    TextReceiptLine = new TextReceiptLine()
                                    {
                                        Text = _curentReceipt?.CurentReceiptItem?.ArticleNameForView ?? string.Empty,
                                    }
                                };
                                line.SetAlign(FormattedReceiptLineAlign.Left);
                                line.SetLineCategory(FormattedReceiptLineCategory.LineItem);
                                line.SetLineType(FormattedReceiptLineType.ItemSale);
                                formattedReceiptLines.Add(line);
                            }

                            // The line group is the receipt item's ItemId, or the request id when
                            // there is no current item, so later Modify events for the item target
                            // this group.
                            SendPosReceiptEvent(client, sendMessage.SessionId,
                                request.AddItemResult.RequestId,
                                _curentReceipt?.CurentReceiptItem?.ItemId ?? request.AddItemResult.RequestId,
                                PosReceiptEventSection.Body, formattedReceiptLines,
                                UpdateType.Add);
                            //Отсылаем состояние чека
                            SendRecieptInfo(client, sendMessage.SessionId);
                            //Отсылаем сумму чека
                            SendTotalEvent(client, sendMessage.SessionId, request.AddItemResult.RequestId, 0m);
                        }
                        else
                        {
                            response.AddItemResult.ExceptionResult = new ExceptionResponseResult()
                                { ErrorCode = "ITEM_NOT_FOUND", Message = _curentReceipt.LastMessage };
                        }
                    }
                    else if (_curentReceipt == null)
                    {
                        // Reached only when there is no receipt object; with a receipt and
                        // VoidFlag set, the void branch has already decided the result.
                        response.AddItemResult.ExceptionResult = new ExceptionResponseResult()
                            { ErrorCode = "ITEM_NOT_FOUND", Message = $"Не удается открыть чек!" };
                    }
                   
                }
                else
                {
                    // An item request with no barcode and no keyed id ends here with
                    // ITEM_NOT_FOUND.
                    response.AddItemResult.ExceptionResult =
                        new ExceptionResponseResult() { ErrorCode = "ITEM_NOT_FOUND", Message = $"Купон отсутствует!" };
                }
            }
            catch (Exception ex)
            {
                response.AddItemResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ITEM_NOT_FOUND", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                _isRunRequest = false;
                RequestHelper.SetRequestId(response.AddItemResult.RequestId);
            }
        }

        /// <summary>
        /// The request is acknowledged with an empty response carrying its id; no receipt lines are
        /// changed.
        /// </summary>
        private void AddReceiptLinesResponseMessage(TcpClient client, AddReceiptLinesRequest request, Message sendMessage)
        {
            AddReceiptLinesResponse response = new AddReceiptLinesResponse() { AddReceiptLinesResult = { RequestId = request.AddReceiptLinesResult.RequestId } };
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.AddReceiptLinesResult.RequestId);
        }

        /// <summary>
        /// Добавить тендер
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void AddTenderResponseMessage(TcpClient client, AddTenderRequest request, Message sendMessage)
        {
            // Tender kinds are checked in a fixed order, Cash, Debit, then Credit, and the first
            // non-null one is used; a request with none of them is rejected as an unsupported
            // payment type.
            _isRunRequest = true;
            AddTenderResponse response = new AddTenderResponse() { AddTenderResult = { RequestId = request.AddTenderResult.RequestId } };
            try
            {
                decimal sum = 0m;
                CashDeskPaymentType? paymentType = null;
                bool isVoidFlag = false;
                string lineItemType = string.Empty;
                if (request.AddTenderResult.Cash != null)
                {
                    sum = request.AddTenderResult.Cash.Amount;
                    paymentType = CashDeskPaymentType.Cash;
                    isVoidFlag = request.AddTenderResult.Cash.IsVoid;
                    lineItemType = "Cash";
                }
                else if (request.AddTenderResult.Debit != null)
                {
                    sum = request.AddTenderResult.Debit.Amount;
                    paymentType = CashDeskPaymentType.Debit;
                    isVoidFlag = request.AddTenderResult.Debit.IsVoid;
                    lineItemType = "Debit";
                }
                else if (request.AddTenderResult.Credit != null)
                {
                    // Only credit amounts are divided by 100m: Credit.Amount 2599 gives sum 25.99,
                    // while a cash or debit amount of 25.99 is used as is. That sum goes to the
                    // payment call, CashInfo.Amount and the totals call.
                    sum = request.AddTenderResult.Credit.Amount / 100m;
                    paymentType = CashDeskPaymentType.Credit;
                    isVoidFlag = request.AddTenderResult.Credit.IsVoid;
                    lineItemType = "Credit";
                }
                else
                {
                    response.AddTenderResult.ExceptionResult = new ExceptionResponseResult()
                    { ErrorCode = "ERROR", Message = $"Тип оплаты не поддерживается!" };
                    return;
                }


                // The chosen tender's IsVoid picks between adding and cancelling a payment; both
                // go through PaymentReceipt, which can pause to ask the client about a failure
                // before returning.
                if (!isVoidFlag)
                {
                    if (PaymentReceipt(client, request.AddTenderResult.RequestId, sendMessage, paymentType, sum, false))
                    {
                        //Отсылаем состояние чека
                        SendRecieptInfo(client, sendMessage.SessionId);
                        //Отсылаем сумму чека
                        SendTotalEvent(client, sendMessage.SessionId, request.AddTenderResult.RequestId, sum);
                        // BalanceDueSatisfied is true once RestSum is zero, and Change is only
                        // filled for cash: with RestSum 0 and ChangeSum 5, a cash tender reports
                        // Change 5 and a debit tender reports 0.
                        response.AddTenderResult.CashInfo = new CashInfo()
                        {
                            Amount = sum,
                            VoidFlag = false,
                            BalanceDueSatisfied = _curentReceipt.RestSum == 0,
                            Change = (paymentType == CashDeskPaymentType.Cash) ? _curentReceipt.ChangeSum : 0m
                        };
                        response.AddTenderResult.CashInfo.LineItemType = lineItemType;

                        // A fully paid receipt is printed straight away, and the End event, which
                        // clears IsStartTransaction, follows only a successful print. If printing
                        // fails after any retries, CashInfo is dropped and the response asks the
                        // client to repeat.
                        if (_curentReceipt.RestSum == 0)
                        {
                            if (PrintReceipt(client, request.AddTenderResult.RequestId, sendMessage))
                            {
                                SendTransactionStatusEvent(client, sendMessage.SessionId, request.AddTenderResult.RequestId, TransactionStatusStatus.End);
                            }
                            else
                            {
                                response.AddTenderResult.CashInfo = null;
                                response.AddTenderResult.ExceptionResult = new ExceptionResponseResult()
                                { ErrorCode = "ERROR", Message = $"{_curentReceipt.LastMessage} Не удалось распечатать чек! Повторите еще!" };
                            }
                        }
                    }
                    else
                    {
                        // A failed payment reports the receipt's last message.
                        response.AddTenderResult.ExceptionResult = new ExceptionResponseResult()
                        {
                            ErrorCode = "ERROR",
                            Message = $"{_curentReceipt.LastMessage}"
                        };
                    }
                }
                else
                {
                    // Cancelling a payment goes through the same call with isCancel true; there is
                    // no printing or End event here, even when RestSum becomes zero.
                    if (PaymentReceipt(client, request.AddTenderResult.RequestId, sendMessage, paymentType, sum, true))
                    {
                        //Отсылаем состояние чека
                        SendRecieptInfo(client, sendMessage.SessionId);
                        //Отсылаем сумму чека
                        SendTotalEvent(client, sendMessage.SessionId, request.AddTenderResult.RequestId, sum);
                        response.AddTenderResult.CashInfo = new CashInfo()
                        {
                            Amount = sum,
                            VoidFlag = true,
                            BalanceDueSatisfied = _curentReceipt.RestSum == 0,
                            Change = (paymentType == CashDeskPaymentType.Cash) ? _curentReceipt.ChangeSum : 0m
                        };
                        response.AddTenderResult.CashInfo.LineItemType = lineItemType;
                    }
                    else
                    {
                        response.AddTenderResult.ExceptionResult = new ExceptionResponseResult()
                            { ErrorCode = "ERROR", Message = $"Не удается совершить отмену оплаты! {_curentReceipt.LastMessage}" };
                    }
                }
            }
            catch (Exception ex)
            {
                response.AddTenderResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                _isRunRequest = false;
                RequestHelper.SetRequestId(response.AddTenderResult.RequestId);
            }
        }

        /// <summary>
        /// The request is acknowledged with its id only; no receipts are archived here.
        /// </summary>
        private void ArchiveCurrentReceiptsResponseMessage(TcpClient client, ArchiveCurrentReceiptsRequest request, Message sendMessage)
        {
            ArchiveCurrentReceiptsResponse response = new ArchiveCurrentReceiptsResponse() { ArchiveCurrentReceiptsResult = { RequestId = request.ArchiveCurrentReceiptsResult.RequestId } };
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.ArchiveCurrentReceiptsResult.RequestId);
        }

        /// <summary>
        /// CancelAction is always refused with an "operation not supported" error.
        /// </summary>
        private void CancelActionResponseMessage(TcpClient client, CancelActionRequest request, Message sendMessage)
        {
            CancelActionResponse response = new CancelActionResponse() { CancelActionResult = { RequestId = request.CancelActionResult.RequestId } };
            response.CancelActionResult.ExceptionResult =
                new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"Операция не поддерживается!" };
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.CancelActionResult.RequestId);
        }

        /// <summary>
        /// The request is acknowledged with its id only.
        /// </summary>
        private void ContinueActionResponseMessage(TcpClient client, ContinueActionRequest request, Message sendMessage)
        {
            ContinueActionResponse response = new ContinueActionResponse() { ContinueActionResult = { RequestId = request.ContinueActionResult.RequestId } };
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.ContinueActionResult.RequestId);
        }

        /// <summary>
        /// Получить данные для печати чека
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void GetTotalsResponseMessage(TcpClient client, GetTotalsRequest request, Message sendMessage)
        {
            // The totals come from the current receipt: Total and SubTotal are both ReceiptSum,
            // TotalSavings is PaymentedSum, and Tax, coupon fields and TenderApplied are zero.
            // SendTotalEvent fills the same fields, except that it sets TenderApplied to
            // PaymentedSum. With no receipt the response is an error.
            GetTotalsResponse response = new GetTotalsResponse() { GetTotalsResult = { RequestId = request.GetTotalsResult.RequestId } };
            try
            {
                if (_curentReceipt != null)
                {
                    response.GetTotalsResult.TransactionTotals = new TransactionTotals()
                    {
                        Total = _curentReceipt.ReceiptSum,
                        SubTotal = _curentReceipt.ReceiptSum,
                        Tax = 0m,
                        BalanceDue = _curentReceipt.RestSum,
                        ChangeDue = _curentReceipt.ChangeSum,
                        CouponTotal = 0m,
                        TotalItems = _curentReceipt.CountReceiptItems,
                        TotalCoupons = 0,
                        TotalSavings = _curentReceipt.PaymentedSum,
                        TenderApplied = 0m
                    };
                }
                else
                {
                    response.GetTotalsResult.ExceptionResult =
                        new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"Отсутствует чек!" };
                }
            }
            catch (Exception ex)
            {
                response.GetTotalsResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.GetTotalsResult.RequestId);
            }
        }

        /// <summary>
        /// Инициализировать станцию
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void InitializeResponseMessage(TcpClient client, InitializeRequest request, Message sendMessage)
        {
            // A request id of 0 is replaced by the last id recorded in RequestHelper, and the
            // status events below carry the same id as the response.
            _isRunRequest = true;
            int lastRequestId = RequestHelper.GetRequestId();
            InitializeResponse response = new InitializeResponse() {InitializeResult = { RequestId = request.InitializeResult.RequestId == 0 ? lastRequestId : request.InitializeResult.RequestId } };
            try
            {
                // The two PosStatus events, connecting and connected, are always sent before the
                // work day is opened. The third, initialized, follows only if OpenWorkDay
                // succeeds; otherwise the response carries the domain's last message.
                SendPosBcStatusEvent(client, sendMessage.SessionId, response.InitializeResult.RequestId, PosBcStatusType.PosStatus, $"Подключение к POS-системе", SeverityType.Info, DeviceStatusType.ConnectingToPos, PrinterStatusType.Initialized);
                SendPosBcStatusEvent(client, sendMessage.SessionId, response.InitializeResult.RequestId, PosBcStatusType.PosStatus, $"POS-система подключена", SeverityType.Info, DeviceStatusType.ConnectedToPos, PrinterStatusType.Initialized);
                if (_domainCommon.OpenWorkDay())
                {
                    SendPosBcStatusEvent(client, sendMessage.SessionId, response.InitializeResult.RequestId, PosBcStatusType.PosStatus, $"POS-система инициализирована", SeverityType.Info, DeviceStatusType.PosResourcesInitislized, PrinterStatusType.Initialized);
                }
                else
                {
                    response.InitializeResult.ExceptionResult =
                        new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{_domainCommon.LastMessage}" };
                }
            }
            catch (Exception ex)
            {
                response.InitializeResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                _isRunRequest = false;
                RequestHelper.SetRequestId(response.InitializeResult.RequestId);
            }
        }

        private void InitializePrinterResponseMessage(TcpClient client, InitializePrinterRequest request, Message sendMessage)
        {
            // Only the request id fallback applies; nothing is done to a printer.
            int lastRequestId = RequestHelper.GetRequestId();
            InitializePrinterResponse response = new InitializePrinterResponse() {InitializePrinterResult = { RequestId = request.InitializePrinterResult.RequestId == 0 ? lastRequestId : request.InitializePrinterResult.RequestId} };
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.InitializePrinterResult.RequestId);
        }

        private void PrintResponseMessage(TcpClient client, PrintRequest request, Message sendMessage)
        {
            // Acknowledged with the request id; nothing is printed here.
            PrintResponse response = new PrintResponse() { PrintResult = { RequestId = request.PrintResult.RequestId } };
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.PrintResult.RequestId);
        }

        private void PrintArchivedReceiptsResponseMessage(TcpClient client, PrintArchivedReceiptsRequest request, Message sendMessage)
        {
            // There is no try/catch here, so an exception from the domain call escapes to
            // OnAcceptTcpClient, which logs it and ends the connection without sending a response.
            PrintArchivedReceiptsResponse response = new PrintArchivedReceiptsResponse() { PrintArchivedReceiptsResult = { RequestId = request.PrintArchivedReceiptsResult.RequestId } };
            //Печать Х-отчета
            if (!_domainCommon.PrintXReport())
            {
                response.PrintArchivedReceiptsResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{_domainCommon.LastMessage}" };
            }

            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.PrintArchivedReceiptsResult.RequestId);
        }

        private void PrintCurrentReceiptsResponseMessage(TcpClient client, PrintCurrentReceiptsRequest request, Message sendMessage)
        {
            // Nothing is printed here; the handler only reports an error when there is no receipt
            // or a balance is still due. Paid receipts are printed by AddTender or Reprint.
            PrintCurrentReceiptsResponse response = new PrintCurrentReceiptsResponse() { PrintCurrentReceiptsResult = { RequestId = request.PrintCurrentReceiptsResult.RequestId } };
            try
            {
                if (_curentReceipt == null || _curentReceipt.RestSum != 0)
                {
                    response.PrintCurrentReceiptsResult.ExceptionResult =
                        new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"Нет оплаченого чека для печати!" };
                }
            }
            catch (Exception ex)
            {
                response.PrintCurrentReceiptsResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.PrintCurrentReceiptsResult.RequestId);
            }
        }

        private void PurgeArchivedReceiptsResponseMessage(TcpClient client, PurgeArchivedReceiptsRequest request, Message sendMessage)
        {
            // Closing the work day has no try/catch either, so an exception ends the connection
            // the same way as the X report.
            PurgeArchivedReceiptsResponse response = new PurgeArchivedReceiptsResponse() { PurgeArchivedReceiptsResult = { RequestId = request.PurgeArchivedReceiptsResult.RequestId } };
            //Закрываем день
            if (!_domainCommon.CloseWorkDay())
            {
                response.PurgeArchivedReceiptsResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{_domainCommon.LastMessage}" };
            }

            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.PurgeArchivedReceiptsResult.RequestId);
        }

        /// <summary>
        /// Получить состояние тау
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void QueryStatusResponseMessage(TcpClient client, QueryStatusRequest request, Message sendMessage)
        {
            // Request id 0 falls back to the last recorded id, as in Initialize.
            int lastRequestId = RequestHelper.GetRequestId();
            QueryStatusResponse response = new QueryStatusResponse() { QueryStatusResult = { RequestId = request.QueryStatusResult.RequestId == 0 ? lastRequestId : request.QueryStatusResult.RequestId } };
            try
            {
                // Fixed version numbers 5.1.1 and a fixed description are reported, with the
                // server's local time; LastSuccessfulRequestId simply repeats this response's own
                // id.
                response.QueryStatusResult.PosbcVersion = new PosbcVersion()
                {
                    Version = 5,
                    Release = 1,
                    MaintenanceLevel = 1,
                    Description = "Velralin POSBC PowerPOS"
                };
                response.QueryStatusResult.CurrentDateAndTime = DateTime.Now;
                response.QueryStatusResult.LastSuccessfulRequestId = response.QueryStatusResult.RequestId;
                // The reported state is processing only while _isRunRequest is set, otherwise
                // initialized.
                response.QueryStatusResult.SetPosbcSatus(_isRunRequest
                    ? PosbcSatusType.ProcessingReques
                    : PosbcSatusType.Initialized);
            }
            catch (Exception ex)
            {
                response.QueryStatusResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.QueryStatusResult.RequestId);
            }
        }

        private void RemoveReceiptLinesResponseMessage(TcpClient client, RemoveReceiptLinesRequest request, Message sendMessage)
        {
            RemoveReceiptLinesResponse response = new RemoveReceiptLinesResponse() { RemoveReceiptLinesResult = { RequestId = request.RemoveReceiptLinesResult.RequestId } };
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.RemoveReceiptLinesResult.RequestId);
        }

        /// <summary>
        /// Запрос на востановление состояния чека после сбоя
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void ReplayCurrentReceiptsResponseMessage(TcpClient client, ReplayCurrentReceiptsRequest request, Message sendMessage)
        {
            // Resends the stored receipt-line events of the current transaction, in their original
            // order, before the response goes out. With no receipt the response is an empty
            // success.
            ReplayCurrentReceiptsResponse response =
                new ReplayCurrentReceiptsResponse()
                { ReplayCurrentReceiptsResult = { RequestId = request.ReplayCurrentReceiptsResult.RequestId } };
            try
            {
                if (_curentReceipt != null)
                {
                    var currentTransaction = _curentReceipt.GetTarsactionId();
                    // Only PosReceiptEvent events are kept; messages recorded while no receipt
                    // existed have no TransactionId and never match.
                    var posEventList = _messages.FindAll(o =>
                        o.MessageType == MessageType.Event &&
                        o.Object is PosReceiptEvent &&
                        o.TransactionId != null && o.TransactionId.Value == currentTransaction);

                    foreach (Message message in posEventList)
                    {
                        String strMessage = MessageHelper.GetStrMessage(message);
                        // Replayed messages are sent without going through AddMessage, so replays
                        // do not grow the history and a second replay sends the same set.
                        _messageManager.SendPaket(client.Client, strMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                response.ReplayCurrentReceiptsResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.ReplayCurrentReceiptsResult.RequestId);
            }
        }

        private void ReportStatusEventsResponseMessage(TcpClient client, ReportStatusEventsRequest request, Message sendMessage)
        {
            ReportStatusEventsResponse response = new ReportStatusEventsResponse() { ReportStatusEventsResult = { RequestId = request.ReportStatusEventsResult.RequestId } };
            try
            {
                // One PrinterStatus event; for that slot SendPosBcStatusEvent applies the printer
                // status Initialized and does not use the ConnectingToPos device status passed
                // here.
                SendPosBcStatusEvent(client, sendMessage.SessionId, response.ReportStatusEventsResult.RequestId, PosBcStatusType.PrinterStatus, $"Принтер инициализирован", SeverityType.Info, DeviceStatusType.ConnectingToPos, PrinterStatusType.Initialized);
            }
            catch (Exception ex)
            {
                response.ReportStatusEventsResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response; 
                RequestHelper.SetRequestId(response.ReportStatusEventsResult.RequestId);
            }
        }

        private void ReprintReceiptsResponseMessage(TcpClient client, ReprintReceiptsRequest request, Message sendMessage)
        {
            ReprintReceiptsResponse response = new ReprintReceiptsResponse() { ReprintReceiptsResult = { RequestId = request.ReprintReceiptsResult.RequestId } };
            try
            {
                // After Stop _domainCommon is null, and reprinting is reported as unsupported.
                if (_domainCommon != null)
                {
                    //Если указан номер транзакции, то печатаем чек по ней
                    if (request.ReprintReceiptsResult.ReverseTransactionIndex != null && request.ReprintReceiptsResult.ReverseTransactionIndex.Value >= 1)
                    {
                        // A ReverseTransactionIndex of 1 or more reprints an earlier receipt
                        // through the domain by that index; a failure yields
                        // TRANSACTION_RECEIPTS_NOT_AVAILABLE.
                        if (!_domainCommon.PrintCopyReceipt(request.ReprintReceiptsResult.ReverseTransactionIndex.Value))
                        {
                            response.ReprintReceiptsResult.ExceptionResult = new ExceptionResponseResult()
                                {ErrorCode = "TRANSACTION_RECEIPTS_NOT_AVAILABLE", Message = $"{_domainCommon.LastMessage}"};
                        }
                    }
                    else
                    {
                        //Печатаем чек из текущего процесса
                        if (_curentReceipt != null && _curentReceipt.IsStartTransaction && _curentReceipt.RestSum == 0)
                        {
                            // For the current sale, which must be started and fully paid (RestSum
                            // 0), a payment call with no type and zero sum comes before printing;
                            // its failure is recorded but printing is still tried, and a print
                            // failure overwrites that error.
                            if (!PaymentReceipt(client, request.ReprintReceiptsResult.RequestId, sendMessage, null, 0, false))
                            {
                                response.ReprintReceiptsResult.ExceptionResult = new ExceptionResponseResult()
                                    { ErrorCode = "TRANSACTION_RECEIPTS_NOT_AVAILABLE", Message = $"{_curentReceipt.LastMessage}"};
                            }

                            if (!PrintReceipt(client, request.ReprintReceiptsResult.RequestId, sendMessage))
                            {
                                response.ReprintReceiptsResult.ExceptionResult = new ExceptionResponseResult()
                                    {ErrorCode = "ERROR", Message = $"Не удалось распечатать чек! Повторите еще!"};
                            }
                        }
                        else
                        {
                            // Without an index and with no paid, started sale there is nothing to
                            // reprint.
                            response.ReprintReceiptsResult.ExceptionResult = new ExceptionResponseResult()
                                {ErrorCode = "TRANSACTION_RECEIPTS_NOT_AVAILABLE", Message = $"Операция не поддерживается!"};
                        }
                    }
                }
                else
                {
                    response.ReprintReceiptsResult.ExceptionResult = new ExceptionResponseResult()
                        { ErrorCode = "TRANSACTION_RECEIPTS_NOT_AVAILABLE", Message = $"Операция не поддерживается!" };
                }
            }
            catch (Exception ex)
            {
                response.ReprintReceiptsResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;  
                RequestHelper.SetRequestId(response.ReprintReceiptsResult.RequestId);
            }
        }

        private void SignOffResponseMessage(TcpClient client, SignOffRequest request, Message sendMessage)
        {
            // Request id 0 falls back to the last recorded id.
            int lastRequestId = RequestHelper.GetRequestId();
            SignOffResponse response = new SignOffResponse() { SignOffResult = { RequestId = request.SignOffResult.RequestId == 0 ? lastRequestId : request.SignOffResult.RequestId } };
            try
            {
                // The receipt object is discarded only when no transaction has started; during an
                // active sale SignOff leaves it as is.
                if (_curentReceipt != null && !_curentReceipt.IsStartTransaction)
                {
                    _curentReceipt = null;
                }
            }
            catch (Exception ex)
            {
                response.SignOffResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.SignOffResult.RequestId);
            }
        }

        /// <summary>
        /// Старт транзакции
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void StartTransactionResponseMessage(TcpClient client, StartTransactionRequest request, Message sendMessage)
        {
            // StartTransaction is always refused; a sale starts implicitly with the first coupon,
            // customer or item, which sends the Start event.
            StartTransactionResponse response = new StartTransactionResponse() { StartTransactionResult = { RequestId = request.StartTransactionRequestResult.RequestId } };
            response.StartTransactionResult.ExceptionResult =
                new ExceptionResponseResult() { ErrorCode = "UNSUPPORTED_OPERATION:NOT_IMPLEMENTED", Message = $"Операция не поддерживается!" };
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.StartTransactionResult.RequestId);
        }

        private void SuppressPaperReceiptResponseMessage(TcpClient client, SuppressPaperReceiptRequest request, Message sendMessage)
        {
            SuppressPaperReceiptResponse response = new SuppressPaperReceiptResponse() { SuppressPaperReceiptResult = { RequestId = request.SuppressPaperReceiptResult.RequestId } };
            // The suppression flags are echoed back unchanged; nothing in this class stores them.
            response.SuppressPaperReceiptResult.EnableCallback = request.SuppressPaperReceiptResult.EnableCallback;
            response.SuppressPaperReceiptResult.Suppress = request.SuppressPaperReceiptResult.Suppress;
            sendMessage.Object = response;
            RequestHelper.SetRequestId(response.SuppressPaperReceiptResult.RequestId);
        }

        private void SuspendTransactionResponseMessage(TcpClient client, SuspendRequest request, Message sendMessage)
        {
            SuspendTransactionResponse response = new SuspendTransactionResponse() { SuspendTransactionResult = { RequestId = request.SuspendTransactionResult.RequestId } };
            try
            {
                // Suspending needs a receipt with a started transaction.
                if (_curentReceipt == null || !_curentReceipt.IsStartTransaction)
                {
                    response.SuspendTransactionResult.ExceptionResult = new ExceptionResponseResult()
                        { ErrorCode = "APPLICATION_NOT_IN_PROPER_STATE:TRANSACTION_NOT_ACTIVE", Message = $"Отсутствует активная транзакция"};
                }
                else
                {
                    //Если оплата была на картой или бонусными, а пользователь не разрешил отменить оплату, тогда ошибка
                    if ((_curentReceipt.PaymentedSum > 0m || _curentReceipt.BonusPaymentSum > 0m) &&
                        (request.SuspendTransactionResult.VoidTenders == null ||
                         !request.SuspendTransactionResult.VoidTenders.Value))
                    {
                        // Card or bonus payments already present block suspension unless the
                        // request sets VoidTenders to true.
                        response.SuspendTransactionResult.ExceptionResult =
                            new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"Операция не поддерживается, т.к. в чеке присутствует оплата!" };
                    }
                    else
                    {
                        try
                        {
                            //Если пользователь разрешил отменить транзакцию, тогда производим отмену
                            if (request.SuspendTransactionResult.VoidTenders != null && request.SuspendTransactionResult.VoidTenders.Value)
                            {
                                // Payments are cancelled one call at a time until both
                                // PaymentedSum and BonusPaymentSum are zero, each call passing no
                                // type, zero sum and isCancel true. A failed call ends the handler
                                // with the domain's last message, not the receipt's.
                                while (_curentReceipt.PaymentedSum > 0m || _curentReceipt.BonusPaymentSum > 0m)
                                {
                                    if (
                                        !PaymentReceipt(client, request.SuspendTransactionResult.RequestId, sendMessage,
                                            null, 0, true))
                                    {
                                        response.SuspendTransactionResult.ExceptionResult =
                                            new ExceptionResponseResult()
                                            { ErrorCode = "ERROR", Message = $"{_domainCommon.LastMessage}" };
                                        return;
                                    }
                                }
                            }

                            //Откладываем чек
                            if (_domainCommon.SavePostponedReceipt() ||
                                _curentReceipt == null || !_curentReceipt.IsOpen)
                            {
                                // SavePostponedReceipt runs first; if it returns false, the
                                // suspension still counts as done when the receipt is null or no
                                // longer open. The Suspend event adds a trailer line and clears
                                // IsStartTransaction before the totals are sent.
                                SendTransactionStatusEvent(client, sendMessage.SessionId, request.SuspendTransactionResult.RequestId, TransactionStatusStatus.Suspend);
                                SendTotalEvent(client, sendMessage.SessionId, request.SuspendTransactionResult.RequestId, 0);
                            }
                            else
                            {
                                response.SuspendTransactionResult.ExceptionResult =
                                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{_domainCommon.LastMessage}" };
                            }
                        }
                        catch (Exception ex)
                        {
                            response.SuspendTransactionResult.ExceptionResult =
                                new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                response.SuspendTransactionResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.SuspendTransactionResult.RequestId);
            }
        }

        /// <summary>
        /// Завершение транзакции
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void TerminateResponseMessage(TcpClient client, TerminateRequest request, Message sendMessage)
        {
            // Request id 0 falls back to the last recorded id.
            int lastRequestId = RequestHelper.GetRequestId();
            TerminateResponse response = new TerminateResponse() { TerminateResponseResult = { RequestId = request.TerminateResult.RequestId == 0 ? lastRequestId : request.TerminateResult.RequestId} };
            try
            {
                // Acts only when a receipt exists and IsStartTransaction is false: it voids
                // through CancelReceipt if the request asks for it, and in either case drops the
                // receipt so the next sale request opens a new one. With a transaction active
                // nothing changes.
                if (_curentReceipt != null && !_curentReceipt.IsStartTransaction)
                {
                    if (request.TerminateResult.VoidTransaction != null && request.TerminateResult.VoidTransaction.Value)
                    {
                        if (CancelReceipt(client, request.TerminateResult.RequestId, sendMessage))
                        {
                            SendTransactionStatusEvent(client, sendMessage.SessionId, request.TerminateResult.RequestId, TransactionStatusStatus.Void);
                            SendTotalEvent(client, sendMessage.SessionId, request.TerminateResult.RequestId, 0);
                        }
                        else
                        {
                            response.TerminateResponseResult.ExceptionResult = new ExceptionResponseResult()
                                { ErrorCode = "ERROR", Message = $"{_curentReceipt.LastMessage}" };
                        }
                    }
                    _curentReceipt = null;
                }
            }
            catch (Exception ex)
            {
                response.TerminateResponseResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                // Unlike the other handlers, Terminate clears RequestHelper instead of recording
                // this request's id.
                RequestHelper.ClearRequestId();
            }
        }

        /// <summary>
        /// Удалить последнюю строку из чека
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void VoidLastItemResponseMessage(TcpClient client, VoidLastItemRequest request, Message sendMessage)
        {
            VoidLastItemResponse response =
                new VoidLastItemResponse() { VoidLastItemResult = { RequestId = request.VoidLastItemRequestResult.RequestId } };
            try
            {
                // Voiding the last item needs a started transaction and a current item.
                if (_curentReceipt == null || !_curentReceipt.IsStartTransaction)
                {
                    response.VoidLastItemResult.ExceptionResult = new ExceptionResponseResult()
                        { ErrorCode = "APPLICATION_NOT_IN_PROPER_STATE:TRANSACTION_NOT_ACTIVE", Message = $"Отсутствует активная транзакция"};
                }
                else
                {
                    if (_curentReceipt.CurentReceiptItem == null)
                    {
                        response.VoidLastItemResult.ExceptionResult = new ExceptionResponseResult()
                        { ErrorCode = "ERROR", Message = "В чеке нет товарных позиций" };
                    }
                    else
                    {
                        // The current line is cancelled by its ItemId, whereas
                        // AddItemResponseMessage cancels by barcode; receipt info and totals
                        // follow only on success.
                        if (_curentReceipt.CancelReceiptItem(_curentReceipt.CurentReceiptItem.ItemId))
                        {
                            //Отсылаем состояние чека
                            SendRecieptInfo(client, sendMessage.SessionId);
                            //Отсылаем сумму чека
                            SendTotalEvent(client, sendMessage.SessionId, request.VoidLastItemRequestResult.RequestId, 0m);
                        }
                        else
                        {
                            response.VoidLastItemResult.ExceptionResult = new ExceptionResponseResult()
                            { ErrorCode = "ERROR", Message = _curentReceipt.LastMessage };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                response.VoidLastItemResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.VoidLastItemResult.RequestId);
            }
        }

        /// <summary>
        /// Отмена транзакции
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="sendMessage"></param>
        private void VoidTransactionResponseMessage(TcpClient client, VoidTransactionRequest request, Message sendMessage)
        {
            VoidTransactionResponse response =
                new VoidTransactionResponse() { VoidTransactionResult = { RequestId = request.VoidTransactionRequestResult.RequestId } };
            try
            {
                // Voiding needs a started transaction.
                if (_curentReceipt == null || !_curentReceipt.IsStartTransaction)
                {
                    response.VoidTransactionResult.ExceptionResult = new ExceptionResponseResult()
                        { ErrorCode = "APPLICATION_NOT_IN_PROPER_STATE:TRANSACTION_NOT_ACTIVE", Message = $"Отсутствует активная транзакция"};
                }
                else
                {
                    //Если был запущен процесс печати read only
                    if (_curentReceipt != null && _curentReceipt.IsPrinting)
                    {
                        // Voiding is refused while the receipt reports that printing is in
                        // progress.
                        response.VoidTransactionResult.ExceptionResult = new ExceptionResponseResult()
                        { ErrorCode = "ERROR", Message = $"Идет процесс печати! Нельзя отменить чек."};
                    }
                    else if (CancelReceipt(client, request.VoidTransactionRequestResult.RequestId, sendMessage))
                    {
                        // The Void event adds a "receipt cancelled" trailer and clears
                        // IsStartTransaction, then totals are sent.
                        SendTransactionStatusEvent(client, sendMessage.SessionId, request.VoidTransactionRequestResult.RequestId, TransactionStatusStatus.Void);
                        SendTotalEvent(client, sendMessage.SessionId, request.VoidTransactionRequestResult.RequestId, 0);
                    }
                    else
                    {
                        response.VoidTransactionResult.ExceptionResult = new ExceptionResponseResult()
                            { ErrorCode = "ERROR", Message = _curentReceipt.LastMessage };
                    }
                }
            }
            catch (Exception ex)
            {
                response.VoidTransactionResult.ExceptionResult =
                    new ExceptionResponseResult() { ErrorCode = "ERROR", Message = $"{ex.Message}" };
            }
            finally
            {
                sendMessage.Object = response;
                RequestHelper.SetRequestId(response.VoidTransactionResult.RequestId);
            }
        }

        /// <summary>
        /// Печать  чека
        /// </summary>
        /// <param name="client"></param>
        /// <param name="sendMessage"></param>
        private bool PrintReceipt(TcpClient client, int requestId, Message sendMessage)
        {
            bool result = false;

            // Print reports through isPossibleRepeat whether a failure can be retried. Success
            // returns true at once; a failure that cannot be retried resets the receipt error and
            // returns false.
            result = _curentReceipt.Print(out var isPossibleRepeat);
            if (!result)
            {
                if (isPossibleRepeat)
                {
                    // Each round sends one callback question with the failure text and a single
                    // "Да" choice, then blocks on the socket until the next non-empty packet
                    // arrives. That reply is only recorded, not examined, so any reply leads to a
                    // retry. Rounds continue while Print keeps reporting a retryable failure.
                    do
                    {
                        // The question travels as a request in the session of the request being
                        // handled.
                        Message message = new Message{ MessageType = MessageType.Request, SessionId = sendMessage.SessionId};
                        Callback callback = new Callback();
                        // For request 17 the callback gets RequestId 18 and Id 17, which ties the
                        // question to the request that caused it.
                        CallbackRequest callbackRequest = new CallbackRequest()
                        {
                            RequestId = requestId + 1,
                            Id = requestId,
                            RequestType = "Question_RequestType",
                            Title = "Сбой печати",
                            Prompt = _curentReceipt.LastMessage,
                            PromptKey = "1",
                            CanCancel = false,
                            CallbackHeaderExtension = "Question_Receipt_Header",
                            EnableCallback = true,
                        };
                        callbackRequest.SetAuthorityLevel(AuthorityLevelType.Operator);
                        //Yes/No
                        DataField dataField = new DataField()
                        {
                            FieldId = 0,
                            Label = "Question_Label",
                            LabelKey = "0",
                            Required = true,
                            Secure = false,
                            DefaultValue = "0",
                        };
                        dataField.SetDataType(DataType.Choice);
                        dataField.UserSelections.Add(new UserSelection()
                        {
                            DefaultSelection = true,
                            SelectionKey = "0",
                            SelectionDescription = "Да",
                        });
   
                        callbackRequest.DataFields.Add(dataField);
                        callback.CallbackRequest = callbackRequest;
                        message.Object = callback;

                        string strMessage = MessageHelper.GetStrMessage(message);
                        _messageManager.SendPaket(client.Client, strMessage);
                        AddMessage(message);
                        // Продолжаем алгоритм
                        string readPaket = null;
                        // The wait ends on the first non-empty packet; if the client disconnects
                        // or Stop clears _isRun first, readPaket stays null.
                        while (client.Client.Connected && _isRun)
                        {
                            readPaket = _messageManager.ReadPacket(client.Client);
                            if (!string.IsNullOrEmpty(readPaket))
                            {
                                break;
                            }
                        }

                        Message readMessage = MessageHelper.ParseMessage(readPaket);
                        AddMessage(readMessage);

                        // The error is reset with true before each retry, the same value a yes
                        // answer gives in CancelReceipt.
                        _curentReceipt.ResetReceiptError(true);
                        result = _curentReceipt.Print(out isPossibleRepeat);
                    } while (isPossibleRepeat);
                }

                // The error is reset once more after the loop or after a failure that cannot be
                // retried, whatever the result.
                _curentReceipt.ResetReceiptError(true);
                return result;
            }
                
            return result;
        }

        private bool CancelReceipt(TcpClient client, int requestId, Message sendMessage)
        {
            bool isPossibleRepeat;
            // A successful cancel returns true without any question. A failure that cannot be
            // retried resets the error with true and returns false. A retryable failure asks the
            // client a single yes/no question, with no loop.
            if (!_curentReceipt.CancelReceipt(out isPossibleRepeat))
            {
                if (isPossibleRepeat)
                {
                    Message message = new Message { MessageType = MessageType.Request, SessionId = sendMessage.SessionId };
                    Callback callback = new Callback();
                    CallbackRequest callbackRequest = new CallbackRequest()
                    {
                        RequestId = requestId + 1,
                        Id = requestId,
                        RequestType = "Question_RequestType",
                        Title = "Сбой печати чека",
                        Prompt = _curentReceipt.LastMessage,
                        PromptKey = "1",
                        CanCancel = false,
                        CallbackHeaderExtension = "Question_Receipt_Header",
                        EnableCallback = true,
                    };
                    callbackRequest.SetAuthorityLevel(AuthorityLevelType.Operator);
                    //Yes/No
                    DataField dataField = new DataField()
                    {
                        FieldId = 0,
                        Label = "Question_Label",
                        LabelKey = "0",
                        Required = true,
                        Secure = false,
                        DefaultValue = "0",
                    };
                    dataField.SetDataType(DataType.Choice);
                    dataField.UserSelections.Add(new UserSelection()
                    {
                        DefaultSelection = true,
                        SelectionKey = "0",
                        SelectionDescription = "Да",
                    });
                    // Unlike the print and payment questions, this one offers both "Да" (key 0)
                    // and "Нет" (key 1).
                    dataField.UserSelections.Add(new UserSelection()
                    {
                        DefaultSelection = false,
                        SelectionKey = "1",
                        SelectionDescription = "Нет",
                    });

                    callbackRequest.DataFields.Add(dataField);
                    callback.CallbackRequest = callbackRequest;
                    message.Object = callback;

                    string strMessage = MessageHelper.GetStrMessage(message);
                    _messageManager.SendPaket(client.Client, strMessage);
                    AddMessage(message);
                    // Продолжаем алгоритм
                    string readPaket = null;
                    // The answer is read from the socket in the same blocking way as in
                    // PrintReceipt.
                    while (client.Client.Connected && _isRun)
                    {
                        readPaket = _messageManager.ReadPacket(client.Client);
                        if (!string.IsNullOrEmpty(readPaket))
                        {
                            break;
                        }
                    }

                    Message readMessage = MessageHelper.ParseMessage(readPaket);
                    AddMessage(readMessage);

                    CallbackResponse callbackResponse = readMessage.Object as CallbackResponse;
                    // Only FieldData "0" in the first callback field counts as yes, resetting the
                    // error with true and reporting success; "1", a reply that is not a callback
                    // response, or no reply resets with false and returns false.
                    if (callbackResponse != null && callbackResponse.CallbackResult.CallbackDatas[0].FieldData == "0")
                    {
                        _curentReceipt.ResetReceiptError(true);
                        return true;
                    }

                    _curentReceipt.ResetReceiptError(false);
                    return false;
                }

                _curentReceipt.ResetReceiptError(true);
                return false;
            }

            return true;
        }

        private bool PaymentReceipt(TcpClient client, int requestId, Message sendMessage, CashDeskPaymentType? paymentType, decimal sum, bool isCancel)
        {
            bool result = false;
           
            // Payment is first called with false as the fourth argument and retries pass true; the
            // question and retry loop otherwise match PrintReceipt.
            result = _curentReceipt.Payment(paymentType, sum, isCancel, false, out var isPossibleRepeat);
            if (!result)
            {
                if (isPossibleRepeat)
                {
                    do
                    {
                        Message message = new Message { MessageType = MessageType.Request, SessionId = sendMessage.SessionId };
                        Callback callback = new Callback();
                        CallbackRequest callbackRequest = new CallbackRequest()
                        {
                            RequestId = requestId + 1,
                            Id = requestId,
                            RequestType = "Question_RequestType",
                            Title = "Сбой печати",
                            Prompt = _curentReceipt.LastMessage,
                            PromptKey = "1",
                            CanCancel = false,
                            CallbackHeaderExtension = "Question_Receipt_Header",
                            EnableCallback = true,
                        };
                        callbackRequest.SetAuthorityLevel(AuthorityLevelType.Operator);
                        //Yes/No
                        DataField dataField = new DataField()
                        {
                            FieldId = 0,
                            Label = "Question_Label",
                            LabelKey = "0",
                            Required = true,
                            Secure = false,
                            DefaultValue = "0",
                        };
                        dataField.SetDataType(DataType.Choice);
                        dataField.UserSelections.Add(new UserSelection()
                        {
                            DefaultSelection = true,
                            SelectionKey = "0",
                            SelectionDescription = "Да",
                        });

                        callbackRequest.DataFields.Add(dataField);
                        callback.CallbackRequest = callbackRequest;
                        message.Object = callback;

                        string strMessage = MessageHelper.GetStrMessage(message);
                        _messageManager.SendPaket(client.Client, strMessage);
                        AddMessage(message);
                        // Продолжаем алгоритм
                        string readPaket = null;
                        while (client.Client.Connected && _isRun)
                        {
                            readPaket = _messageManager.ReadPacket(client.Client);
                            if (!string.IsNullOrEmpty(readPaket))
                            {
                                break;
                            }
                        }

                        Message readMessage = MessageHelper.ParseMessage(readPaket);
                        AddMessage(readMessage);
                        _curentReceipt.ResetReceiptError(true);
                        // After each answer the payment is retried with the same type, sum and
                        // cancel flag.
                        result = _curentReceipt.Payment(paymentType, sum, isCancel, true, out isPossibleRepeat);
                    } while (isPossibleRepeat);
                }

                // The error is reset after the loop or after a failure that cannot be retried,
                // whatever the result.
                _curentReceipt.ResetReceiptError(true);
                return result;
            }

            return result;
        }

        private void SendTransactionStatusEvent(TcpClient client, int sessionId, int requestId, TransactionStatusStatus status)
        {
            Message message = new Message {MessageType = MessageType.Event, SessionId = sessionId};
            // The event carries the current receipt's transaction id, or 0 without a receipt, with
            // the current time, category Sales and type RegularSale. It is sent and recorded
            // before any follow-up lines.
            TransactionStatusEvent transactionStatusEvent = new TransactionStatusEvent()
            {
                RequestId = requestId,
                TransactionStatus =
                {
                    Id = _curentReceipt?.GetTarsactionId() ?? 0
                }
            };
            transactionStatusEvent.TransactionStatus.SetDateTime(DateTime.Now);
            transactionStatusEvent.TransactionStatus.SetStatus(status);
            transactionStatusEvent.TransactionStatus.SetCategory(TransactionStatusCategory.Sales);
            transactionStatusEvent.TransactionStatus.SetType(TransactionStatusType.RegularSale);
            message.Object = transactionStatusEvent;
            string strMessage = MessageHelper.GetStrMessage(message);
            _messageManager.SendPaket(client.Client, strMessage);
            AddMessage(message);
            //Если start, то записываем, что транзакция началась
            if (status == TransactionStatusStatus.Start)
            {
                //Симулируем печать заголовка
                List<FormattedReceiptLine> formattedReceiptHeaderLines =
                    new List<FormattedReceiptLine>();

                {
                    // On Start, three centered header lines (a star rule, the welcome text and
                    // another star rule) go out as one Add event in the Header section, grouped
                    // under the request id.
                    var line = new FormattedReceiptLine()
                    {
                        Feeds = 1,
                        TextReceiptLine = new TextReceiptLine()
                        {
                            Text = MessageManager.FormatText('*'),
                        }
                    };
                    line.SetAlign(FormattedReceiptLineAlign.Center);
                    line.SetLineCategory(FormattedReceiptLineCategory.Header);
                    line.SetLineType(FormattedReceiptLineType.StoreHeader);
                    formattedReceiptHeaderLines.Add(line);
                }

                {
                    var line = new FormattedReceiptLine()
                    {
                        Feeds = 1,
                        TextReceiptLine = new TextReceiptLine()
                        {
                            Text = "Добро пожаловать",
                        }
                    };
                    line.SetAlign(FormattedReceiptLineAlign.Center);
                    line.SetLineCategory(FormattedReceiptLineCategory.Header);
                    line.SetLineType(FormattedReceiptLineType.StoreHeader);
                    formattedReceiptHeaderLines.Add(line);
                }

                {
                    var line = new FormattedReceiptLine()
                    {
                        Feeds = 1,
                        TextReceiptLine = new TextReceiptLine()
                        {
                            Text = MessageManager.FormatText('*'),
                        }
                    };
                    line.SetAlign(FormattedReceiptLineAlign.Center);
                    line.SetLineCategory(FormattedReceiptLineCategory.Header);
                    line.SetLineType(FormattedReceiptLineType.StoreHeader);
                    formattedReceiptHeaderLines.Add(line);
                }

                SendPosReceiptEvent(client, sessionId, requestId, requestId, PosReceiptEventSection.Header,
                    formattedReceiptHeaderLines, UpdateType.Add);

                if (_curentReceipt != null)
                {
                    // IsStartTransaction is set after the header is sent; the handlers check this
                    // flag so that Start is emitted only once per sale.
                    _curentReceipt.IsStartTransaction = true;
                }
            }
            //Если end, то записываем, что транзакция завершена
            else if (status == TransactionStatusStatus.End)
            {
                // End only clears the flag; no trailer lines are sent.
                if (_curentReceipt != null)
                {
                    _curentReceipt.IsStartTransaction = false;
                }
            }
            //Если void, то записываем, что транзакция завершена
            else if (status == TransactionStatusStatus.Void)
            {
                //Симулируем печать подвала
                List<FormattedReceiptLine> formattedReceiptVoidLines =
                    new List<FormattedReceiptLine>();
                {
                    // On Void, one bold centered line stating that the receipt was cancelled goes
                    // to the Trailer section, then the flag is cleared.
                    var line = new FormattedReceiptLine()
                    {
                        Feeds = 1,
                        TextReceiptLine = new TextReceiptLine()
                        {
                            Text = $"Чек отменен",
                            Bold = true,
                        }
                    };
                    line.SetAlign(FormattedReceiptLineAlign.Center);
                    line.SetLineCategory(FormattedReceiptLineCategory.LineItem);
                    line.SetLineType(FormattedReceiptLineType.VoidTransaction);
                    formattedReceiptVoidLines.Add(line);
                }

                SendPosReceiptEvent(client, sessionId, requestId, requestId, PosReceiptEventSection.Trailer,
                    formattedReceiptVoidLines, UpdateType.Add);

                if (_curentReceipt != null)
                {
                    _curentReceipt.IsStartTransaction = false;
                }
            }
            //Если suspend, то записываем, что транзакция отложена
            else if (status == TransactionStatusStatus.Suspend)
            {
                //Симулируем печать подвала
                List<FormattedReceiptLine> formattedReceiptSuspendLines =
                    new List<FormattedReceiptLine>();
                {
                    // On Suspend, one bold centered line stating that the receipt was postponed
                    // goes to the Trailer section, then the flag is cleared.
                    var line = new FormattedReceiptLine()
                    {
                        Feeds = 1,
                        TextReceiptLine = new TextReceiptLine()
                        {
                            Text = $"Чек отложен",
                            Bold = true,
                        }
                    };
                    line.SetAlign(FormattedReceiptLineAlign.Center);
                    line.SetLineCategory(FormattedReceiptLineCategory.LineItem);
                    line.SetLineType(FormattedReceiptLineType.SuspendTransaction);
                    formattedReceiptSuspendLines.Add(line);
                }

                SendPosReceiptEvent(client, sessionId, requestId, requestId, PosReceiptEventSection.Trailer,
                    formattedReceiptSuspendLines, UpdateType.Add);

                if (_curentReceipt != null)
                {
                    _curentReceipt.IsStartTransaction = false;
                }
            }
        }

        /// <summary>
        /// Отсылает состояние чека
        /// </summary>
        /// <param name="client"></param>
        /// <param name="sessionId"></param>
        /// <param name="requestId"></param>
        /// <param name="appliedSum"></param>
        private void SendTotalEvent(TcpClient client, int sessionId, int requestId, decimal appliedSum)
        {
            Message message = new Message {MessageType = MessageType.Event, SessionId = sessionId};
            // _curentReceipt is read without a null check, so callers need a receipt; with none
            // the call throws into the caller's catch. TotalSavings and TenderApplied both come
            // from PaymentedSum.
            TotalsEvent totalsEvent = new TotalsEvent()
            {
                RequestId = requestId,
                TransactionTotals =
                {
                    Total = _curentReceipt.ReceiptSum,
                    SubTotal = _curentReceipt.ReceiptSum,
                    Tax = 0,
                    BalanceDue = _curentReceipt.RestSum,
                    ChangeDue = _curentReceipt.ChangeSum,
                    CouponTotal = 0,
                    TotalItems = _curentReceipt.CountReceiptItems,
                    TotalCoupons = 0,
                    TotalSavings = _curentReceipt.PaymentedSum,
                    TenderApplied = _curentReceipt.PaymentedSum
                },
            };
            message.Object = totalsEvent;
            string strMessage = MessageHelper.GetStrMessage(message);
            _messageManager.SendPaket(client.Client, strMessage);
            AddMessage(message);
        }

        /// <summary>
        /// Отсылает информацию о покупателе
        /// </summary>
        /// <param name="client"></param>
        /// <param name="requestId"></param>
        /// <param name="customerInfo"></param>
        private void SendCustomerEvent(TcpClient client, int sessionId, int requestId, CustomerInfo  customerInfo)
        {
            Message message = new Message {MessageType = MessageType.Event, SessionId = sessionId};
            // The CustomerInfo object is the same one the customer handler puts into its response.
            CustomerEvent customerEvent = new CustomerEvent()
            {
                RequestId = requestId,
                CustomerInfo =customerInfo,
            };
            message.Object = customerEvent;
            string strMessage = MessageHelper.GetStrMessage(message);
            _messageManager.SendPaket(client.Client, strMessage);
            AddMessage(message);
        }

        /// <summary>
        /// Отсылает информацию о POS продажах
        /// </summary>
        /// <param name="client"></param>
        /// <param name="sessionId"></param>
        /// <param name="requestId"></param>
        /// <param name="groupId"></param>
        /// <param name="section"></param>
        /// <param name="lines"></param>
        /// <param name="updateType"></param>
        private void SendPosReceiptEvent(TcpClient client, int sessionId, int requestId, int groupId, PosReceiptEventSection section, List<FormattedReceiptLine> lines, UpdateType updateType)
        {
            Message message = new Message {MessageType = MessageType.Event, SessionId = sessionId};
            // Every receipt-line event is of type Customer with Index 0; the group id and the
            // update type (Add, Modify or Remove) tell the client which block to change and how.
            PosReceiptEvent posReceiptEvent = new PosReceiptEvent()
            {
                RequestId = requestId,
                Group = groupId,
                Index = 0,
            };
            posReceiptEvent.SetType(PosReceiptEventType.Customer);
            posReceiptEvent.SetSection(section);
            posReceiptEvent.FormattedReceiptLines = lines;
            posReceiptEvent.SetUpdateType(updateType);
            message.Object = posReceiptEvent;
            string strMessage = MessageHelper.GetStrMessage(message);
            _messageManager.SendPaket(client.Client, strMessage);
            AddMessage(message);
        }

        /// <summary>
        /// Сообщения о состоянии устройств
        /// </summary>
        /// <param name="client"></param>
        /// <param name="sessionId"></param>
        /// <param name="requestId"></param>
        /// <param name="type"></param>
        /// <param name="message"></param>
        /// <param name="severity"></param>
        /// <param name="deviceStatus"></param>
        /// <param name="printerStatus"></param>
        private void SendPosBcStatusEvent(TcpClient client, int sessionId, int requestId, PosBcStatusType type, string message, SeverityType severity, DeviceStatusType deviceStatus, PrinterStatusType printerStatus)
        {
            Message toSendMessage = new Message {MessageType = MessageType.Event, SessionId = sessionId};
            PosBcStatusEvent posBcStatusEvent = new PosBcStatusEvent()
            {
                RequestId = requestId,
            };
            // Only the slot that matches type is filled; the printer slot takes printerStatus, the
            // other four take deviceStatus. The switch covers all five values of PosBcStatusType.
            switch (type)
            {
                case PosBcStatusType.MsrStatus:
                    posBcStatusEvent.MsrStatus = new DeviceStatus(){StatusMessage = message};
                    posBcStatusEvent.MsrStatus.SetSeverity(severity);
                    posBcStatusEvent.MsrStatus.SetDeviceStatus(deviceStatus);
                    break;
                case PosBcStatusType.PinpadStatus:
                    posBcStatusEvent.PinpadStatus = new DeviceStatus(){StatusMessage = message};
                    posBcStatusEvent.PinpadStatus.SetSeverity(severity);
                    posBcStatusEvent.PinpadStatus.SetDeviceStatus(deviceStatus);
                    break;
                case PosBcStatusType.PosStatus:
                    posBcStatusEvent.PosStatus = new DeviceStatus(){StatusMessage = message};
                    posBcStatusEvent.PosStatus.SetSeverity(severity);
                    posBcStatusEvent.PosStatus.SetDeviceStatus(deviceStatus);
                    break;
                case PosBcStatusType.PosbcStatus:
                    posBcStatusEvent.PosbcStatus = new DeviceStatus(){StatusMessage = message};
                    posBcStatusEvent.PosbcStatus.SetSeverity(severity);
                    posBcStatusEvent.PosbcStatus.SetDeviceStatus(deviceStatus);
                    break;
                case PosBcStatusType.PrinterStatus:
                    posBcStatusEvent.PrinterStatus = new DeviceStatus(){StatusMessage = message};
                    posBcStatusEvent.PrinterStatus.SetSeverity(severity);
                    posBcStatusEvent.PrinterStatus.SetPrinterStatus(printerStatus);
                    break;
            }
            toSendMessage.Object = posBcStatusEvent;
            string strMessage = MessageHelper.GetStrMessage(toSendMessage);
            _messageManager.SendPaket(client.Client, strMessage);
            AddMessage(toSendMessage);
        }

        /// <summary>
        /// Отсылает состояние чека
        /// </summary>
        private void SendRecieptInfo(TcpClient client, int sessionId)
        {
            // Nothing is sent when there is no receipt or it is not open.
            if (_curentReceipt != null && _curentReceipt.IsOpen)
            {
                //Если указана карта, то симулируем печать информации по ней
                if (_curentReceipt.DiscountClientId != null)
                {
                    // The loyalty block is a dash rule and the customer name, plus the bonus
                    // balance and the amount payable by bonuses when the balance is known.
                    List<FormattedReceiptLine> formattedReceiptLoyaltyLines =
                        new List<FormattedReceiptLine>();
                    {
                        var line = new FormattedReceiptLine()
                        {
                            Feeds = 1,
                            TextReceiptLine = new TextReceiptLine()
                            {
                                Text = MessageManager.FormatText('-'),
                            }
                        };
                        line.SetAlign(FormattedReceiptLineAlign.Left);
                        line.SetLineCategory(FormattedReceiptLineCategory.LineItem);
                        line.SetLineType(FormattedReceiptLineType.LoyaltyMessages);
                        formattedReceiptLoyaltyLines.Add(line);
                    }

                    {
                        var line = new FormattedReceiptLine()
                        {
                            Feeds = 1,
                            TextReceiptLine = new TextReceiptLine()
                            {
                                Text = MessageManager.FormatText("Покупатель:", _curentReceipt.DiscountClientName),
                            }
                        };
                        line.SetAlign(FormattedReceiptLineAlign.Left);
                        line.SetLineCategory(FormattedReceiptLineCategory.LineItem);
                        line.SetLineType(FormattedReceiptLineType.LoyaltyMessages);
                        formattedReceiptLoyaltyLines.Add(line);
                    }

                    if (_curentReceipt.ClientBonusSumma != null)
                    {
                        {
                            var line = new FormattedReceiptLine()
                            {
                                Feeds = 1,
                                TextReceiptLine = new TextReceiptLine()
                                {
                                    Text = MessageManager.FormatText("Бонусов:", $"{_curentReceipt.ClientBonusSumma}руб"),
                                }
                            };
                            line.SetAlign(FormattedReceiptLineAlign.Left);
                            line.SetLineCategory(FormattedReceiptLineCategory.LineItem);
                            line.SetLineType(FormattedReceiptLineType.LoyaltyMessages);
                            formattedReceiptLoyaltyLines.Add(line);
                        }

                        {
                            var line = new FormattedReceiptLine()
                            {
                                Feeds = 1,
                                TextReceiptLine = new TextReceiptLine()
                                {
                                    Text = MessageManager.FormatText("Можно оплатить бонусами:", $"{_curentReceipt.RestBonusPayment}руб"),
                                }
                            };
                            line.SetAlign(FormattedReceiptLineAlign.Left);
                            line.SetLineCategory(FormattedReceiptLineCategory.LineItem);
                            line.SetLineType(FormattedReceiptLineType.LoyaltyMessages);
                            formattedReceiptLoyaltyLines.Add(line);
                        }
                    }

                    // The block is sent to the Trailer under group 0 first as a Remove and then as
                    // an Add, so the client drops the earlier loyalty block and shows current
                    // values. The session id also fills the request id slot.
                    SendPosReceiptEvent(client, sessionId, sessionId, 0, PosReceiptEventSection.Trailer,
                        formattedReceiptLoyaltyLines, UpdateType.Remove);
                    SendPosReceiptEvent(client, sessionId, sessionId, 0, PosReceiptEventSection.Trailer,
                        formattedReceiptLoyaltyLines, UpdateType.Add);
                }

                //Симулируем печать body для товара
                foreach (var item in _curentReceipt.ReceiptItems)
                {
                    // Every item's body is rebuilt on each call and sent as a Modify under its
                    // ItemId, replacing the single line AddItem sent with the current state,
                    // cancellations and discounts included.
                    List<string> textList = new List<string>();
                    var quantityType = item.Count.Type;
                    // Weight and WeightNoScale amounts are divided by 1000 and shown with three
                    // decimals in the quantity line; count amounts are used as they are.
                    var itemCount = quantityType == Quantity.QuantityTypes.Weight ||
                                    quantityType == Quantity.QuantityTypes.WeightNoScale
                        ? item.Count.Amount / 1000
                        : item.Count.Amount;
                    string itemName = item.ArticleNameForView;

                    // A cancelled item gets a centered " ОТМЕНА " banner first, and all of its
                    // lines use the ItemVoid type.
                    if (item.IsCancel)
                    {
                        textList.Add(MessageManager.FormatTextCenter(" ОТМЕНА ", '*'));
                    }

                    textList.Add(MessageManager.FormatText(itemName, "") ?? "");
                    textList.Add(MessageManager.FormatText($"{itemCount:0.000} x {item.Price}руб", $"{item.Cost}руб"));
                    //По акциям
                    if (item.TotalDiscountSum.Amount > 0)
                    {
                        // A discount line appears only when TotalDiscountSum.Amount is positive,
                        // and a blank offer description is replaced by "Скидка".
                        string offerDescr = item.OfferDescription;
                        if (string.IsNullOrEmpty(offerDescr.Trim()))
                        {
                            offerDescr = "Скидка";
                        }
                        textList.Add(MessageManager.FormatText(offerDescr,
                            $"-{item.TotalDiscountSum}руб"));
                    }

                    //Отправка информации о продаже товара идентификатору информационного блока чека
                    List<FormattedReceiptLine> formattedReceiptBodyLines =
                        new List<FormattedReceiptLine>();
                    foreach (var text in textList)
                    {
                        var line = new FormattedReceiptLine()
                        {
                            Feeds = 1,
                            TextReceiptLine = new TextReceiptLine()
                            {
                                Text = text,
                            }
                        };
                        line.SetAlign(FormattedReceiptLineAlign.Left);
                        line.SetLineCategory(FormattedReceiptLineCategory.LineItem);
                        line.SetLineType(item.IsCancel ? FormattedReceiptLineType.ItemVoid : FormattedReceiptLineType.ItemSale);
                        formattedReceiptBodyLines.Add(line);
                    }

                    SendPosReceiptEvent(client, sessionId, sessionId,
                        item.ItemId,
                        PosReceiptEventSection.Body, formattedReceiptBodyLines,
                        UpdateType.Modify);
                }
            }
        }

        /// <summary>
        /// Добавление моего сообщениям к отправленным и полученным сообщения
        /// </summary>
        /// <param name="message"></param>
        private void AddMessage(Message message)
        {
            string localTransId = string.Empty;
            // The transaction id is written onto the message object itself, which is what
            // ReplayCurrentReceiptsResponseMessage filters on; without a receipt the message stays
            // unstamped and its log line has no prefix.
            if (_curentReceipt != null)
            {
                message.TransactionId = _curentReceipt.GetTarsactionId();
                localTransId = string.Format(_localTransIdFormat, _curentReceipt.GetTarsactionId());
            }
            _messages.Add(message);
            // Лог
            PDTService eventCode = 0;
            // The log event code follows the message type; any other type leaves it at 0.
            switch (message.MessageType)
            {
                case MessageType.Event:
                    eventCode = PDTService.c_evtCodePDT_PDTServicePosbcMessageEvent;
                    break;
                case MessageType.Request:
                    eventCode = PDTService.c_evtCodePDT_PDTServicePosbcMessageRequest;
                    break;
                case MessageType.Response:
                    eventCode = PDTService.c_evtCodePDT_PDTServicePosbcMessageResponse;
                    break;
            }

            // The serialized text of the message is logged after the transaction prefix.
            Log.Write(
                $"{localTransId}{message.StrMessage}", Log.MessageType.Info,
                MPLogInfoHolder.GetLogInfo(eventCode));
        }

        /// <summary>
        /// Открывает чек и начинает все сначала
        /// </summary>
        private void OpenReciept()
        {
            // A new receipt is created only when none exists, with the same handling as Start for
            // a receipt left open, dialogs on this machine included.
            if (_curentReceipt == null)
            {
                _curentReceipt = new SimpleReceipt(SystemType.ScmCashDeskClientApp, _domainCommon);
                if (_curentReceipt.IsOpen)
                {
                    bool isQuestion;
                    if (_curentReceipt.CancelReceipt(out isQuestion))
                    {
                        _curentReceipt = new SimpleReceipt(SystemType.ScmCashDeskClientApp, _domainCommon);
                    }
                    else
                    {
                        //Требуется вызвать администратора
                        if (isQuestion)
                        {
                            MessageForm mf = new MessageForm();
                            _curentReceipt.ResetReceiptError(mf.ShowQuestion(_curentReceipt.LastMessage));
                        }
                        else
                        {
                            MessageForm mf = new MessageForm();
                            mf.ShowError(_curentReceipt.LastMessage);
                        }
                    }
                }
            }

            // Opens both a newly created receipt and one closed by a finished sale.
            if (!_curentReceipt.IsOpen)
            {
                _curentReceipt.Open();
            }

            // The sale flag and the birthdate are reset on every call; callers only call this when
            // the receipt is missing or closed, so an open sale is never reset here.
            _curentReceipt.IsStartTransaction = false;
            _curentReceipt.ClientBirthdate = null;
        }

        /// <summary>
        /// Оставляем первые два символа, все остальные удаляем
        /// </summary>
        private string CheckBarcode(string barcode)
        {
            // Null or empty input comes back unchanged.
            if (string.IsNullOrEmpty(barcode))
            {
                return barcode;
            }
            // A value longer than two characters that starts with "FF" or "MF" is cut to those two
            // characters: "FF1234" becomes "FF". A bare "MF" is kept as it is.
            if (barcode.Length > 2 && barcode[0] == 'F' && barcode[1] == 'F')
            {
                barcode = barcode.Substring(0, 2);
            }
            else if (barcode.Length > 2 && barcode[0] == 'M' && barcode[1] == 'F')
            {
                barcode = barcode.Substring(0, 2);
            }
            else if (barcode.Length > 1)
            {
                if (barcode[0] == 'F')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == '*')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == '#')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == 'P')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == 'R')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == 'i')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == 'u')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == 's')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == 'r')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == 'c')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == 'z')
                {
                    barcode = barcode.Substring(0, 1);
                }
                else if (barcode[0] == '%')
                {
                    barcode = barcode.Substring(0, 1);
                }
            }

            return barcode;
        }

        /// <summary>
        /// Chooses which of the five device status slots SendPosBcStatusEvent fills; each value
        /// maps to the status property of the same name.
        /// </summary>
        private enum PosBcStatusType
        {
            MsrStatus,
            PinpadStatus,
            PosStatus,
            PosbcStatus,
            PrinterStatus
        }
        #endregion Private methods
    }
}
