/*
 * Builds cash-desk profile objects for the service, either as lists read from the profile table or
 * as a full CashProfile assembled from an in-memory CashProfileDataSet describing one local cash
 * desk with a fiscal printer, a bank terminal and an optional bonus terminal.
 * CreateLocalCashProfile turns the caller's device settings into that data set, and GetProfile or
 * InitCashProfileForDevices hand it to CashProfile.LoadSettings. GetProfile caches the results by
 * profile and sarea; InitCashProfileForDevices fills the shared unique instance, which
 * CashProfileForDevices refuses to return until that call has run. The database and cache methods
 * serialize on one static lock, and GetDeviceParameters applies the same delimited settings format
 * to cloned default parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using QuaneRen.Globals;
using QuaneRen.MP2003.CashDesk.Globals;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.ReceiptSrv.Globals;
using Parameter = QuaneRen.Globals.Parameter;
using DeviceInfo = QuaneRen.Devices.DeviceInfo;
using DeviceType = QuaneRen.Devices.DeviceType;
using IDevice = QuaneRen.Devices.IDevice;
using PortType = QuaneRen.Devices.PortType;

namespace ServerPosBcService.ReceiptWrapper
{
    /// <summary>
    /// Stateless apart from its static cache and initialization flag, so every caller in the
    /// process shares them.
    /// </summary>
    public class ReceiptProfileFactory
    {
        /// <summary>
        /// Maps keys built by CreateCacheKey, such as "5_12", to CashProfile objects; entries live
        /// until ClearProfileCache runs.
        /// </summary>
        private static readonly Hashtable LoadedProfiles = new Hashtable();
        /// <summary>
        /// Lock object for every member that touches the database or the static state; Monitor
        /// locks are reentrant, so the parameterless overloads can call their locking overloads
        /// while holding it.
        /// </summary>
        private static readonly object Guard = new object();
        /// <summary>
        /// Set only by InitCashProfileForDevices and never reset, so ClearProfileCache does not
        /// affect CashProfileForDevices.
        /// </summary>
        private static bool _isCashProfileForDevicesInitialized;

        /// <summary>
        /// Opens its own MPBaseMediator connection, delegates the query to the overload below and
        /// closes the connection in finally, so it is closed even when the query throws.
        /// </summary>
        public static List<CashProfileInfo> LoadCashProfiles()
        {
            lock (Guard)
            {
                IMPDataBase dataBase = new MPBaseMediator();
                try
                {
                    dataBase.Open(null, false, false);
                    return LoadCashProfiles(dataBase);
                }
                finally
                {
                    dataBase.Close();
                }
            }
        }

        /// <summary>
        /// Uses a caller-owned connection, which must already be open; this method neither opens
        /// nor closes it.
        /// </summary>
        public static List<CashProfileInfo> LoadCashProfiles(IMPDataBase dataBase)
        {
            lock (Guard)
            {
                if (dataBase == null)
                {
                    throw new ArgumentNullException("dataBase");
                }

                // Keeps only rows whose SyncConst.DelFlagField column equals 0; an empty table
                // yields an empty list rather than null.
                string filter = SyncConst.DelFlagField + "=0";
                DataTable table = dataBase.GetDir(SyncConst.CashProfile.TableName, filter, "", "", false);
                var res = new List<CashProfileInfo>();
                foreach (DataRow row in table.Rows)
                {
                    // Convert.ToInt32 accepts any numeric column type the provider returns, while
                    // the direct string cast below throws InvalidCastException if the name column
                    // is DBNull.
                    var profileId = Convert.ToInt32(row[SyncConst.CashProfile.CashProfileId]);
                    var profileName = (string)row[SyncConst.CashProfile.CashProfileName];
                    res.Add(new CashProfileInfo(profileId, profileName));
                }
                return res;
            }
        }

        /// <summary>
        /// Returns null when no matching row exists; when several rows match, only the first is
        /// used.
        /// </summary>
        public static CashProfileInfo FindCashProfile(IMPDataBase dataBase, int profileId)
        {
            lock (Guard)
            {
                if (dataBase == null)
                {
                    throw new ArgumentNullException("dataBase");
                }

                // For profileId 7 this produces "<DelFlagField>=0 and <CashProfileId>=7", with the
                // column names taken from SyncConst.
                string filter = string.Format("{0}=0 and {1}={2}",
                    SyncConst.DelFlagField, SyncConst.CashProfile.CashProfileId, profileId);
                DataTable table = dataBase.GetDir(SyncConst.CashProfile.TableName, filter, "", "", false);
                if (table.Rows.Count == 0)
                {
                    return null;
                }
                var id = Convert.ToInt32(table.Rows[0][SyncConst.CashProfile.CashProfileId]);
                var name = (string)table.Rows[0][SyncConst.CashProfile.CashProfileName];
                return new CashProfileInfo(id, name);
            }
        }

        /// <summary>
        /// Same open, delegate and close-in-finally pattern as the parameterless LoadCashProfiles.
        /// </summary>
        public static CashProfileInfo FindCashProfile(int profileId)
        {
            lock (Guard)
            {
                IMPDataBase dataBase = new MPBaseMediator();
                try
                {
                    dataBase.Open(null, false, false);
                    return FindCashProfile(dataBase, profileId);
                }
                finally
                {
                    dataBase.Close();
                }
            }
        }

        /// <summary>
        /// Forces the next GetProfile call for each key to build and load its profile again.
        /// </summary>
        public static void ClearProfileCache()
        {
            lock (Guard)
            {
                LoadedProfiles.Clear();
            }
        }

        /// <summary>
        /// Only cashProfileId and sareaId form the cache key, so on a cache hit the system id,
        /// server address, device settings, database and loadHall arguments are all ignored and the
        /// first-built profile is returned.
        /// </summary>
        public static CashProfile GetProfile(int cashProfileId, int sareaId, int systemId, string dataServerAdress,
            DeviceSettingInfo printerSettings, DeviceSettingInfo bankTerminalSettings, 
            DeviceSettingInfo bonusTerminalSettings, IMPDataBase dataBase, bool loadHall)
        {
            lock (Guard)
            {
                string key = CreateCacheKey(cashProfileId, sareaId);
                if (LoadedProfiles.ContainsKey(key))
                {
                    return (CashProfile) LoadedProfiles[key];
                }

                // Builds the in-memory data set first; LoadSettings then reads it together with
                // the database to fill a fresh CashProfile instance.
                var profile = CreateLocalCashProfile(cashProfileId, sareaId, systemId, dataServerAdress,
                    printerSettings, bankTerminalSettings, bonusTerminalSettings);

                var cashProfile = new CashProfile();
                cashProfile.LoadSettings(dataBase, profile, 1, false, loadHall);

                // The profile is cached only after LoadSettings returns, so a load that throws
                // leaves no entry and the next call retries.
                LoadedProfiles[key] = cashProfile;
                return cashProfile;
            }
        }

        /// <summary>
        /// Loads the shared CashProfile.GetUniqueInstance rather than a cached object; callers must
        /// run this before reading CashProfileForDevices. Unlike GetProfile it always reloads, and
        /// it passes false for the hall flag.
        /// </summary>
        internal static void InitCashProfileForDevices(
            IMPDataBase dataBase, 
            int cashProfileId, 
            int sareaId, 
            int systemId, 
            string dataServerAdress,
            DeviceSettingInfo printerSettings, 
            DeviceSettingInfo bankTerminalSettings, 
            DeviceSettingInfo bonusTerminalSettings)
        {
            lock (Guard)
            {
                var profile = CreateLocalCashProfile(
                    cashProfileId, sareaId, systemId, dataServerAdress, 
                    printerSettings, bankTerminalSettings, bonusTerminalSettings);

                CashProfile.GetUniqueInstance().LoadSettings(dataBase, profile, 1, false, false);

                // Set after LoadSettings, so a load that throws leaves the flag false and the
                // property below keeps throwing.
                _isCashProfileForDevicesInitialized = true;
            }
        }

        /// <summary>
        /// Throws MPException until InitCashProfileForDevices has completed once; afterwards it
        /// returns the same shared instance each time.
        /// </summary>
        internal static CashProfile CashProfileForDevices
        {
            get
            {
                if (!_isCashProfileForDevicesInitialized)
                {
                    throw new MPException("CashProfile for devices is not initialized");
                }
                return CashProfile.GetUniqueInstance();
            }
        }

        /// <summary>
        /// Thin pass-throughs to DeviceInfo that take no lock and touch no cached state.
        /// </summary>
        public static IDevice GetDevice(DeviceType deviceType, string name)
        {
            return DeviceInfo.GetDriver(deviceType, name);
        }

        public static IDevice[] GetDevices(DeviceType deviceType)
        {
            return DeviceInfo.GetDrivers(deviceType);
        }

        /// <summary>
        /// Combines both ids with an underscore, e.g. profile 5 and sarea 12 give "5_12".
        /// </summary>
        private static string CreateCacheKey(int cashProfileId, int sareaId)
        {
            return string.Format("{0}_{1}", cashProfileId, sareaId);
        }

        /// <summary>
        /// Assembles one profile row, two or three device rows, two system-type rows and the parsed
        /// parameter rows for each device. printerSettings and bankTerminalSettings are
        /// dereferenced unconditionally, while bonusTerminalSettings may be null, in which case no
        /// bonus device or parameters are added.
        /// </summary>
        private static CashProfileDataSet CreateLocalCashProfile(
            int profileId,
            int sareaId,
            int systemId,
            string dataServerAdress,
            DeviceSettingInfo printerSettings,
            DeviceSettingInfo bankTerminalSettings,
            DeviceSettingInfo bonusTerminalSettings)
        {
            var localInfo = new CashProfileDataSet();

            // These local ids link each LOCALCASHDEVICE row to its LOCALCASHSYSTYPE and
            // LOCALCASHDEVICEPARAM rows within this data set only.
            int localCashDeviceId = 1;
            int localCashDeviceTerminalId = 2;
            int localCashDeviceBonusId = 3;

            // create profile
            CashProfileDataSet.LOCALCASHPROFILERow localRow = localInfo.LOCALCASHPROFILE.NewLOCALCASHPROFILERow();
            // Every device row below refers to this profile id 1.
            localRow.LOCALCASHPROFILEID = 1;
            localRow.LOCALCASHPROFILENAME = "LocalCashProfile";
            localRow.ISACTIVE = 1;
            
            // systemId fills the desk id, its text form and the external id, so system 3 gives
            // CASHDESKID 3, CASHDESKNAME "3" and CASHDESKEXTID 3.
            localRow.CASHDESKID = systemId;
            localRow.CASHDESKNAME = systemId.ToString();

            // The requested profile id is carried only as text in GUINAME, while the row id stays
            // 1.
            localRow.GUINAME = profileId.ToString();
            localRow.SAREAID = sareaId;
            localRow.DATASERVERNAME = dataServerAdress;
            localRow.TRAININGMODE = 0;
            localRow.ASEXPLORER = 0;
            localRow.SHOTDOWNCOMP = 0;
            localRow.CASHDESKEXTID = systemId;
            localInfo.LOCALCASHPROFILE.AddLOCALCASHPROFILERow(localRow);

            // create devices
            CashProfileDataSet.LOCALCASHDEVICERow deviceRow = localInfo.LOCALCASHDEVICE.NewLOCALCASHDEVICERow();
            // The port type enum is stored through ToString, alongside the IP address and port
            // number taken from the same settings object.
            deviceRow.LOCALCASHDEVICEID = localCashDeviceId;
            deviceRow.LOCALCASHPROFILEID = 1;
            deviceRow.DEVICENAME = printerSettings.DeviceName;
            deviceRow.DEVICETYPE = "FiscalPrinter";
            deviceRow.PORTTYPE = printerSettings.Port.Type.ToString();
            deviceRow.PORTADDRESS = printerSettings.Port.IPAddress;
            deviceRow.PORTNUMBER = printerSettings.Port.Number;
            localInfo.LOCALCASHDEVICE.AddLOCALCASHDEVICERow(deviceRow);

            deviceRow = localInfo.LOCALCASHDEVICE.NewLOCALCASHDEVICERow();
            deviceRow.LOCALCASHDEVICEID = localCashDeviceTerminalId;
            deviceRow.LOCALCASHPROFILEID = 1;
            deviceRow.DEVICENAME = bankTerminalSettings.DeviceName;
            deviceRow.DEVICETYPE = "BankTerminal";
            deviceRow.PORTTYPE = bankTerminalSettings.Port.Type.ToString();
            deviceRow.PORTADDRESS = bankTerminalSettings.Port.IPAddress;
            deviceRow.PORTNUMBER = bankTerminalSettings.Port.Number;
            localInfo.LOCALCASHDEVICE.AddLOCALCASHDEVICERow(deviceRow);

            // The bonus device row is added only when bonus settings are supplied, using local id
            // 3.
            if (bonusTerminalSettings != null)
            {
                deviceRow = localInfo.LOCALCASHDEVICE.NewLOCALCASHDEVICERow();
                deviceRow.LOCALCASHDEVICEID = localCashDeviceBonusId;
                deviceRow.LOCALCASHPROFILEID = 1;
                deviceRow.DEVICENAME = bonusTerminalSettings.DeviceName;
                deviceRow.DEVICETYPE = "BankTerminal";
                deviceRow.PORTTYPE = bonusTerminalSettings.Port.Type.ToString();
                deviceRow.PORTADDRESS = bonusTerminalSettings.Port.IPAddress;
                deviceRow.PORTNUMBER = bonusTerminalSettings.Port.Number;
                localInfo.LOCALCASHDEVICE.AddLOCALCASHDEVICERow(deviceRow);
            }

            // create sys types
            CashProfileDataSet.LOCALCASHSYSTYPERow sysTypeRow = localInfo.LOCALCASHSYSTYPE.NewLOCALCASHSYSTYPERow();
            // Both the primary and the secondary printer system types point at the same fiscal
            // printer device, id 1.
            sysTypeRow.LOCALCASHDEVICEID = localCashDeviceId;
            sysTypeRow.LOCALCASHSYSTYPEID = "PrimaryPrinter";
            localInfo.LOCALCASHSYSTYPE.AddLOCALCASHSYSTYPERow(sysTypeRow);

            var secondarySysTypeRow = localInfo.LOCALCASHSYSTYPE.NewLOCALCASHSYSTYPERow();
            secondarySysTypeRow.LOCALCASHDEVICEID = localCashDeviceId;
            secondarySysTypeRow.LOCALCASHSYSTYPEID = "SecondaryPrinter";
            localInfo.LOCALCASHSYSTYPE.AddLOCALCASHSYSTYPERow(secondarySysTypeRow);

            // create fiscal printer settings
            var deviceSettingsStrings = printerSettings.Settings.Split(new char[] { (char)0x3 }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var deviceSettingsString in deviceSettingsStrings)
            {
                var pair = deviceSettingsString.Split(new char[] { (char)0x1F }, StringSplitOptions.RemoveEmptyEntries);
                // Empty parts are removed first, so "4<0x1F>" (one part) or a value containing
                // 0x1F (three parts) is skipped without a log entry.
                if (pair.Length == 2)
                {
                    try
                    {
                        var deviceSettingsRow = localInfo.LOCALCASHDEVICEPARAM.NewLOCALCASHDEVICEPARAMRow();
                        deviceSettingsRow.LOCALCASHDEVICEID = localCashDeviceId;
                        // A key that is not an integer makes int.Parse throw; the catch logs it
                        // and drops only that entry, so the remaining settings are still added.
                        deviceSettingsRow.LOCALCASHDEVICEPARAMKEY = int.Parse(pair[0].Trim());
                        deviceSettingsRow.LOCALCASHDEVICEPARAMVALUE = pair[1].Trim();
                        localInfo.LOCALCASHDEVICEPARAM.AddLOCALCASHDEVICEPARAMRow(deviceSettingsRow);
                    }
                    catch (Exception exc)
                    {
                        Log.Write(exc, null);
                    }
                }
            }

            // create bank terminal settings
            deviceSettingsStrings = bankTerminalSettings.Settings.Split(new char[] { (char)0x3 }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var deviceSettingsString in deviceSettingsStrings)
            {
                var pair = deviceSettingsString.Split(new char[] { (char)0x1F }, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length == 2)
                {
                    try
                    {
                        var deviceSettingsRow = localInfo.LOCALCASHDEVICEPARAM.NewLOCALCASHDEVICEPARAMRow();
                        deviceSettingsRow.LOCALCASHDEVICEID = localCashDeviceTerminalId;
                        deviceSettingsRow.LOCALCASHDEVICEPARAMKEY = int.Parse(pair[0].Trim());
                        deviceSettingsRow.LOCALCASHDEVICEPARAMVALUE = pair[1].Trim();
                        localInfo.LOCALCASHDEVICEPARAM.AddLOCALCASHDEVICEPARAMRow(deviceSettingsRow);
                    }
                    catch (Exception exc)
                    {
                        Log.Write(exc, null);
                    }
                }
            }

            // create bonus terminal settings
            if (bonusTerminalSettings != null)
            {
                // Same parsing again for the optional bonus terminal, local id 3.
                deviceSettingsStrings = bonusTerminalSettings.Settings.Split(new char[] { (char)0x3 }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var deviceSettingsString in deviceSettingsStrings)
                {
                    var pair = deviceSettingsString.Split(new char[] { (char)0x1F }, StringSplitOptions.RemoveEmptyEntries);
                    if (pair.Length == 2)
                    {
                        try
                        {
                            var deviceSettingsRow = localInfo.LOCALCASHDEVICEPARAM.NewLOCALCASHDEVICEPARAMRow();
                            deviceSettingsRow.LOCALCASHDEVICEID = localCashDeviceBonusId;
                            deviceSettingsRow.LOCALCASHDEVICEPARAMKEY = int.Parse(pair[0].Trim());
                            deviceSettingsRow.LOCALCASHDEVICEPARAMVALUE = pair[1].Trim();
                            localInfo.LOCALCASHDEVICEPARAM.AddLOCALCASHDEVICEPARAMRow(deviceSettingsRow);
                        }
                        catch (Exception exc)
                        {
                            Log.Write(exc, null);
                        }
                    }
                }
            }

            return localInfo;
        }

        /// <summary>
        /// Returns an empty list when defaultParameters is null; otherwise returns the Clone
        /// results of the non-null defaults, overridden by any matching keys found in
        /// strParameters.
        /// </summary>
        public static List<Parameter> GetDeviceParameters(List<Parameter> defaultParameters, string strParameters)
        {
            var list = new List<Parameter>();
            if (defaultParameters != null)
            {
                var paramsDictionary = new Dictionary<int, string>();
                // create parameter dictionary
                var pairStringSettings = strParameters.Split(new char[] { (char)0x3 }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var pairString in pairStringSettings)
                {
                    var pair = pairString.Split(new char[] { (char)0x1F }, StringSplitOptions.RemoveEmptyEntries);
                    if (pair.Length == 2)
                    {
                        try
                        {
                            // A repeated key makes Dictionary.Add throw; the exception is logged,
                            // so the first value for that key wins.
                            paramsDictionary.Add(int.Parse(pair[0].Trim()), pair[1].Trim());
                        }
                        catch (Exception exc)
                        {
                            Log.Write(exc, null);
                        }
                    }
                }
                // create parameters list values if they presents in dictionary
                var parameters = new List<Parameter>();
                // Updates are made on the Clone results, so the objects in defaultParameters are
                // not assigned to here.
                foreach (var parameter in defaultParameters)
                {
                    if (parameter != null)
                    {
                        parameters.Add((Parameter)parameter.Clone());
                    }
                }

                foreach (var parameter in parameters)
                {
                    if (parameter != null)
                    {
                        try
                        {
                            // Parameters whose key is absent from the string keep the values from
                            // their clone.
                            if (paramsDictionary.ContainsKey(parameter.Key))
                            {
                                string value = paramsDictionary[parameter.Key];
                                
                                if (parameter.Type == QuaneRen.Globals.Parameter.ParametrType.String || 
                                    parameter.Type == QuaneRen.Globals.Parameter.ParametrType.FilePath)
                                {
                                    // String and FilePath types take the value as is, with an
                                    // empty value becoming string.Empty.
                                    parameter.StringValue = string.IsNullOrEmpty(value.Trim()) ? string.Empty : value;
                                }
                                else if (!string.IsNullOrEmpty(value.Trim()) && Const.IsInteger(value))
                                {
                                    // Other types are set only when the value is non-empty and
                                    // Const.IsInteger accepts it; otherwise the default IntValue
                                    // stays, so "abc" leaves it unchanged while "25" sets it to
                                    // 25.
                                    parameter.IntValue = int.Parse(value);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Log.Write(exc, null);
                        }
                    }
                }
                return parameters;
            }
            return list;
        }
    }
}
