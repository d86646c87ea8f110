using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using AlriLia.BaseTypes;
using AlriLia.Configuration;
using AlriLia.JournalOfOperations;
using AlriLia.ProcessingResponse;
using QuaneRen.Globals;

namespace AlriLia
{
    /// <summary>
    /// The card operations, each one TCP exchange with the terminal at IpAddress:Port: connect,
    /// send the request, read the reply until the terminal closes the connection.
    /// Request, 48 bytes, at the offsets of the reply, numbers little-endian, other bytes 0:
    ///   0      command: 1 payment, 2 return, 3 void of an operation by its UN, 4 session close;
    ///   1..8   UN of the operation to void (Int64), else 0;
    ///   23..26 amount in minor units (Int32);
    ///   27..28 currency code (Int16).
    /// Reply, as ProcessingResponseCode reads it: byte 0 is 0 declined, 2 approved, 3 busy; an
    /// approved reply carries UN 1..8, RRN 9..20, cancel flag 21, operation type 22, sum 23..26,
    /// currency 27..28, PAN 29..47 and optional user data after that.
    /// A busy terminal or a failed connection is tried again every TimerInterval ms, AttemptCounts
    /// times in all; once the request is written, a failed or empty reply ends the operation with an
    /// error, since the terminal may have done it. Approved payments, returns and voids are recorded
    /// in the journal.
    /// </summary>
    public class BankOperations : IBank
    {
        #region константы и поля

        const int RequestLength = 48;
        const byte CommandPayment = 1;
        const byte CommandReturn = 2;
        const byte CommandCancel = 3;
        const byte CommandSessionClose = 4;
        const string LogFileName = "Bank.log";

        private readonly PosConfigurationInfo _configuration;
        private readonly JournalOperationsManagerTxt _journal;
        private readonly object _logSync = new object();

        #endregion

        #region конструкторы

        public BankOperations(PosConfigurationInfo configuration)
        {
            _configuration = configuration;
            _journal = new JournalOperationsManagerTxt(configuration.BankFolderPath);
        }

        #endregion

        #region Implementation of IBank

        public TransactionResult Payment(int amount, string currency)
        {
            return ExecuteOperation(CommandPayment, 0, amount, currency);
        }

        public TransactionResult PaymentCancel(int amount, string aCode, string currency)
        {
            long un;
            if (!long.TryParse(aCode, NumberStyles.Integer, CultureInfo.InvariantCulture, out un))
            {
                return TransactionResult.Failed("Неверный код операции для отмены: " + aCode);
            }
            return ExecuteOperation(CommandCancel, un, amount, currency);
        }

        public TransactionResult Return(int amount, string currency)
        {
            return ExecuteOperation(CommandReturn, 0, amount, currency);
        }

        public TransactionResult RollbackTransaction(TransactionResult result)
        {
            if (result == null || result.ResponseCode == null)
            {
                return TransactionResult.Failed("Нет операции для отмены");
            }
            return ExecuteOperation(CommandCancel, result.ResponseCode.UN, (int)result.ResponseCode.Summa,
                                    result.ResponseCode.Currency.ToString(CultureInfo.InvariantCulture));
        }

        public TransactionResult SessionClose(string bankName)
        {
            TransactionResult result = Exchange(CreateRequest(CommandSessionClose, 0, 0, 0));
            if (result.Result == ResultType.Success)
            {
                try
                {
                    _journal.CloseSession();
                }
                catch (Exception e)
                {
                    Log.Write(e, bankName);
                }
            }
            return result;
        }

        public TransactionResult SessionReport(ReportType reportType, string bankName, int lineWidth)
        {
            try
            {
                return new TransactionResult
                           {
                               Result = ResultType.Success,
                               Check = _journal.BuildReport(reportType, bankName, lineWidth)
                           };
            }
            catch (Exception e)
            {
                return TransactionResult.Failed("Ошибка чтения журнала: " + e.Message);
            }
        }

        /// <summary>
        /// Each exchange opens and closes its own connection, so nothing stays open.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region обмен с терминалом

        private TransactionResult ExecuteOperation(byte command, long un, int amount, string currency)
        {
            short currencyCode;
            if (!short.TryParse(currency, NumberStyles.Integer, CultureInfo.InvariantCulture, out currencyCode))
            {
                return TransactionResult.Failed("Неверный код валюты: " + currency);
            }
            TransactionResult result = Exchange(CreateRequest(command, un, amount, currencyCode));
            if (result.Result == ResultType.Success)
            {
                // The terminal has done the operation: a journal failure must not hide it.
                try
                {
                    _journal.Add(result.ResponseCode);
                }
                catch (Exception e)
                {
                    Log.Write(e, "Журнал операций");
                }
            }
            return result;
        }

        private static byte[] CreateRequest(byte command, long un, int amount, short currency)
        {
            byte[] request = new byte[RequestLength];
            request[0] = command;
            Array.Copy(BitConverter.GetBytes(un), 0, request, 1, 8);
            Array.Copy(BitConverter.GetBytes(amount), 0, request, 23, 4);
            Array.Copy(BitConverter.GetBytes(currency), 0, request, 27, 2);
            return request;
        }

        private TransactionResult Exchange(byte[] request)
        {
            string lastError = "";
            int attempts = Math.Max(1, _configuration.AttemptCounts);
            for (int attempt = 1; attempt <= attempts; attempt++)
            {
                if (attempt > 1)
                {
                    Thread.Sleep(_configuration.TimerInterval);
                }
                byte[] reply;
                bool written = false;
                try
                {
                    reply = SendReceive(request, out written);
                }
                catch (Exception e)
                {
                    if (written)
                    {
                        return TransactionResult.Failed(string.Format(
                            "Нет ответа терминала {0}:{1} ({2}). Операция могла быть проведена по карте: проверьте её на терминале.",
                            _configuration.IpAddress, _configuration.Port, e.Message));
                    }
                    lastError = e.Message;
                    continue;
                }
                ResponseCode code;
                try
                {
                    code = ProcessingResponseCode.ProcessingResponse(reply);
                }
                catch (Exception)
                {
                    return TransactionResult.Failed("Некорректный ответ терминала");
                }
                if (code.Busy)
                {
                    lastError = "терминал занят";
                    continue;
                }
                if (!code.Approved)
                {
                    return TransactionResult.Failed("Операция отклонена терминалом");
                }
                return new TransactionResult { Result = ResultType.Success, ResponseCode = code };
            }
            return TransactionResult.Failed(string.Format("Нет связи с терминалом {0}:{1} ({2})",
                                                          _configuration.IpAddress, _configuration.Port, lastError));
        }

        /// <summary>
        /// One connection: the request out, the reply in until the terminal closes. The connection
        /// waits TimerInterval ms, the reply TimerInterval * AttemptCounts ms (the card is read
        /// meanwhile). written tells whether the request went out.
        /// </summary>
        private byte[] SendReceive(byte[] request, out bool written)
        {
            written = false;
            using (TcpClient client = new TcpClient())
            {
                IAsyncResult connecting = client.BeginConnect(_configuration.IpAddress, _configuration.Port, null, null);
                if (!connecting.AsyncWaitHandle.WaitOne(_configuration.TimerInterval))
                {
                    throw new TimeoutException("время ожидания соединения истекло");
                }
                client.EndConnect(connecting);
                client.ReceiveTimeout = Math.Max(1, _configuration.TimerInterval * Math.Max(1, _configuration.AttemptCounts));
                NetworkStream stream = client.GetStream();
                stream.Write(request, 0, request.Length);
                written = true;
                WriteLog("->", request);
                MemoryStream reply = new MemoryStream();
                byte[] buffer = new byte[256];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    reply.Write(buffer, 0, read);
                }
                WriteLog("<-", reply.ToArray());
                if (reply.Length == 0)
                {
                    throw new IOException("терминал закрыл соединение без ответа");
                }
                return reply.ToArray();
            }
        }

        private void WriteLog(string direction, byte[] data)
        {
            if (!_configuration.IsLoging)
            {
                return;
            }
            try
            {
                lock (_logSync)
                {
                    File.AppendAllText(Path.Combine(_configuration.BankFolderPath, LogFileName),
                                       DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + direction + " " +
                                       BitConverter.ToString(data) + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                Log.Write(e, LogFileName);
            }
        }

        #endregion
    }
}
