/*
 * Drives a real MainForm the way a user does, through MenuDriver's key presses, menu choices and
 * scripted message box answers, and reaches dialog controls by their private field names. Tests
 * that need a recorder create their own RecorderFixture and build the form with Form. Reading,
 * writing and board search run on worker threads. The tests hold the oCOM lock to stop a worker at
 * the port while they check the greyed menu. They then pump window messages with Wait until the
 * worker has ended and the window thread has applied its queued updates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MenuVALMETRA;
using SELVETIX.Variables;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Запуск и меню, настройки программы, проверка связи, чтение и запись настроек, поиск плат
	public class JobsATests : IDisposable
	{
		private readonly List<string> dirs = new List<string>();

		public void Dispose()
		{
			DeleteDirs(dirs);
		}

		/// <summary>
		/// Reads a private instance field by name through reflection; with a wrong name GetField
		/// returns null and the call throws.
		/// </summary>
		private static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		private static T Shown<T>() where T : Form
		{
			// Returns the first visible open form of type T, or null when none is shown.
			foreach (Form f in Application.OpenForms)
				if (f.Visible && (f is T)) return (T)f;
			return null;
		}

		// Открывает диалог ConnectDev пунктом «Проверка связи», выполняет в нём work и закрывает
		private static void InLinkDialog(MainForm form, Action<ConnectDev> work)
		{
			// The timer runs on the window thread and starts before the menu item is chosen, so
			// its ticks can find the dialog while Choose is still busy with it. It stops on the
			// first tick that sees the dialog, so work runs only once, and closing the dialog lets
			// Choose return.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					ConnectDev dlg = Shown<ConnectDev>();
					if (dlg == null) return;
					timer.Stop();
					work(dlg);
					dlg.Close();
				};
				timer.Start();
				Choose(form, form.SelvetixMenu.menu.BaseNode, "Проверка связи");
			}
		}

		private static string Test(ConnectDev dlg, int address)
		{
			// Sets the address, runs the check and returns what the dialog shows as the answer.
			Field<NumericUpDown>(dlg, "AddrBox").Value = address;
			Field<Button>(dlg, "TestBtn").PerformClick();
			return Field<Label>(dlg, "AnswerLabel").Text;
		}

		private static void Wait(Thread t)
		{
			// DoEvents keeps the window thread handling messages, so a worker that waits on the
			// window thread can go on and end.
			while (t.IsAlive)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			// One more pass applies the updates the worker queued for the window just before it
			// ended.
			Application.DoEvents();
		}

		private static bool[] Active(SubMenuPanel root)
		{
			bool[] a = new bool[root.ItemsCount];
			for (int i = 0; i < a.Length; i++)
				a[i] = root.GetItem(i).Active && ((root.GetItem(i).Style ?? root.Style).ItemFontColor != Color.Gray);
			return a;
		}

		[Fact]
		public void ArrowsEscAndMouseMoveThroughMenuAndValuesShow()
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				// Two Down presses from the first item select item 2; Enter opens its submenu and
				// gives it focus.
				Press(form, Keys.Down);
				Press(form, Keys.Down);
				Press(form, Keys.Enter);
				SubMenuPanel settings = root.GetItem(2).NextPanel;
				Assert.True(settings.Visible && settings.Focused);
				Press(form, Keys.Escape);
				Assert.False(settings.Visible);
				Assert.True(root.Focused);

				// щелчок по «Профили» выбирает пункт и открывает его подменю
				Rectangle r = root.GetItem(4).Rect;
				// OnMouseDown is protected, so it is invoked by reflection at a point 10 pixels
				// into item 4, halfway down the row.
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form.MenuPanel,
					new object[] { new MouseEventArgs(MouseButtons.Left, 1, r.X + 10, r.Y + r.Height / 2, 0) });
				Assert.Equal(4, root.SelectedIndex);
				Assert.True(root.GetItem(4).NextPanel.Focused);

				Press(form, Keys.Escape);
				// The selection is back at item 4, so two Up presses return to item 2, the
				// settings submenu.
				Press(form, Keys.Up);
				Press(form, Keys.Up);
				Press(form, Keys.Enter);
				Choose(form, settings, "Настройки регистратора");
				MenuItemClass name = settings.GetItem(2).NextPanel.GetItem(0);
				Assert.Equal("Регистратор", name.GetValStr());
				// The value is drawn: at least one pixel inside its rectangle has the
				// selected-value color.
				Assert.True(CountPixels(Shot(form.MenuPanel), name.ValRect, form.SelvetixMenu.menu.BaseMenuStyle.ItemFontSelValColor) > 0);
			}
		}

		[Fact]
		public void ProgramSettingsOkRestylesMenuAndNextStartUsesThem()
		{
			// Path of the settings file that the OK button writes; the finally block removes it so
			// later tests start from the defaults.
			string file = null;
			try
			{
				using (MainForm form = new MainForm())
				{
					form.Show();
					file = Path.Combine(form.Device.ProgrammDir, "Settings.selvetix");
					form.SelvetixMenu.ExecuteProperties();
					ProgProperties dlg = Shown<ProgProperties>();
					// As the asserts below show, font size index 6 gives 14, style index 1 gives
					// Italic and border index 4 gives width 5.
					Field<ComboBox>(dlg, "ItemFontSize").SelectedIndex = 6;
					Field<ComboBox>(dlg, "ItemFontStyle").SelectedIndex = 1;
					Field<ComboBox>(dlg, "BorderWidth").SelectedIndex = 4;
					Field<Infragistics.Win.UltraWinEditors.UltraColorPicker>(dlg, "MenuColor").Color = Color.Khaki;
					Field<TextBox>(dlg, "PrjDir").Text = "/tmp/selvetix-projects";
					Field<CheckBox>(dlg, "chAutoLoad").Checked = true;
					// The project name and address are changed directly, so the next start shows
					// which of them are stored.
					form.Device.PrjName = "/tmp/selvetix-projects/boiler";
					form.Device.DevAddress = 9;
					// образец меняется сразу, меню программы - по OK
					Assert.Equal(14, dlg.TestMenu.BaseMenuStyle.ItemFont.Size);
					Assert.Equal(10, form.SelvetixMenu.menu.BaseMenuStyle.ItemFont.Size);
					Field<Button>(dlg, "OkBtn").PerformClick();
					Assert.False(dlg.Visible);
					Assert.Equal(14, form.SelvetixMenu.menu.BaseMenuStyle.ItemFont.Size);
				}
				// A second form reads the stored settings when it starts.
				using (MainForm form = new MainForm())
				{
					form.Show();
					MenuStyleClass style = form.SelvetixMenu.menu.BaseMenuStyle;
					Assert.Equal(new object[] { 14f, FontStyle.Italic, 5, Color.Khaki.ToArgb(), "/tmp/selvetix-projects", "/tmp/selvetix-projects/boiler", true },
						new object[] { style.ItemFont.Size, style.ItemFont.Style, style.BorderWidth, form.MenuPanel.BackColor.ToArgb(), form.Device.ProjectsDir, form.Device.PrjName, form.Device.LoadLastProject });
					// настройки связи берутся только с LoadLastDevSettings
					Assert.Equal(1, form.Device.DevAddress);

					// подменю шире по шрифту пунктов, когда он больше шрифта выбранного пункта
					Choose(form, form.SelvetixMenu.menu.BaseNode, "Настройки");
					MenuItemClass item = form.SelvetixMenu.menu.BaseNode.GetItem(2).NextPanel.GetItem(9);
					Assert.Equal("Создать новую конфигурацию", item.Name);
					// After the left offset, half the row height and 6 pixels are subtracted, the
					// row must still be wide enough for the name measured at size 14.
					using (Font f = new Font(FontFamily.GenericSansSerif, 14, style.ItemFont.Style))
					using (Graphics g = form.MenuPanel.CreateGraphics())
						Assert.True(item.Rect.Width - style.ItemsLeftBrOffset - item.Rect.Height / 2 - 6 >= g.MeasureString(item.Name, f).Width);
				}
			}
			finally
			{
				if (file != null) File.Delete(file);
			}
		}

		[Fact]
		public void LinkCheckShowsAnswerAndStatusLabel()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec, dirs))
			{
				string[] answer = new string[2];
				byte[] mode = new byte[2];
				bool canFind = true, closed = false;
				InLinkDialog(form, delegate(ConnectDev dlg)
				{
					// Speed index 7 is chosen in the dialog and ends up in OutCOM_BaudRate.
					Field<ComboBox>(dlg, "SpeedBox").SelectedIndex = 7;
					// The first check goes to an address that nobody answers: the mode turns
					// NoLink, the port is marked stopped and board search is disabled. The second
					// check goes to the simulator's address and gives the mode Right.
					answer[0] = Test(dlg, RecorderFixture.Address + 1);
					mode[0] = form.Device.MODE;
					closed = form.Device.oCOM.stop;
					canFind = Field<Button>(dlg, "FindBtn").Enabled;
					answer[1] = Test(dlg, RecorderFixture.Address);
					mode[1] = form.Device.MODE;
				});
				// The port opened by the second check is closed here.
				form.Device.oCOM.Close();

				Assert.Equal(new[] { "Нет ответа от прибора", "Прибор ответил: SELVETIX-46 460123" }, answer);
				Assert.Equal(new[] { (byte)Device_MODE.NoLink, (byte)Device_MODE.Right }, mode);
				Assert.False(canFind);
				Assert.True(closed);
				Assert.Equal("на связи - " + rec.PortName + " / 115200 / адрес 1", form.DevInfoLabel.Text);
				Assert.Equal(7, form.Device.OutCOM_BaudRate);
			}
		}

		[Fact]
		public void ReadGreysMenuOnLoadThreadAndRestoresItAfter()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec, dirs))
			{
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				// интервал ожидания, который программа не разберёт: чтение насчитает одну ошибку
				Assert.True(form.Device.oCOM.Open(rec.PortName, 9600, 1000));
				Assert.True(Threads.intCOM_thread.WriteParameters(":1;38;000017;abc;"));
				// The port is opened only for this write and is closed again, so the read thread
				// can open it itself.
				form.Device.oCOM.Close();
				Thread t;
				// поток чтения ждёт порт, пока проверяется серое меню
				lock (form.Device.oCOM)
				{
					// Answer confirms with Yes. The read thread then blocks on the oCOM lock held
					// here, so only the second item stays available; choosing it again stops the
					// read, as the next test shows.
					Answer(delegate { Choose(form, root, "Чтение настроек"); }, DialogResult.Yes);
					t = form.SelvetixMenu.LoadThread;
					Assert.Equal(new[] { false, true, false, false, false }, Active(root));
				}

				// меню и метку возвращает поток окна, не поток чтения
				t.Join();
				// Join shows that the thread has ended, yet the menu stays grey until Wait pumps
				// the window messages.
				Assert.Equal(new[] { false, true, false, false, false }, Active(root));
				Wait(t);
				Assert.Equal(new[] { true, true, true, true, true }, Active(root));
				Assert.Null(form.SelvetixMenu.LoadThread);
				// The name and objects come from the configuration the simulator stores.
				Assert.Equal("Котельная 1", form.DeviceLabel.Text);
				Assert.Equal(3, form.Device.Pen.Count);
				Assert.Equal(new[] { "D1", "D1" }, new[] { ((PenClass)form.Device.Pen[0]).Func.Function, ((ReportClass)form.Device.Report[0]).Func.Function });
				// The interval that cannot be parsed is counted as the single error.
				Assert.Equal("Чтение настроек завершено. Ошибок: 1", form.InfoLabel.Text);
			}
		}

		[Fact]
		public void ReadStoppedByUserRestoresMenu()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec, dirs))
			{
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				Thread t;
				// поток чтения ждёт порт, пока его не прервут
				lock (form.Device.oCOM)
				{
					Answer(delegate { Choose(form, root, "Чтение настроек"); }, DialogResult.Yes);
					t = form.SelvetixMenu.LoadThread;
					// Choosing the same item while the read runs asks to stop it: Yes confirms and
					// OK dismisses the message that follows.
					Answer(delegate { Choose(form, root, "Чтение настроек"); }, DialogResult.Yes, DialogResult.OK);
				}

				Wait(t);
				Assert.Null(form.SelvetixMenu.LoadThread);
				Assert.Equal(new[] { true, true, true, true, true }, Active(root));
				// The stop flag on the port stays set after the thread ends.
				Assert.True(form.Device.oCOM.stop);
			}
		}

		[Fact]
		public void WriteGreysMenuOnSaveThreadAndRecorderKeepsWhatWasWritten()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec, dirs))
			{
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				DeviceVariables dev = form.Device;
				// имитатор хранит небольшую конфигурацию (stubs/recorder.dat) и отдаёт её целиком
				Assert.Equal(0, dev.LoadCOMProject());
				Assert.Equal(new[] { 3, 3, 2, 2, 2, 1 }, new[] { dev.Periferals.Count, dev.Pen.Count, dev.Event.Count, dev.Screen.Count, dev.Users.Count, dev.Report.Count });
				Assert.Equal("Перегрев", ((PenClass.UstClass)((PenClass)dev.Pen[0]).Ust[0]).Name);
				// There is one edit in each kind of object, so the file comparison below covers
				// all of them after a write and a fresh read.
				dev.Set_DeviceName("Котельная 5");
				dev.Set_WaitTime("20");
				dev.Set_IPaddress("10.0.0.7");
				((PeriferalsClass.Channal_class)((PeriferalsClass)dev.Periferals[0]).Channal[1]).Set_DiapMax("250");
				((PenClass.UstClass)((PenClass)dev.Pen[0]).Ust[1]).Set_Value("42.5");
				((PenClass.TrendClass)((PenClass)dev.Pen[0]).Trend[0]).Set_TimeTrend("90");
				((EventClass)dev.Event[1]).Set_Name("Насос работает");
				((ScreenClass)dev.Screen[1]).Set_Type((byte)Screen_Type.Histogram);
				((Identify_User_class.UserClass)dev.Users[1]).Setstr_Pass("2222");
				((ReportClass)dev.Report[0]).Set_Razm("м3/ч");
				dev.Set_StartScreen(1);
				Thread t;
				// поток записи ждёт порт, пока проверяется серое меню
				lock (form.Device.oCOM)
				{
					Answer(delegate { Choose(form, root, "Запись настроек"); }, DialogResult.Yes);
					t = form.SelvetixMenu.SaveThread;
					// Only the fourth item stays available while writing.
					Assert.Equal(new[] { false, false, false, true, false }, Active(root));
				}

				t.Join();
				Assert.Equal(new[] { false, false, false, true, false }, Active(root));
				Wait(t);
				Assert.Equal(new[] { true, true, true, true, true }, Active(root));
				Assert.Equal("Запись настроек завершена. Ошибок: 0", form.InfoLabel.Text);
				// прочитанное из прибора совпадает с записанным файл в файл
				string a = TempDir(dirs), b = TempDir(dirs);
				Assert.True(dev.SaveProject(a, true));
				// Reading the recorder again replaces the objects with what it stored, so equal
				// files show that every edit reached it.
				Assert.Equal(0, dev.LoadCOMProject());
				Assert.True(dev.SaveProject(b, true));
				Assert.Equal(DeviceVariablesTests.Files(a), DeviceVariablesTests.Files(b));
			}
		}

		[Fact]
		public void SearchFromLinkDialogRunsOnFindThread()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec, dirs))
			{
				DeviceVariables dev = form.Device;
				// A board added by hand must be marked deleted by the search.
				PeriferalsClass old = dev.AddPeriferal("Старая плата");
				InLinkDialog(form, delegate(ConnectDev dlg)
				{
					Test(dlg, RecorderFixture.Address);
					Field<Button>(dlg, "FindBtn").PerformClick();
				});
				// The search thread field may already be null; an unstarted empty thread is not
				// alive, so Wait then pumps messages only once.
				Wait(Threads.FindPeriferals_interface ?? new Thread(delegate() { }));
				dev.oCOM.Close();

				// платы заменены теми, что ответили
				Assert.True(old.Deleted);
				Assert.Equal(new[] { "Плата AI-1", "Плата DIO-2", "Плата AO-3" },
					new[] { ((PeriferalsClass)dev.Periferals[0]).Name, ((PeriferalsClass)dev.Periferals[1]).Name, ((PeriferalsClass)dev.Periferals[2]).Name });
				Assert.Equal(3, dev.Periferals.Count);
				// Index follows list position: the third board has index 2.
				Assert.Equal(2, ((PeriferalsClass)dev.Periferals[2]).Index);
				// After a successful search FindState is 2 and the progress is back at 0.
				Assert.Equal(new object[] { 2, 0, "Найдено плат: 3" }, new object[] { dev.FindState, dev.Progress, form.InfoLabel.Text });
			}
		}

		// Прибора на порту нет: запись сообщает об ошибке и возвращает меню, поиск - FindState 1
		[Fact]
		public void WithoutRecorderWriteAndSearchReportErrors()
		{
			// The fixture is disposed right after the form is built, so the form keeps the port
			// name but the port cannot be opened.
			MainForm form;
			using (RecorderFixture rec = new RecorderFixture())
				form = Form(rec, dirs);
			using (form)
			{
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				Answer(delegate { Choose(form, root, "Запись настроек"); }, DialogResult.Yes);
				Wait(form.SelvetixMenu.SaveThread ?? new Thread(delegate() { }));
				Assert.Equal(new[] { true, true, true, true, true }, Active(root));
				Assert.Equal("Ошибка открытия порта. Запись настроек невозможна.", form.InfoLabel.Text);

				// The search is started directly, without the dialog; it reports in FindResult
				// that the port is not open.
				Threads.StartFindThread();
				Wait(Threads.FindPeriferals_interface ?? new Thread(delegate() { }));
				Assert.Equal(1, form.Device.FindState);
				Assert.Contains("не открыт", form.Device.FindResult);
				Assert.Equal(0, form.Device.Progress);
			}
		}
	}
}
