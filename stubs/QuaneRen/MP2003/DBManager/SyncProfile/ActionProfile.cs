// Stand-in for the host platform's sync profile file (QuaneRen.MP2003.DBManager.SyncProfile.ActionProfile):
// a DataSet written as XML with its schema: a key/value table of properties, the profiles and their fields.
using System.Collections;
using System.Data;
using QuaneRen.MP2003.Globals;

namespace QuaneRen.MP2003.DBManager.SyncProfile
{
	public static class ActionProfile
	{
		private const string PropsTable = "Props";

		public static void Save(string path, Hashtable props, DataTable actions, DataTable fields)
		{
			DataSet data = new DataSet("ActionProfile");
			DataTable propTable = data.Tables.Add(PropsTable);
			propTable.Columns.Add("Key", typeof(string));
			propTable.Columns.Add("Value", typeof(string));
			foreach (DictionaryEntry entry in props)
			{
				propTable.Rows.Add(entry.Key, entry.Value);
			}
			DataTable copy = actions.Copy();
			copy.TableName = SyncConst.SAMgrAction.TableName;
			data.Tables.Add(copy);
			copy = fields.Copy();
			copy.TableName = SyncConst.SAMgrActionFields.TableName;
			data.Tables.Add(copy);
			data.WriteXml(path, XmlWriteMode.WriteSchema);
		}

		/// <summary>
		/// The loaded rows are new (Added), under the tables' SyncConst names.
		/// </summary>
		public static void Load(string path, ref Hashtable props, ref DataTable actions, ref DataTable fields)
		{
			DataSet data = new DataSet();
			data.ReadXml(path, XmlReadMode.ReadSchema);
			props = new Hashtable();
			foreach (DataRow row in data.Tables[PropsTable].Rows)
			{
				props[row["Key"]] = row["Value"];
			}
			actions = data.Tables[SyncConst.SAMgrAction.TableName];
			fields = data.Tables[SyncConst.SAMgrActionFields.TableName];
		}
	}
}
