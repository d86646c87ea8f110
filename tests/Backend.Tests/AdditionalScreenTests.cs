/*
 * Tests drive the customer display only through AdditionalScreen's public calls: Open,
 * ShowAddDisplayReceipt, ShowAddDisplayMessage, Clear and Close. They then read the result from
 * the private _form field by reflection and find its controls by name. Display settings live in
 * the one cash profile of CashDeskDomainService, which the whole process shares. The constructor
 * wipes that profile, and each test sets what it needs before Open. Every test closes the screen
 * itself, so no form outlives its test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using AdditionalScreen;
using Examples;
using QuaneRen.Devices;
using QuaneRen.Devices.Printers;
using QuaneRen.Globals;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using QuaneRen.MP2003.CashDesk.Globals;
using Xunit;

namespace Backend.Tests
{
	/// <summary>
	/// 001: the customer display as the cash-desk program drives it. Needs the two screens that test.sh gives Xvfb.
	/// </summary>
	public class AdditionalScreenTests
	{
		private readonly AdditionalScreen.AdditionalScreen _screen = new AdditionalScreen.AdditionalScreen();

		/// <summary>
		/// xUnit builds a new instance for every test, so this reset runs before each one: string
		/// settings get "", the others null.
		/// </summary>
		public AdditionalScreenTests()
		{
			// Every display setting back to unset: the profile is one for the whole process.
			foreach (CashSPvg key in Enum.GetValues(typeof(CashSPvg)))
				Parameters.SetParameter(key, "");
			foreach (CashPvg key in Enum.GetValues(typeof(CashPvg)))
				Parameters.SetParameter(key, null);
			foreach (CashBPvg key in Enum.GetValues(typeof(CashBPvg)))
				Parameters.SetParameter(key, null);
		}

		/// <summary>
		/// Fetched anew through the singleton on each use; every test writes into the same profile
		/// object.
		/// </summary>
		private static CashProfileParameters Parameters
		{
			get { return CashDeskDomainService.GetUniqueInstance().CurrentCashProfile.Parameters; }
		}

		/// <summary>
		/// GetField gives null if the field is renamed, and GetValue then throws. The field still
		/// refers to the form after Close, which the close test relies on.
		/// </summary>
		private AdditionalForm Form
		{
			get { return (AdditionalForm)typeof(AdditionalScreen.AdditionalScreen).GetField("_form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_screen); }
		}

		/// <summary>
		/// Find with true also searches nested controls; Single throws unless exactly one control
		/// has the name, so a missing or doubled name fails the test.
		/// </summary>
		private T Shown<T>(string name) where T : Control
		{
			return (T)Form.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// Every item must be a string, or the cast throws InvalidCastException.
		/// </summary>
		private string[] Lines()
		{
			return Shown<ListBox>("linesList").Items.Cast<string>().ToArray();
		}

		/// <summary>
		/// Empty entries are dropped, so an empty label gives an empty array, as the clear test
		/// expects.
		/// </summary>
		private string[] Totals()
		{
			return Shown<Label>("totalsLabel").Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		}

		private void Open()
		{
			_screen.Open(new Port(PortType.AddDisplay));
		}

		[Fact]
		public void OpenShowsTheDisplayJustRightOfThePrimaryMonitor()
		{
			Open();
			Assert.True(_screen.IsOpened);
			Assert.True(Form.Visible);
			// Expects the form one pixel past the primary monitor's width, at the top edge of the
			// second screen.
			Assert.Equal(new Point(SystemInformation.PrimaryMonitorSize.Width + 1, 0), Form.Location);
			_screen.Close();
		}

		[Fact]
		public void ReceiptShowsItsLinesAndTotals()
		{
			// The example profile switches on all six totals lines checked below.
			AdditionalScreenExample.SetProfile(Parameters);
			Open();
			_screen.ShowAddDisplayReceipt(AdditionalScreenExample.Receipt());
			Assert.Equal(6, Lines().Length);
			Assert.Equal("Сыр российский", Lines()[4]);
			// Only the text before the first colon of each line is compared, so the sums
			// themselves may change.
			Assert.Equal(new[] { "Итого", "Скидка", "К оплате", "Бонусы", "Внесено", "Сдача" }, Totals().Select(t => t.Split(':')[0]));
			Assert.Equal("Чек № 15\nКассир: Иванова А.", Shown<Label>("infoLabel").Text);
			_screen.Close();
		}

		[Fact]
		public void TotalsHoldTheirCountOfLinesAndTheSwitchedOnSums()
		{
			// A value of 1 switches the client's sum on; every other setting stays unset from the
			// constructor.
			Parameters.SetParameter(CashPvg.AddScreenIsShowClientSumm, 1);
			Open();
			_screen.ShowAddDisplayReceipt(AdditionalScreenExample.Receipt());
			// Four lines by default: the client's sum fits, its change does not; no bonus line.
			Assert.Equal(new[] { "Итого", "Скидка", "К оплате", "Внесено" }, Totals().Select(t => t.Split(':')[0]));
			_screen.Close();
		}

		[Fact]
		public void MessageLiesOverTheScreenUntilCleared()
		{
			Open();
			var image = new Bitmap(10, 10);
			_screen.ShowAddDisplayMessage(image, "Спасибо!");
			Assert.True(Shown<Panel>("messagePanel").Visible);
			Assert.Equal("Спасибо!", Shown<Label>("messageLabel").Text);
			// Assert.Same requires the very bitmap that was passed, not a copy of it.
			Assert.Same(image, Shown<PictureBox>("messageImage").Image);
			_screen.Clear();
			Assert.False(Shown<Panel>("messagePanel").Visible);
			_screen.Close();
		}

		[Fact]
		public void ClearEmptiesTheReceiptAndKeepsTheDisplayOpen()
		{
			Open();
			_screen.ShowAddDisplayReceipt(AdditionalScreenExample.Receipt());
			_screen.Clear();
			Assert.Empty(Lines());
			Assert.Empty(Totals());
			Assert.True(_screen.IsOpened);
			_screen.Close();
		}

		[Fact]
		public void CloseClosesTheFormAndLaterCallsDoNothing()
		{
			Open();
			_screen.Close();
			Assert.False(_screen.IsOpened);
			// The form is read through the field after Close; the call below passes as long as it
			// throws nothing.
			Assert.True(Form.IsDisposed);
			// A message still reaches the closed form, which takes it no more.
			_screen.ShowAddDisplayMessage(null, "после закрытия");
		}

		[Fact]
		public void ReceiptBeforeOpenIsDropped()
		{
			// Both calls come before Open; after Open the list must be empty, so nothing sent
			// earlier is kept.
			_screen.ShowAddDisplayReceipt(AdditionalScreenExample.Receipt());
			_screen.Clear();
			Open();
			Assert.Empty(Lines());
			_screen.Close();
		}

		[Fact]
		public void ReceiptFromAnotherThreadIsShownOnTheFormsThread()
		{
			Open();
			// Wait returns once the call has posted its work. Open ran on the test thread, so that
			// thread owns the form.
			Task.Run(() => _screen.ShowAddDisplayReceipt(AdditionalScreenExample.Receipt())).Wait();
			// Posted to the form's thread: nothing is drawn until that thread runs its message loop.
			Assert.Empty(Lines());
			var watch = Stopwatch.StartNew();
			// DoEvents pumps the test thread's queue until the posted receipt is drawn, for at
			// most 5 s.
			while (Lines().Length == 0 && watch.ElapsedMilliseconds < 5000)
				Application.DoEvents();
			Assert.Equal(6, Lines().Length);
			_screen.Close();
		}

		[Fact]
		public void ZoomsAndPercentagesOutOfTheirRangesFallBackToDefaults()
		{
			// Edge values traced below: zooms of 20 and 1000 are kept and 1001 falls back to 100.
			// A width of 101 % falls back to 40, a logo height of 0 is kept, and 21 totals lines
			// fall back to 4.
			Parameters.SetParameter(CashPvg.AddScreenReceiptClntZoom, 20);
			Parameters.SetParameter(CashPvg.AddScreenReceiptInfoZoom, 1001);
			Parameters.SetParameter(CashPvg.AddScreenReceiptTotalsZoom, 1000);
			Parameters.SetParameter(CashPvg.AddScreenReceiptWidth, 101);
			Parameters.SetParameter(CashPvg.AddScreenLogoHeight, 0);
			Parameters.SetParameter(CashPvg.AddScreenTextRecieptTotalsCountLines, 21);
			Open();
			Assert.Equal(20, Form.TextRecieptClntZoom);
			Assert.Equal(100, Form.TextRecieptInfoZoom);
			Assert.Equal(1000, Form.TextRecieptTotalsZoom);
			Assert.Equal(40, Form.PercentReceiptWidth);
			Assert.Equal(0, Form.PercentLogoHeight);
			Assert.Equal(4, Form.TextRecieptTotalsCountLines);
			// Integer arithmetic: a form 1024 wide gives 1024 * 40 / 100 = 409.
			Assert.Equal(Form.Width * 40 / 100, Shown<Panel>("receiptPanel").Width);
			_screen.Close();
		}

		[Fact]
		public void UnsetSettingsGiveTheDefaults()
		{
			Open();
			// Order: client, info and totals zooms, receipt width %, logo height %, totals line
			// count.
			Assert.Equal(new[] { 150, 100, 150, 40, 10, 4 }, new[] { Form.TextRecieptClntZoom, Form.TextRecieptInfoZoom,
				Form.TextRecieptTotalsZoom, Form.PercentReceiptWidth, Form.PercentLogoHeight, Form.TextRecieptTotalsCountLines });
			Assert.False(Form.IsShowBonusSum);
			Assert.False(Form.IsShowClntSum);
			_screen.Close();
		}

		[Fact]
		public void PaymentTypesWithAnEmptyUrlAreLeftOutAndPayingByOneShowsItsPage()
		{
			// The card has a page and cash has an empty URL, so only the card should be offered.
			Parameters.SetParameter(CashSPvg.AddScreenUrlCard, "http://127.0.0.1/card.html");
			Parameters.SetParameter(CashSPvg.AddScreenUrlCash, "");
			var media = new Bitmap(10, 10);
			Parameters.SetParameter(CashBPvg.AddScreenMediaImage, media);
			Open();
			Assert.Equal(new[] { PaymentType.PaymentCard }, Form.PaymentsTypes.Keys.ToArray());
			Assert.Same(media, Shown<PictureBox>("mediaBox").Image);

			ReceiptInfo receipt = AdditionalScreenExample.Receipt();
			// The same receipt object is changed and sent again below.
			receipt.PaymentType = PaymentType.PaymentCard;
			_screen.ShowAddDisplayReceipt(receipt);
			Assert.Equal("http://127.0.0.1/card.html", Shown<Control>("page").Text);
			Assert.True(Shown<Control>("page").Visible);
			Assert.False(Shown<PictureBox>("mediaBox").Visible);

			// Cash has no page, so the page is hidden and the media image comes back.
			receipt.PaymentType = PaymentType.PaymentCash;
			_screen.ShowAddDisplayReceipt(receipt);
			Assert.False(Shown<Control>("page").Visible);
			Assert.True(Shown<PictureBox>("mediaBox").Visible);
			_screen.Close();
		}
	}
}
