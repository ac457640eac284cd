using System;
using System.Windows.Forms;
using MenuVALMETRA;
using SELVETIX.Variables;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Платы и каналы, релейные и токовые выходы, формулы - через меню главного окна
	public class JobsCTests : IDisposable
	{
		private readonly MainForm form = new MainForm();
		private string shown;                  // текст показанного MessageBox

		public JobsCTests()
		{
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		// Выбор пункта по тексту (или по номеру) и Enter в окно; возвращает открытую им панель
		private SubMenuPanel Choose(SubMenuPanel panel, string name, int index = -1)
		{
			for (int i = 0; i < panel.ItemsCount; i++)
				if (panel.GetItem(i).Name == name) index = i;
			panel.SelectedIndex = index;
			Press(form, Keys.Enter);
			MenuItemClass item = panel.GetItem(index);
			return item != null ? item.NextPanel : null;
		}

		private SubMenuPanel Settings(string name)
		{
			return Choose(Choose(form.SelvetixMenu.menu.BaseNode, "Настройки"), name);
		}

		private void PickFromList(int index)
		{
			Assert.True(form.comboBox1.Visible);
			form.comboBox1.SelectedIndex = index;
			Press(form.comboBox1, Keys.Enter);
		}

		// Выполняет action, отвечая answer на MessageBox, который оно покажет; текст - в shown
		private void Answer(DialogResult answer, Action action)
		{
			shown = null;
			AnswerForms(action, f => f.GetType().Name == "MessageBoxForm", delegate (Form f) { shown = MessageText(f); f.DialogResult = answer; });
		}

		// Окно выбора данных: Enter - в колонку данных, Down x down, Enter - выбор
		private void ChooseData(int down)
		{
			Form dlg = form.SelvetixMenu.AddDiskrForm;
			Assert.True(dlg.Visible);
			Application.DoEvents();
			Press(dlg, Keys.Enter);
			for (int i = 0; i < down; i++)
				Press(dlg, Keys.Down);
			Press(dlg, Keys.Enter);
			Assert.False(dlg.Visible);
		}

		private PeriferalsClass Board(params string[] types)
		{
			PeriferalsClass board = form.Device.AddPeriferal("DIO");
			foreach (string t in types)
				board.AddChannal(t);
			return board;
		}

		[Fact]
		public void BoardsAddedRenamedRetypedAndDeleted()
		{
			SubMenuPanel list = Choose(Settings("Настройки регистратора"), "Устройства ввода / вывода");
			Choose(list, "Добавить...", list.ItemsCount);
			Choose(list, "Добавить...", list.ItemsCount);
			Assert.Equal(new[] { "Новое устройство ", "Новое устройство " }, Shown(list));

			SubMenuPanel board = Choose(list, null, 1);
			PeriferalsClass second = (PeriferalsClass)form.Device.Periferals[1];
			Choose(board, "Имя : ");
			Edit(form, "AO");
			Choose(board, "Имя : ");
			Edit(form, "");
			Assert.Equal("AO", second.Name);

			Choose(board, "Тип : ");
			Answer(DialogResult.Yes, delegate { PickFromList(3); });
			Assert.Equal(Constants_Enums.ChangePerifTypeStrText, shown);
			Assert.Equal(42, second.Type);
			SubMenuPanel channels = Choose(board, "Каналы ");
			Assert.Equal(new[] { "Ток. выход 1", "Ток. выход 2", "Ток. выход 3", "Ток. выход 4", "Ток. выход 5", "Ток. выход 6" }, Shown(channels));

			Press(form, Keys.Escape);
			Answer(DialogResult.Yes, delegate { Choose(board, "Удалить устройство "); });
			Assert.True(second.Deleted);
			Assert.Equal(new[] { "Новое устройство " }, Shown(list));
		}

		[Fact]
		public void ChannelParametersEditedAndCopiedToChannelOfSameType()
		{
			PeriferalsClass dio = Board("0", "0", "2");
			SubMenuPanel channels = Choose(Choose(Choose(Settings("Настройки регистратора"), "Устройства ввода / вывода"), null, 0), "Каналы ");
			SubMenuPanel chan = Choose(channels, null, 2);
			Assert.Equal(new[] { "Имя : ", "Номер : ", "Тип : " }, Shown(chan));
			// после реле у аналогового входа снова все пункты, и "Копировать "
			Press(form, Keys.Escape);
			Choose(channels, null, 0);
			Assert.Contains("Копировать ", Shown(chan));

			Choose(chan, "Диапазон макс. : ");
			Edit(form, "250");
			Choose(chan, "Тип датчика : ");
			PickFromList(6);
			Choose(chan, "Количество усреднений : ");
			Edit(form, "0");
			PeriferalsClass.Channal_class src = (PeriferalsClass.Channal_class)dio.Channal[0];
			Assert.Equal(new object[] { 250.0, (byte)6, (byte)1 }, new object[] { src.DiapMax, src.typedat, src.Usr });
			Assert.Contains("1-100", form.InfoLabel.Text);

			SubMenuPanel copy = Choose(chan, "Копировать ");
			Assert.Equal(new[] { "DIO / Аналог. вход 2" }, Shown(copy));
			Answer(DialogResult.Yes, delegate { Choose(copy, null, 0); });
			PeriferalsClass.Channal_class dst = (PeriferalsClass.Channal_class)dio.Channal[1];
			Assert.Equal(new object[] { 250.0, (byte)6 }, new object[] { dst.DiapMax, dst.typedat });
		}

		[Fact]
		public void RelayDataFormulaProfileValueAndMajority()
		{
			Board("1", "1", "2", "2");
			form.Device.AddProfile("Зима");
			SubMenuPanel relays = Settings("Релейные выходы");
			Assert.Equal(new[] { "Реле 1", "Реле 2" }, Shown(relays));
			SubMenuPanel relay = Choose(relays, null, 1);
			PeriferalsClass.Channal_class ch = (PeriferalsClass.Channal_class)relays.GetItem(1).ItemObject;

			SubMenuPanel data = Choose(relay, "Данные для вычислений");
			Choose(data, "Добавить...", data.ItemsCount);
			ChooseData(1);
			Choose(data, "Добавить...", data.ItemsCount);
			ChooseData(0);
			Assert.Equal(new[] { "DIO | Дискр. вход 2", "DIO | Дискр. вход 1" }, Shown(data));
			Answer(DialogResult.Yes, delegate { Choose(data, null, 0); });
			Assert.Equal("DIO | Дискр. вход 1", ((DPenClass)ch.Data[0]).Name);
			Assert.Single(ch.Data);

			Choose(relay, "Расчёт");
			Edit(form, "!D1 | D2");
			Choose(relay, "Мажоритарная логика");
			PickFromList(1);
			Choose(Choose(relay, "Профили: "), null, 0);
			Edit(form, "D1 & 0");
			Assert.Equal(new[] { "!D1 | D2", "MAJOR", "D1 & 0" }, new[] { ch.Calc, ch.Get_sMajor(), ((ProfileValClass)ch.ProfileValues[0]).StrValue });
		}

		[Fact]
		public void AnalogOutputDataFormulaTypeAndRange()
		{
			Board("1", "3", "3");
			SubMenuPanel outputs = Settings("Аналоговые выходы");
			Assert.Equal(new[] { "Ток. выход 1", "Ток. выход 2" }, Shown(outputs));
			SubMenuPanel pvi = Choose(outputs, null, 1);
			Assert.Equal("Токовый выход: Ток. выход 2", pvi.Name);
			PeriferalsClass.Channal_class ch = (PeriferalsClass.Channal_class)outputs.GetItem(1).ItemObject;

			SubMenuPanel data = Choose(pvi, "Данные для вычислений");
			Choose(data, "Добавить...", data.ItemsCount);
			ChooseData(0);
			Press(form, Keys.Escape);
			Choose(pvi, "Расчёт : ");
			Edit(form, "(D1 + 1) * 50");
			Choose(pvi, "Тип токового выхода : ");
			PickFromList(2);
			Choose(pvi, "Верх диап. преобразования : ");
			Edit(form, "20");
			Choose(pvi, "Низ диап. преобразования : ");
			Edit(form, "abc");

			Assert.Equal("DIO | Дискр. вход 1", ((DPenClass)ch.Data[0]).Name);
			Assert.Equal(new object[] { "(D1 + 1) * 50", "4-20 мА", 20.0, 0.0 }, new object[] { ch.Calc, ch.Get_SPVIType(), ch.dPH, ch.dPL });
			Assert.Contains("dPL", form.InfoLabel.Text);
		}

		[Fact]
		public void WrongFormulaIsKeptAndWarnedWithItsError()
		{
			Board("2");
			SubMenuPanel relay = Choose(Settings("Релейные выходы"), null, 0);
			PeriferalsClass.Channal_class ch = (PeriferalsClass.Channal_class)relay.ParentItem.ItemObject;

			Choose(relay, "Расчёт");
			Answer(DialogResult.OK, delegate { Edit(form, "D1 +"); });
			Assert.Equal(Constants_Enums.ErrFuncText + "Пропущен операнд (позиция 5)", shown);
			Assert.Equal("D1 +", ch.Calc);

			Choose(relay, "Расчёт");
			Answer(DialogResult.OK, delegate { Edit(form, "D1 + 1"); });
			Assert.Null(shown);
			Assert.Equal("D1 + 1", ch.Calc);
		}
	}
}
