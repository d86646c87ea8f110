using QuaneRen.Devices;

namespace ServerPosBcService.ReceiptWrapper
{
    /// <summary>
    /// Настройки подключаемого устройства: драйвер, порт и значения параметров
    /// (пары "ключ\u001Fзначение", разделенные \u0003).
    /// </summary>
    public class DeviceSettingInfo
    {
        public string DeviceName { get; set; } = string.Empty;
        public string DeviceFullName { get; set; } = string.Empty;
        public Port Port { get; set; }
        public string Settings { get; set; } = string.Empty;
    }
}
