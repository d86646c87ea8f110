using System.Windows.Forms;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.MP2003.Globals.ServiceInterfaces;
using ServerPosBcService.ReceiptWrapper;

namespace ServerPosBcService.Settings
{
    /// <summary>
    /// Диалог настроек службы для сервера данных.
    /// </summary>
    public class SettingsProvider : IServiceSettingsProvider
    {
        /// <summary>
        /// Показывает настройки, хранящиеся в базе данных сервера; по OK (не в режиме просмотра) сохраняет их.
        /// </summary>
        public bool ShowSettings(bool isReadonly)
        {
            IMPDataBase dataBase = new MPBaseMediator();
            try
            {
                dataBase.Open(null, false, false);
                var settingsMain = new SettingsMain(dataBase);
                settingsMain.Load();
                using (var form = new SettingsForm())
                {
                    if (form.Execute(settingsMain, isReadonly) != DialogResult.OK || isReadonly)
                    {
                        return false;
                    }
                }
                settingsMain.Save();
                // Профиль кассы с прежними устройствами больше не нужен.
                ReceiptProfileFactory.ClearProfileCache();
                return true;
            }
            finally
            {
                dataBase.Close();
            }
        }
    }
}
