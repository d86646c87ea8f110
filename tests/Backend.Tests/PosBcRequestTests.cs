/*
 * Drives the POSBC service end to end over TCP. Each test configures a fresh PosBcHost, starts it
 * and sends requests through PosBcClient, then checks the ordered events and the final response by
 * message kind and by element values. Requests are built from small string helpers, and Req
 * numbers them from a per-instance counter, so the ids in every test start at 1. Expectations rest
 * on the seeded goods, card and prices and on the text the file printer writes, which several
 * tests read back from the host's printer file. Disposing the host after each test stops the
 * service and deletes its folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using ServerPosBcService.PosBcMessages.Request;
using Xunit;

namespace Backend.Tests
{
	/// <summary>
	/// POSBC requests (008) sent by a client over TCP to the service as the example starts it, on the seed
	/// rows of the throwaway database and the text-file printer: responses, events and what is printed.
	/// </summary>
	[Collection("FileSettings")]
	public class PosBcRequestTests : IDisposable
	{
		/// <summary>
		/// Barcodes and the card number of the seeded rows; the prices asserted below depend on
		/// those rows.
		/// </summary>
		private const string Milk = "4601234567890";
		private const string Bread = "4600000000011";
		private const string Apples = "2100000000019";
		private const string Card = "7770001";

		/// <summary>
		/// One host per test instance, so each test gets its own folder, service port and printer
		/// file.
		/// </summary>
		private readonly PosBcHost _host = new PosBcHost();
		/// <summary>
		/// The last RequestID handed out by Req; it starts at 0, so the first request carries 1.
		/// </summary>
		private int _requestId;

		public void Dispose()
		{
			_host.Dispose();
		}

		[Fact]
		public void StatusRequestsAndFixedAnswers()
		{
			using (PosBcClient client = Start())
			{
				// Initialize answers with three status events before its response, and the
				// response itself has no Status, hence the trailing null.
				List<string> init = client.Call("Initialize", "<OperatorID>1</OperatorID>" + Req("<TerminalNumber>1</TerminalNumber>"));
				Assert.Equal(new[] { "CONNECTING_TO_POS", "CONNECTED_TO_POS", "POS_RESOURCES_INITIALIZED", null }, init.Select(m => Value(m, "Status")));
				Assert.Equal("RESP:InitializeResponse", Kind(init.Last()));

				// RequestID 0 stands for the last request's id + 1.
				string status = client.Call("QueryStatus", "<RequestID>0</RequestID>").Single();
				// Initialize used id 1, so id 0 is expected to come back as 2.
				Assert.Equal("2", Value(status, "RequestID"));
				Assert.Equal("INITIALIZED", Value(status, "POSBCStatus"));
				Assert.Equal("false", Value(status, "IsInTransaction"));

				List<string> report = client.Call("ReportStatusEvents", Req());
				Assert.Equal(new[] { "EVENT:POSBCStatusEvent", "RESP:ReportStatusEventsResponse" }, report.Select(Kind));
				Assert.Equal("INITIALIZED", Value(report[0], "Status"));

				// Each of these operations is expected to produce a lone response with no error
				// code.
				foreach (string op in new[] { "InitializePrinter", "Print", "AddReceiptLines", "RemoveReceiptLines", "ContinueAction", "SignOff", "Terminate" })
				{
					string answer = client.Call(op, Req()).Single();
					Assert.Equal("RESP:" + op + "Response", Kind(answer));
					Assert.Null(Value(answer, "ErrorCode"));
				}
				Assert.Equal("true", Value(client.Call("SuppressPaperReceipt", Req("<Suppress>true</Suppress>")).Single(), "Suppress"));
				Assert.Equal("ERROR", Value(client.Call("CancelAction", Req()).Single(), "ErrorCode"));
				Assert.Equal("UNSUPPORTED_OPERATION:NOT_IMPLEMENTED", Value(client.Call("StartTransaction", Req()).Single(), "ErrorCode"));
			}
		}

		[Fact]
		public void AddItemByCodeKeyedWeightVoidAndItsErrors()
		{
			using (PosBcClient client = Start())
			{
				// The first item opens the transaction, so a TransactionStatusEvent comes first.
				// It is followed by a header and two body receipt lines, then the totals, then the
				// response.
				List<string> first = client.Call("AddItem", Req(Item(Milk, "<Quantity>2</Quantity>")));
				Assert.Equal(new[] { "EVENT:TransactionStatusEvent", "EVENT:POSReceiptEvent", "EVENT:POSReceiptEvent", "EVENT:POSReceiptEvent", "EVENT:TotalsEvent", "RESP:AddItemResponse" },
					first.Select(Kind));
				Assert.Equal("TRANSACTION_START", Value(first[0], "Status"));
				Assert.Equal(new[] { "Header", "Body", "Body" }, first.Skip(1).Take(3).Select(m => Value(m, "Section")));
				// 2 × 89.90 gives the extended price 179.80, and a counted good reports weight 0.
				AssertLineItem(first.Last(), "Молоко 1л", 2m, 179.8m, 0m, "false");

				List<string> keyed = client.Call("AddItem", Req("<ItemIdentifier><KeyedItemID>" + Bread + "</KeyedItemID><Quantity>3</Quantity></ItemIdentifier>"));
				// The transaction is already open, so no new status event is sent. 3 loaves at
				// 45.50 give 136.50.
				Assert.DoesNotContain(keyed, m => Kind(m) == "EVENT:TransactionStatusEvent");
				AssertLineItem(keyed.Last(), "Хлеб пшеничный", 3m, 136.5m, 0m, "false");
				// The totals event is the message just before the response: 179.80 + 136.50 =
				// 316.30.
				Assert.Equal(316.3m, Number(keyed[keyed.Count - 2], "Total"));

				string noWeight = client.Call("AddItem", Req(Item(Apples))).Single();
				// The apples code is expected to need a weight, so adding it without one is
				// refused before anything is sent.
				Assert.Equal("INVALID_ARGUMENT:ITEM_WEIGHT_REQUIRED", Value(noWeight, "ErrorCode"));

				List<string> weighed = client.Call("AddItem", Req(Item(Apples, "<Weight>1250</Weight>")));
				// Weight 1250 is expected as 1.25, which also becomes the quantity, and 1.25 ×
				// 129.00 = 161.25.
				AssertLineItem(weighed.Last(), "Яблоки", 1.25m, 161.25m, 1.25m, "false");

				string unknown = client.Call("AddItem", Req(Item("9999999999999"))).Single();
				Assert.Equal("ITEM_NOT_FOUND", Value(unknown, "ErrorCode"));
				Assert.Equal("Товар с кодом 9999999999999 не найден", Value(unknown, "Message"));

				List<string> voided = client.Call("AddItem", Req(Item(Bread, "<VoidFlag>true</VoidFlag>")));
				AssertLineItem(voided.Last(), "Хлеб пшеничный", 3m, 136.5m, 0m, "true");
				// Voiding the bread echoes its line with VoidFlag true and prints a cancellation
				// line framed by asterisks.
				Assert.Contains(voided, m => Value(m, "Text") == MessageLine(" ОТМЕНА "));
				// 316.30 + 161.25 - 136.50 = 341.05.
				Assert.Equal(341.05m, Number(voided[voided.Count - 2], "Total"));
			}
		}

		[Fact]
		public void CustomerCouponAndBirthdate()
		{
			using (PosBcClient client = Start())
			{
				// An unknown card gets a lone ITEM_NOT_FOUND response and opens no transaction,
				// which is why the next AddCustomer still starts with a TransactionStatusEvent.
				string unknownCustomer = client.Call("AddCustomer", Req(Customer("0000000"))).Single();
				Assert.Equal("ITEM_NOT_FOUND", Value(unknownCustomer, "ErrorCode"));
				Assert.Equal("Дисконтная карта 0000000 не найдена", Value(unknownCustomer, "Message"));

				List<string> customer = client.Call("AddCustomer", Req(Customer(Card)));
				Assert.Equal(new[] { "EVENT:TransactionStatusEvent", "EVENT:POSReceiptEvent", "EVENT:CustomerEvent", "EVENT:POSReceiptEvent", "EVENT:POSReceiptEvent", "EVENT:TotalsEvent", "RESP:AddCustomerResponse" },
					customer.Select(Kind));
				Assert.Equal("Петров П.П.", Value(customer[2], "Name"));
				Assert.Equal("1", Value(customer.Last(), "CustomerID"));
				// The third Text element of the second receipt event holds the bonus balance.
				Assert.Contains("Бонусов:", Value(customer[3], "Text", 2));

				// The card's 5% come off the price: 89.90 - 4.50.
				AssertLineItem(client.Call("AddItem", Req(Item(Milk))).Last(), "Молоко 1л", 1m, 85.4m, 0m, "false");

				// A coupon code that matches nothing is refused, while the card number used as a
				// coupon is accepted, echoed back and opens no new transaction.
				Assert.Equal("NO_ITEM_MATCH_FOR_COUPON", Value(client.Call("AddCoupon", Req(Coupon("1234"))).Single(), "ErrorCode"));
				List<string> coupon = client.Call("AddCoupon", Req(Coupon(Card)));
				Assert.Equal(Card, Value(coupon.Last(), "ItemIdentifier"));
				Assert.DoesNotContain(coupon, m => Kind(m) == "EVENT:TransactionStatusEvent");

				// The birthdate is accepted as eight digits, month, day and year; an ISO date is
				// refused with ERROR.
				Assert.Null(Value(client.Call("AddCustomerBirthdate", Req("<CustomerBirthdate>05171980</CustomerBirthdate>")).Single(), "ErrorCode"));
				Assert.Equal("ERROR", Value(client.Call("AddCustomerBirthdate", Req("<CustomerBirthdate>1980-05-17</CustomerBirthdate>")).Single(), "ErrorCode"));
			}
		}

		[Fact]
		public void CardTendersGoThroughTheBankTerminalAndCashPaysTheRest()
		{
			// A random eight-character id gives this run's journal folder a name of its own, and
			// the folder is deleted in finally.
			string mfo = Guid.NewGuid().ToString("N").Substring(0, 8);
			int terminalPort = 0, slipPort = TestNetwork.FreePort();
			// The YARUS driver's settings: 3 attempts, its virtual printer port and a journal folder of its own.
			_host.Configure(s =>
			{
				// Configure calls change after writing its defaults, so the port read here is the
				// free one it picked for the bank terminal.
				terminalPort = s.BankTerminal.Port.Number;
				s.BankTerminal.Settings = "4\u001F3\u00038\u001F" + slipPort + "\u00035\u001F" + mfo;
			});
			var terminal = new YarusStandIn.TerminalStandIn(terminalPort, slipPort, 0);
			terminal.Start();
			_host.Start();
			try
			{
				using (PosBcClient client = _host.Connect())
				{
					client.Call("AddItem", Req(Item(Milk, "<Quantity>2</Quantity>")));
					string totals = client.Call("GetTotals", Req()).Single();
					// One line of 2 × 89.90 gives 179.80 due and nothing tendered, and TotalItems
					// is 1, so lines are counted rather than units.
					Assert.Equal(new[] { 179.8m, 179.8m, 0m, 1m }, new[] { "Total", "BalanceDue", "ChangeDue", "TotalItems" }.Select(t => Number(totals, t)));

					// 50.00 by debit card leaves 179.80 - 50.00 = 129.80. The slip reaches the
					// printer file later, hence Printed waits for it.
					AssertTender(client.Call("AddTender", Req(Tender("Debit", "50.00"))), "Debit", "false", "false", 129.8m);
					Printed("ОПЛАТА \nСумма: 50.00 (980)");
					// Voiding that tender brings the balance back to 179.80.
					AssertTender(client.Call("AddTender", Req(Tender("Debit", "50.00", true))), "Debit", "true", "false", 179.8m);
					Printed("ОТМЕНА \nСумма: 50.00 (980)");
					// A credit amount comes in kopecks.
					AssertTender(client.Call("AddTender", Req(Tender("Credit", "3000"))), "Credit", "false", "false", 149.8m);
					Printed("Сумма: 30.00 (980) \nКарта: 411111******1111 \nUN: 3");

					terminal.Stop();
					string refused = client.Call("AddTender", Req(Tender("Debit", "20.00"))).Single();
					Assert.Equal("ERROR", Value(refused, "ErrorCode"));
					Assert.Contains("Нет связи с терминалом 127.0.0.1:" + terminalPort, Value(refused, "Message"));

					// Cash 50.00 takes 149.80 down to 99.80, and its void restores 149.80.
					AssertTender(client.Call("AddTender", Req(Tender("Cash", "50.00"))), "Cash", "false", "false", 99.8m);
					AssertTender(client.Call("AddTender", Req(Tender("Cash", "50.00", true))), "Cash", "true", "false", 149.8m);
					// 150.00 against 149.80 satisfies the balance, ends the transaction and leaves
					// 0.20 change.
					List<string> paid = client.Call("AddTender", Req(Tender("Cash", "150.00")));
					Assert.Equal(new[] { "EVENT:TotalsEvent", "EVENT:TransactionStatusEvent", "RESP:AddTenderResponse" }, paid.Select(Kind));
					Assert.Equal("TRANSACTION_END", Value(paid[1], "Status"));
					AssertTender(paid, "Cash", "false", "true", 0m);
					Assert.Equal(0.2m, Number(paid.Last(), "Change"));
					string printed = File.ReadAllText(_host.PrinterFile);
					Assert.Contains("  2 x 89.90                      =179.80", printed);
					// The voided 50.00 card payment is not on the receipt; only the 30.00 one is.
					Assert.DoesNotContain("БАНКОВСКАЯ КАРТА                   50.00", printed);
					Assert.Contains("БАНКОВСКАЯ КАРТА                   30.00", printed);
					Assert.Contains("НАЛИЧНЫЕ                          150.00", printed);
					Assert.Contains("СДАЧА                               0.20", printed);

					// Terminate with VoidTransaction after the sale has ended is still expected to
					// report TRANSACTION_VOID.
					List<string> terminate = client.Call("Terminate", Req("<VoidTransaction>true</VoidTransaction>"));
					Assert.Equal(new[] { "EVENT:TransactionStatusEvent", "EVENT:POSReceiptEvent", "EVENT:TotalsEvent", "RESP:TerminateResponse" }, terminate.Select(Kind));
					Assert.Equal("TRANSACTION_VOID", Value(terminate[0], "Status"));
				}
			}
			finally
			{
				terminal.Stop();
				// Deletes the driver's journal folder for this run's id, found through
				// AlriLiaTests.JournalFolder.
				Directory.Delete(AlriLiaTests.JournalFolder(mfo), true);
			}
		}

		[Fact]
		public void VoidLastItemVoidTransactionAndSuspend()
		{
			using (PosBcClient client = Start())
			{
				const string notActive = "APPLICATION_NOT_IN_PROPER_STATE:TRANSACTION_NOT_ACTIVE";
				// Without an open transaction, VoidLastItem is refused.
				Assert.Equal(notActive, Value(client.Call("VoidLastItem", Req()).Single(), "ErrorCode"));

				client.Call("AddItem", Req(Item(Milk)));
				client.Call("AddItem", Req(Item(Bread)));
				List<string> voidLast = client.Call("VoidLastItem", Req());
				Assert.Equal("RESP:VoidLastItemResponse", Kind(voidLast.Last()));
				Assert.Null(Value(voidLast.Last(), "ErrorCode"));
				// Voiding the last line, the bread, leaves only the 89.90 milk.
				Assert.Equal(89.9m, Number(voidLast[voidLast.Count - 2], "Total"));
				// The receipt stays: the next item joins it.
				List<string> next = client.Call("AddItem", Req(Item(Bread)));
				Assert.DoesNotContain(next, m => Kind(m) == "EVENT:TransactionStatusEvent");
				// 89.90 + 45.50 = 135.40.
				Assert.Equal(135.4m, Number(next[next.Count - 2], "Total"));

				List<string> voidTransaction = client.Call("VoidTransaction", Req("<VoidTenders>true</VoidTenders>"));
				Assert.Equal(new[] { "EVENT:TransactionStatusEvent", "EVENT:POSReceiptEvent", "EVENT:TotalsEvent", "RESP:VoidTransactionResponse" }, voidTransaction.Select(Kind));
				Assert.Equal("TRANSACTION_VOID", Value(voidTransaction[0], "Status"));
				Assert.Equal("Чек отменен", Value(voidTransaction[1], "Text"));
				// VoidTransaction has ended the transaction, so a second one is refused with the
				// not-active code.
				Assert.Equal(notActive, Value(client.Call("VoidTransaction", Req()).Single(), "ErrorCode"));

				client.Call("AddItem", Req(Item(Bread)));
				client.Call("AddTender", Req(Tender("Cash", "20.00")));
				// Suspend takes its own inner element name. With a cash tender applied it is
				// refused unless VoidTenders is true, and then TenderApplied drops to 0.
				string refused = client.Call("Suspend", Req("<VoidTenders>false</VoidTenders>"), element: "SuspendTransactionRequest").Single();
				Assert.Equal("ERROR", Value(refused, "ErrorCode"));
				List<string> suspended = client.Call("Suspend", Req("<VoidTenders>true</VoidTenders>"), element: "SuspendTransactionRequest");
				Assert.Equal(new[] { "EVENT:TransactionStatusEvent", "EVENT:POSReceiptEvent", "EVENT:TotalsEvent", "RESP:SuspendResponse" }, suspended.Select(Kind));
				Assert.Equal("TRANSACTION_SUSPEND", Value(suspended[0], "Status"));
				Assert.Equal(0m, Number(suspended[2], "TenderApplied"));
				Assert.Null(Value(suspended.Last(), "ErrorCode"));
				Assert.Equal(notActive, Value(client.Call("Suspend", Req(), element: "SuspendTransactionRequest").Single(), "ErrorCode"));
			}
		}

		[Fact]
		public void OptionalFlagsOfARequestAreWrittenOnlyWhenSet()
		{
			// Each request is serialized as constructed. No element may be written as nil, and
			// only the Terminate request, which sets DestroySession, may write that flag.
			foreach (object request in new object[] { new ReprintReceiptsRequestResult(), new SuspendTransactionRequestResult(),
				new TerminateRequestResult { DestroySession = true }, new VoidLastItemRequestResult() })
			{
				var writer = new StringWriter();
				new XmlSerializer(request.GetType()).Serialize(writer, request);
				Assert.DoesNotContain("nil", writer.ToString());
				Assert.Equal(request is TerminateRequestResult, writer.ToString().Contains("<DestroySession>true</DestroySession>"));
			}
		}

		[Fact]
		public void CopiesReportsAndCurrentReceipts()
		{
			using (PosBcClient client = Start())
			{
				client.Call("AddItem", Req(Item(Bread)));
				client.Call("AddTender", Req(Tender("Cash", "50.00")));
				// The receipt number is taken from the printed sale so that the reprint below can
				// be matched to it.
				string number = Regex.Match(File.ReadAllText(_host.PrinterFile), "КАССОВЫЙ ЧЕК № (\\d+)").Groups[1].Value;

				Assert.Null(Value(client.Call("PrintCurrentReceipts", Req()).Single(), "ErrorCode"));
				List<string> replay = client.Call("ReplayCurrentReceipts", Req());
				// The replay sends the current receipt's header and body events again, followed by
				// one final message.
				Assert.Equal(new[] { "Header", "Body", "Body" }, replay.Take(replay.Count - 1).Select(m => Value(m, "Section")));
				Assert.Equal("RESP:ArchiveCurrentReceiptsResponse", Kind(client.Call("ArchiveCurrentReceipts", Req()).Single()));

				// Index 1 is expected to name the sale just made, so its copy carries the same
				// number. An index far beyond the stored receipts is refused.
				Assert.Null(Value(client.Call("ReprintReceipts", Req("<ReverseTransactionIndex>1</ReverseTransactionIndex>")).Single(), "ErrorCode"));
				Assert.Contains("КОПИЯ" + Environment.NewLine + "КАССОВЫЙ ЧЕК № " + number + " ", File.ReadAllText(_host.PrinterFile));
				string tooFar = client.Call("ReprintReceipts", Req("<ReverseTransactionIndex>100000</ReverseTransactionIndex>")).Single();
				Assert.Equal("TRANSACTION_RECEIPTS_NOT_AVAILABLE", Value(tooFar, "ErrorCode"));

				// Printing archived receipts produces an X report, and purging produces a Z
				// report. After that, printing is refused because the shift is closed.
				Assert.Null(Value(client.Call("PrintArchivedReceipts", Req()).Single(), "ErrorCode"));
				Assert.Contains("X-ОТЧЕТ", File.ReadAllText(_host.PrinterFile));
				Assert.Null(Value(client.Call("PurgeArchivedReceipts", Req()).Single(), "ErrorCode"));
				Assert.Contains("Z-ОТЧЕТ", File.ReadAllText(_host.PrinterFile));
				string closed = client.Call("PrintArchivedReceipts", Req()).Single();
				Assert.Equal("Смена не открыта", Value(closed, "Message"));
			}
		}

		[Fact]
		public void FailedPrintAsksTheClientAndPrintsOnItsAnswer()
		{
			// The printer file lies in a folder that does not exist yet, so the first print fails.
			// The callback creates the folder before the client answers yes, so the second attempt
			// writes the receipt.
			string later = Path.Combine(_host.Dir, "later");
			_host.Configure(s => s.Printer.Settings = "1\u001F" + Path.Combine(later, "printer.txt"));
			_host.Start();
			using (PosBcClient client = _host.Connect())
			{
				var prompts = new List<string>();
				client.OnCallback = m =>
				{
					prompts.Add(Value(m, "Prompt"));
					Directory.CreateDirectory(later);
				};
				client.Call("AddItem", Req(Item(Milk)));
				List<string> paid = client.Call("AddTender", Req(Tender("Cash", "100.00")));

				// The callback question arrives before any other message of the tender.
				Assert.Equal("REQ:Callback", Kind(paid[0]));
				Assert.StartsWith("Ошибка печати чека: ", Assert.Single(prompts));
				Assert.Equal("TRANSACTION_END", Value(paid[paid.Count - 2], "Status"));
				// 100.00 paid against 89.90 leaves 10.10 change.
				Assert.Equal(10.1m, Number(paid.Last(), "Change"));
				Assert.Contains("Молоко 1л", File.ReadAllText(Path.Combine(later, "printer.txt")));
			}
		}

		/// <summary>The terminal's slips reach the printer through the driver's virtual printer: waits up to 5 s for the text.</summary>
		private void Printed(string text)
		{
			// Polls up to 100 times at 50 ms intervals. Carriage returns are removed so the
			// expected texts can use bare newlines.
			for (int i = 0; i < 100 && !(File.Exists(_host.PrinterFile) && File.ReadAllText(_host.PrinterFile).Replace("\r", "").Contains(text)); i++)
			{
				System.Threading.Thread.Sleep(50);
			}
			Assert.Contains(text, File.ReadAllText(_host.PrinterFile).Replace("\r", ""));
		}

		private PosBcClient Start()
		{
			// The empty change keeps exactly the complete configuration Configure writes.
			_host.Configure(s => { });
			_host.Start();
			return _host.Connect();
		}

		private string Req(string inner = "")
		{
			// The pre-increment makes the first id 1, and every request asks for callbacks.
			return "<RequestID>" + ++_requestId + "</RequestID><EnableCallback>true</EnableCallback>" + inner;
		}

		private static string Item(string code, string extra = "")
		{
			// Wraps a scanned EAN13 barcode; extra adds elements such as Quantity, Weight or
			// VoidFlag inside the identifier.
			return "<ItemIdentifier><BarCode><ScanDataLabel>" + code + "</ScanDataLabel><ScanDataType>EAN13</ScanDataType></BarCode>" + extra + "</ItemIdentifier>";
		}

		private static string Customer(string card)
		{
			return "<CustomerIdentifier><BarCode><ScanDataLabel>" + card + "</ScanDataLabel></BarCode></CustomerIdentifier>";
		}

		private static string Coupon(string code)
		{
			return "<CouponIdentifier><BarCode><ScanDataLabel>" + code + "</ScanDataLabel></BarCode></CouponIdentifier>";
		}

		private static string Tender(string kind, string amount, bool isVoid = false)
		{
			// kind names both the identifier element and the description, so Debit gives
			// DebitIdentifier with Description Debit.
			return string.Format("<{0}Identifier><Amount>{1}</Amount><Description>{0}</Description><IsVoid>{2}</IsVoid></{0}Identifier>",
				kind, amount, isVoid ? "true" : "false");
		}

		private static string MessageLine(string text)
		{
			// 16 asterisks on each side, matching the framed line the service prints.
			return new string('*', 16) + text + new string('*', 16);
		}

		/// <summary>The message's type and root element, e.g. "RESP:AddItemResponse".</summary>
		private static string Kind(string message)
		{
			// The message type comes from the text header before the XML, and the root's local
			// name follows it.
			return Regex.Match(message, "Message-Type=(\\w+)").Groups[1].Value + ":" + Xml(message).Name.LocalName;
		}

		/// <summary>The text of the index-th element of that name anywhere in the message; null if none.</summary>
		private static string Value(string message, string element, int index = 0)
		{
			// Matching by local name finds namespaced and plain elements alike.
			return Xml(message).Descendants().Where(e => e.Name.LocalName == element).Skip(index).FirstOrDefault()?.Value;
		}

		private static XElement Xml(string message)
		{
			// Skips the text header up to the first '<' so the rest parses as XML.
			return XDocument.Parse(message.Substring(message.IndexOf('<'))).Root;
		}

		private static decimal Number(string message, string element)
		{
			// The invariant culture lets '.' parse as the decimal separator on any locale. A
			// missing element makes Value null, and Parse then throws.
			return decimal.Parse(Value(message, element), System.Globalization.CultureInfo.InvariantCulture);
		}

		private static void AssertLineItem(string response, string description, decimal quantity, decimal price, decimal weight, string voidFlag)
		{
			Assert.Null(Value(response, "ErrorCode"));
			Assert.Equal(new[] { description, voidFlag }, new[] { "Description", "VoidFlag" }.Select(e => Value(response, e)));
			Assert.Equal(new[] { quantity, price, weight }, new[] { "Quantity", "ExtendedPrice", "Weight" }.Select(e => Number(response, e)));
		}

		private static void AssertTender(List<string> messages, string type, string voidFlag, string satisfied, decimal balanceDue)
		{
			string response = messages.Last();
			Assert.Null(Value(response, "ErrorCode"));
			Assert.Equal(new[] { type, voidFlag, satisfied }, new[] { "LineItemType", "VoidFlag", "BalanceDueSatisfied" }.Select(e => Value(response, e)));
			// Exactly one totals event must be among the messages, and its BalanceDue is checked.
			Assert.Equal(balanceDue, Number(messages.Single(m => Kind(m) == "EVENT:TotalsEvent"), "BalanceDue"));
		}
	}
}
