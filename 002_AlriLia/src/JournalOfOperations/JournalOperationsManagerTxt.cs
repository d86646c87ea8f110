using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using AlriLia.BaseTypes;
using AlriLia.ProcessingResponse;

namespace AlriLia.JournalOfOperations
{
    /// <summary>
    /// The journal of the current bank session: the text file Journal.txt in the bank folder, one
    /// line per approved operation, fields separated by ';':
    /// Time;Un;Rrn;Type;TransactionAmount;Currency;FlagCancel;Pan (amount in major units, invariant
    /// culture, FlagCancel 1 or 0). Closing the session renames the file to
    /// Journal_yyyyMMdd_HHmmss_fff.txt. The reports are built from it; every report line ends in
    /// 0x1A, as the slip lines that the driver prints do.
    /// </summary>
    internal class JournalOperationsManagerTxt
    {
        #region константы и поля

        const char EndLineSymbol = (char)0x1A;
        const char Separator = ';';
        const string JournalFileName = "Journal.txt";

        private readonly string _folder;
        private readonly string _journalFile;
        private readonly object _sync = new object();

        #endregion

        #region конструкторы

        internal JournalOperationsManagerTxt(string folder)
        {
            _folder = folder;
            _journalFile = Path.Combine(folder, JournalFileName);
        }

        #endregion

        #region журнал

        /// <summary>
        /// Records an approved operation; the sum comes in minor units.
        /// </summary>
        internal void Add(ResponseCode code)
        {
            JournalItem item = new JournalItem
                                   {
                                       Time = code.Time,
                                       Un = code.UN.ToString(CultureInfo.InvariantCulture),
                                       Rrn = code.RRN,
                                       Type = code.TypeOperation,
                                       TransactionAmount = code.Summa / 100,
                                       Currency = code.Currency.ToString(CultureInfo.InvariantCulture),
                                       FlagCancel = code.FlagCancel != 0,
                                       Pan = code.Pan
                                   };
            string line = string.Join(Separator.ToString(), item.Time, item.Un, item.Rrn,
                                      item.Type.ToString(CultureInfo.InvariantCulture),
                                      item.TransactionAmount.ToString(CultureInfo.InvariantCulture),
                                      item.Currency, item.FlagCancel ? "1" : "0", item.Pan);
            lock (_sync)
            {
                File.AppendAllText(_journalFile, line + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// The operations of the current session; none when there is no journal yet.
        /// </summary>
        internal List<JournalItem> ReadItems()
        {
            List<JournalItem> items = new List<JournalItem>();
            string[] lines;
            lock (_sync)
            {
                if (!File.Exists(_journalFile))
                {
                    return items;
                }
                lines = File.ReadAllLines(_journalFile, Encoding.UTF8);
            }
            foreach (string line in lines)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] fields = line.Split(Separator);
                if (fields.Length != 8)
                {
                    throw new FormatException("Повреждена строка журнала: " + line);
                }
                items.Add(new JournalItem
                              {
                                  Time = fields[0],
                                  Un = fields[1],
                                  Rrn = fields[2],
                                  Type = byte.Parse(fields[3], CultureInfo.InvariantCulture),
                                  TransactionAmount = decimal.Parse(fields[4], CultureInfo.InvariantCulture),
                                  Currency = fields[5],
                                  FlagCancel = fields[6] == "1",
                                  Pan = fields[7]
                              });
            }
            return items;
        }

        /// <summary>
        /// Archives the journal, so that the next session starts empty.
        /// </summary>
        internal void CloseSession()
        {
            lock (_sync)
            {
                if (File.Exists(_journalFile))
                {
                    File.Move(_journalFile, Path.Combine(_folder, "Journal_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt"));
                }
            }
        }

        #endregion

        #region отчёты

        internal string BuildReport(ReportType reportType, string bankName, int width)
        {
            List<JournalItem> items = ReadItems();
            StringBuilder report = new StringBuilder();
            report.Append(CreateMidLine(bankName, width));
            report.Append(CreateMidLine(reportType == ReportType.ShortReport ? "КРАТКИЙ ОТЧЕТ" : "РЕЕСТР ОПЕРАЦИЙ", width));
            report.Append(CreateLine("Дата:", DateTime.Now.ToString("dd.MM.yyyy HH:mm"), width));
            report.Append(new string('-', width)).Append(EndLineSymbol);
            if (items.Count == 0)
            {
                report.Append(CreateMidLine("Операций нет", width));
            }
            else if (reportType == ReportType.ShortReport)
            {
                AppendShortReport(report, items, width);
            }
            else
            {
                AppendOperationRegister(report, items, width);
            }
            return report.ToString();
        }

        /// <summary>
        /// Count and sum per operation kind and currency, then the net sum per currency:
        /// payments less returns, a voided payment as money out and a voided return as money in.
        /// </summary>
        private static void AppendShortReport(StringBuilder report, List<JournalItem> items, int width)
        {
            List<string> groups = new List<string>();
            Dictionary<string, int> counts = new Dictionary<string, int>();
            Dictionary<string, decimal> sums = new Dictionary<string, decimal>();
            List<string> currencies = new List<string>();
            Dictionary<string, decimal> totals = new Dictionary<string, decimal>();
            foreach (JournalItem item in items)
            {
                string group = OperationName(item) + " (" + item.Currency + ")";
                if (!groups.Contains(group))
                {
                    groups.Add(group);
                    counts[group] = 0;
                    sums[group] = 0;
                }
                counts[group]++;
                sums[group] += item.TransactionAmount;
                if (!currencies.Contains(item.Currency))
                {
                    currencies.Add(item.Currency);
                    totals[item.Currency] = 0;
                }
                totals[item.Currency] += IsIncome(item) ? item.TransactionAmount : -item.TransactionAmount;
            }
            foreach (string group in groups)
            {
                report.Append(CreateLine(group, counts[group] + " шт.", width));
                report.Append(CreateLine("  на сумму", FormatAmount(sums[group]), width));
            }
            report.Append(new string('-', width)).Append(EndLineSymbol);
            foreach (string currency in currencies)
            {
                report.Append(CreateLine("ИТОГО (" + currency + ")", FormatAmount(totals[currency]), width));
            }
        }

        private static void AppendOperationRegister(StringBuilder report, List<JournalItem> items, int width)
        {
            foreach (JournalItem item in items)
            {
                report.Append(item.Time).Append(EndLineSymbol);
                report.Append(CreateLine(OperationName(item), FormatAmount(item.TransactionAmount) + " " + item.Currency, width));
                report.Append("Карта: ").Append(item.Pan.Trim()).Append(EndLineSymbol);
                report.Append(CreateLine("UN: " + item.Un, "RRN: " + item.Rrn.Trim(), width));
                report.Append(new string('-', width)).Append(EndLineSymbol);
            }
        }

        /// <summary>
        /// The operation kind is its type, 1 payment, 2 return; a void carries the type of the
        /// operation it cancelled with the cancel flag.
        /// </summary>
        private static string OperationName(JournalItem item)
        {
            if (item.FlagCancel)
            {
                return "Отмена";
            }
            switch (item.Type)
            {
                case 1:
                    return "Оплата";
                case 2:
                    return "Возврат";
                case 3:
                    return "Отмена";
                default:
                    return "Операция " + item.Type;
            }
        }

        private static bool IsIncome(JournalItem item)
        {
            return item.FlagCancel ? item.Type == 2 : item.Type == 1;
        }

        private static string FormatAmount(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text centred in a line of the given width, ended by 0x1A; a longer text is kept whole.
        /// </summary>
        internal static string CreateMidLine(string text, int width)
        {
            int pad = Math.Max(0, (width - text.Length) / 2);
            return (new string(' ', pad) + text).PadRight(width) + EndLineSymbol;
        }

        /// <summary>
        /// Left text at the start, right text at the end of the line, at least one space between.
        /// </summary>
        private static string CreateLine(string left, string right, int width)
        {
            int spaces = Math.Max(1, width - left.Length - right.Length);
            return left + new string(' ', spaces) + right + EndLineSymbol;
        }

        #endregion
    }
}
