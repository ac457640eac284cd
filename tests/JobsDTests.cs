/*
 * Drives pens, setpoints, trends, events, reports and screen forms through the settings menu while
 * the device is offline. Each test asserts both the rows shown and the fields of the model objects
 * behind them. Most sources (pens, events, profiles) are created directly on form.Device first, so
 * that the data pickers and profile panels have entries to choose from. Dialogs that need keys
 * pressed inside them run through Modal, together with a key script built by Send. A final theory
 * checks, for every list, that nothing is added while the device is on line or once its limit is
 * zero.
 */
using System;
using System.Windows.Forms;
using MenuVALMETRA;
using SELVETIX.Variables;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Перья, события, отчёты и экранные формы - через меню главного окна, без связи с прибором
	public class JobsDTests : FormTests
	{
		/// <summary>
		/// Wraps a fixed key sequence as an Action&lt;Form&gt;, so that Modal can press those keys
		/// on the dialog it receives.
		/// </summary>
		private static Action<Form> Send(params Keys[] keys)
		{
			return delegate (Form f) { Press(f, keys); };
		}

		[Fact]
		public void PensAddedEditedGivenDataCopiedAndDeleted()
		{
			SubMenuPanel list = Settings(form, "Перья(карандаши)");
			Choose(form, list, null);
			Choose(form, list, null);
			// новые перья - пустые строки, пока им не дано имя
			Assert.Equal(new[] { "", "" }, Shown(list));
			// The second pen is named on the model directly, so the copy list and the data picker
			// show it by name.
			PenClass p1 = (PenClass)form.Device.Pen[0], p2 = (PenClass)form.Device.Pen[1];
			p2.Set_Name("Перо 2");

			SubMenuPanel pen = Choose(form, list, null, 0);
			Set(form, pen, "Имя: ", "Давление");
			// The empty name is ignored, and Name stays "Давление".
			Set(form, pen, "Имя: ", "");
			SubMenuPanel units = Choose(form, pen, "Единицы измерения");
			// List entry 3 gives "В"; the free-text unit set next replaces it.
			Pick(form, units, "Из списка   ", 3);
			Assert.Equal("В", p1.RazmStr);
			Set(form, units, "Произвольно   ", "м3/ч");
			Press(form, Keys.Escape);
			Choose(form, Choose(form, pen, "Цвет: "), null, 2);
			Set(form, pen, "Толщина: ", "9");
			Set(form, pen, "Толщина: ", "4");
			Assert.Equal(new object[] { "Давление", "м3/ч", Constants_Enums.ColorList[2], 4 }, new object[] { p1.Name, p1.RazmStr, p1.Get_Color(), p1.width });

			// источники в окне данных: платы, затем перья
			SubMenuPanel data = Choose(form, pen, "Данные для вычислений");
			// The key script walks the data window's sources and entries. The resulting row shows
			// that it ended on Перо 2's "Ошибка" entry.
			Modal(delegate { Choose(form, data, null); }, Send(Keys.Down, Keys.Enter, Keys.Down, Keys.Enter));
			Assert.Equal(new[] { "Перо 2 | Ошибка" }, Shown(data));
			Press(form, Keys.Escape);
			Set(form, pen, "Расчёт: ", "D1*2");

			SubMenuPanel copy = Choose(form, pen, "Копировать");
			Assert.Equal(new[] { "Перо 2" }, Shown(copy));
			// Copying carries Calc and RazmStr to Перо 2 but leaves its name unchanged.
			Answer(delegate { Choose(form, copy, "Перо 2"); }, DialogResult.Yes);
			Assert.Equal(new object[] { "Перо 2", "D1*2", "м3/ч" }, new object[] { p2.Name, p2.Calc, p2.RazmStr });
			Press(form, Keys.Escape);
			// Deleting the first pen leaves only Перо 2 in the list.
			Answer(delegate { Choose(form, pen, "Удалить перо "); }, DialogResult.Yes);
			Assert.Equal(new[] { "Перо 2" }, Shown(list));
		}

		[Fact]
		public void SetpointsAndTrendsAddedEditedAndDeleted()
		{
			// The "Зима" profile gives the setpoint's profile panel a row to set.
			form.Device.AddProfile("Зима");
			SubMenuPanel list = Settings(form, "Перья(карандаши)");
			Choose(form, list, null);
			SubMenuPanel pen = Choose(form, list, null, 0);
			PenClass p = (PenClass)form.Device.Pen[0];

			SubMenuPanel usts = Choose(form, pen, "Уставки ");
			Choose(form, usts, null);
			Choose(form, usts, null);
			SubMenuPanel ust = Choose(form, usts, "Уставка 1");
			Set(form, ust, "Значение: ", "95.5");
			Pick(form, ust, "Тип: ", 2);
			// The value is set on the "Зима" row of the profile panel and stored as a number
			// (70.0) in ProfileValues[0].Value.
			Set(form, Choose(form, ust, "Профили: "), "Зима", "70");
			Press(form, Keys.Escape);
			PenClass.UstClass u = (PenClass.UstClass)p.Ust[0];
			Assert.Equal(new object[] { 95.5, (byte)2, 70.0 }, new object[] { u.Value, u.Type, ((ProfileValClass)u.ProfileValues[0]).Value });
			Answer(delegate { Choose(form, ust, "Удалить уставку"); }, DialogResult.Yes);
			// Setpoints are not renumbered after a deletion: the survivor is still "Уставка 2".
			Assert.Equal(new[] { "Уставка 2" }, Shown(usts));

			Press(form, Keys.Escape);
			SubMenuPanel trends = Choose(form, pen, "Тренды ");
			Choose(form, trends, null);
			Choose(form, trends, null);
			SubMenuPanel trend = Choose(form, trends, "Тренд 2");
			Set(form, trend, "Значение, ед/час: ", "15");
			// Trend values are compared as integers here (15).
			Assert.Equal(15, ((PenClass.TrendClass)p.Trend[1]).Value);
			Answer(delegate { Choose(form, trend, "Удалить тренд"); }, DialogResult.Yes);
			Assert.Equal(new[] { "Тренд 1" }, Shown(trends));
		}

		[Fact]
		public void EventsAddedEditedGivenDataAndProfileValueAndDeleted()
		{
			// The pen is the only data source item, so ChooseData(form, 0, 0) yields "Т котла |
			// Значение".
			form.Device.AddPen("Т котла");
			form.Device.AddProfile("Зима");
			SubMenuPanel list = Settings(form, "События");
			Choose(form, list, null);
			Choose(form, list, null);
			Assert.Equal(new[] { "", "" }, Shown(list));
			// первое событие нельзя ни переименовать, ни удалить
			SubMenuPanel ev = Choose(form, list, null, 0);
			// Indexes 0 and 5 are the name and delete rows of the event panel.
			Assert.False(ev.GetItem(0).Active || ev.GetItem(5).Visible);
			Press(form, Keys.Escape);

			ev = Choose(form, list, null, 1);
			EventClass e = (EventClass)form.Device.Event[1];
			Set(form, ev, "Имя события: ", "Авария");
			Choose(form, Choose(form, ev, "Цвет: "), null, 5);
			SubMenuPanel data = Choose(form, ev, "Данные для вычислений");
			Choose(form, data, null);
			ChooseData(form, 0, 0);
			Assert.Equal(new[] { "Т котла | Значение" }, Shown(data));
			Press(form, Keys.Escape);
			DeleteLastOfFullDataList(ev, e.Data, e.MaxDataCount, delegate { e.AddData(0, 0); });
			// The formula editor is opened first, and then Edit types into it. '>' is rejected,
			// and the message begins with ErrFuncText.
			Choose(form, ev, "Расчёт: ");
			Assert.StartsWith(Constants_Enums.ErrFuncText + "Недопустимый символ '>'", Answer(delegate { Edit(form, "D1 > 50"); }, DialogResult.OK)[0]);
			Set(form, ev, "Расчёт: ", "D1 - 50");
			Set(form, Choose(form, ev, "Профили: "), "Зима", "D1 - 80");
			Press(form, Keys.Escape);
			Assert.Equal(new object[] { "Авария", Constants_Enums.ColorList[5], "D1 - 50", "D1 - 80" },
				new object[] { e.Name, e.Get_Color(), e.Calc, ((ProfileValClass)e.ProfileValues[0]).StrValue });

			// Only the unnamed first event remains, which is shown as an empty row.
			Answer(delegate { Choose(form, ev, "Удалить событие "); }, DialogResult.Yes);
			Assert.Equal(new[] { "" }, Shown(list));
		}

		[Fact]
		public void ReportsAddedFieldsDataSignalAndDeleted()
		{
			form.Device.AddPen("Расход");
			// Two pens and one event give the data and signal pickers distinct sources: source 1
			// yields the "Давление" pen and source 2 yields the event.
			PenClass pressure = form.Device.AddPen("Давление");
			form.Device.AddEvent("Сброс");
			SubMenuPanel list = Settings(form, "Отчёты");
			Choose(form, list, null);
			Choose(form, list, null);
			Assert.Equal(new[] { "", "" }, Shown(list));

			SubMenuPanel rep = Choose(form, list, null, 0);
			ReportClass r = (ReportClass)form.Device.Report[0];
			Pick(form, rep, "Тип отчёта : ", 1);
			Set(form, rep, "Ед. измерения: ", "т/ч");
			Pick(form, rep, "Период: ", 2);
			Set(form, rep, "Время синхронизации:  ", "25");
			// Only the final sync hour, 5, is asserted.
			Set(form, rep, "Время синхронизации:  ", "5");
			Assert.Equal(new object[] { (byte)1, "т/ч", (byte)2, (byte)5 }, new object[] { r.ReportType, r.Razm, r.RepPeriodID, r.SyncHour });

			// в отчёт идёт выбранное перо, а не перо с номером выбранных данных
			SubMenuPanel data = Choose(form, rep, "Данные для вычислений");
			Choose(form, data, null);
			ChooseData(form, 1, 0);
			Assert.Same(pressure, r.Data[0]);
			// Choosing the data row by its name and answering Yes removes it from r.Data.
			Answer(delegate { Choose(form, data, "Давление"); }, DialogResult.Yes);
			Assert.Empty(r.Data);

			Choose(form, rep, "Управляющий сигнал: ");
			ChooseData(form, 2, 0);
			Assert.Equal("Сброс", r.Get_strSyncObject());
			Answer(delegate { Choose(form, rep, "Удалить отчёт "); }, DialogResult.Yes);
			Assert.Equal(new[] { "" }, Shown(list));
			// The remaining row belongs to the second report, so Report[0] is a different object.
			Assert.NotSame(r, form.Device.Report[0]);
		}

		[Fact]
		public void ScreensAddedTypedGivenDataAndSettings()
		{
			form.Device.AddPen("Т1");
			PenClass t2 = form.Device.AddPen("Т2");
			form.Device.AddEvent("Авария");
			SubMenuPanel list = Settings(form, "Экранные формы");
			Choose(form, list, null);
			Choose(form, list, null);
			Assert.Equal(new[] { "", "" }, Shown(list));

			SubMenuPanel scr = Choose(form, list, null, 0);
			ScreenClass s = (ScreenClass)form.Device.Screen[0];
			SubMenuPanel analog = Choose(form, scr, "Аналоговые данные");
			Choose(form, analog, null);
			// The same source indexes as in the report test give pen Т2 for analog data and event
			// "Авария" for discrete data.
			ChooseData(form, 1, 0);
			Press(form, Keys.Escape);
			SubMenuPanel discrete = Choose(form, scr, "Дискретные данные");
			Choose(form, discrete, null);
			ChooseData(form, 2, 0);
			Press(form, Keys.Escape);
			Assert.Equal(new object[] { t2, "Авария" }, new object[] { s.Pen[0], ((DPenClass)s.DPen[0]).Name });

			SubMenuPanel graph = Choose(form, scr, "График : ");
			// Non-numeric input leaves the grid step at "20".
			Set(form, graph, "Шаг сетки по времени, мм: ", "abc");
			Choose(form, Choose(form, graph, "Цвет сетки: "), null, 2);
			Press(form, Keys.Escape);
			Pick(form, Choose(form, scr, "Гистограмма : "), "Отображение ", 1);
			Press(form, Keys.Escape);
			Pick(form, Choose(form, scr, "Таблица : "), "Отображать пределы шкалы:    ", 1);
			Press(form, Keys.Escape);
			Assert.Equal(new object[] { "20", Constants_Enums.ColorList[2], (byte)1, "Вкл" },
				new object[] { s.Graphic.Getstr_GridStep(), s.Graphic.Getcol_GridColor(), s.Table.MaxMinEnable, s.Getstr_Gistogram() });

			// смена типа закрывает свойства экрана; у гистограммы - строки и столбцы вместо частей экрана
			Pick(form, scr, "Тип экрана : ", (byte)Screen_Type.Histogram);
			// The screen panel must be reopened, because the type change closed it.
			scr = Choose(form, list, null, 0);
			Assert.Contains("Число строк : ", Shown(scr));
			Assert.DoesNotContain("График : ", Shown(scr));
			Set(form, scr, "Число строк : ", "4");
			Assert.Equal(4, s.RowCount);

			Answer(delegate { Choose(form, scr, "Удалить экран "); }, DialogResult.Yes);
			Assert.Equal(new[] { "" }, Shown(list));
			Assert.NotSame(s, form.Device.Screen[0]);
		}

		// На связи с прибором списки не добавляют объекты; без связи - до предела, дальше предупреждение
		[Theory]
		[InlineData("Перья(карандаши)")]
		[InlineData("События")]
		[InlineData("Отчёты")]
		[InlineData("Экранные формы")]
		public void ListAddsNothingOnLineOrAtLimit(string name)
		{
			// One body serves all four lists: mode decides whether adding is possible at all, and
			// zeroing all four limits makes the first add hit the limit.
			DeviceVariables dev = form.Device;
			SubMenuPanel settings = Choose(form, form.SelvetixMenu.menu.BaseNode, "Настройки");
			dev.MODE = (byte)Device_MODE.Right;
			// On line (Device_MODE.Right), the list panel reports CanAdded as false.
			Assert.False(Choose(form, settings, name).CanAdded);

			Press(form, Keys.Escape);
			dev.MODE = (byte)Device_MODE.NoLink;
			dev.MaxPenCount = dev.MaxEventCount = dev.MaxReportCount = dev.MaxScreenCount = 0;
			SubMenuPanel list = Choose(form, settings, name);
			// Adding past the zero limit shows ExtLimitStrText, and the list stays empty.
			Assert.Equal(new[] { Constants_Enums.ExtLimitStrText }, Answer(delegate { Choose(form, list, null); }, DialogResult.OK));
			Assert.Empty(Shown(list));
		}

		// Окно данных пера: Left в данных - назад к источникам, Left в источниках и Esc - выход без выбора
		[Fact]
		public void PenDataDialogLeftAndEscapeAddNothing()
		{
			PenClass pen = form.Device.AddPen("Т котла");
			SubMenuPanel data = Choose(form, Choose(form, Settings(form, "Перья(карандаши)"), "Т котла"), "Данные для вычислений");
			// Enter, Left, Left goes into a source, back out to the list, and then out of the
			// dialog. Escape exits at once. In neither case is data added.
			Modal(delegate { Choose(form, data, null); }, Send(Keys.Enter, Keys.Left, Keys.Left));
			Modal(delegate { Choose(form, data, null); }, Send(Keys.Escape));
			Assert.Empty(pen.Data);
		}
	}
}
