/*
 * Exercises the MenuVALMETRA menu on a bare Panel: key navigation, executing items and opening
 * submenus, value columns, scrolling to the add row, and a sample menu from ProgProperties. The
 * private handlers record what the menu passes them into fields, and the tests read those fields
 * after each key. Rendering is checked by drawing the control into a bitmap with Shot and then
 * counting pixels of the style colours inside item rectangles.
 */
using System.Drawing;
using System.Windows.Forms;
using MenuVALMETRA;
using Xunit;
using static SELVETIX.Tests.MenuDriver;

namespace SELVETIX.Tests
{
	// Меню на простой панели, как главное окно рисует его на своей MenuPanel
	public class MenuTests
	{
		private MenuItemClass chosen;          // пункт, переданный обработчику
		private bool openedBeforeExecute;      // подменю пункта было открыто до вызова обработчика
		private bool result = true;            // что возвращает обработчик

		/// <summary>
		/// Records the item and whether its submenu was already visible at call time. The returned
		/// result decides whether a Next item's submenu opens.
		/// </summary>
		private bool Execute(MenuItemClass item)
		{
			chosen = item;
			openedBeforeExecute = item.NextPanel != null && item.NextPanel.Visible;
			return result;
		}

		private string Value()
		{
			return "12345";
		}

		private int redraws;                   // вызовы BeforeRedraw

		private void BeforeRedraw(SubMenuPanel panel)
		{
			redraws++;
		}

		/// <summary>
		/// The menu rectangle is inset by 5 px on every side of the 400x200 panel (5 + 390 + 5 =
		/// 400, 5 + 190 + 5 = 200).
		/// </summary>
		private static MenuVALMETRA.MainMenu NewMenu(Panel panel)
		{
			panel.Size = new Size(400, 200);
			return new MenuVALMETRA.MainMenu("Меню", panel, new Rectangle(5, 5, 390, 190));
		}

		[Fact]
		public void UpDownSkipHiddenAndInactiveItems()
		{
			MenuVALMETRA.MainMenu m = NewMenu(new Panel());
			SubMenuPanel root = m.BaseNode;
			root.AddItem("A");
			root.AddItem("скрытый").Visible = false;
			root.AddItem("______").Active = false;
			root.AddItem("B");

			// Down from A skips the hidden and inactive rows and lands on B at index 3. A further
			// Down stays at 3, and Up jumps straight back to 0.
			Assert.True(m.ProcessKey(Keys.Down));
			Assert.Equal("B", root.SelectedItem.Name);
			m.ProcessKey(Keys.Down);
			Assert.Equal(3, root.SelectedIndex);
			m.ProcessKey(Keys.Up);
			Assert.Equal(0, root.SelectedIndex);
		}

		[Fact]
		public void ChosenItemExecutesNextPanelOpensAfterHandlerAndEscGoesBack()
		{
			MenuVALMETRA.MainMenu m = NewMenu(new Panel());
			MenuItemClass exec = m.BaseNode.AddItem("Выполнить");
			exec.Type = ItemTypeEnum.Exec;
			exec.ExecuteItem = new Menu_ExecuteItem_Handler(Execute);
			MenuItemClass next = m.BaseNode.AddItem("Подменю");
			next.Type = ItemTypeEnum.Next;
			next.ExecuteItem = new Menu_ExecuteItem_Handler(Execute);
			SubMenuPanel sub = next.CreateNextPanel("Подменю");
			sub.AddItem("Подпункт");

			m.ProcessKey(Keys.Enter);
			Assert.Same(exec, chosen);
			// An Exec item runs its handler and leaves focus on the root panel.
			Assert.True(m.BaseNode.Focused);

			// обработчик вернул false - подменю не открывается
			m.ProcessKey(Keys.Down);
			result = false;
			m.ProcessKey(Keys.Enter);
			Assert.Same(next, chosen);
			Assert.False(sub.Visible);

			result = true;
			// The preset index 3 is overwritten when the submenu opens. Right opens a Next item,
			// and openedBeforeExecute being false shows that the handler runs before the panel is
			// shown.
			sub.SelectedIndex = 3;
			m.ProcessKey(Keys.Right);
			Assert.False(openedBeforeExecute);
			Assert.True(sub.Visible && sub.Focused);
			// подменю открывается с первого пункта
			Assert.Equal(0, sub.SelectedIndex);
			Assert.False(m.BaseNode.Focused);
			Assert.Same(next, sub.ParentItem);

			// Escape returns true when it closes a submenu and false on the root panel.
			Assert.True(m.ProcessKey(Keys.Escape));
			Assert.False(sub.Visible);
			Assert.True(m.BaseNode.Focused);
			// корневая панель не закрывается
			Assert.False(m.ProcessKey(Keys.Escape));
			Assert.True(m.BaseNode.Visible);
		}

		[Fact]
		public void ValueIsDrawnInColumnOfValueLengthAtRowEnd()
		{
			Panel panel = new Panel();
			MenuVALMETRA.MainMenu m = NewMenu(panel);
			m.BaseNode.AddItem("Без значения");
			MenuItemClass item = m.BaseNode.AddItem("Имя прибора: ");
			// The value column is exactly ValueLength wide, sits on the row's line, and ends
			// inside the row.
			item.ValueLength = 120;
			item.GetValStr = new Menu_GetStrVal_Handler(Value);

			Bitmap bmp = Shot(panel);
			Assert.Equal(120, item.ValRect.Width);
			Assert.Equal(item.Rect.Y, item.ValRect.Y);
			Assert.True(item.ValRect.X > item.Rect.X + 100 && item.ValRect.Right <= item.Rect.Right);
			Assert.True(CountPixels(bmp, item.ValRect, m.BaseMenuStyle.ItemFontValColor) > 0);
		}

		[Fact]
		public void LongListScrollsToAddEntryWhichCallsCanAddedFuncWithoutBeforeRedraw()
		{
			Panel panel = new Panel();
			MenuVALMETRA.MainMenu m = NewMenu(panel);
			SubMenuPanel root = m.BaseNode;
			root.CanAddedFunc = new Menu_ExecuteItem_Handler(Execute);
			root.CanAdded = true;
			root.BeforeRedraw = new Menu_BeforeRedraw_Handler(BeforeRedraw);
			// Items 15 to 19 are hidden. Fifteen Downs move from 0 to 14 through the visible
			// items; the fifteenth then reaches the add row at index 20.
			for (int i = 0; i < 20; i++)
				root.AddItem("need").Visible = i < 15;
			panel.CreateControl();

			for (int i = 0; i < 15; i++)
				m.ProcessKey(Keys.Down);
			// строка добавления стоит после всех пунктов, в том числе скрытых
			Assert.Equal(20, root.SelectedIndex);
			// Enter on the add row calls CanAddedFunc with that row. Its Rect lying inside the
			// menu rectangle shows that the list scrolled to it.
			m.ProcessKey(Keys.Enter);
			Assert.Same(root.SelectedItem, chosen);
			Assert.Same(root, chosen.ParentPanel);
			Assert.True(new Rectangle(5, 5, 390, 190).Contains(chosen.Rect));
			// перемещение и выбор пункта перерисовывают без BeforeRedraw, Redraw - с ним
			Assert.Equal(0, redraws);
			root.Redraw();
			Assert.Equal(1, redraws);
		}

		[Fact]
		public void SettingsDialogSampleShowsFocusedSubmenuWithSelectedValueRow()
		{
			// The ProgProperties sample opens with its submenu focused and "Подпункт 5" selected.
			MenuVALMETRA.MainMenu m = new ProgProperties().TestMenu;
			MenuStyleClass style = m.BaseMenuStyle;
			SubMenuPanel sub = m.BaseNode.SelectedItem.NextPanel;

			Bitmap bmp = Shot(m.BaseControl);
			Assert.Equal("Подменю", sub.Name);
			Assert.True(sub.Visible && sub.Focused && !m.BaseNode.Focused);
			MenuItemClass sel = sub.SelectedItem;
			Assert.Equal("Подпункт 5", sel.Name);
			// подменю Paging занимает всё меню шириной 481 px
			Assert.InRange(sel.Rect.Width, 481 - 20, 481);
			// A pixel just inside the selected row must have the selection colour.
			Assert.Equal(style.ItemSelColor.ToArgb(), bmp.GetPixel(sel.Rect.X + 1, sel.Rect.Y + 1).ToArgb());
			Assert.True(CountPixels(bmp, sel.ValRect, style.ItemFontSelValColor) > 0);
			Assert.True(CountPixels(bmp, sel.Rect, style.ItemSymbColor) > 0);
		}
	}
}
