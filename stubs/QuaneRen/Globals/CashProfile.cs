// Stand-in for the host platform's cash-desk profile (QuaneRen.Globals.CashProfile) and its parameter
// store: a keyed store that the host fills before it opens the devices.
using System;
using System.Collections.Generic;
using System.Drawing;
using QuaneRen.MP2003.CashDesk.Globals;

namespace QuaneRen.Globals
{
	public class CashProfile
	{
		private static readonly CashProfile _instance = new CashProfile();

		public static CashProfile GetUniqueInstance()
		{
			return _instance;
		}

		public CashProfileParameters Parameters { get; } = new CashProfileParameters();
	}

	public class CashProfileParameters
	{
		private readonly Dictionary<Enum, object> _values = new Dictionary<Enum, object>();

		public void SetParameter(Enum key, object value)
		{
			_values[key] = value;
		}

		/// <summary>An unset string parameter reads as an empty string.</summary>
		public string GetStringParameter(CashSPvg key)
		{
			return _values.TryGetValue(key, out object value) ? (string)value : "";
		}

		public int? GetNumberParameter(CashPvg key)
		{
			return _values.TryGetValue(key, out object value) ? (int?)value : null;
		}

		public Image GetImageParameter(CashBPvg key)
		{
			return _values.TryGetValue(key, out object value) ? (Image)value : null;
		}

		/// <summary>A number parameter read as a switch: set and not zero.</summary>
		public bool this[CashPvg key]
		{
			get { return (GetNumberParameter(key) ?? 0) != 0; }
		}
	}
}
