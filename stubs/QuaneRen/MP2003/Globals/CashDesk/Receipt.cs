// Stand-in for the host platform's cash-desk receipt (QuaneRen.MP2003.Globals.CashDesk.Receipt): one
// receipt at a time with its items (piece and weight goods from the database), a discount card, its
// payments and change; paid in full it prints on the profile's printer and closes. Card payments and
// their voids go through the profile's bank terminal. Payments and printing are synchronous; errors are
// reported through the domain's messages inside the failing call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuaneRen.Devices;
using QuaneRen.Devices.BankTerminals;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.CashDeskSys;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using QuaneRen.MP2003.CashDesk.Globals.CashProfile;

namespace QuaneRen.MP2003.Globals.CashDesk
{
	public class Receipt
	{
		private const int LineWidth = 40;

		private readonly List<ReceiptItem> _items = new List<ReceiptItem>();
		private readonly List<PaymentData> _payments = new List<PaymentData>();

		public Money TotalDiscount { get; set; }

		public IDomainCommon DomainCommon
		{
			get { return CashDeskDomainService.GetUniqueInstance().DomainCommon; }
		}

		public int SystemNumber { get; private set; }

		public bool IsOpen { get; private set; }

		public bool IsPrinting { get; private set; }

		public bool IsPrinted { get; private set; }

		/// <summary>Payments finish inside Payment, so none is ever in progress.</summary>
		public bool IsPaymenting
		{
			get { return false; }
		}

		public bool IsCancelPaymenting
		{
			get { return false; }
		}

		public bool IsReceiptItemInfoMode { get; set; }

		public ReceiptItem CurrentReceiptItem { get; set; }

		public CashDeskPaymentType CurrentPaymentType { get; set; }

		public TxtBinInfo CancelReason { get; set; }

		/// <summary>The text of the last failed print, until ResetPrintErrorInfo.</summary>
		public string PrintErrorInfo { get; private set; } = "";

		/// <summary>Why the bank terminal refused the last card operation; empty when it did not.</summary>
		public string BankTerminalErrorMessage { get; private set; } = "";

		/// <summary>The stand-in asks no payment question.</summary>
		public string PaymentQuestion
		{
			get { return ""; }
		}

		/// <summary>The stand-in asks no receipt question.</summary>
		public string ReceiptErrorQuestionInfo
		{
			get { return ""; }
		}

		/// <summary>Null until a discount card is loaded.</summary>
		public ReceiptDiscountInfo ReceiptDiscount { get; private set; }

		public ReceiptItem[] ReceiptItems
		{
			get { return _items.ToArray(); }
		}

		/// <summary>A copy, so that a payment can be cancelled while the list is walked.</summary>
		public PaymentData[] Payments
		{
			get { return _payments.ToArray(); }
		}

		public Money ReceiptSum
		{
			get { return new Money(_items.Where(i => !i.IsCancel).Sum(i => i.TotalCost.DecimalAmount)); }
		}

		public Money PaymentedSum
		{
			get { return new Money(_payments.Sum(p => p.Sum.DecimalAmount)); }
		}

		public Money BonusPaymentSum
		{
			get { return new Money(_payments.Where(p => p.PaymentType == CashDeskPaymentType.Bonus).Sum(p => p.Sum.DecimalAmount)); }
		}

		public Money RestSum
		{
			get { return new Money(Math.Max(0m, ReceiptSum.DecimalAmount - PaymentedSum.DecimalAmount)); }
		}

		public Money ChangeSum
		{
			get { return new Money(Math.Max(0m, PaymentedSum.DecimalAmount - ReceiptSum.DecimalAmount)); }
		}

		/// <summary>What the client's bonuses can still pay: at most the rest of the receipt.</summary>
		public Money RestBonusPayment
		{
			get
			{
				return ReceiptDiscount == null ? new Money(0m)
					: new Money(Math.Min(ReceiptDiscount.Client.ClientBonusSumma.DecimalAmount, RestSum.DecimalAmount));
			}
		}

		internal decimal DiscountPercent
		{
			get { return ReceiptDiscount?.DiscountPercent ?? 0m; }
		}

		/// <summary>Starts an empty receipt with the next number, opening a session if none is open.</summary>
		public void Open()
		{
			if (IsOpen)
			{
				Error("Чек уже открыт");
				return;
			}
			CashDeskDomainService service = CashDeskDomainService.GetUniqueInstance();
			service.CheckOpenSession();
			_items.Clear();
			_payments.Clear();
			ReceiptDiscount = null;
			CurrentReceiptItem = null;
			PrintErrorInfo = "";
			IsPrinting = false;
			IsPrinted = false;
			SystemNumber = service.NextReceiptNumber();
			IsOpen = true;
		}

		/// <summary>Adds the good with that bar code (one piece, or no weight yet) and makes it current.</summary>
		public bool AddReceiptItem(string code, Device device, object unit, bool isInfo, bool isScanned)
		{
			if (!CheckOpen())
			{
				return false;
			}
			Article article = CashDeskDomainService.GetUniqueInstance().FindArticle(code);
			if (article == null)
			{
				Error(string.Format("Товар с кодом {0} не найден", code));
				return false;
			}
			var item = new ReceiptItem(this, _items.Count + 1, article);
			_items.Add(item);
			CurrentReceiptItem = item;
			return true;
		}

		public bool LoadDiscountCard(string code, Device device, bool isManual)
		{
			if (!CheckOpen())
			{
				return false;
			}
			ReceiptDiscountInfo discount = CashDeskDomainService.GetUniqueInstance().FindDiscountCard(code);
			if (discount == null)
			{
				Error(string.Format("Дисконтная карта {0} не найдена", code));
				return false;
			}
			ReceiptDiscount = discount;
			return true;
		}

		/// <summary>
		/// Adds a payment of the current type; a card payment may not exceed the rest and is made on the
		/// bank terminal first, which may refuse it. Once nothing is left to pay, the receipt is printed.
		/// </summary>
		public void Payment(Money sum, object currency, object paymentParameters, object extData)
		{
			BankTerminalErrorMessage = "";
			if (!CheckOpen())
			{
				return;
			}
			if (ReceiptSum.DecimalAmount <= 0)
			{
				Error("В чеке нет товаров");
				return;
			}
			if (sum.DecimalAmount < 0)
			{
				Error("Неверная сумма оплаты");
				return;
			}
			if (sum.DecimalAmount > 0)
			{
				if (CurrentPaymentType != CashDeskPaymentType.Cash && sum.DecimalAmount > RestSum.DecimalAmount)
				{
					Error("Сумма безналичной оплаты больше остатка");
					return;
				}
				var payment = new PaymentData(CurrentPaymentType, sum);
				if (CurrentPaymentType != CashDeskPaymentType.Cash && CurrentPaymentType != CashDeskPaymentType.Bonus)
				{
					try
					{
						payment.CardPaymentParameters = DeviceManager.GetUniqueInstance().ExecuteBankTransaction(sum, null, TransactionType.Pay);
					}
					catch (DeviceException ex)
					{
						BankTerminalErrorMessage = ex.Message;
						return;
					}
				}
				_payments.Add(payment);
			}
			if (RestSum.DecimalAmount == 0 && !IsPrinting && !IsPrinted)
			{
				Print();
			}
		}

		/// <summary>Cancels every payment; a card payment that the terminal does not void stays.</summary>
		public void CancelPayment()
		{
			BankTerminalErrorMessage = "";
			if (CheckOpen())
			{
				_payments.RemoveAll(VoidAtTerminal);
			}
		}

		public void CancelCashPayment(PaymentData paymentData, CashierPermissions permission)
		{
			CancelPayment(paymentData, permission, CashDeskPaymentType.Cash);
		}

		public void CancelCardPayment(PaymentData paymentData, CashierPermissions permission)
		{
			CancelPayment(paymentData, permission, CashDeskPaymentType.Card, CashDeskPaymentType.Debit, CashDeskPaymentType.Credit);
		}

		public void CancelBonusPayment(PaymentData paymentData, CashierPermissions permission)
		{
			CancelPayment(paymentData, permission, CashDeskPaymentType.Bonus);
		}

		/// <summary>The answer to a print error: yes prints again, no gives the print up.</summary>
		public void ResetPrintErrorInfo(bool retry)
		{
			PrintErrorInfo = "";
			if (retry)
			{
				Print();
			}
			else
			{
				IsPrinting = false;
			}
		}

		public void ResetPaymentQuestion(PaymentQuestionAction action)
		{
		}

		public void ResetReceiptErrorQuestionInfo(bool result)
		{
		}

		/// <summary>
		/// Drops the payments and closes the receipt unprinted; not while it prints, nor while a card
		/// payment is left that the terminal does not void.
		/// </summary>
		public bool CancelReceipt()
		{
			BankTerminalErrorMessage = "";
			if (IsPrinting)
			{
				Error("Идет печать чека, отменить его нельзя");
				return false;
			}
			_payments.RemoveAll(VoidAtTerminal);
			if (_payments.Count > 0)
			{
				return false;
			}
			IsOpen = false;
			CashDeskDomainService.GetUniqueInstance().CountCancelledReceipt();
			return true;
		}

		/// <summary>Closes the receipt unprinted, as the domain does when it puts a receipt aside.</summary>
		internal void Postpone()
		{
			IsOpen = false;
		}

		internal void Error(string message)
		{
			DomainCommon?.ShowDomainMessage(MessageType.Error, message);
		}

		private bool CheckOpen()
		{
			if (!IsOpen)
			{
				Error("Чек не открыт");
			}
			return IsOpen;
		}

		private void CancelPayment(PaymentData paymentData, CashierPermissions permission, params CashDeskPaymentType[] types)
		{
			BankTerminalErrorMessage = "";
			if (!types.Contains(paymentData.PaymentType) || !CheckOpen())
			{
				return;
			}
			if (!DomainCommon.CheckPermission(permission))
			{
				Error("Нет прав на отмену оплаты");
				return;
			}
			if (VoidAtTerminal(paymentData))
			{
				_payments.Remove(paymentData);
			}
		}

		/// <summary>
		/// Voids a card payment on the bank terminal through the parameters that its payment gave back; false,
		/// with the terminal's reason, when the terminal refuses. Other payments need no terminal.
		/// </summary>
		private bool VoidAtTerminal(PaymentData paymentData)
		{
			PaymentParameters parameters = paymentData.CardPaymentParameters;
			if (parameters == null)
			{
				return true;
			}
			parameters.IsCancelPayment = true;
			try
			{
				DeviceManager.GetUniqueInstance().ExecuteBankTransaction(paymentData.Sum, parameters, TransactionType.CancelPayment);
				return true;
			}
			catch (DeviceException ex)
			{
				BankTerminalErrorMessage = ex.Message;
				return false;
			}
		}

		private void Print()
		{
			CashDeskDomainService service = CashDeskDomainService.GetUniqueInstance();
			int number = service.NextPrintedNumber;
			string text = FormatText(number);
			IsPrinting = true;
			try
			{
				DomainCommon.PrintManager.Print(text);
			}
			catch (Exception ex)
			{
				PrintErrorInfo = "Ошибка печати чека: " + ex.Message;
				return;
			}
			IsPrinting = false;
			IsPrinted = true;
			IsOpen = false;
			service.AddPrintedReceipt(number, text, this);
		}

		private string FormatText(int number)
		{
			var text = new StringBuilder();
			text.AppendLine(Line("КАССОВЫЙ ЧЕК № " + number, DateTime.Now.ToString("dd.MM.yyyy HH:mm")));
			text.AppendLine(Line("Смена " + DomainCommon.SessionInfo.SessId, "Чек " + SystemNumber));
			text.AppendLine("Кассир: " + DomainCommon.CurrentCashierName);
			text.AppendLine(new string('-', LineWidth));
			foreach (ReceiptItem item in _items.Where(i => !i.IsCancel))
			{
				text.AppendLine(item.ArticleNameForView);
				text.AppendLine(Line("  " + item.Units.ToString("0.###") + " x " + item.Price, "=" + item.Cost));
				if (item.TotalDiscountSum.DecimalAmount > 0)
				{
					text.AppendLine(Line("  " + item.OfferDescription, "-" + item.TotalDiscountSum));
				}
			}
			text.AppendLine(new string('-', LineWidth));
			text.AppendLine(Line("ИТОГ", ReceiptSum.ToString()));
			foreach (PaymentData payment in _payments)
			{
				text.AppendLine(Line(PaymentName(payment.PaymentType), payment.Sum.ToString()));
			}
			text.AppendLine(Line("СДАЧА", ChangeSum.ToString()));
			if (ReceiptDiscount != null)
			{
				text.AppendLine("Покупатель: " + ReceiptDiscount.Client.ClientName);
			}
			return text.ToString();
		}

		internal static string Line(string left, string right)
		{
			return left + new string(' ', Math.Max(1, LineWidth - left.Length - right.Length)) + right;
		}

		internal static string PaymentName(CashDeskPaymentType type)
		{
			switch (type)
			{
				case CashDeskPaymentType.Cash: return "НАЛИЧНЫЕ";
				case CashDeskPaymentType.Bonus: return "БОНУСЫ";
				default: return "БАНКОВСКАЯ КАРТА";
			}
		}

		public class ReceiptItem
		{
			private readonly Receipt _receipt;

			internal ReceiptItem(Receipt receipt, int itemId, Article article)
			{
				_receipt = receipt;
				ItemId = itemId;
				BarCode = article.BarCode;
				ArticleNameForView = article.Name;
				Price = article.Price;
				CurrentPackage = article.Pack;
				Count = article.Pack.QuantityType == Quantity.QuantityTypes.Count ? new Quantity(1, Quantity.QuantityTypes.Count) : article.Count;
			}

			public int ItemId { get; }

			public string BarCode { get; }

			public string ArticleNameForView { get; }

			public ArticlePack CurrentPackage { get; }

			/// <summary>The price of one piece or one kilogram.</summary>
			public Money Price { get; }

			/// <summary>The cost and the receipt's sums follow a changed count.</summary>
			public Quantity Count { get; set; }

			public bool IsCancel { get; private set; }

			public Money Cost
			{
				get { return new Money(Math.Round(Price.DecimalAmount * Units, MidpointRounding.AwayFromZero)); }
			}

			/// <summary>The card's percentage of the cost.</summary>
			public Money TotalDiscountSum
			{
				get { return new Money(Math.Round(Cost.DecimalAmount * _receipt.DiscountPercent / 100m, MidpointRounding.AwayFromZero)); }
			}

			public Money TotalCost
			{
				get { return new Money(Cost.DecimalAmount - TotalDiscountSum.DecimalAmount); }
			}

			public string OfferDescription
			{
				get { return TotalDiscountSum.DecimalAmount > 0 ? "Скидка по карте " + _receipt.DiscountPercent.ToString("0.##") + "%" : ""; }
			}

			/// <summary>Pieces, or kilograms for weight goods.</summary>
			internal decimal Units
			{
				get { return Count.Type == Quantity.QuantityTypes.Count ? Count.Amount : Count.Amount / 1000m; }
			}

			public void Cancel()
			{
				if (_receipt.CheckOpen())
				{
					IsCancel = true;
				}
			}
		}
	}

	public class ReceiptDiscountInfo
	{
		public ReceiptDiscountInfo(DiscountClient client, decimal discountPercent)
		{
			Client = client;
			DiscountPercent = discountPercent;
		}

		public DiscountClient Client { get; }

		public decimal DiscountPercent { get; }
	}

	public class DiscountClient
	{
		public DiscountClient(int clientId, string clientName, Money clientBonusSumma)
		{
			ClientId = clientId;
			ClientName = clientName;
			ClientBonusSumma = clientBonusSumma;
		}

		public int ClientId { get; }

		public string ClientName { get; }

		public Money ClientBonusSumma { get; }
	}
}
