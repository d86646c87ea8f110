namespace ServerPosBcService.Settings {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ".resx", а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CultureStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CultureStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ServerPosBcService.Settings.CultureStrings", typeof(CultureStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Терминал банковских карт не выбран.
        /// </summary>
        internal static string BankTerminalNotSelected {
            get {
                return ResourceManager.GetString("BankTerminalNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль кассира не введен.
        /// </summary>
        internal static string CashierPswNotEnter {
            get {
                return ResourceManager.GetString("CashierPswNotEnter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выбран профиль кассы.
        /// </summary>
        internal static string CashProfileNotSelected {
            get {
                return ResourceManager.GetString("CashProfileNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DeviceNameAlreadyExists.
        /// </summary>
        internal static string DeviceNameAlreadyExists {
            get {
                return ResourceManager.GetString("DeviceNameAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство не выбрано.
        /// </summary>
        internal static string DeviceNotSelected {
            get {
                return ResourceManager.GetString("DeviceNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не верный пароль кассира.
        /// </summary>
        internal static string InvalidCashierPsw {
            get {
                return ResourceManager.GetString("InvalidCashierPsw", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не верный номер порта устройства.
        /// </summary>
        internal static string InvalidDevicePortNum {
            get {
                return ResourceManager.GetString("InvalidDevicePortNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный идентификатор торговый зоны.
        /// </summary>
        internal static string InvalidSareaId {
            get {
                return ResourceManager.GetString("InvalidSareaId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не верный номер сервера.
        /// </summary>
        internal static string InvalidServerPortNum {
            get {
                return ResourceManager.GetString("InvalidServerPortNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный идентификатор системы.
        /// </summary>
        internal static string InvalidSystemId {
            get {
                return ResourceManager.GetString("InvalidSystemId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выбран номер порта.
        /// </summary>
        internal static string PortNotSelected {
            get {
                return ResourceManager.GetString("PortNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выбран принтер.
        /// </summary>
        internal static string PrinterNotSelected {
            get {
                return ResourceManager.GetString("PrinterNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Профиль не выбран.
        /// </summary>
        internal static string ProfileNotSelected {
            get {
                return ResourceManager.GetString("ProfileNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номера серверного и подключаемого к контроллеру портов не должны совпадать!.
        /// </summary>
        internal static string SamePortMessage {
            get {
                return ResourceManager.GetString("SamePortMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Служба контроллера строк чека.
        /// </summary>
        internal static string ServiceFriendlyName {
            get {
                return ResourceManager.GetString("ServiceFriendlyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не могу найти устройство на данном порту. Возможно не правильные параметры подключения..
        /// </summary>
        internal static string UnableToSetParameters {
            get {
                return ResourceManager.GetString("UnableToSetParameters", resourceCulture);
            }
        }
    }
}
