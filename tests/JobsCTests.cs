/*
 * Drives the main window's settings menu to check I/O boards and their channels, relay outputs,
 * current outputs and calculation formulas against the device model objects they edit. Each test
 * builds its starting state either through the menu or directly on form.Device, then walks panels
 * with the MenuDriver calls and asserts two things: the rows a panel shows and the fields of the
 * model objects behind them. Confirmation and error dialogs go through Answer, which is given the
 * dialog result to reply with; its returned list is compared with the expected message texts. The
 * form comes from the FormTests base class.
 */
using System.Windows.Forms;
using MenuVALMETRA;
using SELVETIX.Variables;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Платы и каналы, релейные и токовые выходы, формулы - через меню главного окна
	public class JobsCTests : FormTests
	{
		/// <summary>
		/// Adds a "DIO" board straight to the model, bypassing the menu, and appends one channel
		/// per type string in argument order. Channel index i in a test therefore matches the i-th
		/// argument.
		/// </summary>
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
			// Choosing the list twice with a null item name produces two default-named rows, as
			// the next assertion shows.
			SubMenuPanel list = Choose(form, Settings(form, "Настройки регистратора"), "Устройства ввода / вывода");
			Choose(form, list, null);
			Choose(form, list, null);
			Assert.Equal(new[] { "Новое устройство ", "Новое устройство " }, Shown(list));

			// The row at index 1 is opened, and its model object is taken from Periferals[1] so
			// that later edits can be checked on the object itself.
			SubMenuPanel board = Choose(form, list, null, 1);
			PeriferalsClass second = (PeriferalsClass)form.Device.Periferals[1];
			Set(form, board, "Имя : ", "AO");
			// An empty name is not stored: the name stays "AO".
			Set(form, board, "Имя : ", "");
			Assert.Equal("AO", second.Name);

			// Picking type 3 asks for confirmation. After a Yes, the model holds type code 42 and
			// the channel list is rebuilt as six current outputs.
			Assert.Equal(new[] { Constants_Enums.ChangePerifTypeStrText }, Answer(delegate { Pick(form, board, "Тип : ", 3); }, DialogResult.Yes));
			Assert.Equal(42, second.Type);
			SubMenuPanel channels = Choose(form, board, "Каналы ");
			Assert.Equal(new[] { "Ток. выход 1", "Ток. выход 2", "Ток. выход 3", "Ток. выход 4", "Ток. выход 5", "Ток. выход 6" }, Shown(channels));

			// Escape leaves the channel list, so the delete item is chosen on the board panel.
			Press(form, Keys.Escape);
			Answer(delegate { Choose(form, board, "Удалить устройство "); }, DialogResult.Yes);
			Assert.True(second.Deleted);
			Assert.Equal(new[] { "Новое устройство " }, Shown(list));

			// из полного списка удаляется последняя плата, и её строка пропадает
			while (form.Device.Periferals.Count < form.Device.MaxPeriferalsCount)
				form.Device.AddPeriferal("P" + form.Device.Periferals.Count);
			// Boards added directly to the model appear only after Redraw rebuilds the list. Names
			// come from the count before each add: the first added is P1 because the deleted board
			// was removed from Periferals. The loop stops after P7, at a count of 8.
			list.Redraw();
			// Deleting P7, the last board of the full list, leaves seven rows.
			Answer(delegate { Choose(form, Choose(form, list, "P7"), "Удалить устройство "); }, DialogResult.Yes);
			Assert.Equal(new[] { "Новое устройство ", "P1", "P2", "P3", "P4", "P5", "P6" }, Shown(list));
		}

		[Fact]
		public void ChannelParametersEditedAndCopiedToChannelOfSameType()
		{
			// Channels 0 and 1 are analog inputs, and channel 2 (type "2") shows only name, number
			// and type.
			PeriferalsClass dio = Board("0", "0", "2");
			SubMenuPanel channels = Choose(form, Choose(form, Choose(form, Settings(form, "Настройки регистратора"), "Устройства ввода / вывода"), null, 0), "Каналы ");
			SubMenuPanel chan = Choose(form, channels, null, 2);
			Assert.Equal(new[] { "Имя : ", "Номер : ", "Тип : " }, Shown(chan));
			// после реле у аналогового входа снова все пункты, и "Копировать "
			Press(form, Keys.Escape);
			// The same chan panel is refilled for the newly chosen channel, so Shown(chan)
			// reflects channel 0.
			Choose(form, channels, null, 0);
			Assert.Contains("Копировать ", Shown(chan));

			Set(form, chan, "Диапазон макс. : ", "250");
			Pick(form, chan, "Тип датчика : ", 6);
			// An averaging count of 0 ends up as 1 in Usr, and the info label names the 1-100
			// range.
			Set(form, chan, "Количество усреднений : ", "0");
			PeriferalsClass.Channal_class src = (PeriferalsClass.Channal_class)dio.Channal[0];
			Assert.Equal(new object[] { 250.0, (byte)6, (byte)1 }, new object[] { src.DiapMax, src.typedat, src.Usr });
			Assert.Contains("1-100", form.InfoLabel.Text);

			// The copy list offers only the other analog input: neither the relay channel nor the
			// source itself. Only DiapMax and typedat are checked on the copy.
			SubMenuPanel copy = Choose(form, chan, "Копировать ");
			Assert.Equal(new[] { "DIO / Аналог. вход 2" }, Shown(copy));
			Answer(delegate { Choose(form, copy, null, 0); }, DialogResult.Yes);
			PeriferalsClass.Channal_class dst = (PeriferalsClass.Channal_class)dio.Channal[1];
			Assert.Equal(new object[] { 250.0, (byte)6 }, new object[] { dst.DiapMax, dst.typedat });
		}

		[Fact]
		public void RelayDataFormulaProfileValueAndMajority()
		{
			// Two discrete inputs and two relays; the relay list shows only the type "2" channels,
			// numbered from 1.
			Board("1", "1", "2", "2");
			form.Device.AddProfile("Зима");
			SubMenuPanel relays = Settings(form, "Релейные выходы");
			Assert.Equal(new[] { "Реле 1", "Реле 2" }, Shown(relays));
			SubMenuPanel relay = Choose(form, relays, null, 1);
			PeriferalsClass.Channal_class ch = (PeriferalsClass.Channal_class)relays.GetItem(1).ItemObject;

			SubMenuPanel data = Choose(form, relay, "Данные для вычислений");
			Choose(form, data, null);
			// ChooseData(form, 0, 1) takes item 1 of source 0 (discrete input 2), and the next
			// call takes input 1. Rows keep the order in which they were added.
			ChooseData(form, 0, 1);
			Choose(form, data, null);
			ChooseData(form, 0, 0);
			Assert.Equal(new[] { "DIO | Дискр. вход 2", "DIO | Дискр. вход 1" }, Shown(data));
			// Removing row 0 drops input 2, leaving input 1 as the only entry.
			Answer(delegate { Choose(form, data, null, 0); }, DialogResult.Yes);
			Assert.Equal("DIO | Дискр. вход 1", ((DPenClass)ch.Data[0]).Name);
			Assert.Single(ch.Data);
			DeleteLastOfFullDataList(relay, ch.Data, ch.MaxDataCount, delegate { ch.AddData(0, 0); });

			Set(form, relay, "Расчёт", "!D1 | D2");
			Pick(form, relay, "Мажоритарная логика", 1);
			// The profile value is edited separately from Calc and is stored in
			// ProfileValues[0].StrValue.
			Choose(form, Choose(form, relay, "Профили: "), null, 0);
			Edit(form, "D1 & 0");
			Assert.Equal(new[] { "!D1 | D2", "MAJOR", "D1 & 0" }, new[] { ch.Calc, ch.Get_sMajor(), ((ProfileValClass)ch.ProfileValues[0]).StrValue });
		}

		[Fact]
		public void AnalogOutputDataFormulaTypeAndRange()
		{
			// Only the two type "3" channels appear as current outputs, named from 1.
			Board("1", "3", "3");
			SubMenuPanel outputs = Settings(form, "Аналоговые выходы");
			Assert.Equal(new[] { "Ток. выход 1", "Ток. выход 2" }, Shown(outputs));
			SubMenuPanel pvi = Choose(form, outputs, null, 1);
			Assert.Equal("Токовый выход: Ток. выход 2", pvi.Name);
			PeriferalsClass.Channal_class ch = (PeriferalsClass.Channal_class)outputs.GetItem(1).ItemObject;

			Choose(form, Choose(form, pvi, "Данные для вычислений"), null);
			ChooseData(form, 0, 0);
			Press(form, Keys.Escape);
			Assert.Equal("DIO | Дискр. вход 1", ((DPenClass)ch.Data[0]).Name);
			DeleteLastOfFullDataList(pvi, ch.Data, ch.MaxDataCount, delegate { ch.AddData(0, 0); });
			Set(form, pvi, "Расчёт : ", "(D1 + 1) * 50");
			Pick(form, pvi, "Тип токового выхода : ", 2);
			Set(form, pvi, "Верх диап. преобразования : ", "20");
			// A non-numeric low bound leaves dPL at 0.0 and puts a note naming dPL in the info
			// label. Type choice 2 reads back as "4-20 мА".
			Set(form, pvi, "Низ диап. преобразования : ", "abc");

			Assert.Equal(new object[] { "(D1 + 1) * 50", "4-20 мА", 20.0, 0.0 }, new object[] { ch.Calc, ch.Get_SPVIType(), ch.dPH, ch.dPL });
			Assert.Contains("dPL", form.InfoLabel.Text);
		}

		[Fact]
		public void WrongFormulaIsKeptAndWarnedWithItsError()
		{
			Board("2");
			SubMenuPanel relay = Choose(form, Settings(form, "Релейные выходы"), null, 0);
			// The channel model is reached through the panel's ParentItem.
			PeriferalsClass.Channal_class ch = (PeriferalsClass.Channal_class)relay.ParentItem.ItemObject;

			// "D1 +" is four characters long, so position 5 is the spot just after the operator
			// where the operand is missing. The formula is stored even though it fails.
			Assert.Equal(new[] { Constants_Enums.ErrFuncText + "Пропущен операнд (позиция 5)" },
				Answer(delegate { Set(form, relay, "Расчёт", "D1 +"); }, DialogResult.OK));
			Assert.Equal("D1 +", ch.Calc);

			// A valid formula raises no dialog, so Answer returns an empty list.
			Assert.Empty(Answer(delegate { Set(form, relay, "Расчёт", "D1 + 1"); }, DialogResult.OK));
			Assert.Equal("D1 + 1", ch.Calc);
		}
	}
}
