/*
 * Drives the customer display on the second monitor through its states and photographs each one.
 * The cash profile gets the display's settings first, and only then is the display opened on the
 * add-display port. The display then shows a receipt, then a message with a picture, and is
 * cleared and closed. After every state, Step pumps the message loop and saves one PNG of all
 * monitors into the folder named by args[0], so a run leaves five pictures. If Open throws a
 * DeviceException, the run ends with exit code 1 before any screenshot is taken.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using QuaneRen.Devices;
using QuaneRen.Devices.Printers;
using QuaneRen.Globals;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using QuaneRen.MP2003.CashDesk.Globals;

namespace Examples
{
	/// <summary>
	/// 001: what the cash-desk program does with its customer display on the second monitor.
	/// </summary>
	public static class AdditionalScreenExample
	{
		public static int Screen(string[] args)
		{
			string folder = args[0];
			Directory.CreateDirectory(folder);
			SetProfile(CashDeskDomainService.GetUniqueInstance().CurrentCashProfile.Parameters);

			var screen = new AdditionalScreen.AdditionalScreen();
			Console.WriteLine("screens: {0}", System.Windows.Forms.Screen.AllScreens.Length);
			try
			{
				screen.Open(new Port(PortType.AddDisplay));
			}
			catch (DeviceException e)
			{
				Console.WriteLine("DeviceException: {0}", e.Message);
				return 1;
			}
			// Taken straight after Open, so it shows what the display looks like before it has any
			// receipt.
			Step(screen, folder, "1-open");

			screen.ShowAddDisplayReceipt(Receipt());
			Step(screen, folder, "2-receipt");

			screen.ShowAddDisplayMessage(Picture(400, 300, Color.SeaGreen, "✔"), "Спасибо за покупку!");
			Step(screen, folder, "3-message");

			screen.Clear();
			Step(screen, folder, "4-clear");

			screen.Close();
			Step(screen, folder, "5-close");
			return 0;
		}

		/// <summary>
		/// The profile values the display reads when it opens, as the host loads them.
		/// </summary>
		public static void SetProfile(CashProfileParameters parameters)
		{
			// Integer settings go under CashPvg keys, strings under CashSPvg and images under
			// CashBPvg, so each key's value type follows its key class.
			parameters.SetParameter(CashPvg.AddScreenReceiptClntZoom, 120);
			parameters.SetParameter(CashPvg.AddScreenReceiptInfoZoom, 100);
			parameters.SetParameter(CashPvg.AddScreenReceiptTotalsZoom, 150);
			parameters.SetParameter(CashPvg.AddScreenReceiptWidth, 45);
			parameters.SetParameter(CashPvg.AddScreenLogoHeight, 15);
			parameters.SetParameter(CashPvg.AddScreenTextRecieptTotalsCountLines, 6);
			parameters.SetParameter(CashPvg.AddScreenIsShowBonusSumm, 1);
			parameters.SetParameter(CashPvg.AddScreenIsShowClientSumm, 1);
			parameters.SetParameter(CashSPvg.AddScreenUrlCard, "http://127.0.0.1:8080/card.html");
			parameters.SetParameter(CashSPvg.AddScreenUri, "http://127.0.0.1:8080/promo.html");
			// Both images come from Picture at fixed sizes: a 600×120 logo and a 560×700 media
			// picture.
			parameters.SetParameter(CashBPvg.AddScreenLogo, Picture(600, 120, Color.SteelBlue, "Магазин «У дома»"));
			parameters.SetParameter(CashBPvg.AddScreenMediaImage, Picture(560, 700, Color.DarkOrange, "Скидки недели"));
		}

		public static ReceiptInfo Receipt()
		{
			// The sums agree with the lines below: 179.80 + 56.50 + 240.00 = 476.30 total, less
			// 26.30 discount gives 450.00 to pay, and 500.00 from the client leaves 50.00 change.
			var receipt = new ReceiptInfo
			              {
			              	Info = "Чек № 15\nКассир: Иванова А.",
			              	TotalSum = 476.30m,
			              	DiscountSum = 26.30m,
			              	ToPaySum = 450.00m,
			              	BonusSum = 12.00m,
			              	ClientSum = 500.00m,
			              	ChangeSum = 50.00m
			              };
			receipt.Lines.Add(new ReceiptLineInfo {Name = "Молоко 2,5% 1 л", Quantity = 2, Price = 89.90m, Sum = 179.80m});
			receipt.Lines.Add(new ReceiptLineInfo {Name = "Хлеб бородинский", Quantity = 1, Price = 56.50m, Sum = 56.50m});
			// A fractional quantity: 0.4 × 600.00 = 240.00.
			receipt.Lines.Add(new ReceiptLineInfo {Name = "Сыр российский", Quantity = 0.4m, Price = 600.00m, Sum = 240.00m});
			return receipt;
		}

		/// <summary>
		/// A plain picture with a caption: the images the host would load from the profile.
		/// </summary>
		public static Image Picture(int width, int height, Color color, string text)
		{
			// The bitmap is returned undisposed, so whoever takes it owns it.
			var bitmap = new Bitmap(width, height);
			// The font size is the smaller of height/4 and width/12, so the caption fits both
			// ways: 400×300 gives min(75, 33.3) = 33.3, and 600×120 gives min(30, 50) = 30.
			using (Graphics graphics = Graphics.FromImage(bitmap))
			using (var font = new Font(FontFamily.GenericSansSerif, Math.Min(height / 4f, width / 12f), FontStyle.Bold))
			using (var format = new StringFormat {Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center})
			{
				graphics.Clear(color);
				graphics.DrawString(text, font, Brushes.White, new RectangleF(0, 0, width, height), format);
			}
			return bitmap;
		}

		/// <summary>
		/// Keeps the message loop running for a while, then saves the whole X screen into the folder.
		/// </summary>
		private static void Step(AdditionalScreen.AdditionalScreen screen, string folder, string name)
		{
			var watch = Stopwatch.StartNew();
			// For 800 ms, windows owned by this thread get to handle their pending messages,
			// painting included, so the capture shows the state just set.
			while (watch.ElapsedMilliseconds < 800)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			// VirtualScreen spans every monitor and its origin can be negative, which is why
			// bounds.Location is the capture source and Point.Empty the target.
			Rectangle bounds = SystemInformation.VirtualScreen;
			string path = Path.Combine(folder, name + ".png");
			using (var shot = new Bitmap(bounds.Width, bounds.Height))
			{
				using (Graphics graphics = Graphics.FromImage(shot))
					graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
				shot.Save(path, ImageFormat.Png);
			}
			Console.WriteLine("{0}: IsOpened={1}, screenshot {2}", name, screen.IsOpened, path);
		}
	}
}
