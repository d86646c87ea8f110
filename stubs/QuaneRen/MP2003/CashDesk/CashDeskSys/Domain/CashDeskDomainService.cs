// Stand-in for the host cash desk's domain service
// (QuaneRen.MP2003.CashDesk.CashDeskSys.Domain.CashDeskDomainService): the one instance that drivers and
// hosted services ask for the current profile and the current receipt. It is not a cash desk: it finds
// goods, discount cards and cashiers in the database, opens and closes the session (work day), keeps
// the printed receipts for copies and prints X and Z reports of the session's sales.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using QuaneRen.Globals;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.CashDeskSys.DataBaseGateway;
using QuaneRen.MP2003.CashDesk.Globals.CashProfile;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.Globals.CashDesk;

namespace QuaneRen.MP2003.CashDesk.CashDeskSys.Domain
{
	public class CashDeskDomainService
	{
		private static readonly CashDeskDomainService _instance = new CashDeskDomainService();

		private readonly List<PrintedReceipt> _printedReceipts = new List<PrintedReceipt>();
		private DataHolder _dataHolder;
		private int _sessionId;
		private bool _isSessionOpen;
		private int _receiptCounter;
		private int _cancelledCount;
		private int _postponedCount;

		public static CashDeskDomainService GetUniqueInstance()
		{
			return _instance;
		}

		public event EventHandler<ShowMessageEventArgs> ShowMessage;

		public event EventHandler<RunActionEventArgs> RunAction;

		public CashProfile CurrentCashProfile
		{
			get { return CashProfile.GetUniqueInstance(); }
		}

		public Market Market { get; } = new Market();

		public bool IsBlockReceiptOpening
		{
			get { return false; }
		}

		/// <summary>The current session, or the last one once it is closed (0 before the first).</summary>
		public SessionInfo SessionInfo
		{
			get { return new SessionInfo(_sessionId); }
		}

		/// <summary>The desk works in its base currency only.</summary>
		public List<CurrencyInfo> AllCurrencies
		{
			get { return new List<CurrencyInfo>(); }
		}

		/// <summary>The number of the newest printed receipt; empty before the first.</summary>
		public string LastRecNum
		{
			get { return _printedReceipts.Count == 0 ? "" : _printedReceipts.Count.ToString(); }
		}

		internal IDomainCommon DomainCommon { get; private set; }

		internal int NextPrintedNumber
		{
			get { return _printedReceipts.Count + 1; }
		}

		public void SetDomainCommon(IDomainCommon domainCommon, DataHolder dataHolder)
		{
			DomainCommon = domainCommon;
			_dataHolder = dataHolder;
		}

		/// <summary>Checks that a cashier has this password.</summary>
		public void Login(string password, Device device)
		{
			if (Cashier.Find(_dataHolder, password, null) == null)
			{
				Error("Кассир с таким паролем не найден");
			}
		}

		public SessionInfo GetSeesionInfo(int sessionId)
		{
			if (sessionId < 1 || sessionId > _sessionId)
			{
				Error(string.Format("Смена {0} не найдена", sessionId));
				return default(SessionInfo);
			}
			return new SessionInfo(sessionId);
		}

		public void CashIOEnded()
		{
		}

		public void ShowFindArticleExt()
		{
		}

		public void HideFindArticleExt()
		{
		}

		public Article FindArtExt(string barCode)
		{
			Article article = FindArticle(barCode);
			if (article == null)
			{
				Error(string.Format("Товар с кодом {0} не найден", barCode));
			}
			return article;
		}

		/// <summary>Opens a session when none is open.</summary>
		public bool CheckOpenSession()
		{
			if (!_isSessionOpen)
			{
				_sessionId++;
				_isSessionOpen = true;
				_cancelledCount = 0;
				_postponedCount = 0;
			}
			return true;
		}

		/// <summary>Prints the Z report and closes the session; not with a receipt open.</summary>
		public void CloseWorkDay()
		{
			if (!_isSessionOpen)
			{
				Error("Смена не открыта");
				return;
			}
			if (Market.CurrentReceipt.IsOpen)
			{
				Error("Закройте чек перед закрытием смены");
				return;
			}
			if (PrintText(FormatReport(ReportType.ZReport)))
			{
				_isSessionOpen = false;
			}
		}

		public void PrintReport(ReportType reportType)
		{
			if (!_isSessionOpen)
			{
				Error("Смена не открыта");
				return;
			}
			PrintText(FormatReport(reportType));
		}

		/// <summary>Puts the open receipt aside unpaid.</summary>
		public void SavePostponedReceipt()
		{
			if (!Market.CurrentReceipt.IsOpen)
			{
				Error("Нет открытого чека");
				return;
			}
			Market.CurrentReceipt.Postpone();
			_postponedCount++;
		}

		/// <summary>Prints a copy of the printed receipt with that number.</summary>
		public void PrintCopyReceipt(int receiptNumber)
		{
			PrintedReceipt receipt = _printedReceipts.FirstOrDefault(r => r.Number == receiptNumber);
			if (receipt == null)
			{
				Error(string.Format("Чек № {0} не найден", receiptNumber));
				return;
			}
			PrintText("КОПИЯ" + Environment.NewLine + receipt.Text);
		}

		internal int NextReceiptNumber()
		{
			return ++_receiptCounter;
		}

		internal void CountCancelledReceipt()
		{
			_cancelledCount++;
		}

		internal void AddPrintedReceipt(int number, string text, QuaneRen.MP2003.Globals.CashDesk.Receipt receipt)
		{
			decimal cash = receipt.Payments.Where(p => p.PaymentType == CashDeskPaymentType.Cash).Sum(p => p.Sum.DecimalAmount);
			_printedReceipts.Add(new PrintedReceipt
			{
				Number = number,
				SessionId = _sessionId,
				Text = text,
				Sum = receipt.ReceiptSum.DecimalAmount,
				Cash = cash - receipt.ChangeSum.DecimalAmount,
				NonCash = receipt.PaymentedSum.DecimalAmount - cash
			});
		}

		internal Article FindArticle(string barCode)
		{
			DataRow row = Rows("Article").FirstOrDefault(r => (string)r["BarCode"] == barCode);
			if (row == null)
			{
				return null;
			}
			var properties = new Dictionary<SyncConst.NumProperty.PropertyKey, int>
			{
				{ SyncConst.NumProperty.PropertyKey.RestrictedAge, Convert.ToInt32(row["RestrictedAge"]) },
				{ SyncConst.NumProperty.PropertyKey.AdditionCount, Convert.ToInt32(row["AdditionCount"]) }
			};
			var pack = new ArticlePack(Convert.ToInt32(row["IsWeight"]) != 0 ? Quantity.QuantityTypes.Weight : Quantity.QuantityTypes.Count, properties);
			return new Article(barCode, (string)row["ArticleName"], new Money(Convert.ToDecimal(row["Price"]) * 100m), pack);
		}

		internal ReceiptDiscountInfo FindDiscountCard(string cardCode)
		{
			DataRow row = Rows("DiscountCard").FirstOrDefault(r => (string)r["CardCode"] == cardCode);
			if (row == null)
			{
				return null;
			}
			var client = new DiscountClient(Convert.ToInt32(row["ClientID"]), (string)row["ClientName"], new Money(Convert.ToDecimal(row["BonusSum"]) * 100m));
			return new ReceiptDiscountInfo(client, Convert.ToDecimal(row["DiscountPercent"]));
		}

		/// <summary>The table's rows that are not marked deleted.</summary>
		internal IEnumerable<DataRow> Rows(string table)
		{
			return _dataHolder.LocalDB.GetDir(table, SyncConst.DelFlagField + "=0", "", "", false).Rows.Cast<DataRow>();
		}

		private string FormatReport(ReportType reportType)
		{
			List<PrintedReceipt> receipts = _printedReceipts.Where(r => r.SessionId == _sessionId).ToList();
			var text = new StringBuilder();
			text.AppendLine(QuaneRen.MP2003.Globals.CashDesk.Receipt.Line(reportType == ReportType.ZReport ? "Z-ОТЧЕТ" : "X-ОТЧЕТ",
				DateTime.Now.ToString("dd.MM.yyyy HH:mm")));
			text.AppendLine("Смена " + _sessionId);
			text.AppendLine(QuaneRen.MP2003.Globals.CashDesk.Receipt.Line("Чеков продажи", receipts.Count.ToString()));
			text.AppendLine(QuaneRen.MP2003.Globals.CashDesk.Receipt.Line("Сумма продаж", new Money(receipts.Sum(r => r.Sum)).ToString()));
			text.AppendLine(QuaneRen.MP2003.Globals.CashDesk.Receipt.Line("Наличные", new Money(receipts.Sum(r => r.Cash)).ToString()));
			text.AppendLine(QuaneRen.MP2003.Globals.CashDesk.Receipt.Line("Безналичные", new Money(receipts.Sum(r => r.NonCash)).ToString()));
			text.AppendLine(QuaneRen.MP2003.Globals.CashDesk.Receipt.Line("Отменено чеков", _cancelledCount.ToString()));
			text.AppendLine(QuaneRen.MP2003.Globals.CashDesk.Receipt.Line("Отложено чеков", _postponedCount.ToString()));
			return text.ToString();
		}

		private bool PrintText(string text)
		{
			try
			{
				DomainCommon.PrintManager.Print(text);
				return true;
			}
			catch (Exception ex)
			{
				Error("Ошибка печати: " + ex.Message);
				return false;
			}
		}

		private void Error(string message)
		{
			ShowMessage?.Invoke(this, new ShowMessageEventArgs(MessageType.Error, message));
		}

		public class ShowMessageEventArgs : EventArgs
		{
			public ShowMessageEventArgs(MessageType msgType, string message)
			{
				MsgType = msgType;
				Message = message;
			}

			public MessageType MsgType { get; }

			public string Message { get; }

			/// <summary>The answer to a question message.</summary>
			public bool Answer { get; set; }
		}

		public class RunActionEventArgs : EventArgs
		{
			public RunActionEventArgs(DomainActions action)
			{
				Action = action;
			}

			public DomainActions Action { get; }
		}

		private class PrintedReceipt
		{
			public int Number;
			public int SessionId;
			public string Text;
			public decimal Sum;
			public decimal Cash;
			public decimal NonCash;
		}
	}

	public class Market
	{
		public QuaneRen.MP2003.Globals.CashDesk.Receipt CurrentReceipt { get; } = new QuaneRen.MP2003.Globals.CashDesk.Receipt();

		/// <summary>The slot (parallel receipt) that the desk works in.</summary>
		public int CurrentSlotNumber { get; set; }
	}
}
