// Stand-in for the host cash desk's typed profile data set (QuaneRen.MP2003.CashDesk.Globals.CashProfileDataSet):
// the local profile row, its devices, their system roles and their parameter values.
using System;
using System.Data;

namespace QuaneRen.MP2003.CashDesk.Globals
{
	public class CashProfileDataSet : DataSet
	{
		public CashProfileDataSet()
		{
			Tables.Add(LOCALCASHPROFILE);
			Tables.Add(LOCALCASHDEVICE);
			Tables.Add(LOCALCASHSYSTYPE);
			Tables.Add(LOCALCASHDEVICEPARAM);
		}

		public LOCALCASHPROFILEDataTable LOCALCASHPROFILE { get; } = new LOCALCASHPROFILEDataTable();

		public LOCALCASHDEVICEDataTable LOCALCASHDEVICE { get; } = new LOCALCASHDEVICEDataTable();

		public LOCALCASHSYSTYPEDataTable LOCALCASHSYSTYPE { get; } = new LOCALCASHSYSTYPEDataTable();

		public LOCALCASHDEVICEPARAMDataTable LOCALCASHDEVICEPARAM { get; } = new LOCALCASHDEVICEPARAMDataTable();

		/// <summary>A table whose rows are of type TRow, with the named columns.</summary>
		public abstract class TypedTable<TRow> : DataTable where TRow : DataRow
		{
			protected TypedTable(string name, Type type, params string[] columns) : base(name)
			{
				foreach (string column in columns)
				{
					// A leading '$' marks a text column; the rest are of the given type.
					Columns.Add(column.TrimStart('$'), column[0] == '$' ? typeof(string) : type);
				}
			}

			protected override Type GetRowType()
			{
				return typeof(TRow);
			}

			protected TRow NewTypedRow()
			{
				return (TRow)NewRow();
			}
		}

		public class LOCALCASHPROFILEDataTable : TypedTable<LOCALCASHPROFILERow>
		{
			public LOCALCASHPROFILEDataTable() : base("LOCALCASHPROFILE", typeof(int), "LOCALCASHPROFILEID", "$LOCALCASHPROFILENAME",
				"ISACTIVE", "CASHDESKID", "$CASHDESKNAME", "$GUINAME", "SAREAID", "$DATASERVERNAME", "TRAININGMODE", "ASEXPLORER",
				"SHOTDOWNCOMP", "CASHDESKEXTID")
			{
			}

			public LOCALCASHPROFILERow NewLOCALCASHPROFILERow() { return NewTypedRow(); }

			public void AddLOCALCASHPROFILERow(LOCALCASHPROFILERow row) { Rows.Add(row); }

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new LOCALCASHPROFILERow(builder); }
		}

		public class LOCALCASHDEVICEDataTable : TypedTable<LOCALCASHDEVICERow>
		{
			public LOCALCASHDEVICEDataTable() : base("LOCALCASHDEVICE", typeof(int), "LOCALCASHDEVICEID", "LOCALCASHPROFILEID",
				"$DEVICENAME", "$DEVICETYPE", "$PORTTYPE", "$PORTADDRESS", "PORTNUMBER")
			{
			}

			public LOCALCASHDEVICERow NewLOCALCASHDEVICERow() { return NewTypedRow(); }

			public void AddLOCALCASHDEVICERow(LOCALCASHDEVICERow row) { Rows.Add(row); }

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new LOCALCASHDEVICERow(builder); }
		}

		public class LOCALCASHSYSTYPEDataTable : TypedTable<LOCALCASHSYSTYPERow>
		{
			public LOCALCASHSYSTYPEDataTable() : base("LOCALCASHSYSTYPE", typeof(int), "LOCALCASHDEVICEID", "$LOCALCASHSYSTYPEID")
			{
			}

			public LOCALCASHSYSTYPERow NewLOCALCASHSYSTYPERow() { return NewTypedRow(); }

			public void AddLOCALCASHSYSTYPERow(LOCALCASHSYSTYPERow row) { Rows.Add(row); }

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new LOCALCASHSYSTYPERow(builder); }
		}

		public class LOCALCASHDEVICEPARAMDataTable : TypedTable<LOCALCASHDEVICEPARAMRow>
		{
			public LOCALCASHDEVICEPARAMDataTable() : base("LOCALCASHDEVICEPARAM", typeof(int), "LOCALCASHDEVICEID", "LOCALCASHDEVICEPARAMKEY",
				"$LOCALCASHDEVICEPARAMVALUE")
			{
			}

			public LOCALCASHDEVICEPARAMRow NewLOCALCASHDEVICEPARAMRow() { return NewTypedRow(); }

			public void AddLOCALCASHDEVICEPARAMRow(LOCALCASHDEVICEPARAMRow row) { Rows.Add(row); }

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new LOCALCASHDEVICEPARAMRow(builder); }
		}

		public class LOCALCASHPROFILERow : DataRow
		{
			internal LOCALCASHPROFILERow(DataRowBuilder builder) : base(builder) { }

			public int LOCALCASHPROFILEID { get { return (int)this["LOCALCASHPROFILEID"]; } set { this["LOCALCASHPROFILEID"] = value; } }
			public string LOCALCASHPROFILENAME { get { return (string)this["LOCALCASHPROFILENAME"]; } set { this["LOCALCASHPROFILENAME"] = value; } }
			public int ISACTIVE { get { return (int)this["ISACTIVE"]; } set { this["ISACTIVE"] = value; } }
			public int CASHDESKID { get { return (int)this["CASHDESKID"]; } set { this["CASHDESKID"] = value; } }
			public string CASHDESKNAME { get { return (string)this["CASHDESKNAME"]; } set { this["CASHDESKNAME"] = value; } }
			public string GUINAME { get { return (string)this["GUINAME"]; } set { this["GUINAME"] = value; } }
			public int SAREAID { get { return (int)this["SAREAID"]; } set { this["SAREAID"] = value; } }
			public string DATASERVERNAME { get { return (string)this["DATASERVERNAME"]; } set { this["DATASERVERNAME"] = value; } }
			public int TRAININGMODE { get { return (int)this["TRAININGMODE"]; } set { this["TRAININGMODE"] = value; } }
			public int ASEXPLORER { get { return (int)this["ASEXPLORER"]; } set { this["ASEXPLORER"] = value; } }
			public int SHOTDOWNCOMP { get { return (int)this["SHOTDOWNCOMP"]; } set { this["SHOTDOWNCOMP"] = value; } }
			public int CASHDESKEXTID { get { return (int)this["CASHDESKEXTID"]; } set { this["CASHDESKEXTID"] = value; } }
		}

		public class LOCALCASHDEVICERow : DataRow
		{
			internal LOCALCASHDEVICERow(DataRowBuilder builder) : base(builder) { }

			public int LOCALCASHDEVICEID { get { return (int)this["LOCALCASHDEVICEID"]; } set { this["LOCALCASHDEVICEID"] = value; } }
			public int LOCALCASHPROFILEID { get { return (int)this["LOCALCASHPROFILEID"]; } set { this["LOCALCASHPROFILEID"] = value; } }
			public string DEVICENAME { get { return (string)this["DEVICENAME"]; } set { this["DEVICENAME"] = value; } }
			public string DEVICETYPE { get { return (string)this["DEVICETYPE"]; } set { this["DEVICETYPE"] = value; } }
			public string PORTTYPE { get { return (string)this["PORTTYPE"]; } set { this["PORTTYPE"] = value; } }
			/// <summary>Null when the port has no address.</summary>
			public string PORTADDRESS { get { return this["PORTADDRESS"] as string; } set { this["PORTADDRESS"] = (object)value ?? DBNull.Value; } }
			public int PORTNUMBER { get { return (int)this["PORTNUMBER"]; } set { this["PORTNUMBER"] = value; } }
		}

		public class LOCALCASHSYSTYPERow : DataRow
		{
			internal LOCALCASHSYSTYPERow(DataRowBuilder builder) : base(builder) { }

			public int LOCALCASHDEVICEID { get { return (int)this["LOCALCASHDEVICEID"]; } set { this["LOCALCASHDEVICEID"] = value; } }
			public string LOCALCASHSYSTYPEID { get { return (string)this["LOCALCASHSYSTYPEID"]; } set { this["LOCALCASHSYSTYPEID"] = value; } }
		}

		public class LOCALCASHDEVICEPARAMRow : DataRow
		{
			internal LOCALCASHDEVICEPARAMRow(DataRowBuilder builder) : base(builder) { }

			public int LOCALCASHDEVICEID { get { return (int)this["LOCALCASHDEVICEID"]; } set { this["LOCALCASHDEVICEID"] = value; } }
			public int LOCALCASHDEVICEPARAMKEY { get { return (int)this["LOCALCASHDEVICEPARAMKEY"]; } set { this["LOCALCASHDEVICEPARAMKEY"] = value; } }
			public string LOCALCASHDEVICEPARAMVALUE { get { return (string)this["LOCALCASHDEVICEPARAMVALUE"]; } set { this["LOCALCASHDEVICEPARAMVALUE"] = value; } }
		}
	}
}
