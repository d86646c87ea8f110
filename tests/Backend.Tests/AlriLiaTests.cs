using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AlriLia;
using Examples;
using QuaneRen.Devices;
using QuaneRen.Devices.BankTerminals;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using Xunit;
using YarusStandIn;

namespace Backend.Tests
{
	/// <summary>002: the YARUS driver as the cash desk runs it, against the terminal stand-in.</summary>
	public class AlriLiaTests : IDisposable
	{
		/// <summary>
		/// Filled from PrintMessage on another thread; every read and write takes its lock.
		/// </summary>
		private readonly List<string> _printed = new List<string>();
		private readonly List<string> _statuses = new List<string>();
		/// <summary>
		/// Every driver opened by Open, so Dispose can close those still open.
		/// </summary>
		private readonly List<YarusTerminal> _drivers = new List<YarusTerminal>();
		/// <summary>
		/// Journal folders to delete in Dispose, one per driver.
		/// </summary>
		private readonly List<string> _folders = new List<string>();
		private TerminalStandIn _terminal;
		private int _printerPort;

		[Fact]
		public void PaymentPrintsBothSlipsAndGivesBackTheOperationNumber()
		{
			YarusTerminal driver = Start();
			PaymentParameters payment = Run(driver, TransactionType.Pay, 12.34m);
			Assert.Equal("1", payment.ACode);
			Assert.Equal(TransactionType.Pay, payment.TransactionType);
			Assert.StartsWith("411111", payment.Pan);
			Assert.Contains("Сумма: 12.34 (980)", WaitForPrint("КОПИЯ КЛИЕНТА"));
			WaitForPrint("КОПИЯ КАССИРА");
			// Compared exactly, with the five leading spaces.
			Assert.Contains("     Оторвите чек. Нажмите ВВОД на банковском терминале.", Statuses());
		}

		[Fact]
		public void VoidGoesThroughThePaymentsParametersAndASecondVoidIsDeclined()
		{
			YarusTerminal driver = Start();
			PaymentParameters payment = Run(driver, TransactionType.Pay, 12.34m);
			// The void is sent through the payment's own parameters, flagged as a cancel.
			payment.IsCancelPayment = true;
			PaymentParameters voided = Run(driver, TransactionType.CancelPayment, 12.34m, payment);
			Assert.Equal("2", voided.ACode);
			var again = Assert.Throws<DeviceException>(() => Run(driver, TransactionType.CancelPayment, 12.34m, payment));
			Assert.Contains("Операция отклонена терминалом", again.Message);
		}

		[Fact]
		public void CardReturnAndRefundOfAPaymentAreBothInTheOperationRegister()
		{
			YarusTerminal driver = Start();
			// A CancelPayment with no original is a card return; the register lists it as Возврат.
			Run(driver, TransactionType.CancelPayment, 5m);
			PaymentParameters payment = Run(driver, TransactionType.Pay, 7.5m);
			PaymentParameters refund = Run(driver, TransactionType.Payoff, 7.5m, payment);
			// Third operation, after the return (UN 1) and the payment (UN 2).
			Assert.Equal("3", refund.ACode);
			Assert.Equal("", driver.ExecuteUserCommand(2, null));
			string register = WaitForPrint("РЕЕСТР ОПЕРАЦИЙ");
			Assert.Contains("Возврат                        5.00 980", register);
			Assert.Contains("Оплата                         7.50 980", register);
			Assert.Contains("Отмена                         7.50 980", register);
		}

		[Fact]
		public void ShortReportSumsTheJournalAndCommandFiveReprintsItAsACopy()
		{
			YarusTerminal driver = Start();
			Run(driver, TransactionType.Pay, 12.34m);
			Run(driver, TransactionType.CancelPayment, 5m);
			Assert.Equal("", driver.ExecuteUserCommand(1, null));
			string report = WaitForPrint("КРАТКИЙ ОТЧЕТ");
			// 12.34 paid minus the 5.00 return gives 7.34; the line ends with 0x1A.
			Assert.Contains("ИТОГО (980)                        7.34" + (char)0x1A, report);
			Assert.Equal("", driver.ExecuteUserCommand(5, null));
			// The reprint is the saved report, with a copy header line and 0x1A in front of it.
			Assert.Equal("           !!! К О П И Я !!!           " + (char)0x1A + report, WaitForPrint("К О П И Я"));
		}

		[Fact]
		public void ReprintWithoutASavedReportSaysItIsNotFound()
		{
			YarusTerminal driver = Start();
			// The new MFO gives an empty journal folder, so there is no report to reprint.
			Assert.Equal("1|Отчет не найден.", driver.ExecuteUserCommand(5, null));
		}

		[Fact]
		public void ShiftCloseArchivesTheJournalSoTheNextReportIsEmpty()
		{
			YarusTerminal driver = Start();
			Run(driver, TransactionType.Pay, 1m);
			Assert.Equal("0|Смена по банку закрыта успешно.", driver.ExecuteUserCommand(4, null));
			driver.ExecuteUserCommand(1, null);
			// After the shift close the journal is empty, so the report says there are no
			// operations.
			Assert.Contains("Операций нет", WaitForPrint("КРАТКИЙ ОТЧЕТ"));
		}

		[Fact]
		public void ShiftCloseOnADeskThatIsNotMasterIsRefusedAndLeavesTheJournal()
		{
			YarusTerminal driver = Start(master: "Нет");
			Run(driver, TransactionType.Pay, 1m);
			// A desk that is not master gets code 2, and the journal is left as it was.
			Assert.Equal("2|Смена не закрыта:\nНе доступно в режиме дополнительной кассы", driver.ExecuteUserCommand(4, null));
			// CloseWorkDay on such a desk leaves the journal too: the report still counts the
			// payment.
			driver.CloseWorkDay();
			driver.ExecuteUserCommand(1, null);
			Assert.Contains("Оплата (980)                      1 шт.", WaitForPrint("КРАТКИЙ ОТЧЕТ"));
		}

		[Fact]
		public void CloseFreesThePrinterPortAndLeavesTheDriverClosed()
		{
			YarusTerminal driver = Start();
			driver.Close();
			Assert.False(driver.IsOpened);
			driver.Open(new Port(PortType.LAN, _terminal.Port, "127.0.0.1"));
			Assert.True(driver.IsOpened);
			Assert.Equal("1", Run(driver, TransactionType.Pay, 1m).ACode);
		}

		[Fact]
		public void DeclinedPaymentThrowsWithTheReason()
		{
			YarusTerminal driver = Start();
			var e = Assert.Throws<DeviceException>(() => Run(driver, TransactionType.Pay, 0m));
			Assert.Contains("Операция отклонена терминалом", e.Message);
		}

		[Fact]
		public void BusyTerminalPastTheAttemptsIsAConnectionError()
		{
			YarusTerminal driver = Start(cardDelay: 3000, timeout: 200, attempts: 3);
			using (var other = new TcpClient())
			{
				other.Connect(IPAddress.Loopback, _terminal.Port);
				byte[] request = new byte[48];
				request[0] = 1;
				BitConverter.GetBytes(100).CopyTo(request, 23);
				other.GetStream().Write(request, 0, request.Length);
				Thread.Sleep(200);
				var e = Assert.Throws<DeviceException>(() => Run(driver, TransactionType.Pay, 1m));
				Assert.Contains("Нет связи с терминалом 127.0.0.1:" + _terminal.Port + " (терминал занят)", e.Message);
			}
		}

		[Fact]
		public void NoTerminalListeningIsAConnectionError()
		{
			// Both ports are free, so nothing listens on the terminal port.
			int port = TestNetwork.FreePort();
			YarusTerminal driver = Open(port, TestNetwork.FreePort(), 200, 2, "Нет", "Да");
			var e = Assert.Throws<DeviceException>(() => Run(driver, TransactionType.Pay, 1m));
			Assert.Contains("Нет связи с терминалом 127.0.0.1:" + port, e.Message);
		}

		[Fact]
		public void ReceiptWithADiscountIsRefusedWhenDiscountsAreBlocked()
		{
			YarusTerminal driver = Start(blockDiscount: "Да");
			// This receipt belongs to the process-wide domain service, so the finally block puts
			// its discount back.
			var receipt = CashDeskDomainService.GetUniqueInstance().Market.CurrentReceipt;
			receipt.TotalDiscount = new Money(100);
			try
			{
				var e = Assert.Throws<DeviceException>(() => Run(driver, TransactionType.Pay, 12.34m));
				Assert.Contains("Чек содержит скидки. Использование типа оплаты запрещено.", e.Message);
			}
			finally
			{
				receipt.TotalDiscount = new Money(0);
			}
			// Without the discount the same payment goes through.
			Assert.Equal("1", Run(driver, TransactionType.Pay, 12.34m).ACode);
		}

		[Fact]
		public void StopDuringAPaymentRollsItBack()
		{
			YarusTerminal driver = Start(cardDelay: 1000);
			Task<PaymentParameters> payment = Task.Run(() => Run(driver, TransactionType.Pay, 12.34m));
			// Stop comes 300 ms into the 1000 ms card delay.
			Thread.Sleep(300);
			driver.Stop();
			var e = Assert.Throws<AggregateException>(() => payment.Wait());
			// Wait wraps the driver's exception in an AggregateException.
			Assert.Contains("Операция прервана", Assert.IsType<DeviceException>(e.InnerException).Message);
			driver.ExecuteUserCommand(2, null);
			string register = WaitForPrint("РЕЕСТР ОПЕРАЦИЙ");
			// The register shows the payment and a void of it: the driver cancelled the operation
			// the terminal carried out.
			Assert.Contains("Оплата                        12.34 980", register);
			Assert.Contains("Отмена                        12.34 980", register);
		}

		[Fact]
		public void VoidedPaymentIsMoneyOutAndVoidedReturnMoneyInInTheReportAndTheClosingSlip()
		{
			YarusTerminal driver = Start(cardDelay: 500);
			foreach (TransactionType type in new[] { TransactionType.Pay, TransactionType.CancelPayment })
			{
				// A stopped payment of 4.56 and a stopped return of 3.21 each end as an operation
				// plus its void.
				Task<PaymentParameters> stopped = Task.Run(() => Run(driver, type, type == TransactionType.Pay ? 4.56m : 3.21m));
				Thread.Sleep(200);
				driver.Stop();
				Assert.Throws<AggregateException>(() => stopped.Wait());
			}
			Run(driver, TransactionType.Pay, 2m);
			driver.ExecuteUserCommand(1, null);
			// Net: +4.56 − 4.56 − 3.21 + 3.21 + 2.00 = 2.00.
			Assert.Contains("ИТОГО (980)                        2.00" + (char)0x1A, WaitForPrint("КРАТКИЙ ОТЧЕТ"));
			Assert.Equal("0|Смена по банку закрыта успешно.", driver.ExecuteUserCommand(4, null));
			Assert.Contains("Итог: 2.00", WaitForPrint("ЗАКРЫТИЕ СМЕНЫ"));
		}

		[Fact]
		public void NoReplyAfterTheRequestIsWrittenEndsTheOperationWithoutSendingItAgain()
		{
			// The 5000 ms card delay is longer than the 1000 ms timeout, so the request is written
			// but no reply comes in time.
			YarusTerminal driver = Start(cardDelay: 5000, timeout: 1000, attempts: 3);
			var e = Assert.Throws<DeviceException>(() => Run(driver, TransactionType.Pay, 1m));
			Assert.Contains("Нет ответа терминала 127.0.0.1:" + _terminal.Port, e.Message);
			Assert.Contains("Операция могла быть проведена по карте", e.Message);
			WaitForPrint("КОПИЯ КЛИЕНТА");
			Thread.Sleep(1500);
			// After 1.5 s more, exactly one customer slip means the terminal carried out one
			// payment.
			lock (_printed)
				Assert.Single(_printed, text => text.Contains("КОПИЯ КЛИЕНТА"));
		}

		private YarusTerminal Start(int cardDelay = 0, int timeout = 1000, int attempts = 3, string blockDiscount = "Нет", string master = "Да")
		{
			// A free port for the virtual printer; port 0 below lets the system choose the
			// terminal's port.
			_printerPort = TestNetwork.FreePort();
			_terminal = new TerminalStandIn(0, _printerPort, cardDelay);
			_terminal.Start();
			return Open(_terminal.Port, _printerPort, timeout, attempts, blockDiscount, master);
		}

		private YarusTerminal Open(int terminalPort, int printerPort, int timeout, int attempts, string blockDiscount, string master)
		{
			// The first 8 hex digits of a new Guid, so no two drivers share a journal folder.
			string mfo = Guid.NewGuid().ToString("N").Substring(0, 8);
			_folders.Add(JournalFolder(mfo));
			var driver = new YarusTerminal();
			driver.Parameters = AlriLiaExample.Configure(driver.GetDefaultParameters(PortType.LAN), mfo, printerPort,
				timeout, attempts, blockDiscount, master);
			// Raised on other threads, hence the locks.
			driver.StatusMessage += (sender, e) => { lock (_statuses) _statuses.Add(e.Message); };
			driver.PrintMessage += (sender, e) => { lock (_printed) _printed.Add(e.Message); };
			driver.Open(new Port(PortType.LAN, terminalPort, "127.0.0.1"));
			_drivers.Add(driver);
			return driver;
		}

		/// <summary>The driver's folder for the MFO: it appends "Yarus" to the base directory as it is, which under the test host has no trailing separator.</summary>
		internal static string JournalFolder(string mfo)
		{
			return AppDomain.CurrentDomain.BaseDirectory + "Yarus" + Path.DirectorySeparatorChar + mfo;
		}

		private static PaymentParameters Run(YarusTerminal driver, TransactionType type, decimal sum, PaymentParameters original = null)
		{
			// The sum goes out as Money in minor units (12.34 → 1234), with currency 980.
			return driver.ExecuteTransaction(new Money(sum * 100), original, type, driver.GetExtendedParameters(type), sum, 980, 2);
		}

		private string[] Statuses()
		{
			lock (_statuses)
				return _statuses.ToArray();
		}

		/// <summary>The slips come through the virtual printer on its own thread: waits up to 5 s for one.</summary>
		private string WaitForPrint(string part)
		{
			// 100 rounds of 50 ms make the 5 s.
			for (int i = 0; i < 100; i++)
			{
				lock (_printed)
				{
					// LastOrDefault picks the latest match, so a later print wins over an earlier
					// one.
					string found = _printed.LastOrDefault(text => text.Contains(part));
					if (found != null)
						return found;
				}
				Thread.Sleep(50);
			}
			throw new TimeoutException("nothing printed with " + part);
		}


		public void Dispose()
		{
			foreach (YarusTerminal driver in _drivers.Where(d => d.IsOpened))
				driver.Close();
			_terminal?.Stop();
			foreach (string folder in _folders.Where(Directory.Exists))
				Directory.Delete(folder, true);
		}
	}
}
