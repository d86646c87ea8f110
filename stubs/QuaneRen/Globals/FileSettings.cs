// Stand-in for the host platform's settings file (QuaneRen.Globals.FileSettings): key/value pairs in
// an XML file, <Settings><Param key="..." protected="1">value</Param></Settings>; a protected value is
// stored Base64-encoded and read back as plain text. Each change is saved at once.
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace QuaneRen.Globals
{
	public static class FileSettings
	{
		private static string _path;
		private static XmlDocument _document;

		/// <summary>
		/// Reads the file when it exists; a file that is not a settings file throws.
		/// </summary>
		public static void Init(string path)
		{
			XmlDocument document = new XmlDocument();
			if (File.Exists(path))
			{
				document.Load(path);
				if (document.DocumentElement == null || document.DocumentElement.Name != "Settings")
				{
					throw new XmlException(path + ": not a settings file");
				}
			}
			else
			{
				document.AppendChild(document.CreateElement("Settings"));
			}
			_path = path;
			_document = document;
		}

		public static bool IsSettingsExist()
		{
			return _path != null && File.Exists(_path);
		}

		public static string GetString(string key)
		{
			XmlElement element = Find(key);
			if (element == null)
			{
				return null;
			}
			return element.GetAttribute("protected") == "1"
				? Encoding.UTF8.GetString(Convert.FromBase64String(element.InnerText))
				: element.InnerText;
		}

		public static void SetParameter(string key, string value)
		{
			SetParameter(key, value, false);
		}

		public static void SetParameter(string key, string value, bool protect)
		{
			XmlElement element = Find(key);
			if (element == null)
			{
				element = _document.CreateElement("Param");
				element.SetAttribute("key", key);
				_document.DocumentElement.AppendChild(element);
			}
			value = value ?? "";
			if (protect)
			{
				element.SetAttribute("protected", "1");
				element.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
			}
			else
			{
				element.RemoveAttribute("protected");
				element.InnerText = value;
			}
			_document.Save(_path);
		}

		private static XmlElement Find(string key)
		{
			if (_document == null)
			{
				throw new InvalidOperationException("FileSettings.Init was not called.");
			}
			foreach (XmlElement element in _document.DocumentElement.GetElementsByTagName("Param"))
			{
				if (element.GetAttribute("key") == key)
				{
					return element;
				}
			}
			return null;
		}
	}
}
