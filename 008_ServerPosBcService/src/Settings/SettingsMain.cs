/*
 * Moves the service settings between key-value rows and typed properties. Load reads every row
 * into a dictionary and parses fixed keys, plus a group of keys under each device's prefix. Save
 * builds the same keys and merges them into the table inside one transaction. SaveDevice writes
 * exactly the keys LoadDevice reads, so a saved device loads back the same, and a device without a
 * port saves empty port keys that load back as no port. After Load, Printer and BankTerminal are
 * always objects, while BonusTerminal is null when no bonus terminal rows exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QuaneRen.Devices;
using QuaneRen.MP2003.DataProviders;
using ServerPosBcService.ReceiptWrapper;

namespace ServerPosBcService.Settings
{
    /// <summary>
    /// Настройки службы. Хранятся в базе данных сервера, в таблице POSBCSETTINGS (ключ - значение).
    /// Принтер и банковский терминал есть всегда, терминал оплаты бонусами - только если выбран.
    /// </summary>
    public class SettingsMain
    {
        private const string TableName = "POSBCSETTINGS";
        private const string KeyField = "SETTINGKEY";
        private const string ValueField = "SETTINGVALUE";
        private const string PrinterPrefix = "PRINTER_";
        private const string BankTerminalPrefix = "BANKTERMINAL_";
        private const string BonusTerminalPrefix = "BONUSTERMINAL_";

        private readonly IMPDataBase _dataBase;

        public SettingsMain(IMPDataBase dataBase)
        {
            _dataBase = dataBase;
        }

        /// <summary>
        /// Null means no cash profile is chosen; it is saved as an empty value.
        /// </summary>
        public int? CashProfileId { get; set; }
        public int ServerPort { get; set; }
        public int SareaId { get; set; }
        public int SystemId { get; set; }
        public string CashierPsw { get; set; } = string.Empty;

        /// <summary>
        /// Имя сервера данных для профиля кассы: сохраненное, иначе имя этого компьютера.
        /// </summary>
        public string DataServerAdress { get; private set; } = Environment.MachineName;

        public DeviceSettingInfo Printer { get; private set; } = new DeviceSettingInfo();
        public DeviceSettingInfo BankTerminal { get; private set; } = new DeviceSettingInfo();
        public DeviceSettingInfo BonusTerminal { get; set; }

        public CashProfileInfo ReceiptProfileInfo
        {
            // Each read looks the profile up through ReceiptProfileFactory; a null id gives null
            // without a lookup.
            get { return CashProfileId == null ? null : ReceiptProfileFactory.FindCashProfile(_dataBase, CashProfileId.Value); }
        }

        public List<CashProfileInfo> GetCashProfileList()
        {
            return ReceiptProfileFactory.LoadCashProfiles(_dataBase);
        }

        public void Load()
        {
            // A duplicate key makes ToDictionary throw, and a value cell that is not a string
            // becomes an empty string.
            Dictionary<string, string> values = _dataBase.GetDir(TableName, "", "", "", false).Rows.Cast<DataRow>()
                .ToDictionary(r => (string)r[KeyField], r => r[ValueField] as string ?? string.Empty);
            string profileId = GetValue(values, "CASHPROFILEID");
            // int.Parse throws on a stored value that is not a whole number.
            CashProfileId = profileId.Length == 0 ? (int?)null : int.Parse(profileId);
            ServerPort = GetNumber(values, "SERVERPORT");
            SareaId = GetNumber(values, "SAREAID");
            SystemId = GetNumber(values, "SYSTEMID");
            CashierPsw = GetValue(values, "CASHIERPSW");
            string dataServerAdress = GetValue(values, "DATASERVERADRESS");
            DataServerAdress = dataServerAdress.Length == 0 ? Environment.MachineName : dataServerAdress;
            Printer = LoadDevice(values, PrinterPrefix) ?? new DeviceSettingInfo();
            BankTerminal = LoadDevice(values, BankTerminalPrefix) ?? new DeviceSettingInfo();
            // No ?? here: a missing bonus terminal stays null, which Save uses to remove its rows.
            BonusTerminal = LoadDevice(values, BonusTerminalPrefix);
        }

        /// <summary>
        /// Записывает все значения одной транзакцией; без терминала оплаты бонусами его строки удаляются.
        /// </summary>
        public void Save()
        {
            var values = new Dictionary<string, string>
            {
                { "CASHPROFILEID", CashProfileId?.ToString() ?? string.Empty },
                { "SERVERPORT", ServerPort.ToString() },
                { "SAREAID", SareaId.ToString() },
                { "SYSTEMID", SystemId.ToString() },
                { "CASHIERPSW", CashierPsw ?? string.Empty }
            };
            SaveDevice(values, PrinterPrefix, Printer);
            SaveDevice(values, BankTerminalPrefix, BankTerminal);
            if (BonusTerminal != null)
            {
                SaveDevice(values, BonusTerminalPrefix, BonusTerminal);
            }

            _dataBase.BeginTransaction();
            try
            {
                DataTable table = _dataBase.GetDir(TableName, "", "", "", false);
                // Copied to a list so that deleting rows does not disturb the enumeration.
                foreach (DataRow row in table.Rows.Cast<DataRow>().ToList())
                {
                    string key = (string)row[KeyField];
                    string value;
                    // A matched key is removed from the dictionary, so after the loop only keys
                    // with no row yet remain, and these are inserted below.
                    if (values.TryGetValue(key, out value))
                    {
                        row[ValueField] = value;
                        values.Remove(key);
                    }
                    else if (key.StartsWith(BonusTerminalPrefix))
                    {
                        // The bonus terminal's keys are absent from the dictionary only when
                        // BonusTerminal is null, so only then are its old rows deleted; other
                        // unknown keys are left untouched.
                        row.Delete();
                    }
                }
                foreach (KeyValuePair<string, string> pair in values)
                {
                    DataRow row = table.NewRow();
                    row[KeyField] = pair.Key;
                    row[ValueField] = pair.Value;
                    table.Rows.Add(row);
                }
                _dataBase.UpdateDir(table);
                _dataBase.EndTransaction(true);
            }
            catch
            {
                // Any failure, including one in UpdateDir, rolls back and rethrows.
                _dataBase.EndTransaction(false);
                throw;
            }
        }

        private static string GetValue(Dictionary<string, string> values, string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : string.Empty;
        }

        private static int GetNumber(Dictionary<string, string> values, string key)
        {
            string value = GetValue(values, key);
            // A missing or empty value reads as 0.
            return value.Length == 0 ? 0 : int.Parse(value);
        }

        private static DeviceSettingInfo LoadDevice(Dictionary<string, string> values, string prefix)
        {
            // Whether the device exists depends on its DEVICENAME key being present, even with an
            // empty value; SaveDevice always writes that key.
            if (!values.ContainsKey(prefix + "DEVICENAME"))
            {
                return null;
            }
            var device = new DeviceSettingInfo
            {
                DeviceName = GetValue(values, prefix + "DEVICENAME"),
                DeviceFullName = GetValue(values, prefix + "DEVICEFULLNAME"),
                Settings = GetValue(values, prefix + "SETTINGS")
            };
            string portType = GetValue(values, prefix + "PORTTYPE");
            // An empty port type leaves Port null. Otherwise the type is parsed by enum name,
            // which is what SaveDevice writes through ToString.
            if (portType.Length != 0)
            {
                string address = GetValue(values, prefix + "PORTADDRESS");
                device.Port = new Port((PortType)Enum.Parse(typeof(PortType), portType),
                    GetNumber(values, prefix + "PORTNUMBER"), address.Length == 0 ? null : address);
            }
            return device;
        }

        private static void SaveDevice(Dictionary<string, string> values, string prefix, DeviceSettingInfo device)
        {
            values[prefix + "DEVICENAME"] = device.DeviceName ?? string.Empty;
            values[prefix + "DEVICEFULLNAME"] = device.DeviceFullName ?? string.Empty;
            // With no port, the type, number and address are all saved empty.
            values[prefix + "PORTTYPE"] = device.Port?.Type.ToString() ?? string.Empty;
            values[prefix + "PORTNUMBER"] = device.Port?.Number.ToString() ?? string.Empty;
            values[prefix + "PORTADDRESS"] = device.Port?.IPAddress ?? string.Empty;
            values[prefix + "SETTINGS"] = device.Settings ?? string.Empty;
        }
    }
}
