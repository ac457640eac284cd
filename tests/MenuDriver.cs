using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MenuVALMETRA;
using Xunit;

namespace SELVETIX.Tests
{
	// Общие приёмы тестов: клавиши, пункты меню, ответы модальным окнам, временные папки
	internal static class MenuDriver
	{
		// Клавиши по очереди так, как их получает обработчик KeyDown элемента
		internal static void Press(Control c, params Keys[] keys)
		{
			foreach (Keys key in keys)
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(c, new object[] { new KeyEventArgs(key) });
		}

		// Выбор первого видимого пункта с текстом name (нет такого - строка «Добавить...») или по номеру
		// и Enter в окно; возвращает подменю пункта
		internal static SubMenuPanel Choose(MainForm form, SubMenuPanel panel, string name, int index = -1)
		{
			if (index < 0)
			{
				index = panel.ItemsCount;
				for (int i = panel.ItemsCount - 1; i >= 0; i--)
					if (panel.GetItem(i).Visible && (panel.GetItem(i).Name == name)) index = i;
			}
			panel.SelectedIndex = index;
			Press(form, Keys.Enter);
			MenuItemClass item = panel.GetItem(index);
			return item != null ? item.NextPanel : null;
		}

		// Главное меню → «Настройки» → пункт name
		internal static SubMenuPanel Settings(MainForm form, string name)
		{
			return Choose(form, Choose(form, form.SelvetixMenu.menu.BaseNode, "Настройки"), name);
		}

		// Ввод текста в открытый EditBox и Enter
		internal static void Edit(MainForm form, string text)
		{
			Assert.True(form.EditBox.Visible);
			form.EditBox.Text = text;
			Press(form.EditBox, Keys.Enter);
		}

		// Ввод текста в строке пункта
		internal static void Set(MainForm form, SubMenuPanel panel, string name, string text)
		{
			Choose(form, panel, name);
			Edit(form, text);
		}

		// Выбор строки index из списка пункта
		internal static void Pick(MainForm form, SubMenuPanel panel, string name, int index)
		{
			Choose(form, panel, name);
			Assert.True(form.comboBox1.Visible);
			form.comboBox1.SelectedIndex = index;
			Press(form.comboBox1, Keys.Enter);
		}

		// Окно выбора данных (немодальное): source строк вниз, Enter, data строк вниз, Enter
		internal static void ChooseData(MainForm form, int source, int data)
		{
			Form dlg = form.SelvetixMenu.AddDiskrForm;
			Assert.True(dlg.Visible);
			Application.DoEvents();
			for (int i = 0; i < source; i++) Press(dlg, Keys.Down);
			Press(dlg, Keys.Enter);
			for (int i = 0; i < data; i++) Press(dlg, Keys.Down);
			Press(dlg, Keys.Enter);
			Assert.False(dlg.Visible);
		}

		// Видимые пункты панели
		internal static string[] Shown(SubMenuPanel panel)
		{
			List<string> names = new List<string>();
			for (int i = 0; i < panel.ItemsCount; i++)
				if (panel.GetItem(i).Visible) names.Add(panel.GetItem(i).Name);
			return names.ToArray();
		}

		// Выполняет open; видимые окна, отобранные which, по очереди отдаются шагам steps;
		// возвращает, сколько шагов выполнено
		internal static int AnswerForms(Action open, Func<Form, bool> which, params Action<Form>[] steps)
		{
			int n = 0;
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms)
						if (f.Visible && which(f) && (n < steps.Length)) { steps[n++](f); return; }
				};
				timer.Start();
				open();
			}
			return n;
		}

		// Выполняет open; модальные окна, которые оно откроет, по очереди отдаются шагам steps
		internal static void Modal(Action open, params Action<Form>[] steps)
		{
			Assert.Equal(steps.Length, AnswerForms(open, f => f.Modal, steps));
		}

		// Выполняет open, отвечая по порядку answers на модальные MessageBox и окна выбора папки,
		// которые оно покажет; возвращает их тексты
		internal static List<string> Answer(Action open, params DialogResult[] answers)
		{
			List<string> texts = new List<string>();
			AnswerForms(open, f => f.Modal && (f.GetType().Name == "MessageBoxForm" || f.GetType().Name == "DialogForm"),
				Array.ConvertAll(answers, a => (Action<Form>)delegate (Form f)
				{
					texts.Add(f.GetType().Name == "MessageBoxForm" ? MessageText(f) : f.Text);
					f.DialogResult = a;
				}));
			return texts;
		}

		// Текст MessageBox (закрытое поле MessageBoxForm в Mono)
		internal static string MessageText(Form f)
		{
			return (string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
		}

		// Главное окно на порту имитатора; файл настроек программы пишется во временную папку
		internal static MainForm Form(RecorderFixture rec, List<string> dirs)
		{
			MainForm form = new MainForm();
			form.Show();
			form.Device.ComId = rec.ComId;
			form.Device.DevAddress = RecorderFixture.Address;
			form.Device.ProgrammDir = TempDir(dirs);
			return form;
		}

		// То, что элемент показывает при отрисовке
		internal static Bitmap Shot(Control c)
		{
			Bitmap bmp = new Bitmap(c.Width, c.Height);
			c.DrawToBitmap(bmp, new Rectangle(Point.Empty, c.Size));
			return bmp;
		}

		// Сколько точек цвета color в прямоугольнике r
		internal static int CountPixels(Bitmap bmp, Rectangle r, Color color)
		{
			int n = 0;
			for (int x = r.Left; x < r.Right; x++)
				for (int y = r.Top; y < r.Bottom; y++)
					if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
						n++;
			return n;
		}

		// Новая временная папка; её путь добавляется в dirs для удаления
		internal static string TempDir(List<string> dirs)
		{
			string d = Path.Combine(Path.GetTempPath(), "selvetix-" + Guid.NewGuid().ToString("N"));
			dirs.Add(d);
			return d;
		}

		// Удаляет папки, выданные TempDir
		internal static void DeleteDirs(List<string> dirs)
		{
			foreach (string d in dirs)
				if (Directory.Exists(d)) Directory.Delete(d, true);
		}
	}

	// Главное окно, открытое на время каждого теста класса, без связи с прибором
	public abstract class FormTests : IDisposable
	{
		protected readonly MainForm form = new MainForm();

		protected FormTests()
		{
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		// Список data дополняется add до max строк; последняя строка удаляется из подменю
		// «Данные для вычислений» панели props и пропадает из него
		protected void DeleteLastOfFullDataList(SubMenuPanel props, System.Collections.ArrayList data, int max, Action add)
		{
			while (data.Count < max)
				add();
			MenuDriver.Answer(delegate { MenuDriver.Choose(form, MenuDriver.Choose(form, props, "Данные для вычислений"), null, max - 1); }, DialogResult.Yes);
			Assert.Equal(max - 1, MenuDriver.Shown(MenuDriver.Choose(form, props, "Данные для вычислений")).Length);
			MenuDriver.Press(form, Keys.Escape);
		}
	}
}
