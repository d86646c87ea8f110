// Stand-in for the host platform's synchronisation constants (QuaneRen.MP2003.Globals.SyncConst): the
// names of the platform's tables and columns (stubs/db holds the tables).
namespace QuaneRen.MP2003.Globals
{
	public static class SyncConst
	{
		public const string DelFlagField = "DelFlag";
		public const string UpdateNumField = "UpdateNum";

		public static class DataPumpDirs
		{
			public const string TableName = "DataPumpDirs";
			public const string DirName = "DirName";
			public const string PumpDir = "PumpDir";
			public const string SourceType = "SourceType";
		}

		public static class DataSyncDirs
		{
			public const string TableName = "DataSyncDirs";
			public const string DirName = "DirName";
			public const string UpdateNum = "UpdateNum";
		}

		public static class SAMgrAction
		{
			public const string TableName = "SAMgrAction";
			public const string ActionID = "ActionID";
			public const string ActionName = "ActionName";
			public const string IsActive = "IsActive";
		}

		public static class SAMgrActionFields
		{
			public const string TableName = "SAMgrActionFields";
			public const string ActionID = "ActionID";
			public const string DirName = "DirName";
			public const string FieldName = "FieldName";
		}

		public static class SAMgrActionProf
		{
			public const string ProfDescrKey = "ProfDescr";
		}

		public static class CashProfile
		{
			public const string TableName = "CashProfile";
			public const string CashProfileId = "CashProfileId";
			public const string CashProfileName = "CashProfileName";
		}

		public static class NumProperty
		{
			/// <summary>The number properties of a good's package.</summary>
			public enum PropertyKey
			{
				RestrictedAge,
				AdditionCount
			}
		}
	}
}
