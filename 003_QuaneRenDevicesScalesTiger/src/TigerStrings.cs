using System.Collections.Generic;

namespace QuaneRen.Devices.Scales.Tiger
{
    /// <summary>
    /// Message texts of the Tiger scale protocol, by their number.
    /// </summary>
    static class TigerStrings
    {
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            { 1, "Неверный тип порта: весы подключаются только к COM-порту" },
            { 4, "Неполный ответ от весов" },
            { 5, "Порт весов не открыт" }
        };

        public static string GetString(int id)
        {
            return Strings[id];
        }
    }
}
