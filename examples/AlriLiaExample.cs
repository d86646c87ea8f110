using System;
using System.Linq;
using System.Threading;
using AlriLia;
using QuaneRen.Devices;
using QuaneRen.Devices.BankTerminals;
using QuaneRen.Globals;
using QuaneRen.Globals.Units;
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;

namespace Examples
{
	/// <summary>
	/// 002: what the cash desk does with the YARUS card terminal driver, against the terminal stand-in.
	/// </summary>
	public static class AlriLiaExample
	{
		public static int Yarus(string[] args)
		{
			int terminalPort = int.Parse(args[0]);
			// The virtual printer port is optional and falls back to 5758.
			int printerPort = args.Length > 1 ? int.Parse(args[1]) : 5758;
			var terminal = new YarusTerminal();
			terminal.Parameters = Configure(terminal.GetDefaultParameters(PortType.LAN), "300001", printerPort, 1000, 3, "Да", "Да");
			terminal.StatusMessage += (sender, e) => Console.WriteLine("[статус] " + e.Message);
			terminal.PrintMessage += (sender, e) => Console.Write(PrintedText(e.Message));
			terminal.Open(new Port(PortType.LAN, terminalPort, "127.0.0.1"));
			Console.WriteLine("{0} открыт: {1}", terminal.DeviceFriendlyName, terminal.IsOpened);

			// The current receipt's discount is zeroed before the first payment.
			CashDeskDomainService.GetUniqueInstance().Market.CurrentReceipt.TotalDiscount = new Money(0);
			PaymentParameters payment = Transaction(terminal, "оплата 12.34", 1234, null, TransactionType.Pay);
			if (payment != null)
			{
				// The payment is marked as cancelled before it is handed back as the original of
				// the cancel transaction.
				payment.IsCancelPayment = true;
				Transaction(terminal, "отмена оплаты UN " + payment.ACode, 1234, payment, TransactionType.CancelPayment);
			}
			// This refund has no original payment: null is passed where the earlier ones passed a
			// PaymentParameters.
			Transaction(terminal, "возврат на карту 5.00", 500, null, TransactionType.CancelPayment);
			PaymentParameters second = Transaction(terminal, "оплата 7.50", 750, null, TransactionType.Pay);
			if (second != null)
				Transaction(terminal, "возврат оплаты UN " + second.ACode, 750, second, TransactionType.Payoff);

			foreach (int command in new[] { 1, 2, 3, 4, 5 })
			{
				Console.WriteLine("== команда {0}", command);
				object reply = terminal.ExecuteUserCommand(command, null);
				Console.WriteLine("ответ команды {0}: \"{1}\"", command, reply);
			}
			Console.WriteLine("== закрытие смены");
			terminal.CloseWorkDay();
			terminal.Close();
			Console.WriteLine("{0} открыт: {1}", terminal.DeviceFriendlyName, terminal.IsOpened);
			return 0;
		}

		/// <summary>The settings as the host's dialog leaves them: the driver's list with the values changed by caption.</summary>
		public static Parameter[] Configure(Parameter[] defaults, string mfo, int printerPort, int timeout, int attempts,
			string blockDiscount, string master)
		{
			// A new array is built from each parameter's Clone, and the captions below are looked
			// up in that array, not in the one passed in.
			Parameter[] parameters = defaults.Select(p => p.Clone()).ToArray();
			Set(parameters, "Название банка", "Банк Ярус");
			Set(parameters, "МФО", mfo);
			Set(parameters, "Порт виртуального принтера", printerPort.ToString());
			Set(parameters, "Задержка ожидания, мск", timeout.ToString());
			Set(parameters, "Количество попыток", attempts.ToString());
			Set(parameters, "Запрет скидки", blockDiscount);
			Set(parameters, "Режим Мастер", master);
			Set(parameters, "Включить логирование", "Да");
			return parameters;
		}

		private static void Set(Parameter[] parameters, string caption, string value)
		{
			// Single throws if no parameter, or more than one, carries the caption, so a caption
			// that doesn't match stops the setup instead of being skipped.
			parameters.Single(p => p.Caption == caption).StringValue = value;
		}

		/// <summary>The printed text one line a line: the driver ends each line with 0x1A.</summary>
		public static string PrintedText(string message)
		{
			// For example, "A\x1AB\x1A" splits into "A", "B" and "", the empty piece is dropped,
			// and the result is "  | A" and "  | B", each on its own line.
			return string.Concat(message.Split((char)0x1A).Where(line => line.Length > 0).Select(line => "  | " + line + Environment.NewLine));
		}

		private static PaymentParameters Transaction(YarusTerminal terminal, string title, int minorUnits,
			PaymentParameters original, TransactionType type)
		{
			Console.WriteLine("== " + title);
			try
			{
				// The amount goes in twice: as Money in minor units and as a decimal, where 1234
				// becomes 1234 / 100m = 12.34.
				PaymentParameters result = terminal.ExecuteTransaction(new Money(minorUnits), original, type,
					terminal.GetExtendedParameters(type), minorUnits / 100m, 980, 2);
				Console.WriteLine("{0}: UN {1}, RRN {2}, карта {3}", type, result.ACode, result.Rrn, result.Pan.Trim());
				return result;
			}
			catch (DeviceException e)
			{
				Console.WriteLine("{0}: ошибка: {1}", type, e.Message);
				return null;
			}
			finally
			{
				// The terminal prints its slips before it replies; let the virtual printer hand them on.
				Thread.Sleep(300);
			}
		}
	}
}
