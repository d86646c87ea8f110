/*
 * Maps each numbered message of the profile maker to its text: callers pass a MessageID, and
 * GetString looks it up in a fixed dictionary.
 */
using System.Collections.Generic;

namespace QuaneRen.MP2003.ProfileMaker
{
	/// <summary>
	/// Номера сообщений программы
	/// </summary>
	internal enum MessageID
	{
		/// <summary>
		/// The numbers have gaps (3 to 7, 9 to 12 and others), and only the listed values have
		/// texts.
		/// </summary>
		Message_1 = 1,
		Message_2 = 2,
		Message_8 = 8,
		Message_13 = 13,
		Message_20 = 20,
		Message_21 = 21,
		Message_22 = 22,
		Message_23 = 23,
		Message_25 = 25,
		Message_26 = 26,
		Message_27 = 27,
		Message_28 = 28,
		Message_29 = 29,
		Message_30 = 30,
		Message_31 = 31,
		Message_32 = 32,
		Message_33 = 33,
		Message_34 = 34,
		Message_35 = 35,
		Message_36 = 36,
		Message_37 = 37,
		Message_38 = 38,
		Message_39 = 39,
		Message_40 = 40,
		Message_41 = 41
	}

	/// <summary>
	/// Тексты сообщений программы
	/// </summary>
	internal static class CultureStrings
	{
		/// <summary>
		/// Every MessageID member has an entry here. Entries 22, 25 and 26 hold a {0} placeholder
		/// for string.Format. Entries 30 and 39 are file-dialog filters in "description|pattern"
		/// form, and ProfileForm uses 39 when browsing for a configuration file.
		/// </summary>
		private static readonly Dictionary<MessageID, string> strings = new Dictionary<MessageID, string>
		{
			{ MessageID.Message_1, "Не удалось показать сведения о программе" },
			{ MessageID.Message_2, "Загрузка..." },
			{ MessageID.Message_8, "Не удалось открыть файл настроек" },
			{ MessageID.Message_13, "Не удалось подключиться к базе данных" },
			{ MessageID.Message_20, "Активен" },
			{ MessageID.Message_21, "Профиль" },
			{ MessageID.Message_22, "Профиль «{0}» уже существует" },
			{ MessageID.Message_23, "Не удалось добавить профиль" },
			{ MessageID.Message_25, "Профиль с кодом {0} не найден" },
			{ MessageID.Message_26, "Удалить профиль «{0}»?" },
			{ MessageID.Message_27, "Удалить все профили?" },
			{ MessageID.Message_28, "Не удалось загрузить поля таблицы" },
			{ MessageID.Message_29, "Профиль из маски от " },
			{ MessageID.Message_30, "SQL-скрипт (*.sql)|*.sql" },
			{ MessageID.Message_31, "Не удалось создать SQL-скрипт" },
			{ MessageID.Message_32, "Не удалось открыть конфигурацию" },
			{ MessageID.Message_33, "Не удалось импортировать профили" },
			{ MessageID.Message_34, "Не удалось изменить профиль" },
			{ MessageID.Message_35, "Не удалось удалить профиль" },
			{ MessageID.Message_36, "Не удалось добавить поле в профиль" },
			{ MessageID.Message_37, "Не удалось удалить поле из профиля" },
			{ MessageID.Message_38, "SQL-скрипт создан" },
			{ MessageID.Message_39, "Файл конфигурации (*.xml)|*.xml" },
			{ MessageID.Message_40, "Файл конфигурации создан" },
			{ MessageID.Message_41, "Не удалось создать файл конфигурации" }
		};

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for a value cast from a number that
		/// has no entry, such as 3.
		/// </summary>
		public static string GetString(MessageID id)
		{
			return strings[id];
		}
	}
}
