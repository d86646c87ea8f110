// Stand-in for the host platform's cash-desk profile (QuaneRen.Globals.CashProfile) and its parameter
// store: a keyed store that the host fills before it opens the devices, and the profile's data set
// (its local row and devices) as the host built it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using QuaneRen.MP2003.CashDesk.Globals;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;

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

		/// <summary>The profile as the host built it: its local row and its devices.</summary>
		public CashProfileDataSet ProfileData { get; private set; }

		/// <summary>
		/// Keeps the data set of the database profile that its GUINAME names; a profile that is not in the
		/// database throws.
		/// </summary>
		public void LoadSettings(IMPDataBase dataBase, CashProfileDataSet profileData, int localProfileId, bool isTraining, bool loadHall)
		{
			int profileId = int.Parse(profileData.LOCALCASHPROFILE.Rows.Cast<CashProfileDataSet.LOCALCASHPROFILERow>()
				.Single(r => r.LOCALCASHPROFILEID == localProfileId).GUINAME);
			if (!dataBase.GetDir(SyncConst.CashProfile.TableName, SyncConst.DelFlagField + "=0", "", "", false).Rows
				.Cast<DataRow>().Any(r => Convert.ToInt32(r[SyncConst.CashProfile.CashProfileId]) == profileId))
			{
				throw new MPException(string.Format("Профиль кассы {0} не найден", profileId));
			}
			ProfileData = profileData;
		}
	}

	public class CashProfileParameters
	{
		private readonly Dictionary<Enum, object> _values = new Dictionary<Enum, object>();

		/// <summary>The name of the profile's discount module; the stand-in's profiles name none.</summary>
		public string DiscountName { get; } = "";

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
