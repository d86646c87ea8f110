/*
 * Tests PowerPosRegulaReader by placing XML result documents in the scan folder that
 * READERDEMO.RegulaReader watches, then calling CheckMessage. The pending result is delivered
 * through StringDataInputed into _received. The expected message joins each analysis field as its
 * type, a colon and its text, each followed by a bar. Private members are reached by reflection to
 * check the divider on the opened reader and to feed a result directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using QuaneRen.Globals;
using RegulaReader;
using Xunit;

namespace Backend.Tests
{
	public class RegulaReaderTests : IDisposable
	{
		/// <summary>
		/// Two typed fields; the escaped &amp;lt; reach the message as plain '&lt;'.
		/// </summary>
		private const string Passport =
			"<Document_Results>" +
			"<Document_Field_Analysis_Info><Type>49</Type><Field_MRZ>P&lt;XXXDOE&lt;&lt;JOHN&lt;&lt;&lt;&lt;</Field_MRZ></Document_Field_Analysis_Info>" +
			"<Document_Field_Analysis_Info><Type>51</Type><Field_Barcode>DL-DATA-123</Field_Barcode></Document_Field_Analysis_Info>" +
			"</Document_Results>";

		private readonly string _dir;
		private readonly string _scans;
		private readonly PowerPosRegulaReader _reader = new PowerPosRegulaReader();
		private readonly List<string> _received = new List<string>();

		public RegulaReaderTests()
		{
			_dir = Path.Combine(Path.GetTempPath(), "regula-" + Guid.NewGuid().ToString("N"));
			_scans = Path.Combine(_dir, "scans");
			Directory.CreateDirectory(_scans);
			// The scan folder is a static setting, so each test points it at its own directory.
			READERDEMO.RegulaReader.ScanFolder = _scans;
			_reader.StringDataInputed += (sender, e) => _received.Add(e.Data);
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		/// <summary>Puts a document on the reader and waits until the reader has handed its result on.</summary>
		private void Scan(string xml)
		{
			string file = Path.Combine(_dir, "document.xml");
			File.WriteAllText(file, xml);
			// An empty scan folder is taken as the sign that the reader took the document; the
			// test fails after 10 seconds.
			Examples.RegulaReaderExample.Drop(file, _scans);
			DateTime deadline = DateTime.Now.AddSeconds(10);
			while (Directory.GetFiles(_scans, "*.xml").Length > 0)
			{
				Assert.True(DateTime.Now < deadline, "the reader took no scan");
				Thread.Sleep(20);
			}
		}

		[Fact]
		public void ScanReachesTheHostAsOneMessageOfItsFields()
		{
			_reader.Open(_reader.DefaultPort);
			Scan(Passport);
			_reader.CheckMessage();
			// The second call must deliver nothing, so one scan gives exactly one message.
			_reader.CheckMessage();
			Assert.Equal(new[] { "49:P<XXXDOE<<JOHN<<<<|51:DL-DATA-123|" }, _received);
		}

		[Fact]
		public void DividerSetInParametersReachesTheReaderWhenOpened()
		{
			_reader.Parameters = new[] { new Parameter(1, 7, 0, 100, "Делитель частоты видеочипа") };
			_reader.Open(_reader.DefaultPort);
			FieldInfo field = typeof(PowerPosRegulaReader).GetField("_mRegulaReader", BindingFlags.NonPublic | BindingFlags.Instance);
			DateTime deadline = DateTime.Now.AddSeconds(10);
			READERDEMO.RegulaReader opened;
			// The underlying reader is stored only some time after Open returns, so its field is
			// polled.
			while ((opened = (READERDEMO.RegulaReader)field.GetValue(_reader)) == null)
			{
				Assert.True(DateTime.Now < deadline, "the reader was not opened");
				Thread.Sleep(20);
			}
			Assert.Equal(7, opened.FrequencyDivider);
		}

		[Fact]
		public void ResultOfAnotherTypeIsIgnored()
		{
			MethodInfo callback = typeof(PowerPosRegulaReader).GetMethod("OnResultReadyXml", BindingFlags.NonPublic | BindingFlags.Instance);
			// Result type 14 is fed straight into the callback and must produce no message.
			callback.Invoke(_reader, new object[] { 14, Passport });
			_reader.CheckMessage();
			Assert.Empty(_received);
		}

		[Fact]
		public void LaterScanReplacesAnUnsentOne()
		{
			_reader.Open(_reader.DefaultPort);
			Scan(Passport);
			// Both scans arrive before CheckMessage; only the later one may be delivered.
			Scan("<r><Document_Field_Analysis_Info><Type>52</Type><Field_Barcode>NEXT</Field_Barcode></Document_Field_Analysis_Info></r>");
			_reader.CheckMessage();
			Assert.Equal(new[] { "52:NEXT|" }, _received);
		}

		[Fact]
		public void ClearMessageDropsAPendingScan()
		{
			_reader.Open(_reader.DefaultPort);
			Scan(Passport);
			_reader.ClearMessage();
			_reader.CheckMessage();
			Assert.Empty(_received);
		}

		[Fact]
		public void FieldWithoutTypeIsSkipped()
		{
			_reader.Open(_reader.DefaultPort);
			// The first field has no Type element and is left out of the message.
			Scan("<r><Document_Field_Analysis_Info><Field_MRZ>UNTYPED</Field_MRZ></Document_Field_Analysis_Info>" +
				"<Document_Field_Analysis_Info><Type>48</Type><Field_MRZ>OPTIONAL</Field_MRZ></Document_Field_Analysis_Info></r>");
			_reader.CheckMessage();
			Assert.Equal(new[] { "48:OPTIONAL|" }, _received);
		}
	}
}
