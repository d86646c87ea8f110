/*
 * Exercises two libraries. Exceptions sends an MPServiceException and an MPOnlineServiceException,
 * each wrapping one inner exception, through a BinaryFormatter round trip and prints the type,
 * message and inner message that come back. LoyExt builds a LoyExtInfo from args[0] and prints its
 * ChildValues.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using QuaneRen.MP2003.CashDesk.Discount.DiscParser.ConditionNode;
using QuaneRen.MP2003.ProcessingCashDesk.OnlineServices;
using QuaneRen.MP2003.ProcessingCashDesk.Services;

namespace Examples
{
	/// <summary>
	/// 005 and 009: what a caller of the two libraries does with them.
	/// </summary>
	public static class LibraryExamples
	{
		public static int Exceptions()
		{
			var inner = new InvalidOperationException("inner failure");
			foreach (Exception created in new Exception[] {
				new MPServiceException("service failed", inner),
				new MPOnlineServiceException("online service failed", inner) })
			{
				Exception back = RoundTrip(created);
				Console.WriteLine("{0}: {1} (inner: {2})", back.GetType().FullName, back.Message, back.InnerException?.Message);
			}
			Console.WriteLine("ServiceStatusEventArgs: {0}", new ServiceStatusEventArgs("service started").Message);
			return 0;
		}

		public static int LoyExt(string[] args)
		{
			var info = new LoyExtInfo(args[0]);
			foreach (string value in info.ChildValues)
				Console.WriteLine(value);
			return 0;
		}

		public static Exception RoundTrip(Exception exception)
		{
			var formatter = new BinaryFormatter();
			using (var stream = new MemoryStream())
			{
				formatter.Serialize(stream, exception);
				// The stream is rewound so Deserialize reads from the start of what Serialize just
				// wrote.
				stream.Position = 0;
				return (Exception)formatter.Deserialize(stream);
			}
		}
	}
}
