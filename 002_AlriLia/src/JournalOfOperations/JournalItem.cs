using System;

namespace AlriLia.JournalOfOperations
{
    /// <summary>
    /// One operation entry of the terminal's journal.
    /// </summary>
    class JournalItem
    {
        /// <summary>
        /// Время проведении операции
        /// </summary>
        internal string Time { get; set; }

        /// <summary>
        /// Код проведении операции
        /// </summary>
        internal string Un { get; set; }

        /// <summary>
        /// Код ссылки
        /// </summary>
        internal string Rrn { get; set; }

        /// <summary>
        /// Тип операции
        /// </summary>
        internal byte Type { get; set; }

        /// <summary>
        /// Сумма операции
        /// </summary>
        internal decimal TransactionAmount { get; set; }

        /// <summary>
        /// Тип валюты
        /// </summary>
        internal string Currency { get; set; }

        /// <summary>
        /// Флаг отмены
        /// </summary>
        internal bool FlagCancel { get; set; }

        /// <summary>
        /// Номер карты
        /// </summary>
        internal string Pan { get; set; }

    }
}
