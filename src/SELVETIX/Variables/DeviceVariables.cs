/*
 * Holds the whole configuration of one recorder in memory and moves it between three places: a
 * project folder on disk, the program settings file and the device over the serial port. Menu
 * items read and change single values through Get_/Set_ pairs. Each setter checks the range and
 * keeps the old value on bad input, so the file and device loaders reuse the setters as
 * validators. The object lists are ArrayLists locked on their SyncRoot when changed, because the
 * board search thread replaces Periferals. LoadCOMProject and SaveCOMProject always close the port
 * afterwards, while TestConection leaves it open when it succeeds.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using MenuVALMETRA;
using DrawingVALMETRA;

namespace SELVETIX.Variables
{
	/// <summary>
	/// Переменные прибора: вся конфигурация регистратора (собственные параметры и списки объектов),
	/// папка проекта, настройки программы и обмен конфигурацией с прибором по COM-порту.
	/// </summary>
	/// <remarks>
	/// Собственные параметры регистратора в приборе - объект 00 таблицы 00 (":адрес;38;000000;00;"):
	/// 0001 имя (текст), 0002 тип (байт, только чтение), 0003 заводской номер (текст, только чтение),
	/// 0004 дата и время (текст "dd.MM.yy HH:mm:ss"), 0005 язык (байт);
	/// регистрация: 0006 постоянная, 0007 по времени, 0008/0009 запуск/останов (float, сек), 000A при аварии,
	/// 000B по кнопке, 000C ускоренная по времени, 000D/000E запуск/останов (float, сек), 000F ускоренная
	/// при аварии, 0010 режим записи при аварии, 0011/0012 время пред/пострегистрации (float, сек);
	/// экран: 0013 стартовый экран, 0014 период переключения, 0015 выключение по сигналу,
	/// 0016 выключение по времени, 0017 интервал ожидания (мин); Ethernet: 0018 DHCP, 0019 MAC, 001A IP,
	/// 001B маска, 001C шлюз (текст), 001D порт (2 байта);
	/// число объектов в приборе (байт): 0020 платы, 0021 перья, 0022 события, 0023 экраны,
	/// 0024 пользователи, 0025 отчёты. Платы и пользователи задаются прибором и не записываются.
	/// </remarks>
	public class DeviceVariables : NamesClass
	{
		#region Связь с прибором
		/// <summary>
		/// Последовательный порт обмена с прибором
		/// </summary>
		public COM_port oCOM;
		/// <summary>
		/// Номер порта в Constants_Enums.ComPort
		/// </summary>
		public int ComId = 0;
		/// <summary>
		/// Номер скорости обмена в Constants_Enums.ComSpeed
		/// </summary>
		public byte OutCOM_BaudRate = 3;
		/// <summary>
		/// Адрес прибора на линии
		/// </summary>
		public byte DevAddress = 1;
		/// <summary>
		/// Режим работы (Device_MODE): нет связи, пока проверка связи не прошла
		/// </summary>
		public byte MODE = (byte)Device_MODE.NoLink;
		#endregion

		#region Поиск плат
		/// <summary>
		/// Состояние поиска плат: 0 - идёт, 1 - ошибка, 2 - закончен
		/// </summary>
		public int FindState = 0;
		/// <summary>
		/// Флаг остановки поиска
		/// </summary>
		public bool StopFind = false;
		/// <summary>
		/// Ход поиска, %
		/// </summary>
		public int Progress = 0;
		/// <summary>
		/// Итог поиска
		/// </summary>
		public string FindResult = "";
		#endregion

		#region Объекты прибора
		/// <summary>
		/// Each list is locked on its own SyncRoot by code that adds to it, replaces it or walks it
		/// for saving, because FindDevices swaps Periferals from another thread. Items are typed
		/// only by a cast at the point of use.
		/// </summary>
		public ArrayList Periferals = new ArrayList();
		public ArrayList Pen = new ArrayList();
		public ArrayList Event = new ArrayList();
		public ArrayList Report = new ArrayList();
		public ArrayList Screen = new ArrayList();
		public ArrayList Profile = new ArrayList();
		public ArrayList Users = new ArrayList();

		/// <summary>
		/// Upper bounds for the objects read from the device in LoadCOMProject. MaxPeriferalsCount
		/// is also the number of board addresses FindDevices probes. The Add methods do not check
		/// these bounds.
		/// </summary>
		public int MaxPeriferalsCount = 8;
		public int MaxPenCount = 24;
		public int MaxEventCount = 20;
		public int MaxReportCount = 10;
		public int MaxScreenCount = 10;
		public int MaxProfileCount = 10;
		public int MaxUsersCount = 20;
		/// <summary>
		/// Наибольшее число данных в списках (каналы платы, данные события)
		/// </summary>
		public int MaxDataCount = 60;
		/// <summary>
		/// Уставок и трендов у пера, перьев и дискретных сигналов у экрана
		/// </summary>
		private const int MaxUstCount = 10;
		/// <summary>
		/// Passed to the pen and screen constructors wherever pens and screens are created here
		/// (added, loaded from disk, read from the device), so every pen and screen gets the same
		/// capacities.
		/// </summary>
		private const int MaxTrendCount = 10;
		private const int MaxScreenPenCount = 12;
		private const int MaxScreenDPenCount = 20;
		#endregion

		#region Параметры регистратора
		/// <summary>
		/// Тип прибора (Constants_Enums.SELVETIX_46, _70, _80)
		/// </summary>
		public byte Type = Constants_Enums.SELVETIX_46;
		/// <summary>
		/// Заводской номер
		/// </summary>
		public string ZavNumber = "";
		/// <summary>
		/// Язык единиц измерения: 0 - русский, 1 - английский
		/// </summary>
		public byte Language = 0;
		/// <summary>
		/// Дата и время прибора (последние прочитанные или записанные)
		/// </summary>
		public DateTime DeviceTime = DateTime.Now;

		// Регистрация
		public byte DataConstSave = 1;
		/// <summary>
		/// Switches hold a position in Constants_Enums.OnOff; the setters refuse positions outside
		/// that list, so the Get_str methods index it directly.
		/// </summary>
		public byte DataTimeSave = 0;
		/// <summary>
		/// Times of day for starting and stopping recording. IsDayTime keeps them below 24 h. The
		/// project stores them as whole seconds (8 h is written as 28800), and the device receives
		/// them as float seconds.
		/// </summary>
		public TimeSpan onTime = new TimeSpan(8, 0, 0);
		public TimeSpan offTime = new TimeSpan(17, 0, 0);
		public byte DataAlarmSave = 0;
		public byte DataButtonSave = 0;
		// Ускоренная регистрация
		public byte DataTimeSaveF = 0;
		public TimeSpan onTimeF = new TimeSpan(8, 0, 0);
		public TimeSpan offTimeF = new TimeSpan(17, 0, 0);
		public byte DataAlarmSaveF = 0;
		public byte DataAlarmSaveMode = 0;
		/// <summary>
		/// Pre- and post-recording durations go through the same below-24 h check as the times of
		/// day.
		/// </summary>
		public TimeSpan PredTimeF = new TimeSpan(0, 1, 0);
		public TimeSpan PostTimeF = new TimeSpan(0, 5, 0);

		// Экран
		/// <summary>
		/// Номер стартового экрана в списке Screen
		/// </summary>
		public byte StartScreen = 0;
		/// <summary>
		/// Position in Constants_Enums.ScreenScroll, checked by Set_ScreenScroll.
		/// </summary>
		public byte ScreenScroll = 0;
		public byte ScrSaveOnEvent = 0;
		/// <summary>
		/// Сигнал выключения дисплея
		/// </summary>
		public DPenClass EventObject;
		public byte ScrSaveOnTime = 0;
		/// <summary>
		/// Интервал ожидания до выключения дисплея, мин
		/// </summary>
		public int WaitTime = 10;

		// Ethernet
		public byte DHCPenable = 0;
		/// <summary>
		/// Defaults kept until a project, the device or the menu replaces them; the setters accept
		/// only well-formed text.
		/// </summary>
		public string MACaddress = "00-00-00-00-00-00";
		public string IPaddress = "192.168.1.100";
		public string SubnetMask = "255.255.255.0";
		public string Gateway = "192.168.1.1";
		/// <summary>
		/// Kept within 1..65535 by Set_TCPort, so the two-byte cast in SaveCOMProject loses
		/// nothing.
		/// </summary>
		public int TCPort = 502;
		#endregion

		#region Проект и программа
		/// <summary>
		/// Папка открытого проекта
		/// </summary>
		public string PrjName = "";
		/// <summary>
		/// Папка проектов
		/// </summary>
		public string ProjectsDir;
		/// <summary>
		/// Папка программы
		/// </summary>
		public string ProgrammDir;
		/// <summary>
		/// Загружать при запуске последний проект
		/// </summary>
		public bool LoadLastProject = false;
		/// <summary>
		/// Брать при запуске последние настройки связи с прибором
		/// </summary>
		public bool LoadLastDevSettings = false;
		/// <summary>
		/// Стиль меню из настроек программы (запоминается, чтобы записать в настройки последний проект)
		/// </summary>
		private MenuStyleClass SettingsStyle;
		#endregion

		#region Конструктор
		/// <summary>
		/// The instance registers itself and its port with the static Threads class, so the
		/// exchange thread and the board search work on the DeviceVariables created last.
		/// </summary>
		public DeviceVariables()
		{
			Name = "Регистратор";
			oCOM = new COM_port();
			Threads.intCOM_thread.Port = oCOM;
			Threads.Device = this;
			// The settings file and the default Projects folder both sit next to the running
			// assembly; paths in this class are joined with backslashes.
			ProgrammDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			ProjectsDir = ProgrammDir + "\\Projects";
		}
		#endregion

		#region Добавление объектов
		// Новый объект получает номер на единицу больше наибольшего: номера остаются разными и после удалений
		private static int NextIndex(ArrayList list)
		{
			// Example: indices 0, 2 and 5 give 6, and an empty list gives 0. Objects of other
			// types count as -1 and never raise the result.
			int v = -1;
			foreach (object o in list)
			{
				int i = -1;
				if (o is PeriferalsClass) i = ((PeriferalsClass)o).Index;
				else if (o is PenClass) i = ((PenClass)o).Index;
				else if (o is EventClass) i = ((EventClass)o).Index;
				else if (o is ReportClass) i = ((ReportClass)o).Index;
				else if (o is ScreenClass) i = ((ScreenClass)o).Index;
				else if (o is ProfileClass) i = ((ProfileClass)o).Index;
				if (i > v) v = i;
			}
			return v + 1;
		}

		public PeriferalsClass AddPeriferal(string name)
		{
			PeriferalsClass p = new PeriferalsClass(this, name);
			// The number is chosen and the object added under one lock, so two callers cannot get
			// the same number.
			lock (Periferals.SyncRoot)
			{
				p.Index = NextIndex(Periferals);
				Periferals.Add(p);
			}
			return p;
		}

		public PenClass AddPen(string name)
		{
			PenClass p = new PenClass(this, name, MaxUstCount, MaxTrendCount);
			lock (Pen.SyncRoot)
			{
				p.Index = NextIndex(Pen);
				Pen.Add(p);
			}
			return p;
		}

		public EventClass AddEvent(string name)
		{
			EventClass e = NewEvent(name);
			lock (Event.SyncRoot)
			{
				e.Index = NextIndex(Event);
				Event.Add(e);
			}
			return e;
		}

		// Событие со значением формулы для каждого профиля (как в ProfileClass)
		private EventClass NewEvent(string name)
		{
			// One ProfileValClass per existing profile, bound to the event's Calc, so a new event
			// has a value slot for every profile; LoadCOMProject creates its events through this
			// method too.
			EventClass e = new EventClass(this, name);
			foreach (ProfileClass pr in Profile)
			{
				e.ProfileValues.Add(new ProfileValClass(pr, e, e.Calc));
			}
			return e;
		}

		public ReportClass AddReport(string name)
		{
			ReportClass r = new ReportClass(this, name);
			lock (Report.SyncRoot)
			{
				r.Index = NextIndex(Report);
				Report.Add(r);
			}
			return r;
		}

		public ScreenClass AddScreen(string name)
		{
			ScreenClass s = new ScreenClass(this, name, MaxScreenPenCount, MaxScreenDPenCount);
			lock (Screen.SyncRoot)
			{
				s.Index = NextIndex(Screen);
				Screen.Add(s);
			}
			return s;
		}

		/// <summary>
		/// Новый профиль запоминает текущие значения уставок, трендов, реле и событий
		/// </summary>
		public ProfileClass AddProfile(string name)
		{
			ProfileClass p = new ProfileClass(this, name);
			lock (Profile.SyncRoot)
			{
				p.Index = NextIndex(Profile);
				Profile.Add(p);
			}
			return p;
		}

		/// <summary>
		/// Сигнал выключения дисплея (пара номеров из формы выбора дискретных данных)
		/// </summary>
		public void AddEventObject(int i, int j)
		{
			lock (this)
			{
				// Negative numbers (nothing chosen in the selection form) leave the current signal
				// as it is.
				if ((i < 0) || (j < 0)) return;
				EventObject = new DPenClass(i, j, this);
			}
		}

		public string Get_strEventObject()
		{
			if (EventObject != null) return EventObject.Name;
			return "";
		}
		#endregion

		#region Параметры регистратора: чтение и запись из меню
		public void Set_DeviceName(string val)
		{
			Set_Name(val);
		}

		public string Get_DeviceType()
		{
			// The fixed prefix followed by Type in decimal.
			return "SELVETIX-" + Type.ToString();
		}

		public string Get_ZavNumber()
		{
			return ZavNumber;
		}

		public string Get_DevAddr()
		{
			return DevAddress.ToString();
		}

		public void Set_DevAddr(string val)
		{
			byte err;
			// A non-zero err from StrToByte leaves the address unchanged; the same rule applies to
			// addresses read from files.
			byte b = StrToByte(val, out err);
			if (err == 0) DevAddress = b;
		}

		public string Getstr_OutCOM_BaudRate()
		{
			return Constants_Enums.ComSpeedArray[OutCOM_BaudRate];
		}

		public void Set_OutCOM_BaudRate(byte val)
		{
			// Checked against ComSpeed because OpenPort uses this position to pick the port speed.
			if (val < Constants_Enums.ComSpeed.Length) OutCOM_BaudRate = val;
		}

		public string Get_DeviceTime()
		{
			return DeviceTime.ToString("dd.MM.yy HH:mm:ss");
		}

		/// <summary>
		/// Установка даты и времени в приборе
		/// </summary>
		public void Set_DeviceTime(DateTime val)
		{
			// порт, открытый здесь, здесь же и закрывается
			bool opened = oCOM.stop;
			// oCOM.stop being true means the port was closed on entry, so this method opens it and
			// closes it again. A port that was already open, for instance after a link test, stays
			// open. A failed open clears the flag so Close is not called.
			try
			{
				if (!OpenPort())
				{
					opened = false;
					SendError("Ошибка открытия порта. Время прибора не установлено.");
					return;
				}
				// The header write must succeed before parameter 0004 is sent. The date goes as
				// text in the same format that Get_DeviceTime shows, and DeviceTime changes only
				// when both writes succeed.
				if (Threads.intCOM_thread.WriteParameters(":" + DevAddress.ToString() + ";38;000000;00;")
					&& WriteDevPar("0004", val.ToString("dd.MM.yy HH:mm:ss"), "дата и время"))
				{
					DeviceTime = val;
				}
			}
			catch (Exception e)
			{
				// An exception becomes a message; finally still closes the port when this method
				// opened it.
				SendError("Ошибка записи времени прибора. " + e.Message);
			}
			finally
			{
				if (opened) oCOM.Close();
			}
		}

		// Выбор из списка: номер вне списка не принимается
		private static bool InList(byte val, string[] list)
		{
			return val < list.Length;
		}

		// Время суток: от 0 до 24 ч
		private static bool IsDayTime(TimeSpan val)
		{
			// Accepts 00:00:00 up to just under 24 h. Negative spans and whole days are refused,
			// which also keeps TimeStr from getting a negative tick count.
			return (val.Ticks >= 0) && (val.TotalHours < 24);
		}

		private static string TimeStr(TimeSpan val)
		{
			// Ticks counted from DateTime's zero date, so the time part equals the span: 8 h 30
			// min prints as 08:30:00.
			return new DateTime(val.Ticks).ToString("HH:mm:ss");
		}

		/// <summary>
		/// The getters index the lists directly; the range check lives in the matching setters and
		/// in the field defaults.
		/// </summary>
		public string Get_strDataConstSave() { return Constants_Enums.OnOff[DataConstSave]; }
		public void Set_DataConstSave(byte val) { if (InList(val, Constants_Enums.OnOff)) DataConstSave = val; }
		public string Get_strDataTimeSave() { return Constants_Enums.OnOff[DataTimeSave]; }
		public void Set_DataTimeSave(byte val) { if (InList(val, Constants_Enums.OnOff)) DataTimeSave = val; }
		public string Get_stronTime() { return TimeStr(onTime); }
		public void Set_onTime(TimeSpan val) { if (IsDayTime(val)) onTime = val; }
		public string Get_stroffTime() { return TimeStr(offTime); }
		public void Set_offTime(TimeSpan val) { if (IsDayTime(val)) offTime = val; }
		public string Get_strDataAlarmSave() { return Constants_Enums.OnOff[DataAlarmSave]; }
		public void Set_DataAlarmSave(byte val) { if (InList(val, Constants_Enums.OnOff)) DataAlarmSave = val; }
		public string Get_strDataButtonSave() { return Constants_Enums.OnOff[DataButtonSave]; }
		public void Set_DataButtonSave(byte val) { if (InList(val, Constants_Enums.OnOff)) DataButtonSave = val; }

		public string Get_strDataTimeSaveF() { return Constants_Enums.OnOff[DataTimeSaveF]; }
		public void Set_DataTimeSaveF(byte val) { if (InList(val, Constants_Enums.OnOff)) DataTimeSaveF = val; }
		public string Get_stronTimeF() { return TimeStr(onTimeF); }
		public void Set_onTimeF(TimeSpan val) { if (IsDayTime(val)) onTimeF = val; }
		public string Get_stroffTimeF() { return TimeStr(offTimeF); }
		public void Set_offTimeF(TimeSpan val) { if (IsDayTime(val)) offTimeF = val; }
		public string Get_strDataAlarmSaveF() { return Constants_Enums.OnOff[DataAlarmSaveF]; }
		public void Set_DataAlarmSaveF(byte val) { if (InList(val, Constants_Enums.OnOff)) DataAlarmSaveF = val; }
		public string Get_strDataAlarmSaveMode() { return Constants_Enums.DataAlarmSaveMode[DataAlarmSaveMode]; }
		public void Set_DataAlarmSaveMode(byte val) { if (InList(val, Constants_Enums.DataAlarmSaveMode)) DataAlarmSaveMode = val; }
		public string Get_strPredTimeF() { return TimeStr(PredTimeF); }
		public void Set_PredTimeF(TimeSpan val) { if (IsDayTime(val)) PredTimeF = val; }
		public string Get_strPostTimeF() { return TimeStr(PostTimeF); }
		public void Set_PostTimeF(TimeSpan val) { if (IsDayTime(val)) PostTimeF = val; }

		/// <summary>
		/// Имя стартового экрана ("", если такого экрана нет)
		/// </summary>
		public string Getstr_StartScreen()
		{
			lock (Screen.SyncRoot)
			{
				// A number past the end of the list returns an empty name instead of throwing, for
				// example after the screen it named was removed.
				if (StartScreen < Screen.Count) return ((ScreenClass)Screen[StartScreen]).Name;
			}
			return "";
		}
		/// <summary>
		/// Checked against the current screen count, so this must run after the screens exist;
		/// LoadProject and LoadCOMProject order their steps for that.
		/// </summary>
		public void Set_StartScreen(byte val) { if (val < Screen.Count) StartScreen = val; }
		public string Getstr_ScreenScroll() { return Constants_Enums.ScreenScroll[ScreenScroll]; }
		public void Set_ScreenScroll(byte val) { if (InList(val, Constants_Enums.ScreenScroll)) ScreenScroll = val; }
		public string Get_strScrSaveOnEvent() { return Constants_Enums.OnOff[ScrSaveOnEvent]; }
		public void Set_ScrSaveOnEvent(byte val) { if (InList(val, Constants_Enums.OnOff)) ScrSaveOnEvent = val; }
		public string Get_strScrSaveOnTime() { return Constants_Enums.OnOff[ScrSaveOnTime]; }
		public void Set_ScrSaveOnTime(byte val) { if (InList(val, Constants_Enums.OnOff)) ScrSaveOnTime = val; }
		public string Get_strWaitTime() { return WaitTime.ToString(); }
		/// <summary>
		/// Интервал ожидания: целое число минут от 1 до 255
		/// </summary>
		public void Set_WaitTime(string val)
		{
			byte err;
			int k = StrToInt(val, out err);
			// The upper bound is 255 because SaveCOMProject sends the interval as a single byte.
			if ((err == 0) && (k > 0) && (k < 256)) WaitTime = k;
		}

		public string Getstr_DHCPenable() { return Constants_Enums.EthernetIpArray[DHCPenable]; }
		public void Set_DHCPenable(byte val) { if (InList(val, Constants_Enums.EthernetIpArray)) DHCPenable = val; }

		public string Get_MACaddress() { return MACaddress; }
		/// <summary>
		/// MAC-адрес: шесть пар шестнадцатеричных цифр через '-' или ':'
		/// </summary>
		public void Set_MACaddress(string val)
		{
			byte b;
			if (val == null) return;
			// Example: 00:1a:2B:3c:4D:5e splits into six two-character hex parts and is stored as
			// 00:1A:2B:3C:4D:5E. The separators are kept as typed, and a mix of '-' and ':' also
			// passes.
			string[] parts = val.Trim().Split('-', ':');
			if (parts.Length != 6) return;
			foreach (string s in parts)
			{
				// Any part that is not exactly two hex characters rejects the whole address.
				if ((s.Length != 2) || !byte.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out b)) return;
			}
			MACaddress = val.Trim().ToUpper();
		}

		// Адрес вида 192.168.1.100: четыре числа от 0 до 255
		private bool IsIPaddress(string val)
		{
			byte err;
			if (val == null) return false;
			string[] parts = val.Trim().Split('.');
			if (parts.Length != 4) return false;
			foreach (string s in parts)
			{
				// Each of the four dot-separated parts must convert with StrToByte without error.
				// The parsed value is discarded; the setters store the trimmed original text.
				StrToByte(s, out err);
				if (err != 0) return false;
			}
			return true;
		}

		public string Get_IPaddress() { return IPaddress; }
		public void Set_IPaddress(string val) { if (IsIPaddress(val)) IPaddress = val.Trim(); }
		public string Get_SubnetMask() { return SubnetMask; }
		public void Set_SubnetMask(string val) { if (IsIPaddress(val)) SubnetMask = val.Trim(); }
		public string Get_Gateway() { return Gateway; }
		public void Set_Gateway(string val) { if (IsIPaddress(val)) Gateway = val.Trim(); }
		public string Getstr_TCPort() { return TCPort.ToString(); }
		/// <summary>
		/// Порт TCP: от 1 до 65535
		/// </summary>
		public void Set_TCPort(string val)
		{
			byte err;
			int k = StrToInt(val, out err);
			// Text that does not convert, or a value outside 1..65535, leaves the port unchanged.
			if ((err == 0) && (k > 0) && (k < 65536)) TCPort = k;
		}
		#endregion

		#region Ошибки
		/// <summary>
		/// Сообщение об ошибке обмена с прибором
		/// </summary>
		public void SendError(string text)
		{
			// Goes through Constants_Enums.SetErrorEvent, the same path as the other error
			// messages in this class.
			Constants_Enums.SetErrorEvent(this, new ErrorEventArgs(text, 0));
		}
		#endregion

		#region Проект
		/// <summary>
		/// Номера подпапок папки (имена-числа по возрастанию)
		/// </summary>
		private ArrayList FolderNumbers(string Dir)
		{
			ArrayList numbers = new ArrayList();
			byte err;
			if (!Directory.Exists(Dir)) return numbers;
			foreach (string d in Directory.GetDirectories(Dir))
			{
				// Takes the name after the last separator: a folder ending in \3 gives 3. Names
				// that do not convert are skipped, and the numbers sort as ints, so 2 comes before
				// 10.
				string s = d.Substring(d.LastIndexOf(Path.DirectorySeparatorChar) + 1);
				int k = StrToInt(s, out err);
				if (err == 0) numbers.Add(k);
			}
			numbers.Sort();
			return numbers;
		}

		/// <summary>
		/// Сохранение проекта в папку Dir: файл прибора и файлы всех объектов.
		/// С Allsettings папка объектов сначала очищается, чтобы в ней не остались удалённые объекты.
		/// </summary>
		public bool SaveProject(string Dir, bool Allsettings)
		{
			StreamWriter w = null;
			bool ret = true;
			// PrjName changes before anything is written, so even a failed save leaves the program
			// pointing at the new folder.
			PrjName = Dir;
			try
			{
				if (!Directory.Exists(PrjName)) Directory.CreateDirectory(PrjName);
				// Deleting these folders first means objects removed since the last save leave no
				// folder behind. Without Allsettings, old object folders stay and LoadProject
				// would read them back.
				if (Allsettings)
				{
					foreach (string sub in new string[] { "Periferals", "Pens", "Events", "Reports", "Screens", "Profiles", "Users", "DPenData" })
					{
						if (Directory.Exists(PrjName + "\\" + sub)) Directory.Delete(PrjName + "\\" + sub, true);
					}
				}
				// The line order of the device file is shared with LoadProject, which reads the
				// same values in the same order; a line added or moved here must change there too.
				w = new StreamWriter(File.Create(PrjName + "\\Device.selvetix"));
				w.WriteLine(Name);
				w.WriteLine(Type.ToString());
				w.WriteLine(ZavNumber);
				w.WriteLine(Language.ToString());
				// The port is saved by name rather than position. LoadProject finds it again with
				// Array.IndexOf, so a name missing from the current port list keeps the ComId
				// already set.
				w.WriteLine((ComId < Constants_Enums.ComPort.Length) ? Constants_Enums.ComPort[ComId] : "");
				w.WriteLine(OutCOM_BaudRate.ToString());
				w.WriteLine(DevAddress.ToString());
				w.WriteLine(DataConstSave.ToString());
				w.WriteLine(DataTimeSave.ToString());
				// Whole seconds; any fraction of a second is dropped.
				w.WriteLine(((int)onTime.TotalSeconds).ToString());
				w.WriteLine(((int)offTime.TotalSeconds).ToString());
				w.WriteLine(DataAlarmSave.ToString());
				w.WriteLine(DataButtonSave.ToString());
				w.WriteLine(DataTimeSaveF.ToString());
				w.WriteLine(((int)onTimeF.TotalSeconds).ToString());
				w.WriteLine(((int)offTimeF.TotalSeconds).ToString());
				w.WriteLine(DataAlarmSaveF.ToString());
				w.WriteLine(DataAlarmSaveMode.ToString());
				w.WriteLine(((int)PredTimeF.TotalSeconds).ToString());
				w.WriteLine(((int)PostTimeF.TotalSeconds).ToString());
				w.WriteLine(StartScreen.ToString());
				w.WriteLine(ScreenScroll.ToString());
				w.WriteLine(ScrSaveOnEvent.ToString());
				w.WriteLine(ScrSaveOnTime.ToString());
				w.WriteLine(WaitTime.ToString());
				w.WriteLine(DHCPenable.ToString());
				w.WriteLine(MACaddress);
				w.WriteLine(IPaddress);
				w.WriteLine(SubnetMask);
				w.WriteLine(Gateway);
				w.WriteLine(TCPort.ToString());
				w.Flush();
				w.Close();
				w = null;

				// профили - имя в папке Profiles\<номер>
				lock (Profile.SyncRoot)
				{
					foreach (ProfileClass p in Profile)
					{
						// The folder number is the profile's Index, which LoadProject reads back
						// as the index.
						string dir = PrjName + "\\Profiles\\" + p.Index.ToString();
						if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
						w = new StreamWriter(File.Create(dir + "\\Profile.selvetix"));
						w.WriteLine(p.Name);
						w.Flush();
						w.Close();
						w = null;
					}
				}
				lock (Periferals.SyncRoot)
					foreach (PeriferalsClass p in Periferals) ret &= p.SaveSettings(Allsettings);
				lock (Pen.SyncRoot)
					foreach (PenClass p in Pen) ret &= p.SaveSettings(Allsettings);
				lock (Event.SyncRoot)
					foreach (EventClass e in Event) ret &= e.SaveSettings();
				lock (Report.SyncRoot)
					foreach (ReportClass r in Report) ret &= r.SaveSettings();
				lock (Screen.SyncRoot)
					foreach (ScreenClass s in Screen) ret &= s.SaveSettings(Allsettings);
				lock (Users.SyncRoot)
					foreach (Identify_User_class.UserClass u in Users) ret &= u.SaveSettings();
				if (EventObject != null)
				{
					if (!Directory.Exists(PrjName + "\\DPenData")) Directory.CreateDirectory(PrjName + "\\DPenData");
					EventObject.SaveSettings(PrjName + "\\DPenData\\EventObject");
				}
			}
			catch (Exception e)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохранения проекта " + PrjName + ". " + e.Message, 0));
				ret = false;
			}
			finally
			{
				if (w != null) w.Close();
			}
			// After a successful save the settings file is rewritten so its last-project line
			// holds the new PrjName; this happens only once LoadSettings or SaveSettings has
			// recorded a style.
			if (ret && (SettingsStyle != null)) SaveSettings(SettingsStyle);
			return ret;
		}

		// Пометить объекты удалёнными и очистить списки
		private void ClearObjects()
		{
			lock (Periferals.SyncRoot)
			{
				// Boards, pens and events are marked deleted before they are removed; reports,
				// screens and users are only dropped from their lists.
				foreach (PeriferalsClass p in Periferals) p.SetDeleted();
				Periferals.Clear();
			}
			lock (Pen.SyncRoot)
			{
				foreach (PenClass p in Pen) p.SetDeleted();
				Pen.Clear();
			}
			lock (Event.SyncRoot)
			{
				foreach (EventClass e in Event) e.Deleted = true;
				Event.Clear();
			}
			lock (Report.SyncRoot) Report.Clear();
			lock (Screen.SyncRoot) Screen.Clear();
			lock (Users.SyncRoot) Users.Clear();
			EventObject = null;
		}

		/// <summary>
		/// Загрузка проекта из папки Dir. Списки очищаются и заполняются заново по папкам объектов.
		/// ADCLoad передаётся платам: true - параметры аналоговых входов не читаются.
		/// </summary>
		public bool LoadProject(string Dir, bool ADCLoad)
		{
			StreamReader r = null;
			byte err;
			bool ret = true;
			// When the device file is missing, nothing is cleared and PrjName stays as it was.
			if (!File.Exists(Dir + "\\Device.selvetix"))
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл прибора не найден в " + Dir + ". Загрузка проекта невозможна.", 0));
				return false;
			}
			PrjName = Dir;
			try
			{
				// The lists are emptied before reading, so a failure partway leaves a partial
				// project and the method returns false.
				ClearObjects();
				// профили первыми: объекты находят свои значения профилей по их номерам
				lock (Profile.SyncRoot)
				{
					Profile.Clear();
					foreach (int k in FolderNumbers(PrjName + "\\Profiles"))
					{
						string file = PrjName + "\\Profiles\\" + k.ToString() + "\\Profile.selvetix";
						if (!File.Exists(file)) continue;
						r = new StreamReader(file);
						// A profile file holds only the name on its first line; the folder number
						// becomes the index.
						ProfileClass p = new ProfileClass(this, r.ReadLine());
						r.Close();
						r = null;
						p.Index = k;
						Profile.Add(p);
					}
				}
				lock (Periferals.SyncRoot)
				{
					foreach (int k in FolderNumbers(PrjName + "\\Periferals"))
					{
						PeriferalsClass p = new PeriferalsClass(this, "");
						p.Index = k;
						// Each object takes its index from its folder number and joins the list
						// before its LoadSettings runs, so numbering follows the folder names and
						// gaps stay.
						Periferals.Add(p);
						ret &= p.LoadSettings(ADCLoad);
					}
				}
				lock (Pen.SyncRoot)
				{
					foreach (int k in FolderNumbers(PrjName + "\\Pens"))
					{
						PenClass p = new PenClass(this, "", MaxUstCount, MaxTrendCount);
						p.Index = k;
						Pen.Add(p);
						ret &= p.LoadSettings();
					}
				}
				lock (Event.SyncRoot)
				{
					foreach (int k in FolderNumbers(PrjName + "\\Events"))
					{
						EventClass e = new EventClass(this, "");
						e.Index = k;
						Event.Add(e);
						ret &= e.LoadSettings();
					}
				}
				// данные для вычислений ссылаются на платы, перья и события - когда все они загружены
				foreach (PenClass p in Pen) p.LoadDataSettings();
				foreach (EventClass e in Event) e.LoadDataSettings();
				foreach (PeriferalsClass p in Periferals)
					foreach (PeriferalsClass.Channal_class c in p.Channal) c.LoadData();
				lock (Report.SyncRoot)
				{
					foreach (int k in FolderNumbers(PrjName + "\\Reports"))
					{
						ReportClass rep = new ReportClass(this, "");
						rep.Index = k;
						Report.Add(rep);
						ret &= rep.LoadSettings();
					}
				}
				lock (Screen.SyncRoot)
				{
					foreach (int k in FolderNumbers(PrjName + "\\Screens"))
					{
						ScreenClass s = new ScreenClass(this, "", MaxScreenPenCount, MaxScreenDPenCount);
						s.Index = k;
						Screen.Add(s);
						ret &= s.LoadSettings();
					}
				}
				lock (Users.SyncRoot)
				{
					foreach (int k in FolderNumbers(PrjName + "\\Users"))
					{
						Identify_User_class.UserClass u = new Identify_User_class.UserClass(this, "", "");
						u.Index = k;
						Users.Add(u);
						ret &= u.LoadSettings();
					}
				}
				if (Directory.Exists(PrjName + "\\DPenData\\EventObject"))
				{
					EventObject = new DPenClass();
					EventObject.ParentDevice = this;
					EventObject.LoadSettings(PrjName + "\\DPenData\\EventObject");
				}

				// файл прибора - после экранов (стартовый экран выбирается из их списка)
				r = new StreamReader(PrjName + "\\Device.selvetix");
				Set_Name(r.ReadLine());
				byte b = StrToByte(r.ReadLine(), out err);
				// Every value from the device file passes the same check as menu input: a line
				// that does not convert, or is out of range, keeps the current value instead of
				// ending the load.
				if (err == 0) Type = b;
				string s1 = r.ReadLine();
				if (s1 != null) ZavNumber = s1;
				b = StrToByte(r.ReadLine(), out err);
				// Language is accepted only as 0 or 1.
				if ((err == 0) && (b < 2)) Language = b;
				int port = Array.IndexOf(Constants_Enums.ComPort, r.ReadLine());
				// A port name not in the current list keeps the present ComId.
				if (port >= 0) ComId = port;
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_OutCOM_BaudRate(b);
				Set_DevAddr(r.ReadLine());
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_DataConstSave(b);
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_DataTimeSave(b);
				int sec = StrToInt(r.ReadLine(), out err);
				if (err == 0) Set_onTime(TimeSpan.FromSeconds(sec));
				sec = StrToInt(r.ReadLine(), out err);
				if (err == 0) Set_offTime(TimeSpan.FromSeconds(sec));
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_DataAlarmSave(b);
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_DataButtonSave(b);
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_DataTimeSaveF(b);
				sec = StrToInt(r.ReadLine(), out err);
				if (err == 0) Set_onTimeF(TimeSpan.FromSeconds(sec));
				sec = StrToInt(r.ReadLine(), out err);
				if (err == 0) Set_offTimeF(TimeSpan.FromSeconds(sec));
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_DataAlarmSaveF(b);
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_DataAlarmSaveMode(b);
				sec = StrToInt(r.ReadLine(), out err);
				if (err == 0) Set_PredTimeF(TimeSpan.FromSeconds(sec));
				sec = StrToInt(r.ReadLine(), out err);
				if (err == 0) Set_PostTimeF(TimeSpan.FromSeconds(sec));
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_StartScreen(b);
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_ScreenScroll(b);
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_ScrSaveOnEvent(b);
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_ScrSaveOnTime(b);
				Set_WaitTime(r.ReadLine());
				b = StrToByte(r.ReadLine(), out err);
				if (err == 0) Set_DHCPenable(b);
				Set_MACaddress(r.ReadLine());
				Set_IPaddress(r.ReadLine());
				Set_SubnetMask(r.ReadLine());
				Set_Gateway(r.ReadLine());
				Set_TCPort(r.ReadLine());
			}
			catch (Exception e)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загрузки проекта " + PrjName + ". " + e.Message, 0));
				ret = false;
			}
			finally
			{
				if (r != null) r.Close();
			}
			if (ret && (SettingsStyle != null)) SaveSettings(SettingsStyle);
			return ret;
		}
		#endregion

		#region Настройки программы
		/// <summary>
		/// Файл настроек рядом с программой
		/// </summary>
		private string SettingsFile
		{
			get { return ProgrammDir + "\\Settings.selvetix"; }
		}

		private static void WriteFont(StreamWriter w, FontVALMETRA font)
		{
			// Two lines per font, size then numeric style; ReadFont reads them as a pair.
			w.WriteLine(font.Size.ToString());
			w.WriteLine(((int)font.Style).ToString());
		}

		private FontVALMETRA ReadFont(StreamReader r, FontVALMETRA font)
		{
			byte err, err2;
			double size = StrToFloat(r.ReadLine(), out err);
			int style = StrToInt(r.ReadLine(), out err2);
			// Both lines are always read, even when rejected, so later lines stay aligned. A size
			// of zero or less is rejected too, and the given font is returned.
			if ((err != 0) || (err2 != 0) || (size <= 0)) return font;
			// Only size and style are kept; the family is always GenericSansSerif.
			return new FontVALMETRA("GenericSansSerif", (float)size, (FontStyle)style);
		}

		private Color ReadColor(StreamReader r, Color color)
		{
			byte err;
			int c = StrToInt(r.ReadLine(), out err);
			if (err != 0) return color;
			// Colors are stored as the int from ToArgb, so FromArgb restores alpha as well.
			return Color.FromArgb(c);
		}

		private int ReadInt(StreamReader r, int val)
		{
			byte err;
			int k = StrToInt(r.ReadLine(), out err);
			// Negative values are refused as well as text that does not convert.
			if ((err != 0) || (k < 0)) return val;
			return k;
		}

		/// <summary>
		/// Запись настроек программы: папка проектов, флаги запуска, последний проект,
		/// настройки связи, стиль и цвет фона меню
		/// </summary>
		public bool SaveSettings(MenuStyleClass style)
		{
			StreamWriter w = null;
			bool ret = true;
			// Recorded even if the write below fails, so later project saves and loads can rewrite
			// the settings file.
			SettingsStyle = style;
			try
			{
				w = new StreamWriter(File.Create(SettingsFile));
				// The line order must match LoadSettings exactly.
				w.WriteLine(ProjectsDir);
				w.WriteLine(LoadLastProject ? "1" : "0");
				w.WriteLine(LoadLastDevSettings ? "1" : "0");
				w.WriteLine(PrjName);
				w.WriteLine((ComId < Constants_Enums.ComPort.Length) ? Constants_Enums.ComPort[ComId] : "");
				w.WriteLine(OutCOM_BaudRate.ToString());
				w.WriteLine(DevAddress.ToString());
				w.WriteLine(style.CaptionColor.ToArgb().ToString());
				WriteFont(w, style.CaptionFont);
				w.WriteLine(style.CaptionFontColor.ToArgb().ToString());
				w.WriteLine(style.BorderWidth.ToString());
				w.WriteLine(style.BorderColor.ToArgb().ToString());
				w.WriteLine(style.BackColor.ToArgb().ToString());
				WriteFont(w, style.ItemFont);
				w.WriteLine(style.ItemFontColor.ToArgb().ToString());
				w.WriteLine(style.ItemSelColor.ToArgb().ToString());
				WriteFont(w, style.ItemFontSel);
				w.WriteLine(style.ItemFontSelColor.ToArgb().ToString());
				w.WriteLine(style.ItemFontValColor.ToArgb().ToString());
				w.WriteLine(style.ItemFontSelValColor.ToArgb().ToString());
				w.WriteLine(style.ItemSymbColor.ToArgb().ToString());
				w.WriteLine(style.ItemsOffset.ToString());
				w.WriteLine(style.ItemsBrOffset.ToString());
				w.WriteLine(style.ItemsLeftBrOffset.ToString());
				// Reads the main form's panel, so this may run only once MainForm.MForm exists.
				w.WriteLine(MainForm.MForm.MenuPanel.BackColor.ToArgb().ToString());
			}
			catch (Exception e)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохранения настроек программы. " + e.Message, 0));
				ret = false;
			}
			finally
			{
				if (w != null)
				{
					// Flush and Close run in finally, so the file is closed even when a write
					// throws.
					w.Flush();
					w.Close();
				}
			}
			return ret;
		}

		/// <summary>
		/// Чтение настроек программы (если файл есть) в переменные, в стиль и цвет фона меню.
		/// Настройки связи берутся только с LoadLastDevSettings.
		/// </summary>
		public bool LoadSettings(MenuStyleClass style)
		{
			StreamReader r = null;
			bool ret = true;
			byte err;
			// Recorded before the file check, so a first run without a settings file still lets
			// later project saves create one.
			SettingsStyle = style;
			if (!File.Exists(SettingsFile)) return false;
			try
			{
				r = new StreamReader(SettingsFile);
				string s = r.ReadLine();
				if (!string.IsNullOrEmpty(s)) ProjectsDir = s;
				LoadLastProject = (r.ReadLine() == "1");
				LoadLastDevSettings = (r.ReadLine() == "1");
				s = r.ReadLine();
				if (s != null) PrjName = s;
				// Port, speed and address lines are always read, even when LoadLastDevSettings is
				// false, to keep the style lines that follow in place.
				int port = Array.IndexOf(Constants_Enums.ComPort, r.ReadLine());
				byte speed = StrToByte(r.ReadLine(), out err);
				bool speedOk = (err == 0);
				s = r.ReadLine();
				if (LoadLastDevSettings)
				{
					if (port >= 0) ComId = port;
					if (speedOk) Set_OutCOM_BaudRate(speed);
					Set_DevAddr(s);
				}
				style.CaptionColor = ReadColor(r, style.CaptionColor);
				style.CaptionFont = ReadFont(r, style.CaptionFont);
				style.CaptionFontColor = ReadColor(r, style.CaptionFontColor);
				style.BorderWidth = ReadInt(r, style.BorderWidth);
				style.BorderColor = ReadColor(r, style.BorderColor);
				style.BackColor = ReadColor(r, style.BackColor);
				style.ItemFont = ReadFont(r, style.ItemFont);
				style.ItemFontColor = ReadColor(r, style.ItemFontColor);
				style.ItemSelColor = ReadColor(r, style.ItemSelColor);
				style.ItemFontSel = ReadFont(r, style.ItemFontSel);
				style.ItemFontSelColor = ReadColor(r, style.ItemFontSelColor);
				style.ItemFontValColor = ReadColor(r, style.ItemFontValColor);
				style.ItemFontSelValColor = ReadColor(r, style.ItemFontSelValColor);
				style.ItemSymbColor = ReadColor(r, style.ItemSymbColor);
				style.ItemsOffset = ReadInt(r, style.ItemsOffset);
				style.ItemsBrOffset = ReadInt(r, style.ItemsBrOffset);
				style.ItemsLeftBrOffset = ReadInt(r, style.ItemsLeftBrOffset);
				MainForm.MForm.MenuPanel.BackColor = ReadColor(r, MainForm.MForm.MenuPanel.BackColor);
			}
			catch (Exception e)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загрузки настроек программы. " + e.Message, 0));
				ret = false;
			}
			finally
			{
				if (r != null) r.Close();
			}
			return ret;
		}
		#endregion

		#region Обмен с прибором
		private bool ReadDevPar(string par, ref int ival, ref double dval)
		{
			// Example: with DevAddress 1 and par 0002 the request is :1;37;000002;. Results come
			// back through ival and dval; counts and switches are taken from ival, times from
			// dval.
			return Threads.intCOM_thread.ReadParameters(":" + DevAddress.ToString() + ";37;00" + par + ";", ref ival, ref dval);
		}

		private string ReadDevStr(string par)
		{
			return Threads.intCOM_thread.ReadStrParameters(":" + DevAddress.ToString() + ";37;00" + par + ";");
		}

		private bool WriteDevPar(string par, string val, string what)
		{
			// The value follows the parameter and a ';'. A failure is reported with a readable
			// name and the value, and returns false so the caller can count it.
			if (Threads.intCOM_thread.WriteParameters(":" + DevAddress.ToString() + ";38;00" + par + ";" + val + ";"))
				return true;
			SendError("Ошибка записи параметров прибора: " + what + " " + val);
			return false;
		}

		private string ByteStr(byte val)
		{
			string s = "";
			oCOM.HexToStr(ref val, ref s, 1);
			return s;
		}

		private unsafe string FloatStr(float val)
		{
			string s = "";
			// The four bytes of the float, in memory order, go to HexToStr, so the device receives
			// the raw binary image rather than decimal text; UShortStr does the same with two
			// bytes and ByteStr with one.
			oCOM.HexToStr((byte*)&val, ref s, 4);
			return s;
		}

		private unsafe string UShortStr(ushort val)
		{
			string s = "";
			oCOM.HexToStr((byte*)&val, ref s, 2);
			return s;
		}

		private bool OpenPort()
		{
			// A port that is already open returns true without reopening, so a new port or speed
			// takes effect only after Close; ConnectDev closes the port before testing for this
			// reason.
			if (!oCOM.stop) return true;
			// A ComId past the end of the port list fails here instead of throwing.
			if (ComId >= Constants_Enums.ComPort.Length) return false;
			return oCOM.Open(Constants_Enums.ComPort[ComId], Constants_Enums.ComSpeed[OutCOM_BaudRate], 1000);
		}

		/// <summary>
		/// Проверка связи: прибор должен ответить своим типом. При ответе MODE - на связи и порт
		/// остаётся открытым (для поиска плат), иначе MODE - нет связи.
		/// </summary>
		public bool TestConection()
		{
			int ival = 0;
			double dval = 0;
			bool ok = false;
			try
			{
				// && stops at the first failed step. Type is then taken from the integer reply and
				// the serial number from parameter 0003.
				if (OpenPort()
					&& Threads.intCOM_thread.WriteParameters(":" + DevAddress.ToString() + ";38;000000;00;")
					&& ReadDevPar("0002", ref ival, ref dval))
				{
					Type = (byte)ival;
					ZavNumber = ReadDevStr("0003");
					ok = true;
				}
			}
			catch
			{
				// Any exception during the exchange counts as no answer.
				ok = false;
			}
			if (ok)
			{
				MODE = (byte)Device_MODE.Right;
			}
			else
			{
				MODE = (byte)Device_MODE.NoLink;
				// The port is closed only on failure; on success it stays open for the board
				// search.
				oCOM.Close();
			}
			return ok;
		}

		/// <summary>
		/// Чтение конфигурации из прибора: параметры регистратора и все объекты, сколько их в приборе.
		/// Возвращает число ошибок чтения (1 - нет связи).
		/// </summary>
		public int LoadCOMProject()
		{
			int err = 0;
			int ival = 0;
			double dval = 0;
			int[] count = new int[6];
			int startScreen = -1;
			if (!OpenPort())
			{
				SendError("Ошибка открытия порта. Чтение настроек невозможно.");
				return 1;
			}
			try
			{
				// Early returns inside try still pass through finally, which closes the port, but
				// they skip the completion event at the end.
				if (!Threads.intCOM_thread.WriteParameters(":" + DevAddress.ToString() + ";38;000000;00;"))
				{
					SendError("Прибор не отвечает. Чтение настроек невозможно.");
					return 1;
				}
				// сколько объектов в приборе: платы, перья, события, экраны, пользователи, отчёты
				for (int k = 0; k < count.Length; k++)
				{
					// 002 plus k gives 0020 to 0025. A failed count read leaves 0, so none of
					// those objects are read, and it counts as one error.
					if (ReadDevPar("002" + k.ToString(), ref ival, ref dval)) count[k] = ival;
					else err++;
				}
				Set_Name(ReadDevStr("0001"));
				if (ReadDevPar("0002", ref ival, ref dval)) Type = (byte)ival; else err++;
				ZavNumber = ReadDevStr("0003");
				DateTime t;
				// The date is taken only when it matches the format exactly; otherwise DeviceTime
				// is kept and no error is counted.
				if (DateTime.TryParseExact(ReadDevStr("0004"), "dd.MM.yy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
					DeviceTime = t;
				if (ReadDevPar("0005", ref ival, ref dval)) { if (ival < 2) Language = (byte)ival; } else err++;
				if (ReadDevPar("0006", ref ival, ref dval)) Set_DataConstSave((byte)ival); else err++;
				if (ReadDevPar("0007", ref ival, ref dval)) Set_DataTimeSave((byte)ival); else err++;
				// Times arrive as float seconds in dval and are cut to whole seconds: 28800.0
				// becomes 08:00:00.
				if (ReadDevPar("0008", ref ival, ref dval)) Set_onTime(TimeSpan.FromSeconds((int)dval)); else err++;
				if (ReadDevPar("0009", ref ival, ref dval)) Set_offTime(TimeSpan.FromSeconds((int)dval)); else err++;
				if (ReadDevPar("000A", ref ival, ref dval)) Set_DataAlarmSave((byte)ival); else err++;
				if (ReadDevPar("000B", ref ival, ref dval)) Set_DataButtonSave((byte)ival); else err++;
				if (ReadDevPar("000C", ref ival, ref dval)) Set_DataTimeSaveF((byte)ival); else err++;
				if (ReadDevPar("000D", ref ival, ref dval)) Set_onTimeF(TimeSpan.FromSeconds((int)dval)); else err++;
				if (ReadDevPar("000E", ref ival, ref dval)) Set_offTimeF(TimeSpan.FromSeconds((int)dval)); else err++;
				if (ReadDevPar("000F", ref ival, ref dval)) Set_DataAlarmSaveF((byte)ival); else err++;
				if (ReadDevPar("0010", ref ival, ref dval)) Set_DataAlarmSaveMode((byte)ival); else err++;
				if (ReadDevPar("0011", ref ival, ref dval)) Set_PredTimeF(TimeSpan.FromSeconds((int)dval)); else err++;
				if (ReadDevPar("0012", ref ival, ref dval)) Set_PostTimeF(TimeSpan.FromSeconds((int)dval)); else err++;
				// Kept in a local until the screens are read, because Set_StartScreen checks
				// Screen.Count.
				if (ReadDevPar("0013", ref ival, ref dval)) startScreen = ival; else err++;
				if (ReadDevPar("0014", ref ival, ref dval)) Set_ScreenScroll((byte)ival); else err++;
				if (ReadDevPar("0015", ref ival, ref dval)) Set_ScrSaveOnEvent((byte)ival); else err++;
				if (ReadDevPar("0016", ref ival, ref dval)) Set_ScrSaveOnTime((byte)ival); else err++;
				if (ReadDevPar("0017", ref ival, ref dval)) Set_WaitTime(ival.ToString()); else err++;
				if (ReadDevPar("0018", ref ival, ref dval)) Set_DHCPenable((byte)ival); else err++;
				// Text parameters add no error count; their setters simply ignore invalid or empty
				// text.
				Set_MACaddress(ReadDevStr("0019"));
				Set_IPaddress(ReadDevStr("001A"));
				Set_SubnetMask(ReadDevStr("001B"));
				Set_Gateway(ReadDevStr("001C"));
				if (ReadDevPar("001D", ref ival, ref dval)) Set_TCPort(ival.ToString()); else err++;

				// объекты читаются вне блокировки списков и добавляются прочитанными
				ClearObjects();
				// k becomes the object's index, and the number read is capped by the matching Max
				// value.
				for (int k = 0; (k < count[0]) && (k < MaxPeriferalsCount); k++)
				{
					PeriferalsClass p = new PeriferalsClass(this, "");
					p.Index = k;
					// A non-zero return from an object's read counts as one error, however many of
					// its fields failed.
					if (p.GetCOMParamsFromDevice() != 0) err++;
					lock (Periferals.SyncRoot) Periferals.Add(p);
				}
				for (int k = 0; (k < count[1]) && (k < MaxPenCount); k++)
				{
					PenClass p = new PenClass(this, "", MaxUstCount, MaxTrendCount);
					p.Index = k;
					if (p.LoadCOMSettings() != 0) err++;
					lock (Pen.SyncRoot) Pen.Add(p);
				}
				for (int k = 0; (k < count[2]) && (k < MaxEventCount); k++)
				{
					EventClass e = NewEvent("");
					e.Index = k;
					if (e.LoadCOMSettings() != 0) err++;
					lock (Event.SyncRoot) Event.Add(e);
				}
				for (int k = 0; (k < count[3]) && (k < MaxScreenCount); k++)
				{
					ScreenClass s = new ScreenClass(this, "", MaxScreenPenCount, MaxScreenDPenCount);
					s.Index = k;
					if (s.LoadCOMSettings() != 0) err++;
					lock (Screen.SyncRoot) Screen.Add(s);
				}
				for (int k = 0; (k < count[4]) && (k < MaxUsersCount); k++)
				{
					Identify_User_class.UserClass u = new Identify_User_class.UserClass(this, "", "");
					u.Index = k;
					if (u.LoadCOMSettings() != 0) err++;
					lock (Users.SyncRoot) Users.Add(u);
				}
				for (int k = 0; (k < count[5]) && (k < MaxReportCount); k++)
				{
					ReportClass r = new ReportClass(this, "");
					r.Index = k;
					if (r.LoadCOMSettings() != 0) err++;
					lock (Report.SyncRoot) Report.Add(r);
				}
				// startScreen stays -1 when parameter 0013 could not be read, so the current start
				// screen is kept.
				if ((startScreen >= 0) && (startScreen < 256)) Set_StartScreen((byte)startScreen);
			}
			catch (Exception e)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка чтения настроек прибора. " + e.Message, 0));
				err++;
			}
			finally
			{
				// The port is always closed here, even when a link test had left it open; the next
				// exchange reopens it through OpenPort.
				if (!oCOM.Close())
					SendError("Ошибка закрытия порта " + Constants_Enums.ComPort[ComId]);
			}
			Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Чтение настроек завершено. Ошибок: " + err.ToString(), 0));
			return err;
		}

		/// <summary>
		/// Запись конфигурации в прибор: параметры регистратора, число перьев, событий, экранов
		/// и отчётов и все объекты. Возвращает число ошибок записи (1 - нет связи).
		/// </summary>
		public int SaveCOMProject()
		{
			int err = 0;
			if (!OpenPort())
			{
				SendError("Ошибка открытия порта. Запись настроек невозможна.");
				return 1;
			}
			try
			{
				if (!Threads.intCOM_thread.WriteParameters(":" + DevAddress.ToString() + ";38;000000;00;"))
				{
					SendError("Прибор не отвечает. Запись настроек невозможна.");
					return 1;
				}
				if (!WriteDevPar("0001", Name, "имя")) err++;
				if (!WriteDevPar("0005", ByteStr(Language), "язык")) err++;
				if (!WriteDevPar("0006", ByteStr(DataConstSave), "постоянная регистрация")) err++;
				if (!WriteDevPar("0007", ByteStr(DataTimeSave), "регистрация по времени")) err++;
				if (!WriteDevPar("0008", FloatStr((float)onTime.TotalSeconds), "запуск по времени")) err++;
				if (!WriteDevPar("0009", FloatStr((float)offTime.TotalSeconds), "останов по времени")) err++;
				if (!WriteDevPar("000A", ByteStr(DataAlarmSave), "регистрация при аварии")) err++;
				if (!WriteDevPar("000B", ByteStr(DataButtonSave), "регистрация по кнопке")) err++;
				if (!WriteDevPar("000C", ByteStr(DataTimeSaveF), "ускоренная регистрация по времени")) err++;
				if (!WriteDevPar("000D", FloatStr((float)onTimeF.TotalSeconds), "запуск ускоренной регистрации")) err++;
				if (!WriteDevPar("000E", FloatStr((float)offTimeF.TotalSeconds), "останов ускоренной регистрации")) err++;
				if (!WriteDevPar("000F", ByteStr(DataAlarmSaveF), "ускоренная регистрация при аварии")) err++;
				if (!WriteDevPar("0010", ByteStr(DataAlarmSaveMode), "режим записи при аварии")) err++;
				if (!WriteDevPar("0011", FloatStr((float)PredTimeF.TotalSeconds), "время предрегистрации")) err++;
				if (!WriteDevPar("0012", FloatStr((float)PostTimeF.TotalSeconds), "время пострегистрации")) err++;
				if (!WriteDevPar("0013", ByteStr(StartScreen), "стартовый экран")) err++;
				if (!WriteDevPar("0014", ByteStr(ScreenScroll), "период переключения экранов")) err++;
				if (!WriteDevPar("0015", ByteStr(ScrSaveOnEvent), "выключение дисплея по сигналу")) err++;
				if (!WriteDevPar("0016", ByteStr(ScrSaveOnTime), "выключение дисплея по времени")) err++;
				// WaitTime is kept within 1..255 by Set_WaitTime, so the byte cast keeps its
				// value.
				if (!WriteDevPar("0017", ByteStr((byte)WaitTime), "интервал ожидания")) err++;
				if (!WriteDevPar("0018", ByteStr(DHCPenable), "DHCP")) err++;
				if (!WriteDevPar("0019", MACaddress, "MAC адрес")) err++;
				if (!WriteDevPar("001A", IPaddress, "IP адрес")) err++;
				if (!WriteDevPar("001B", SubnetMask, "маска подсети")) err++;
				if (!WriteDevPar("001C", Gateway, "шлюз")) err++;
				if (!WriteDevPar("001D", UShortStr((ushort)TCPort), "порт")) err++;
				// Counts are sent as single bytes; only pens, events, screens and reports get a
				// count.
				if (!WriteDevPar("0021", ByteStr((byte)Pen.Count), "число перьев")) err++;
				if (!WriteDevPar("0022", ByteStr((byte)Event.Count), "число событий")) err++;
				if (!WriteDevPar("0023", ByteStr((byte)Screen.Count), "число экранов")) err++;
				if (!WriteDevPar("0025", ByteStr((byte)Report.Count), "число отчётов")) err++;

				// Each object's write returns its own error count, which is added to the total.
				lock (Periferals.SyncRoot)
					foreach (PeriferalsClass p in Periferals) err += p.SaveCOMSettings();
				lock (Pen.SyncRoot)
					foreach (PenClass p in Pen) err += p.SaveCOMSettings();
				lock (Event.SyncRoot)
					foreach (EventClass e in Event) err += e.SaveCOMSettings();
				lock (Screen.SyncRoot)
					foreach (ScreenClass s in Screen) err += s.SaveCOMSettings();
				lock (Users.SyncRoot)
					foreach (Identify_User_class.UserClass u in Users) err += u.SaveCOMSettings();
				lock (Report.SyncRoot)
					foreach (ReportClass r in Report) err += r.SaveCOMSettings();
				// команда завершения записи - последней, как при загрузке профиля
				Threads.intCOM_thread.WriteParameters(":" + DevAddress.ToString("D") + ";38;" + "0000C8" + ";" + "00" + ";");
			}
			catch (Exception e)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка записи настроек в прибор. " + e.Message, 0));
				err++;
			}
			finally
			{
				if (!oCOM.Close())
					SendError("Ошибка закрытия порта " + Constants_Enums.ComPort[ComId]);
			}
			Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Запись настроек завершена. Ошибок: " + err.ToString(), 0));
			return err;
		}
		#endregion
	}
}
