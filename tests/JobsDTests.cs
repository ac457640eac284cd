using System;
using System.Windows.Forms;
using MenuVALMETRA;
using SELVETIX.Variables;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Перья, события, отчёты и экранные формы - через меню главного окна, без связи с прибором
	public class JobsDTests : IDisposable
	{
		private readonly MainForm form = new MainForm();
		private string shown;                  // текст последнего MessageBox

		public JobsDTests()
		{
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		// Выбор пункта по тексту (null - строка «Добавить...») или по номеру и Enter в окно;
		// возвращает подменю пункта
		private SubMenuPanel Choose(SubMenuPanel panel, string name, int index = -1)
		{
			if (index < 0)
			{
				index = panel.ItemsCount;
				for (int i = 0; i < panel.ItemsCount; i++)
					if (panel.GetItem(i).Visible && (panel.GetItem(i).Name == name)) index = i;
			}
			panel.SelectedIndex = index;
			Press(form, Keys.Enter);
			MenuItemClass item = panel.GetItem(index);
			return item != null ? item.NextPanel : null;
		}

		private SubMenuPanel Settings(string name)
		{
			return Choose(Choose(form.SelvetixMenu.menu.BaseNode, "Настройки"), name);
		}

		// Ввод текста и выбор из списка в строке пункта
		private void Set(SubMenuPanel panel, string name, string text)
		{
			Choose(panel, name);
			Edit(form, text);
		}

		private void Pick(SubMenuPanel panel, string name, int index)
		{
			Choose(panel, name);
			Assert.True(form.comboBox1.Visible);
			form.comboBox1.SelectedIndex = index;
			Press(form.comboBox1, Keys.Enter);
		}

		// Ответ на MessageBox; его текст - в shown
		private Action<Form> Reply(DialogResult answer)
		{
			return delegate (Form f)
			{
				shown = MessageText(f);
				f.DialogResult = answer;
			};
		}

		private static Action<Form> Send(params Keys[] keys)
		{
			return delegate (Form f) { Press(f, keys); };
		}

		// Окно выбора данных (немодальное): source строк вниз, Enter, data строк вниз, Enter
		private void ChooseData(int source, int data)
		{
			Form dlg = form.SelvetixMenu.AddDiskrForm;
			Application.DoEvents();
			for (int i = 0; i < source; i++) Press(dlg, Keys.Down);
			Press(dlg, Keys.Enter);
			for (int i = 0; i < data; i++) Press(dlg, Keys.Down);
			Press(dlg, Keys.Enter);
			Assert.False(dlg.Visible);
		}

		[Fact]
		public void PensAddedEditedGivenDataCopiedAndDeleted()
		{
			SubMenuPanel list = Settings("Перья(карандаши)");
			Choose(list, null);
			Choose(list, null);
			Assert.Equal(new[] { "Перо 1", "Перо 2" }, Shown(list));
			PenClass p1 = (PenClass)form.Device.Pen[0], p2 = (PenClass)form.Device.Pen[1];

			SubMenuPanel pen = Choose(list, "Перо 1");
			Set(pen, "Имя: ", "");
			Assert.Equal("Перо 1", p1.Name);
			Set(pen, "Имя: ", "Давление");
			SubMenuPanel units = Choose(pen, "Единицы измерения");
			Pick(units, "Из списка   ", 3);
			Assert.Equal("В", p1.RazmStr);
			Set(units, "Произвольно   ", "м3/ч");
			Press(form, Keys.Escape);
			Choose(Choose(pen, "Цвет: "), null, 2);
			Set(pen, "Толщина: ", "9");
			Set(pen, "Толщина: ", "4");
			Assert.Equal(new object[] { "Давление", "м3/ч", Constants_Enums.ColorList[2], 4 }, new object[] { p1.Name, p1.RazmStr, p1.Get_Color(), p1.width });

			// источники в окне данных: платы, затем перья
			SubMenuPanel data = Choose(pen, "Данные для вычислений");
			Modal(delegate { Choose(data, null); }, Send(Keys.Down, Keys.Enter, Keys.Down, Keys.Enter));
			Assert.Equal(new[] { "Перо 2 | Ошибка" }, Shown(data));
			Press(form, Keys.Escape);
			Set(pen, "Расчёт: ", "D1*2");

			SubMenuPanel copy = Choose(pen, "Копировать");
			Assert.Equal(new[] { "Перо 2" }, Shown(copy));
			Modal(delegate { Choose(copy, "Перо 2"); }, Reply(DialogResult.Yes));
			Assert.Equal(new object[] { "Перо 2", "D1*2", "м3/ч" }, new object[] { p2.Name, p2.Calc, p2.RazmStr });
			Press(form, Keys.Escape);
			Modal(delegate { Choose(pen, "Удалить перо "); }, Reply(DialogResult.Yes));
			Assert.Equal(new[] { "Перо 2" }, Shown(list));
		}

		[Fact]
		public void SetpointsAndTrendsAddedEditedAndDeleted()
		{
			form.Device.AddProfile("Зима");
			SubMenuPanel list = Settings("Перья(карандаши)");
			Choose(list, null);
			SubMenuPanel pen = Choose(list, "Перо 1");
			PenClass p = (PenClass)form.Device.Pen[0];

			SubMenuPanel usts = Choose(pen, "Уставки ");
			Choose(usts, null);
			Choose(usts, null);
			SubMenuPanel ust = Choose(usts, "Уставка 1");
			Set(ust, "Значение: ", "95.5");
			Pick(ust, "Тип: ", 2);
			Set(Choose(ust, "Профили: "), "Зима", "70");
			Press(form, Keys.Escape);
			PenClass.UstClass u = (PenClass.UstClass)p.Ust[0];
			Assert.Equal(new object[] { 95.5, (byte)2, 70.0 }, new object[] { u.Value, u.Type, ((ProfileValClass)u.ProfileValues[0]).Value });
			Modal(delegate { Choose(ust, "Удалить уставку"); }, Reply(DialogResult.Yes));
			Assert.Equal(new[] { "Уставка 2" }, Shown(usts));

			Press(form, Keys.Escape);
			SubMenuPanel trends = Choose(pen, "Тренды ");
			Choose(trends, null);
			Choose(trends, null);
			SubMenuPanel trend = Choose(trends, "Тренд 2");
			Set(trend, "Значение, ед/час: ", "15");
			Assert.Equal(15, ((PenClass.TrendClass)p.Trend[1]).Value);
			Modal(delegate { Choose(trend, "Удалить тренд"); }, Reply(DialogResult.Yes));
			Assert.Equal(new[] { "Тренд 1" }, Shown(trends));
		}

		[Fact]
		public void EventsAddedEditedGivenDataAndProfileValueAndDeleted()
		{
			form.Device.AddPen("Т котла");
			form.Device.AddProfile("Зима");
			SubMenuPanel list = Settings("События");
			Choose(list, null);
			Choose(list, null);
			Assert.Equal(new[] { "Событие 1", "Событие 2" }, Shown(list));
			// первое событие нельзя ни переименовать, ни удалить
			SubMenuPanel ev = Choose(list, "Событие 1");
			Assert.False(ev.GetItem(0).Active || ev.GetItem(5).Visible);
			Press(form, Keys.Escape);

			ev = Choose(list, "Событие 2");
			EventClass e = (EventClass)form.Device.Event[1];
			Set(ev, "Имя события: ", "Авария");
			Choose(Choose(ev, "Цвет: "), null, 5);
			SubMenuPanel data = Choose(ev, "Данные для вычислений");
			Choose(data, null);
			ChooseData(0, 0);
			Assert.Equal(new[] { "Т котла | Значение" }, Shown(data));
			Press(form, Keys.Escape);
			Choose(ev, "Расчёт: ");
			Modal(delegate { Edit(form, "D1 > 50"); }, Reply(DialogResult.OK));
			Assert.StartsWith(Constants_Enums.ErrFuncText + "Недопустимый символ '>'", shown);
			Set(ev, "Расчёт: ", "D1 - 50");
			Set(Choose(ev, "Профили: "), "Зима", "D1 - 80");
			Press(form, Keys.Escape);
			Assert.Equal(new object[] { "Авария", Constants_Enums.ColorList[5], "D1 - 50", "D1 - 80" },
				new object[] { e.Name, e.Get_Color(), e.Calc, ((ProfileValClass)e.ProfileValues[0]).StrValue });

			Modal(delegate { Choose(ev, "Удалить событие "); }, Reply(DialogResult.Yes));
			Assert.Equal(new[] { "Событие 1" }, Shown(list));
		}

		[Fact]
		public void ReportsAddedFieldsDataSignalAndDeleted()
		{
			form.Device.AddPen("Расход");
			PenClass pressure = form.Device.AddPen("Давление");
			form.Device.AddEvent("Сброс");
			SubMenuPanel list = Settings("Отчёты");
			Choose(list, null);
			Choose(list, null);
			Assert.Equal(new[] { "Отчёт 1", "Отчёт 2" }, Shown(list));

			SubMenuPanel rep = Choose(list, "Отчёт 1");
			ReportClass r = (ReportClass)form.Device.Report[0];
			Pick(rep, "Тип отчёта : ", 1);
			Set(rep, "Ед. измерения: ", "т/ч");
			Pick(rep, "Период: ", 2);
			Set(rep, "Время синхронизации:  ", "25");
			Set(rep, "Время синхронизации:  ", "5");
			Assert.Equal(new object[] { (byte)1, "т/ч", (byte)2, (byte)5 }, new object[] { r.ReportType, r.Razm, r.RepPeriodID, r.SyncHour });

			// в отчёт идёт выбранное перо, а не перо с номером выбранных данных
			SubMenuPanel data = Choose(rep, "Данные для вычислений");
			Choose(data, null);
			ChooseData(1, 0);
			Assert.Same(pressure, r.Data[0]);
			Modal(delegate { Choose(data, "Давление"); }, Reply(DialogResult.Yes));
			Assert.Empty(r.Data);

			Choose(rep, "Управляющий сигнал: ");
			ChooseData(2, 0);
			Assert.Equal("Сброс", r.Get_strSyncObject());
			Modal(delegate { Choose(rep, "Удалить отчёт "); }, Reply(DialogResult.Yes));
			Assert.Equal(new[] { "Отчёт 2" }, Shown(list));
		}

		[Fact]
		public void ScreensAddedTypedGivenDataAndSettings()
		{
			form.Device.AddPen("Т1");
			PenClass t2 = form.Device.AddPen("Т2");
			form.Device.AddEvent("Авария");
			SubMenuPanel list = Settings("Экранные формы");
			Choose(list, null);
			Choose(list, null);
			Assert.Equal(new[] { "Экран 1", "Экран 2" }, Shown(list));

			SubMenuPanel scr = Choose(list, "Экран 1");
			ScreenClass s = (ScreenClass)form.Device.Screen[0];
			SubMenuPanel analog = Choose(scr, "Аналоговые данные");
			Choose(analog, null);
			ChooseData(1, 0);
			Press(form, Keys.Escape);
			SubMenuPanel discrete = Choose(scr, "Дискретные данные");
			Choose(discrete, null);
			ChooseData(2, 0);
			Press(form, Keys.Escape);
			Assert.Equal(new object[] { t2, "Авария" }, new object[] { s.Pen[0], ((DPenClass)s.DPen[0]).Name });

			SubMenuPanel graph = Choose(scr, "График : ");
			Set(graph, "Шаг сетки по времени, мм: ", "abc");
			Choose(Choose(graph, "Цвет сетки: "), null, 2);
			Press(form, Keys.Escape);
			Pick(Choose(scr, "Гистограмма : "), "Отображение ", 1);
			Press(form, Keys.Escape);
			Pick(Choose(scr, "Таблица : "), "Отображать пределы шкалы:    ", 1);
			Press(form, Keys.Escape);
			Assert.Equal(new object[] { "20", Constants_Enums.ColorList[2], (byte)1, "Вкл" },
				new object[] { s.Graphic.Getstr_GridStep(), s.Graphic.Getcol_GridColor(), s.Table.MaxMinEnable, s.Getstr_Gistogram() });

			// смена типа закрывает свойства экрана; у гистограммы - строки и столбцы вместо частей экрана
			Pick(scr, "Тип экрана : ", (byte)Screen_Type.Histogram);
			scr = Choose(list, "Экран 1");
			Assert.Contains("Число строк : ", Shown(scr));
			Assert.DoesNotContain("График : ", Shown(scr));
			Set(scr, "Число строк : ", "4");
			Assert.Equal(4, s.RowCount);

			Modal(delegate { Choose(scr, "Удалить экран "); }, Reply(DialogResult.Yes));
			Assert.Equal(new[] { "Экран 2" }, Shown(list));
		}

		// Объект без имени получает первое свободное "<слово> N" с N от числа объектов + 1
		[Fact]
		public void NewObjectWithoutNameGetsFirstFreeNumber()
		{
			DeviceVariables dev = form.Device;
			dev.AddPen("");
			dev.AddPen("").Set_Name("Перо 3");
			Assert.Equal("Перо 4", dev.AddPen("").Name);
			Assert.Equal("Т котла", dev.AddPen("Т котла").Name);
		}

		// На связи с прибором списки не добавляют объекты; без связи - до предела, дальше предупреждение
		[Theory]
		[InlineData("Перья(карандаши)")]
		[InlineData("События")]
		[InlineData("Отчёты")]
		[InlineData("Экранные формы")]
		public void ListAddsNothingOnLineOrAtLimit(string name)
		{
			DeviceVariables dev = form.Device;
			SubMenuPanel settings = Choose(form.SelvetixMenu.menu.BaseNode, "Настройки");
			dev.MODE = (byte)Device_MODE.Right;
			Assert.False(Choose(settings, name).CanAdded);

			Press(form, Keys.Escape);
			dev.MODE = (byte)Device_MODE.NoLink;
			dev.MaxPenCount = dev.MaxEventCount = dev.MaxReportCount = dev.MaxScreenCount = 0;
			SubMenuPanel list = Choose(settings, name);
			Modal(delegate { Choose(list, null); }, Reply(DialogResult.OK));
			Assert.Equal(Constants_Enums.ExtLimitStrText, shown);
			Assert.Empty(Shown(list));
		}

		// Окно данных пера: Left в данных - назад к источникам, Left в источниках и Esc - выход без выбора
		[Fact]
		public void PenDataDialogLeftAndEscapeAddNothing()
		{
			PenClass pen = form.Device.AddPen("Т котла");
			SubMenuPanel data = Choose(Choose(Settings("Перья(карандаши)"), "Т котла"), "Данные для вычислений");
			Modal(delegate { Choose(data, null); }, Send(Keys.Enter, Keys.Left, Keys.Left));
			Modal(delegate { Choose(data, null); }, Send(Keys.Escape));
			Assert.Empty(pen.Data);
		}
	}
}
