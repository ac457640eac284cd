/*
 * Drives the menus of a MainForm built on the shared recorder simulator to save, create and load
 * configurations and to edit recorder settings, passwords and profiles. Each test checks both the
 * DeviceVariables objects and what the form shows. Objects are often added in code first, and the
 * menu then works on them. Message boxes are answered in order through Answer. Some tests first
 * read the simulator's stored configuration, so that profile edits work on real pens, relays and
 * events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MenuVALMETRA;
using SELVETIX.Variables;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Конфигурация в папке проекта, настройки регистратора, пароли, профили - через пункты меню
	public class JobsBTests : IClassFixture<RecorderFixture>, IDisposable
	{
		private readonly RecorderFixture rec;
		private readonly List<string> dirs = new List<string>();

		public JobsBTests(RecorderFixture rec)
		{
			this.rec = rec;
		}

		public void Dispose()
		{
			DeleteDirs(dirs);
		}

		/// <summary>
		/// Finds an item by its exact name, trailing spaces included; it returns null when the name
		/// is absent, so a mistyped name fails on the next call.
		/// </summary>
		private static MenuItemClass Item(SubMenuPanel panel, string name)
		{
			for (int i = 0; i < panel.ItemsCount; i++)
				if (panel.GetItem(i).Name == name) return panel.GetItem(i);
			return null;
		}

		[Fact]
		public void ConfigurationSavedNewAndLoadedBackThroughMenu()
		{
			using (MainForm form = Form(rec, dirs))
			{
				DeviceVariables dev = form.Device;
				// The project folder is a new temporary folder, so the save lands there and
				// Dispose removes it.
				string dir = TempDir(dirs);
				dev.ProjectsDir = dir;
				dev.Set_DeviceName("Котельная 3");
				dev.AddPen("Т котла");
				dev.AddEvent("Насос");
				dev.AddProfile("Зима");
				dev.AddEventObject(1, 0);
				// плата релейных выходов: её код 38 - тот же, что у платы дискр. входов и реле
				Answer(delegate { dev.AddPeriferal("Реле").Set_TypeS(2); }, DialogResult.Yes);
				// The second board has one channel whose typecomp is set to 2, and that value must
				// survive the save and load.
				dev.AddPeriferal("AI").AddChannal("0");
				((PeriferalsClass.Channal_class)((PeriferalsClass)dev.Periferals[1]).Channal[0]).Set_typecomp(2);
				SubMenuPanel settings = Choose(form, form.SelvetixMenu.menu.BaseNode, "Настройки");

				// OK accepts the folder dialog and Yes confirms; the file then exists in dir and
				// the window title shows the folder.
				Answer(delegate { Choose(form, settings, "Сохранить конфигурацию как..."); }, DialogResult.OK, DialogResult.Yes);
				Assert.True(File.Exists(Path.Combine(dir, "Device.selvetix")));
				Assert.Equal("SELVETIX -[" + dir + "]", form.Text);

				// новая конфигурация - пустая, в папке Projects программы
				Answer(delegate { Choose(form, settings, "Создать новую конфигурацию"); }, DialogResult.OK, DialogResult.Yes);
				Assert.Equal(new[] { 0, 0, 0 }, new[] { dev.Pen.Count, dev.Event.Count, dev.Profile.Count });
				Assert.Equal("", dev.Get_strEventObject());
				Assert.True(File.Exists(Path.Combine(dev.ProgrammDir, "Projects", "Device.selvetix")));

				// Loading from the project folder brings back everything the new configuration
				// cleared, including the event object, the board type and the channel setting.
				Answer(delegate { Choose(form, settings, "Загрузить конфигурацию"); }, DialogResult.OK, DialogResult.Yes);
				// Loading leaves the port open, so it is closed before the checks; the status line
				// still reports the link at 9600 and address 1.
				dev.oCOM.Close();
				Assert.Equal(new[] { "Котельная 3", "Т котла", "Насос", "Зима", "Насос" },
					new[] { form.DeviceLabel.Text, ((PenClass)dev.Pen[0]).Name, ((EventClass)dev.Event[0]).Name, ((ProfileClass)dev.Profile[0]).Name, dev.Get_strEventObject() });
				Assert.Equal(Constants_Enums.DeviceTypeArray[2], ((PeriferalsClass)dev.Periferals[0]).Get_TypeS());
				Assert.Equal(2, ((PeriferalsClass.Channal_class)((PeriferalsClass)dev.Periferals[1]).Channal[0]).Get_typecomp());
				Assert.Equal("SELVETIX -[" + dir + "]", form.Text);
				Assert.Equal("на связи - " + rec.PortName + " / 9600 / адрес 1", form.DevInfoLabel.Text);
				// After a successful load no message is shown.
				Assert.False(form.InfoLabel.Visible);
			}
		}

		[Fact]
		public void FolderWithoutProjectKeepsConfigurationAndTellsWhy()
		{
			using (MainForm form = Form(rec, dirs))
			{
				// The folder exists but is empty: loading finds no device file, keeps the one pen
				// and shows the reason.
				form.Device.ProjectsDir = TempDir(dirs);
				Directory.CreateDirectory(form.Device.ProjectsDir);
				form.Device.AddPen("Т котла");

				Answer(delegate { Settings(form, "Загрузить конфигурацию"); }, DialogResult.OK, DialogResult.Yes);
				form.Device.oCOM.Close();
				Assert.Single(form.Device.Pen);
				Assert.True(form.InfoLabel.Visible);
				Assert.StartsWith("Файл прибора не найден", form.InfoLabel.Text);
			}
		}

		[Fact]
		public void RecorderSettingsEditedThroughTheirItems()
		{
			using (MainForm form = Form(rec, dirs))
			{
				DeviceVariables dev = form.Device;
				// The serial number set in code appears in the recorder settings panel.
				dev.ZavNumber = "460777";
				dev.AddPen("Т котла");
				dev.AddEvent("Насос");
				dev.AddScreen("Обзор");
				dev.AddScreen("Котёл");
				SubMenuPanel device = Settings(form, "Настройки регистратора");
				Assert.Equal(new[] { "SELVETIX-46", "460777" }, new[] { Item(device, "Тип прибора:").GetValStr(), Item(device, "Зав. номер:").GetValStr() });

				SubMenuPanel reg = Choose(form, device, "Параметры регистрации");
				Choose(form, reg, "Запуск по времени:");
				// Today's date plus 6.5 hours puts 06:30 in the picker, and Enter commits it to
				// onTime.
				form.dateTimePicker1.Value = DateTime.Today.AddHours(6.5);
				Press(form.dateTimePicker1, Keys.Enter);
				Assert.Equal(new TimeSpan(6, 30, 0), dev.onTime);
				Press(form, Keys.Escape);

				// стартовый экран выбирается из имён экранов
				Choose(form, device, "Стартовый экран");
				Assert.Equal(new object[] { "Обзор", "Котёл" }, ToArray(form.comboBox1.Items));
				// Index 1 picks "Котёл"; after that, index 2 of the scroll list gives "30 сек".
				form.comboBox1.SelectedIndex = 1;
				Press(form.comboBox1, Keys.Enter);
				// The item name carries trailing spaces and must match exactly.
				Pick(form, device, "Период переключения экранов     ", 2);
				Assert.Equal(new[] { "Котёл", "30 сек" }, new[] { dev.Getstr_StartScreen(), dev.Getstr_ScreenScroll() });

				// сигнал выключения дисплея - из окна выбора данных: перо, затем событие
				SubMenuPanel off = Choose(form, device, "Выключение дисплея");
				Choose(form, off, "Сигнал:");
				// The arguments 1 and 0 pick the first event, "Насос".
				ChooseData(form, 1, 0);
				Assert.Equal("Насос", Item(off, "Сигнал:").GetValStr());
				Press(form, Keys.Escape);

				SubMenuPanel eth = Choose(form, device, "Настройки Ethernet");
				// Set edits the value in place and commits it, and the IP getter then returns the
				// new value.
				Set(form, eth, "IP адрес:", "10.1.2.30");
				Assert.Equal("10.1.2.30", dev.Get_IPaddress());
			}
		}

		private static object[] ToArray(ComboBox.ObjectCollection items)
		{
			object[] a = new object[items.Count];
			items.CopyTo(a, 0);
			return a;
		}

		[Fact]
		public void PasswordEditedInUserRow()
		{
			using (MainForm form = Form(rec, dirs))
			{
				DeviceVariables dev = form.Device;
				dev.Users.Add(new Identify_User_class.UserClass(dev, "Администратор", "1234"));
				dev.Users.Add(new Identify_User_class.UserClass(dev, "Оператор", "1111"));
				SubMenuPanel users = Settings(form, "Пользователи и пароли");
				Assert.Equal("1111", Item(users, "Оператор").GetValStr());

				// Only the second user's password changes, and the edit box is hidden after the
				// commit.
				Set(form, users, "Оператор", "2222");
				Assert.Equal(new[] { "1234", "2222" },
					new[] { ((Identify_User_class.UserClass)dev.Users[0]).Password, ((Identify_User_class.UserClass)dev.Users[1]).Password });
				Assert.False(form.EditBox.Visible);
			}
		}

		[Fact]
		public void FullProfileListRefusesMoreAndShowsTheRestAfterDelete()
		{
			using (MainForm form = Form(rec, dirs))
			{
				DeviceVariables dev = form.Device;
				SubMenuPanel list = Choose(form, form.SelvetixMenu.menu.BaseNode, "Профили");
				// Profiles are added in code up to MaxProfileCount, and Redraw makes the open list
				// show them.
				for (int i = 0; i < dev.MaxProfileCount; i++)
					dev.AddProfile("П" + i.ToString());
				list.Redraw();
				// At the limit, "Добавить..." answers with a message that OK dismisses, and no
				// profile is added.
				Answer(delegate { Choose(form, list, "Добавить..."); }, DialogResult.OK);
				Assert.Equal(dev.MaxProfileCount, dev.Profile.Count);

				SubMenuPanel props = Choose(form, list, "П0");
				Answer(delegate { Choose(form, props, "Удалить профиль "); }, DialogResult.Yes);
				List<string> rows = new List<string>();
				for (int i = 0; i < list.ItemsCount; i++)
					if (list.GetItem(i).Visible) rows.Add(list.GetItem(i).Name);
				// Only visible rows count; nine rows left after deleting П0 imply a limit of ten.
				Assert.Equal(new[] { "П1", "П2", "П3", "П4", "П5", "П6", "П7", "П8", "П9" }, rows);
			}
		}

		// Реле «Насос» платы DIO-2 из recorder.dat
		private static PeriferalsClass.Channal_class Relay(DeviceVariables dev)
		{
			foreach (PeriferalsClass p in dev.Periferals)
				foreach (PeriferalsClass.Channal_class c in p.Channal)
					if ((c.Type == 2) && (c.Name == "Насос")) return c;
			return null;
		}

		[Fact]
		public void ProfileValuesEditedShownLoadedIntoRecorderAndDeleted()
		{
			using (MainForm form = Form(rec, dirs))
			{
				DeviceVariables dev = form.Device;
				// The test starts from the simulator's configuration, so the first pen already has
				// the setpoint "Перегрев" and the trend "Быстрый рост".
				Assert.Equal(0, dev.LoadCOMProject());
				SubMenuPanel list = Choose(form, form.SelvetixMenu.menu.BaseNode, "Профили");
				Choose(form, list, "Добавить...");
				Choose(form, list, "Добавить...");
				Assert.Equal(2, dev.Profile.Count);

				// Selecting the first row and pressing Enter opens its property panel.
				list.SelectedIndex = 0;
				Press(form, Keys.Enter);
				SubMenuPanel props = list.GetItem(0).NextPanel;
				Set(form, props, "Имя профиля: ", "Зима");
				// Rows are named as object/element, e.g. the pen "Т котла" and its setpoint
				// "Перегрев"; Choose returns the submenu in which Set edits the row.
				Set(form, Choose(form, props, "Уставки "), "Т котла/Перегрев", "80");
				Press(form, Keys.Escape);
				Set(form, Choose(form, props, "Тренды "), "Т котла/Быстрый рост", "7.5");
				Press(form, Keys.Escape);
				SubMenuPanel relays = Choose(form, props, "Реле ");
				// ошибка в формуле - предупреждение, формула всё же сохраняется
				Assert.StartsWith(Constants_Enums.ErrFuncText, Answer(delegate { Set(form, relays, "Плата DIO-2/Насос", "D1 +"); }, DialogResult.OK)[0]);
				// The correct formula overwrites the faulty one that was saved above.
				Set(form, relays, "Плата DIO-2/Насос", "D1&D2");
				Press(form, Keys.Escape);
				Set(form, Choose(form, props, "События "), "Насос включён", "!D1");
				Press(form, Keys.Escape);

				PenClass.UstClass ust = (PenClass.UstClass)((PenClass)dev.Pen[0]).Ust[0];
				PeriferalsClass.Channal_class relay = Relay(dev);
				EventClass ev = (EventClass)dev.Event[1];
				// Editing the profile does not touch the objects: the setpoint still holds 95
				// until the profile is shown.
				Assert.Equal(95, ust.Value);
				// Showing the profile, answered with Yes and then OK, copies its values into the
				// objects.
				Answer(delegate { Choose(form, props, "Отобразить профиль "); }, DialogResult.Yes, DialogResult.OK);
				Assert.Equal(new object[] { "Зима", 80.0, 7.5, "D1&D2", "!D1" }, new object[] { ((ProfileClass)dev.Profile[0]).Name, ust.Value,
					((PenClass.TrendClass)((PenClass)dev.Pen[0]).Trend[0]).Value, relay.Calc, ev.Calc });

				// Loading writes the profile to the recorder; afterwards the info text reports it
				// and the progress bar is back at 0.
				Answer(delegate { Choose(form, props, "Загрузить профиль "); }, DialogResult.Yes, DialogResult.OK);
				Assert.Equal("Загрузка параметров завершена.", form.InfoLabel.Text);
				Assert.Equal(0, form.progressBar.Value);

				// удалённый профиль уносит свои значения из объектов
				Answer(delegate { Choose(form, props, "Удалить профиль "); }, DialogResult.Yes);
				// The remaining second profile, which has no name, moves to index 0, and each
				// setpoint keeps just one profile value.
				Assert.Equal("", ((ProfileClass)dev.Profile[0]).Name);
				Assert.Single(ust.ProfileValues);
				Assert.True(list.Visible && list.Focused);

				// прибор хранит записанные значения профиля
				Assert.Equal(0, dev.LoadCOMProject());
				Assert.Equal(new object[] { 80.0, "D1&D2", "!D1" }, new object[] { ((PenClass.UstClass)((PenClass)dev.Pen[0]).Ust[0]).Value,
					Relay(dev).Calc, ((EventClass)dev.Event[1]).Calc });
			}
		}
	}
}
