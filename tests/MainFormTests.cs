/*
 * Builds a real MainForm, without the FormTests base class, to check the root menu and the value
 * editors that the settings rows open. While an edit box or combo box is open, KeyPreview is off,
 * so keys reach the editor rather than the menu. Enter stores the value and Escape drops it; both
 * close the editor and turn KeyPreview back on.
 */
using System.Windows.Forms;
using MenuVALMETRA;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Главное окно так, как его строит программа: меню, редакторы значений, поиск плат
	public class MainFormTests
	{
		[Fact]
		public void StartBuildsMenuAndEditBoxEnterStoresValue()
		{
			// Each test creates and disposes its own form. Show is needed for the Visible
			// assertions to hold.
			using (MainForm form = new MainForm())
			{
				form.Show();
				SubMenuPanel root = form.SelvetixMenu.menu.BaseNode;
				Assert.Same(form, MainForm.MForm);
				Assert.Equal(new[] { "Проверка связи", "Чтение настроек", "Настройки", "Запись настроек", "Профили" },
					new[] { root.GetItem(0).Name, root.GetItem(1).Name, root.GetItem(2).Name, root.GetItem(3).Name, root.GetItem(4).Name });

				SubMenuPanel device = Settings(form, "Настройки регистратора");
				Choose(form, device, "Имя прибора: ");
				Assert.True(form.EditBox.Visible);
				Assert.False(form.KeyPreview);
				form.EditBox.Text = "Котельная 2";
				// Enter is sent to the EditBox itself, not to the form.
				Press(form.EditBox, Keys.Enter);

				Assert.Equal("Котельная 2", form.Device.Name);
				Assert.False(form.EditBox.Visible);
				Assert.True(form.KeyPreview);
			}
		}

		[Fact]
		public void ListEnterStoresChosenIndexAndEscapeDropsEdit()
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				SubMenuPanel device = Settings(form, "Настройки регистратора");

				Choose(form, device, "Скорость СОМ порта:  ");
				Assert.True(form.comboBox1.Visible);
				form.comboBox1.SelectedIndex = 5;
				Press(form.comboBox1, Keys.Enter);
				// The stored value is the chosen list index, 5.
				Assert.Equal(5, form.Device.OutCOM_BaudRate);
				Assert.False(form.comboBox1.Visible);

				byte addr = form.Device.DevAddress;
				Choose(form, device, "Сетевой адрес:");
				// пока редактор открыт, клавиши окна не двигают меню
				Press(form, Keys.Escape);
				Assert.True(device.Visible);
				form.EditBox.Text = "77";
				// Escape in the edit box discards "77", and DevAddress keeps its earlier value.
				Press(form.EditBox, Keys.Escape);
				Assert.Equal(addr, form.Device.DevAddress);
				Assert.False(form.EditBox.Visible);
				Assert.True(form.KeyPreview);
			}
		}
	}
}
