/*
 * Names the kinds of profile import, numbered from one.
 */
using System.Windows.Forms;
using QuaneRen.Globals;


namespace QuaneRen.MP2003.ProfileMaker
{
   internal enum ProfImportType { tpNone = 1, tpMask = 2, tpCfgFile = 3 }
}
