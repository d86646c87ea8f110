// Stand-in for the document reader's SDK (READERDEMO): no reader on a wire; a folder that ScanFolder names
// stands for the reader's window. Each XML document dropped there as *.xml is one scanned document: the reader
// deletes the file and raises its text once as a type-15 result on its own thread.
using System;
using System.IO;
using System.Threading;

namespace READERDEMO
{
	public delegate void ResultReadyXmlHandler(int aType, object resultXml);

	/// <summary>
	/// Field types of a document. The values are the stand-in's choice: each equals the code that the driver
	/// writes for the field.
	/// </summary>
	public enum eVisualFieldType
	{
		FT_ARRAY_OPTIONAL_DATA = 48,
		FT_MACHINE_READABLE_ZONE = 49,
		FT_MACHINE_READABLE_ZONE_DL = 50,
		FT_AAMVA_2000_BARCODE = 51,
		FT_AAMVA_2005_BARCODE = 52
	}

	public class RegulaReader
	{
		/// <summary>Result type of a document's field analysis, given as XML text.</summary>
		private const int FieldAnalysisXml = 15;

		private Thread _thread;

		/// <summary>The folder that scanned documents arrive in; read when a reader connects.</summary>
		public static string ScanFolder { get; set; }

		/// <summary>Video chip frequency divider; kept as set, it changes no result.</summary>
		public int FrequencyDivider { get; set; }

		public event ResultReadyXmlHandler ResultReadyXml;

		/// <summary>Starts watching the scan folder; documents already there are delivered too.</summary>
		public void Connect()
		{
			string folder = ScanFolder;
			_thread = new Thread(() => Watch(folder)) { IsBackground = true, Name = "READERDEMO" };
			_thread.Start();
		}

		private void Watch(string folder)
		{
			while (true)
			{
				try
				{
					if (Directory.Exists(folder))
					{
						string[] paths = Directory.GetFiles(folder, "*.xml");
						Array.Sort(paths, StringComparer.Ordinal);
						foreach (string path in paths)
						{
							// Deleted first: a host that closes the reader as soon as the result comes must not get it again.
							string xml = File.ReadAllText(path);
							File.Delete(path);
							ResultReadyXml?.Invoke(FieldAnalysisXml, xml);
						}
					}
				}
				catch (IOException)
				{
					// The folder or a file went away while it was read: look again next round.
				}
				Thread.Sleep(50);
			}
		}
	}
}
