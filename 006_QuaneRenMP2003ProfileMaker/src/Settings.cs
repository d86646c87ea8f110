/*
 * Exposes database connection settings as static properties with no fields of their own. Each
 * getter reads a FileSettings parameter and each setter writes one, keyed by a DBConst constant,
 * so every access goes straight to FileSettings.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data;

using QuaneRen.Globals;
using QuaneRen.MP2003.Interface;
using QuaneRen.MP2003.Interface.Lib;
using QuaneRen.MP2003.Interface.Provider;
using QuaneRen.MP2003.Interface.Reference;
using QuaneRen.MP2003.Collections;
using QuaneRen.MP2003.SharedModules;
using QuaneRen.MP2003.Globals;
using QuaneRen.MP2003.Interface.Lib.Mask;

namespace QuaneRen.MP2003.ProfileMaker
{
   public class Settings
   {
      public static DBType BaseType
      {
         get
         {
            // Parses case-insensitively; if the stored string names no DBType member, Enum.Parse
            // throws ArgumentException.
            return (DBType)Enum.Parse(typeof(DBType),
                                      FileSettings.GetString(DBConst.dbType),
                                      true);
         }
         set
         {
            // Writes value.ToString(), which is the member name for named values, and the getter's
            // Enum.Parse reads it back.
            FileSettings.SetParameter(DBConst.dbType,
                                      value.ToString());
         }
      }
      public static string SrvLocation
      {
         get
         {
            // Returns whatever FileSettings gives for the key, with no parsing or checks.
            return FileSettings.GetString(DBConst.srvLocation);
         }
         set
         {
            FileSettings.SetParameter(DBConst.srvLocation, value);
         }
      }
      public static string BaseName
      {
         get
         {
            return FileSettings.GetString(DBConst.dbName);
         }
         set
         {
            FileSettings.SetParameter(DBConst.dbName, value);
         }
      }
      public static string Login
      {
         get
         {
            return FileSettings.GetString(DBConst.login);
         }
         set
         {
            FileSettings.SetParameter(DBConst.login, value);
         }
      }
      public static string Psw
      {
         get
         {
            return FileSettings.GetString(DBConst.psw);
         }
         set
         {
            // Of all the setters, only this one passes a third argument, true, to SetParameter.
            FileSettings.SetParameter(DBConst.psw, value, true);
         }
      }

   }
}
