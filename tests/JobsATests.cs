using System;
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
	public class JobsATests
	{
		private static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		private static T Shown<T>() where T : Form
		{
			foreach (Form f in Application.OpenForms)
				if (f.Visible && (f is T)) return (T)f;
			return null;
		}

		// Выполняет open, отвечая на показанные им MessageBox ответами answers
		private static void Answer(Action open, params DialogResult[] answers)
		{
			Assert.Equal(answers.Length, AnswerForms(open, f => f.GetType().Name == "MessageBoxForm", Array.ConvertAll(answers, Result)));
		}

		// Открывает диалог ConnectDev пунктом «Проверка связи», выполняет в нём work и закрывает
		private static void InLinkDialog(MainForm form, Action<ConnectDev> work)
		{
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
			Field<NumericUpDown>(dlg, "AddrBox").Value = address;
			Field<Button>(dlg, "TestBtn").PerformClick();
			return Field<Label>(dlg, "AnswerLabel").Text;
		}

		private static void Wait(Thread t)
		{
			while (t.IsAlive)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Application.DoEvents();
		}

		private static bool[] Active(SubMenuPanel root)
		{
			bool[] a = new bool[root.ItemsCount];
			for (int i = 0; i < a.Length; i++)
				a[i] = root.GetItem(i).Active && ((root.GetItem(i).Style ?? root.Style).ItemFontColor != Color.Gray);
			return a;
		}

		private static MainForm Form(RecorderFixture rec)
		{
			MainForm form = new MainForm();
			form.Show();
			form.Device.ComId = rec.ComId;
			form.Device.DevAddress = RecorderFixture.Address;
			return form;
		}

		[Fact]
		public void ArrowsEscAndMouseMoveThroughMenuAndValuesShow()
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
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
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form.MenuPanel,
					new object[] { new MouseEventArgs(MouseButtons.Left, 1, r.X + 10, r.Y + r.Height / 2, 0) });
				Assert.Equal(4, root.SelectedIndex);
				Assert.True(root.GetItem(4).NextPanel.Focused);

				Press(form, Keys.Escape);
				Press(form, Keys.Up);
				Press(form, Keys.Up);
				Press(form, Keys.Enter);
				Choose(form, settings, "Настройки регистратора");
				MenuItemClass name = settings.GetItem(2).NextPanel.GetItem(0);
				Bitmap bmp = new Bitmap(form.MenuPanel.Width, form.MenuPanel.Height);
				form.MenuPanel.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
				Assert.Equal("Регистратор", name.GetValStr());
				int n = 0;
				for (int x = name.ValRect.Left; x < name.ValRect.Right; x++)
					for (int y = name.ValRect.Top; y < name.ValRect.Bottom; y++)
						if (bmp.GetPixel(x, y).ToArgb() == form.SelvetixMenu.menu.BaseMenuStyle.ItemFontSelValColor.ToArgb()) n++;
				Assert.True(n > 0);
			}
		}

		[Fact]
		public void ProgramSettingsOkRestylesMenuAndNextStartUsesThem()
		{
			string file = null;
			try
			{
				using (MainForm form = new MainForm())
				{
					form.Show();
					file = Path.Combine(form.Device.ProgrammDir, "Settings.selvetix");
					form.SelvetixMenu.ExecuteProperties();
					ProgProperties dlg = Shown<ProgProperties>();
					Field<ComboBox>(dlg, "ItemFontSize").SelectedIndex = 6;
					Field<ComboBox>(dlg, "BorderWidth").SelectedIndex = 4;
					Field<TextBox>(dlg, "PrjDir").Text = "/tmp/selvetix-projects";
					// образец меняется сразу, меню программы - по OK
					Assert.Equal(14, dlg.TestMenu.BaseMenuStyle.ItemFont.Size);
					Assert.Equal(10, form.SelvetixMenu.menu.BaseMenuStyle.ItemFont.Size);
					Field<Button>(dlg, "OkBtn").PerformClick();
					Assert.False(dlg.Visible);
					Assert.Equal(14, form.SelvetixMenu.menu.BaseMenuStyle.ItemFont.Size);
				}
				using (MainForm form = new MainForm())
				{
					form.Show();
					MenuStyleClass style = form.SelvetixMenu.menu.BaseMenuStyle;
					Assert.Equal(new object[] { 14f, 5, "/tmp/selvetix-projects" }, new object[] { style.ItemFont.Size, style.BorderWidth, form.Device.ProjectsDir });

					// подменю шире по шрифту пунктов, когда он больше шрифта выбранного пункта
					Choose(form, form.SelvetixMenu.menu.BaseNode, "Настройки");
					MenuItemClass item = form.SelvetixMenu.menu.BaseNode.GetItem(2).NextPanel.GetItem(9);
					Assert.Equal("Создать новую конфигурацию", item.Name);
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
			using (MainForm form = Form(rec))
			{
				string[] answer = new string[2];
				bool canFind = true;
				InLinkDialog(form, delegate(ConnectDev dlg)
				{
					Field<ComboBox>(dlg, "SpeedBox").SelectedIndex = 7;
					answer[0] = Test(dlg, RecorderFixture.Address + 1);
					canFind = Field<Button>(dlg, "FindBtn").Enabled;
					answer[1] = Test(dlg, RecorderFixture.Address);
				});
				form.Device.oCOM.Close();

				Assert.Equal(new[] { "Нет ответа от прибора", "Прибор ответил: SELVETIX-46 460123" }, answer);
				Assert.False(canFind);
				Assert.Equal("на связи - " + rec.PortName + " / 115200 / адрес 1", form.DevInfoLabel.Text);
				Assert.Equal(7, form.Device.OutCOM_BaudRate);
			}
		}

		[Fact]
		public void ReadGreysMenuOnLoadThreadAndRestoresItAfter()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec))
			{
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				Thread t;
				// поток чтения ждёт порт, пока проверяется серое меню
				lock (form.Device.oCOM)
				{
					Answer(delegate { Choose(form, root, "Чтение настроек"); }, DialogResult.Yes);
					t = form.SelvetixMenu.LoadThread;
					Assert.Equal(new[] { false, true, false, false, false }, Active(root));
				}

				Wait(t);
				Assert.Equal(new[] { true, true, true, true, true }, Active(root));
				Assert.Null(form.SelvetixMenu.LoadThread);
				Assert.Equal("Котельная 1", form.DeviceLabel.Text);
				Assert.Equal(3, form.Device.Pen.Count);
			}
		}

		[Fact]
		public void ReadStoppedByUserRestoresMenu()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec))
			{
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				Thread t;
				// поток чтения ждёт порт, пока его не прервут
				lock (form.Device.oCOM)
				{
					Answer(delegate { Choose(form, root, "Чтение настроек"); }, DialogResult.Yes);
					t = form.SelvetixMenu.LoadThread;
					Answer(delegate { Choose(form, root, "Чтение настроек"); }, DialogResult.Yes, DialogResult.OK);
				}

				Wait(t);
				Assert.Null(form.SelvetixMenu.LoadThread);
				Assert.Equal(new[] { true, true, true, true, true }, Active(root));
				Assert.True(form.Device.oCOM.stop);
			}
		}

		[Fact]
		public void WriteGreysMenuOnSaveThreadAndRecorderKeepsWhatWasWritten()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec))
			{
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				form.Device.Set_DeviceName("Котельная 5");
				Thread t;
				// поток записи ждёт порт, пока проверяется серое меню
				lock (form.Device.oCOM)
				{
					Answer(delegate { Choose(form, root, "Запись настроек"); }, DialogResult.Yes);
					t = form.SelvetixMenu.SaveThread;
					Assert.Equal(new[] { false, false, false, true, false }, Active(root));
				}

				Wait(t);
				Assert.Equal(new[] { true, true, true, true, true }, Active(root));
				Assert.Equal("Запись настроек завершена. Ошибок: 0", form.InfoLabel.Text);
				form.Device.Set_DeviceName("Другое");
				Assert.Equal(0, form.Device.LoadCOMProject());
				Assert.Equal("Котельная 5", form.Device.Name);
			}
		}

		[Fact]
		public void SearchFromLinkDialogRunsOnFindThread()
		{
			using (RecorderFixture rec = new RecorderFixture())
			using (MainForm form = Form(rec))
			{
				InLinkDialog(form, delegate(ConnectDev dlg)
				{
					Test(dlg, RecorderFixture.Address);
					Field<Button>(dlg, "FindBtn").PerformClick();
				});
				Wait(Threads.FindPeriferals_interface ?? new Thread(delegate() { }));
				form.Device.oCOM.Close();

				Assert.Equal(2, form.Device.FindState);
				Assert.Equal(3, form.Device.Periferals.Count);
				Assert.Equal("Найдено плат: 3", form.InfoLabel.Text);
			}
		}

		// Прибора на порту нет: запись сообщает об ошибке и возвращает меню, поиск - FindState 1
		[Fact]
		public void WithoutRecorderWriteAndSearchReportErrors()
		{
			MainForm form;
			using (RecorderFixture rec = new RecorderFixture())
				form = Form(rec);
			using (form)
			{
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				Answer(delegate { Choose(form, root, "Запись настроек"); }, DialogResult.Yes);
				Wait(form.SelvetixMenu.SaveThread ?? new Thread(delegate() { }));
				Assert.Equal(new[] { true, true, true, true, true }, Active(root));
				Assert.Equal("Ошибка открытия порта. Запись настроек невозможна.", form.InfoLabel.Text);

				Threads.StartFindThread();
				Wait(Threads.FindPeriferals_interface ?? new Thread(delegate() { }));
				Assert.Equal(1, form.Device.FindState);
				Assert.Contains("не открыт", form.Device.FindResult);
				Assert.Equal(0, form.Device.Progress);
			}
		}
	}
}
