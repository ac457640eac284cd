using System;
using System.Collections.Generic;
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

		// Выбор пункта панели по тексту и Enter в окно
		internal static void Choose(MainForm form, SubMenuPanel panel, string name)
		{
			for (int i = 0; i < panel.ItemsCount; i++)
				if (panel.GetItem(i).Name == name) panel.SelectedIndex = i;
			Press(form, Keys.Enter);
		}

		// Ввод текста в открытый EditBox и Enter
		internal static void Edit(MainForm form, string text)
		{
			Assert.True(form.EditBox.Visible);
			form.EditBox.Text = text;
			Press(form.EditBox, Keys.Enter);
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

		// Шаг: закрыть окно ответом answer
		internal static Action<Form> Result(DialogResult answer)
		{
			return delegate (Form f) { f.DialogResult = answer; };
		}

		// Текст MessageBox (закрытое поле MessageBoxForm в Mono)
		internal static string MessageText(Form f)
		{
			return (string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
		}

		// Новая временная папка; её путь добавляется в dirs для удаления
		internal static string TempDir(List<string> dirs)
		{
			string d = Path.Combine(Path.GetTempPath(), "selvetix-" + Guid.NewGuid().ToString("N"));
			dirs.Add(d);
			return d;
		}
	}
}
