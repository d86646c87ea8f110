// Stand-in for the YARUS bank-card terminal that the 002 driver talks to: a TCP server on 127.0.0.1.
// One request per connection, 48 bytes: byte 0 the command (1 payment, 2 return, 3 void by UN,
// 4 session close), 1..8 the UN to void (Int64), 23..26 the amount in minor units (Int32), 27..28 the
// currency (Int16). The reply has the layout that AlriLia's ProcessingResponseCode reads (byte 0: 0
// declined, 2 approved, 3 busy; then UN, RRN, cancel flag, type, sum, currency, PAN; a void answers with
// the cancel flag and the type of the operation it cancelled), and the connection is closed after it.
// The terminal numbers its operations and keeps them until the session is closed; a void of an unknown
// or already voided UN is declined, and so is an amount that is not positive. While one exchange runs
// (the card is read for the card delay), every other request is answered busy. Before it replies it
// prints to the virtual printer port on 127.0.0.1: '3' + customer slip + 0x04, then '2' + cashier slip
// + 0x04 (a decline: '6' + status text; a session close: '0' + closing report), all in code page 1251.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace YarusStandIn
{
	public class TerminalStandIn
	{
		private const byte Payment = 1, Return = 2, Cancel = 3, SessionClose = 4;
		private const string CardPan = "411111******1111";

		private static readonly Encoding SlipEncoding = Encoding.GetEncoding(1251);

		private readonly int _printerPort;
		private readonly int _cardDelay;
		private readonly TcpListener _listener;
		private readonly List<Operation> _operations = new List<Operation>();
		private readonly object _sync = new object();
		private long _lastUn;
		private bool _busy;
		private volatile bool _stopped;

		private class Operation
		{
			public long Un;
			public byte Command;
			public byte Type;
			public int Amount;
			public short Currency;
			public string Rrn;
			public bool Voided;
		}

		public TerminalStandIn(int port, int printerPort, int cardDelay)
		{
			_printerPort = printerPort;
			_cardDelay = cardDelay;
			_listener = new TcpListener(IPAddress.Loopback, port);
		}

		/// <summary>The port listened on (the given one, or the one the system chose for 0).</summary>
		public int Port
		{
			get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
		}

		public void Start()
		{
			_listener.Start();
			new Thread(AcceptLoop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_stopped = true;
			_listener.Stop();
		}

		private void AcceptLoop()
		{
			while (!_stopped)
			{
				TcpClient client;
				try
				{
					client = _listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				new Thread(Serve) { IsBackground = true }.Start(client);
			}
		}

		private void Serve(object state)
		{
			using (var client = (TcpClient)state)
			{
				try
				{
					client.ReceiveTimeout = 5000;
					NetworkStream stream = client.GetStream();
					byte[] request = new byte[48];
					int length = 0, read;
					while (length < request.Length && (read = stream.Read(request, length, request.Length - length)) > 0)
						length += read;
					byte[] reply;
					lock (_sync)
					{
						if (_busy)
						{
							Console.WriteLine("command {0}: busy", request[0]);
							reply = new byte[] { 3 };
							stream.Write(reply, 0, reply.Length);
							return;
						}
						_busy = true;
					}
					try
					{
						Thread.Sleep(_cardDelay);
						reply = length == request.Length ? Execute(request) : Declined("неполный запрос");
					}
					finally
					{
						lock (_sync)
							_busy = false;
					}
					stream.Write(reply, 0, reply.Length);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("exchange failed: {0}", e.Message);
				}
			}
		}

		private byte[] Execute(byte[] request)
		{
			byte command = request[0];
			long un = BitConverter.ToInt64(request, 1);
			int amount = BitConverter.ToInt32(request, 23);
			short currency = BitConverter.ToInt16(request, 27);
			Operation operation;
			switch (command)
			{
				case Payment:
				case Return:
					if (amount <= 0)
						return Declined("сумма " + amount);
					operation = Record(command, command, amount, currency);
					break;
				case Cancel:
					Operation original;
					lock (_sync)
						original = _operations.Find(o => o.Un == un && o.Command != Cancel);
					if (original == null || original.Voided)
						return Declined("нет операции UN " + un + " для отмены");
					original.Voided = true;
					operation = Record(Cancel, original.Command, original.Amount, original.Currency);
					break;
				case SessionClose:
					return CloseSession();
				default:
					return Declined("неизвестная команда " + command);
			}
			Console.WriteLine("{0} {1} {2}: approved, UN {3}", Name(command), amount, currency, operation.Un);
			string slip = Slip(operation);
			Print("3" + slip + "КОПИЯ КЛИЕНТА\r\n\x4", "2" + slip + "КОПИЯ КАССИРА\r\n\x4");
			return Approved(operation.Un, operation.Rrn, command == Cancel, operation.Type, operation.Amount, operation.Currency, CardPan);
		}

		private Operation Record(byte command, byte type, int amount, short currency)
		{
			lock (_sync)
			{
				var operation = new Operation { Un = ++_lastUn, Command = command, Type = type, Amount = amount, Currency = currency };
				operation.Rrn = DateTime.Now.ToString("yyMMdd") + operation.Un.ToString("D6");
				_operations.Add(operation);
				return operation;
			}
		}

		/// <summary>Prints the session's totals (a voided payment is money out, a voided return money in) and forgets its operations.</summary>
		private byte[] CloseSession()
		{
			var report = new StringBuilder("ЗАКРЫТИЕ СМЕНЫ\r\n");
			long net = 0;
			int count;
			lock (_sync)
			{
				count = _operations.Count;
				foreach (Operation o in _operations)
					net += (o.Type == Payment) != (o.Command == Cancel) ? o.Amount : -o.Amount;
				_operations.Clear();
			}
			report.AppendFormat("Операций: {0}\r\nИтог: {1:0.00}\r\n", count, net / 100m);
			Console.WriteLine("session close: {0} operations, net {1}", count, net);
			Print("0" + report + "\x4");
			return Approved(0, "", false, SessionClose, 0, 0, "");
		}

		private byte[] Declined(string why)
		{
			Console.WriteLine("declined: {0}", why);
			Print("6Операция отклонена: " + why + "\x4");
			return new byte[] { 0 };
		}

		private static string Name(byte command)
		{
			return command == Payment ? "payment" : command == Return ? "return" : "void";
		}

		private static string Slip(Operation operation)
		{
			string title = operation.Command == Payment ? "ОПЛАТА" : operation.Command == Return ? "ВОЗВРАТ" : "ОТМЕНА";
			return string.Format("ТЕРМИНАЛ YARUS\r\n{0}\r\nСумма: {1:0.00} ({2})\r\nКарта: {3}\r\nUN: {4} RRN: {5}\r\nОДОБРЕНО\r\n",
				title, operation.Amount / 100m, operation.Currency, CardPan, operation.Un, operation.Rrn);
		}

		private static byte[] Approved(long un, string rrn, bool cancel, byte type, int amount, short currency, string pan)
		{
			byte[] reply = new byte[48];
			reply[0] = 2;
			Array.Copy(BitConverter.GetBytes(un), 0, reply, 1, 8);
			Encoding.ASCII.GetBytes(rrn.PadRight(12)).CopyTo(reply, 9);
			reply[21] = (byte)(cancel ? 1 : 0);
			reply[22] = type;
			Array.Copy(BitConverter.GetBytes(amount), 0, reply, 23, 4);
			Array.Copy(BitConverter.GetBytes(currency), 0, reply, 27, 2);
			Encoding.ASCII.GetBytes(pan.PadRight(19)).CopyTo(reply, 29);
			return reply;
		}

		/// <summary>Sends the messages to the virtual printer in one connection; a printer that is not there is only reported.</summary>
		private void Print(params string[] messages)
		{
			try
			{
				using (var printer = new TcpClient())
				{
					printer.Connect(IPAddress.Loopback, _printerPort);
					NetworkStream stream = printer.GetStream();
					foreach (string message in messages)
					{
						byte[] data = SlipEncoding.GetBytes(message);
						stream.Write(data, 0, data.Length);
					}
				}
			}
			catch (SocketException e)
			{
				Console.Error.WriteLine("virtual printer 127.0.0.1:{0}: {1}", _printerPort, e.Message);
			}
		}
	}
}
