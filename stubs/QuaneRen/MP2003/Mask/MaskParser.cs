// Stand-in for the host platform's mask reader (QuaneRen.MP2003.Mask.MaskParser). The mask says which
// fields of each table the front end gets; the stand-in's own format is plain XML:
//   <Mask><Dir name="Goods" fixed="1"><Field name="GoodsName" default="1"/></Dir></Mask>
// fixed="1": the table has fixed values; default="1": the field uses its default.
using System;
using System.Collections;
using System.Xml;

namespace QuaneRen.MP2003.Mask
{
	public class MaskParser
	{
		private XmlDocument _document = new XmlDocument();

		public void Open(string path)
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			_document = document;
		}

		public bool IsContainFixedValues(string dirName)
		{
			XmlElement dir = FindDir(dirName);
			return dir != null && dir.GetAttribute("fixed") == "1";
		}

		/// <summary>
		/// The fields of the table that the front end gets; empty for a table the mask does not name.
		/// </summary>
		public ArrayList GetFrontDirFields(string dirName)
		{
			ArrayList result = new ArrayList();
			XmlElement dir = FindDir(dirName);
			if (dir != null)
			{
				foreach (XmlElement field in dir.GetElementsByTagName("Field"))
				{
					result.Add(field.GetAttribute("name"));
				}
			}
			return result;
		}

		public bool IsUseDefaultField(string dirName, string fieldName)
		{
			XmlElement dir = FindDir(dirName);
			if (dir == null)
			{
				return false;
			}
			foreach (XmlElement field in dir.GetElementsByTagName("Field"))
			{
				if (string.Equals(field.GetAttribute("name"), fieldName, StringComparison.OrdinalIgnoreCase))
				{
					return field.GetAttribute("default") == "1";
				}
			}
			return false;
		}

		private XmlElement FindDir(string dirName)
		{
			if (_document.DocumentElement == null)
			{
				return null;
			}
			foreach (XmlElement dir in _document.DocumentElement.GetElementsByTagName("Dir"))
			{
				if (string.Equals(dir.GetAttribute("name"), dirName, StringComparison.OrdinalIgnoreCase))
				{
					return dir;
				}
			}
			return null;
		}
	}
}
