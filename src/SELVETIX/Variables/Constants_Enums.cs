using System.Drawing;
using System.IO.Ports;

namespace SELVETIX.Variables
{
    /// <summary>
    /// Константы, списки значений и тексты программы
    /// </summary>
    public static class Constants_Enums
    {
        #region Тип прибора
        /// <summary>
        /// Семейство приборов
        /// </summary>
        public enum DeviceType
        {
            SELVETIX,
            PMT69
        }
        /// <summary>
        /// Семейство приборов, для которого собрана программа
        /// </summary>
        public const DeviceType DevType = DeviceType.SELVETIX;

        /// <summary>
        /// Коды типа прибора (DeviceVariables.Type)
        /// </summary>
        public const byte SELVETIX_46 = 0x2E;
        public const byte SELVETIX_70 = 0x46;
        public const byte SELVETIX_80 = 0x50;
        #endregion

        #region Связь
        /// <summary>
        /// COM-порты компьютера. Читаются один раз при первом обращении, чтобы номер порта
        /// (DeviceVariables.ComId) всё время указывал на один и тот же порт.
        /// </summary>
        public static string[] ComPort = SerialPort.GetPortNames();
        /// <summary>
        /// Скорости обмена, в порядке ComSpeedArray
        /// </summary>
        public static int[] ComSpeed = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
        public static string[] ComSpeedArray = { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
        /// <summary>
        /// Протоколы обмена внешних устройств (PeriferalsClass.OutCOM_Protocol)
        /// </summary>
        public static string[] ComProtocolArray = { "Modbus RTU", "Modbus ASCII" };
        /// <summary>
        /// Получение настроек Ethernet (индекс 1 - DHCP)
        /// </summary>
        public static string[] EthernetIpArray = { "Вручную", "Автоматически (DHCP)" };
        #endregion

        #region Общие списки
        public static string[] YesNo = { "Нет", "Да" };
        public static string[] OnOff = { "Выкл", "Вкл" };
        /// <summary>
        /// Палитра. Коды по умолчанию: бумага 0, надписи 1, перо и событие 8, сетка 9.
        /// </summary>
        public static Color[] ColorList =
        {
            Color.Black, Color.White, Color.Red, Color.Lime,
            Color.Blue, Color.Yellow, Color.Magenta, Color.Orange,
            Color.Cyan, Color.Gray, Color.DarkRed, Color.Green,
            Color.Navy, Color.Olive, Color.Purple, Color.Teal
        };
        /// <summary>
        /// Разрешения пользователей
        /// </summary>
        public static string[] AccessArray =
        {
            "Настройки регистратора", "Устройства ввода / вывода", "Релейные выходы", "Аналоговые выходы",
            "Перья", "События", "Отчёты", "Экранные формы", "Пользователи и пароли", "Профили"
        };
        #endregion

        #region Регистратор
        /// <summary>
        /// Период переключения экранов
        /// </summary>
        public static string[] ScreenScroll = { "Выкл", "10 сек", "30 сек", "1 мин", "5 мин" };
        /// <summary>
        /// Режим записи при аварии
        /// </summary>
        public static string[] DataAlarmSaveMode = { "На время аварии", "Пред/пострегистрация" };
        #endregion

        #region Платы и каналы
        /// <summary>
        /// Типы плат. Номер в списке - выбор в PeriferalsClass.Set_TypeS: 0 - код 37, 1 и 2 - код 38,
        /// 3 - код 42. Первая строка совпадает с типом новой платы.
        /// </summary>
        public static string[] DeviceTypeArray =
        {
            "Плата аналоговых входов [37]MT6-01-IA6Ex",
            "Плата дискр. входов и реле [38]",
            "Плата релейных выходов [38]",
            "Плата токовых выходов [42]"
        };
        /// <summary>
        /// Типы каналов: 0-АЦП, 1-дискретный вход, 2-реле, 3-токовый выход
        /// </summary>
        public static string[] ChanType = { "Аналоговый вход", "Дискретный вход", "Релейный выход", "Токовый выход" };
        /// <summary>
        /// Начало имени нового канала по его типу
        /// </summary>
        public static string[] ChanName = { "Аналог. вход", "Дискр. вход", "Реле", "Ток. выход" };
        /// <summary>
        /// Типы датчиков и компенсаторов (компенсатор по умолчанию - 6)
        /// </summary>
        public static string[] ChanDatType =
        {
            "4-20 мА", "0-20 мА", "0-5 мА", "0-10 В", "0-1 В", "ТСМ 50М", "ТСП 100П",
            "ТСМ 100М", "ТСП Pt100", "ТХА (K)", "ТХК (L)", "ТПП (S)", "ТВР (A-1)"
        };
        public static string[] ChanSxema = { "2-проводная", "3-проводная", "4-проводная" };
        /// <summary>
        /// Линеаризация квадратного корня
        /// </summary>
        public static string[] LnKvKor = { "Нет", "До 1%", "До 5%", "До 10%" };
        /// <summary>
        /// Типы токовых выходов
        /// </summary>
        public static string[] ChanPVIType = { "0-5 мА", "0-20 мА", "4-20 мА" };
        /// <summary>
        /// Мажоритарная логика
        /// </summary>
        public static string[] MajorType = { "MINOR", "MAJOR" };
        /// <summary>
        /// Текст, с которым меню добавляет новый объект
        /// </summary>
        public const string AddNewStr = "Добавить...";
        #endregion

        #region Перья
        /// <summary>
        /// Единицы измерения (русские и английские строки с одинаковыми номерами)
        /// </summary>
        public static string[] RazmRus = { "°C", "%", "мА", "В", "мВ", "Ом", "кПа", "МПа", "кгс/см2", "м3/ч", "т/ч", "м", "мм" };
        public static string[] RazmEng = { "°C", "%", "mA", "V", "mV", "Ohm", "kPa", "MPa", "kgf/cm2", "m3/h", "t/h", "m", "mm" };
        /// <summary>
        /// Дискретное представление: 0 - не 0, 1 - больше 0, 2 - меньше 0
        /// </summary>
        public static string[] DTypeList = { "Не равно 0", "Больше 0", "Меньше 0" };
        /// <summary>
        /// Сохраняемое значение: текущее, минимум, максимум, среднее за период
        /// </summary>
        public static string[] DataToDB = { "Текущее", "Минимальное", "Максимальное", "Среднее" };
        /// <summary>
        /// Типы уставок (0 - уставка не работает)
        /// </summary>
        public static string[] UstType = { "Выкл", "Верхняя", "Нижняя" };
        /// <summary>
        /// Значимость уставки
        /// </summary>
        public static string[] UstCostType = { "Предупредительная", "Аварийная" };
        /// <summary>
        /// Типы трендов (0 - тренд не работает)
        /// </summary>
        public static string[] TrendType = { "Выкл", "Рост", "Спад" };
        #endregion

        #region Отчёты
        public static string[] ReportType = { "Среднее", "Минимальное", "Максимальное" };
        /// <summary>
        /// Периоды отчёта, в порядке таблицы часов ReportClass.Set_RepPeriod
        /// </summary>
        public static string[] RepPeriod = { "1 час", "2 часа", "3 часа", "4 часа", "6 часов", "8 часов", "12 часов" };
        /// <summary>
        /// Масштаб по оси времени (ед. измерения отчёта по умолчанию - в час)
        /// </summary>
        public static string[] TimeScale = { "Час", "Минута", "Секунда" };
        #endregion

        #region Экраны
        /// <summary>
        /// Типы экранов, в порядке Screen_Type
        /// </summary>
        public static string[] ScreenType = { "График", "Гистограмма", "Таблица" };
        public static string[] ScreenAlign = { "Вертикальное", "Горизонтальное", "Круговое" };
        /// <summary>
        /// Скорость бумаги (по умолчанию - 7)
        /// </summary>
        public static string[] PaperSpeed =
        {
            "5 мм/ч", "10 мм/ч", "20 мм/ч", "40 мм/ч", "60 мм/ч",
            "120 мм/ч", "240 мм/ч", "600 мм/ч", "1200 мм/ч", "3600 мм/ч"
        };
        /// <summary>
        /// Масштаб графика и гистограммы: 0 - своя шкала у каждого пера
        /// </summary>
        public static string[] GraphicScale = { "Индивидуальный", "Общий" };
        #endregion

        #region Тексты сообщений
        public const string WarningCaption = "Предупреждение";
        public const string ExtLimitStrText = "Достигнуто максимальное количество объектов.";
        public const string ErrFuncText = "Ошибка в формуле: ";

        public const string DelStrText = "Удалить устройство?";
        public const string DelStrCaption = "Удаление устройства";
        public const string DelDataStrText = "Удалить данные из списка?";
        public const string DelDataStrCaption = "Удаление данных";
        public const string DelPenStrText = "Удалить перо?";
        public const string DelPenStrCaption = "Удаление пера";
        public const string DelUstStrText = "Удалить уставку?";
        public const string DelUstStrCaption = "Удаление уставки";
        public const string DelTrendStrText = "Удалить тренд?";
        public const string DelTrendStrCaption = "Удаление тренда";
        public const string DelEventStrText = "Удалить событие?";
        public const string DelEventStrCaption = "Удаление события";
        public const string DelReportStrText = "Удалить отчёт?";
        public const string DelReportStrCaption = "Удаление отчёта";
        public const string DelScreenStrText = "Удалить экран?";
        public const string DelScreenStrCaption = "Удаление экрана";
        public const string DelProfStrText = "Удалить профиль?";
        public const string DelProfStrCaption = "Удаление профиля";

        public const string CopyChDataStrText = "Скопировать настройки в выбранный объект? Его настройки будут заменены.";
        public const string CopyChDataStrCaption = "Копирование настроек";
        public const string ChangePerifTypeStrText = "Изменить тип платы? Все настройки каналов будут потеряны.";
        public const string ChangePerifTypeStrCaption = "Смена типа платы";
        public const string LoadProfStrText = "Записать значения профиля в прибор?";
        public const string LoadProfStrCaption = "Загрузка профиля";
        public const string ShowProfStrText = "Установить в настройках значения профиля?";
        public const string ShowProfStrCaption = "Профиль";
        #endregion

        #region События ошибок и сообщений
        /// <summary>
        /// Ошибка
        /// </summary>
        public static event VarERROREventHandler ErrorEvent;
        /// <summary>
        /// Ошибка обмена с прибором
        /// </summary>
        public static event VarERROREventHandler ErrorWrEvent;
        /// <summary>
        /// Сообщение
        /// </summary>
        public static event VarEVENTEventHandler EVENTEvent;

        public static void SetErrorEvent(object sender, ErrorEventArgs e)
        {
            VarERROREventHandler handler = ErrorEvent;
            if (handler != null) handler(sender, e);
        }
        public static void SetErrorWrEvent(object sender, ErrorEventArgs e)
        {
            VarERROREventHandler handler = ErrorWrEvent;
            if (handler != null) handler(sender, e);
        }
        public static void SetEVENTEvent(object sender, EVENTEventArgs e)
        {
            VarEVENTEventHandler handler = EVENTEvent;
            if (handler != null) handler(sender, e);
        }
        #endregion
    }
}
