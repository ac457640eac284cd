/*
 * Keeps one panel of a menu: its list of items, which item is selected, and an optional trailing
 * add row. It works out its size from its content and draws itself into PanelRect, scrolling to
 * keep the selection in view. Every panel registers in the owning menu's Panels list. Focus is
 * exclusive across that list, and hiding a focused panel hands focus back to the panel of
 * ParentItem. SelectedIndex runs from 0 to ItemsCount, where ItemsCount stands for the add row,
 * and drawing records each shown item's rectangles and the Drawn list.
 */
using System;
using System.Collections;
using System.Drawing;

namespace MenuVALMETRA
{
    /// <summary>
    /// Панель меню: список пунктов в рамке с заголовком Name.
    /// </summary>
    public class SubMenuPanel
    {
        /// <summary>текст строки добавления (CanAdded)</summary>
        private const string AddText = "Добавить...";

        /// <summary>заголовок панели</summary>
        public string Name;
        /// <summary>пункт, открывший панель (null у корневой)</summary>
        public MenuItemClass ParentItem;
        /// <summary>Intersect - рядом с пунктом поверх родительской панели, Paging - на всё меню</summary>
        public SubMenuPositionEnum Position = SubMenuPositionEnum.Intersect;
        /// <summary>нумеровать пункты</summary>
        public bool Numerical;
        /// <summary>нумерация с нуля</summary>
        public bool ZeroBased;
        /// <summary>приставка номера ("D" даёт D1, D2...)</summary>
        public string PrefixNumerical = "";
        /// <summary>показывать строку добавления</summary>
        public bool CanAdded;
        /// <summary>вызывается при выборе строки добавления (получает эту строку)</summary>
        public Menu_ExecuteItem_Handler CanAddedFunc;
        /// <summary>вызывается перед каждой отрисовкой панели</summary>
        public Menu_BeforeRedraw_Handler BeforeRedraw;
        /// <summary>панель показана</summary>
        public bool Visible;
        /// <summary>номер выбранного пункта (ItemsCount - строка добавления)</summary>
        public int SelectedIndex;

        /// <summary>
        /// Owning menu: supplies the Panels list, the fallback BaseMenuStyle and the ReDraw that
        /// every show or hide ends with.
        /// </summary>
        internal MainMenu Menu;
        /// <summary>где панель нарисована последний раз</summary>
        internal Rectangle PanelRect;
        /// <summary>пункты, нарисованные последний раз</summary>
        internal ArrayList Drawn = new ArrayList();
        /// <summary>
        /// All items, hidden ones included; the add row is never stored here, so item indices are
        /// unaffected by CanAdded.
        /// </summary>
        private ArrayList items = new ArrayList();
        /// <summary>
        /// Created on first use by AddEntry; until then IndexOf and Label compare against null.
        /// </summary>
        private MenuItemClass addEntry;
        private MenuStyleClass style;
        private bool focused;
        /// <summary>
        /// Kept between draws so the window only moves when the selection leaves it; Draw clamps it
        /// to the current row count.
        /// </summary>
        private int top;    // первая показываемая строка при прокрутке

        /// <summary>
        /// Shared by every panel: single line, vertically centred, cut with an ellipsis when too
        /// wide.
        /// </summary>
        private static StringFormat fmt = new StringFormat(StringFormatFlags.NoWrap)
            { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };

        /// <summary>
        /// Registering here means constructing a panel is enough to make it one of the menu's
        /// panels.
        /// </summary>
        internal SubMenuPanel(MainMenu menu, string name, MenuItemClass parentItem)
        {
            Menu = menu;
            Name = name;
            ParentItem = parentItem;
            menu.Panels.Add(this);
        }

        /// <summary>стиль панели (если свой не задан - стиль меню)</summary>
        public MenuStyleClass Style
        {
            // A panel's own style wins; assigning null goes back to the menu style.
            get { return style != null ? style : Menu.BaseMenuStyle; }
            set { style = value; }
        }

        /// <summary>панель принимает клавиши; фокус у одной панели меню</summary>
        public bool Focused
        {
            get { return focused; }
            set
            {
                // Setting true clears focus on every panel, this one included, before taking it,
                // so only one panel is focused; setting false clears only this flag and leaves
                // Visible as it is.
                if (value)
                {
                    foreach (SubMenuPanel p in Menu.Panels)
                        p.focused = false;
                    Visible = true;
                }
                focused = value;
            }
        }

        public int ItemsCount
        {
            get { return items.Count; }
        }

        public MenuItemClass SelectedItem
        {
            get
            {
                // An index inside the list returns the item even if it is hidden or inactive.
                if (SelectedIndex >= 0 && SelectedIndex < items.Count)
                    return (MenuItemClass)items[SelectedIndex];
                // Index equal to the count means the add row, but only while CanAdded; with 3
                // items, SelectedIndex 3 and CanAdded false this returns null.
                if (SelectedIndex == items.Count && CanAdded)
                    return AddEntry;
                return null;
            }
        }

        /// <summary>строка добавления</summary>
        internal MenuItemClass AddEntry
        {
            get
            {
                if (addEntry == null)
                    addEntry = new MenuItemClass(this, AddText);
                return addEntry;
            }
        }

        /// <summary>
        /// Appends at the end, so the add row always stays after every item.
        /// </summary>
        public MenuItemClass AddItem(string text)
        {
            MenuItemClass item = new MenuItemClass(this, text);
            items.Add(item);
            return item;
        }

        /// <summary>пункт по номеру, null за концом списка</summary>
        public MenuItemClass GetItem(int i)
        {
            if (i < 0 || i >= items.Count)
                return null;
            return (MenuItemClass)items[i];
        }

        /// <summary>показать панель и передать ей фокус</summary>
        public void Show()
        {
            // Goes through the Focused setter, which also sets Visible.
            Focused = true;
            Menu.ReDraw();
        }

        /// <summary>скрыть панель; фокус переходит к родительской панели</summary>
        public void Hide()
        {
            Visible = false;
            // Focus moves only if this panel held it; a root panel (no ParentItem) leaves no panel
            // focused.
            if (focused)
            {
                focused = false;
                if (ParentItem != null)
                    ParentItem.ParentPanel.Focused = true;
            }
            Menu.ReDraw();
        }

        /// <summary>скрыть панель и все открытые из неё</summary>
        public void FillHide()
        {
            // Follows the open chain through each panel's SelectedItem.NextPanel, stopping at the
            // first hidden panel or an item with no next panel. f records whether any panel in the
            // chain was focused, e.g. root, A, B with B focused: A.FillHide hides A and B and
            // focuses root.
            bool f = false;
            SubMenuPanel p = this;
            while (p != null && p.Visible)
            {
                f |= p.focused;
                p.Visible = false;
                p.focused = false;
                MenuItemClass it = p.SelectedItem;
                p = it != null ? it.NextPanel : null;
            }
            if (f && ParentItem != null)
                ParentItem.ParentPanel.Focused = true;
            Menu.ReDraw();
        }

        public void Redraw()
        {
            Menu.ReDraw();
        }

        internal int IndexOf(MenuItemClass item)
        {
            // The add row maps to items.Count to match the SelectedIndex convention; an unknown
            // item gives -1.
            return item == addEntry ? items.Count : items.IndexOf(item);
        }

        private bool CanSelect(int i)
        {
            // Valid range is 0..items.Count, the last only when CanAdded; the row must be both
            // Visible and Active.
            MenuItemClass it = (i >= 0 && i < items.Count) ? (MenuItemClass)items[i] : null;
            if (i == items.Count && CanAdded)
                it = AddEntry;
            return it != null && it.Visible && it.Active;
        }

        /// <summary>перевести выбор на ближайший доступный пункт, если выбранный скрыт или неактивен</summary>
        internal void Normalize()
        {
            // Searches forward from the current index (negative treated as 0) up to the add row,
            // then backward; e.g. index 2 inactive, 3 hidden, 4 usable gives 4. With nothing
            // selectable SelectedIndex is left unchanged.
            if (CanSelect(SelectedIndex))
                return;
            for (int i = Math.Max(SelectedIndex, 0); i <= items.Count; i++)
                if (CanSelect(i)) { SelectedIndex = i; return; }
            for (int i = Math.Min(SelectedIndex, items.Count); i >= 0; i--)
                if (CanSelect(i)) { SelectedIndex = i; return; }
        }

        /// <summary>выбор следующего (dir = 1) или предыдущего (dir = -1) доступного пункта</summary>
        internal void Move(int dir)
        {
            // Normalizing first makes the step start from a usable row; the loop skips unusable
            // rows and stops at either end without wrapping.
            Normalize();
            for (int i = SelectedIndex + dir; i >= 0 && i <= items.Count; i += dir)
                if (CanSelect(i)) { SelectedIndex = i; return; }
        }

        /// <summary>видимые строки: показанные пункты и строка добавления</summary>
        private ArrayList Rows()
        {
            // Hidden items are skipped, so a row number can differ from the item index.
            ArrayList rows = new ArrayList();
            foreach (MenuItemClass it in items)
                if (it.Visible)
                    rows.Add(it);
            if (CanAdded)
                rows.Add(AddEntry);
            return rows;
        }

        private string Label(MenuItemClass it, int row)
        {
            // The add row is never numbered; e.g. PrefixNumerical "D", ZeroBased false, row 0
            // gives "D1. " plus the name.
            if (!Numerical || it == addEntry)
                return it.Name;
            return PrefixNumerical + (ZeroBased ? row : row + 1).ToString() + ". " + it.Name;
        }

        private bool HasValue(MenuItemClass it)
        {
            return it.GetValStr != null || it.GetValColor != null || it.ValColor != Color.Empty;
        }

        private int CaptionHeight(MenuStyleClass st)
        {
            // Caption font height plus 6 pixels padding.
            return st.CaptionFont.Font.Height + 6;
        }

        private int RowHeight(MenuStyleClass st)
        {
            // The larger of the two item fonts plus 4, plus the ItemsOffset gap that separates
            // rows.
            return Math.Max(st.ItemFont.Font.Height, st.ItemFontSel.Font.Height) + 4 + st.ItemsOffset;
        }

        /// <summary>размер панели по её содержимому</summary>
        internal Size NeedSize(Graphics g)
        {
            MenuStyleClass st = Style;
            // The extra 24 matches the space Draw keeps free at the caption's right for scroll
            // arrows.
            int w = (int)g.MeasureString(Name, st.CaptionFont.Font).Width + 24;
            ArrayList rows = Rows();
            for (int i = 0; i < rows.Count; i++)
            {
                MenuItemClass it = (MenuItemClass)rows[i];
                // Fonts and left offset come from the item's own style, but row height always from
                // the panel style; the width adds RowHeight/2 + 8 to cover the arrow space
                // DrawItem reserves, and value width plus a gap when the item shows a value.
                MenuStyleClass ist = it.Style != null ? it.Style : st;
                // строка рисуется шрифтом пункта или выбранного пункта - ширина по большему
                int tw = (int)Math.Max(g.MeasureString(Label(it, i), ist.ItemFontSel.Font).Width,
                                       g.MeasureString(Label(it, i), ist.ItemFont.Font).Width) + ist.ItemsLeftBrOffset
                         + RowHeight(st) / 2 + 8 + (HasValue(it) ? it.ValueLength + 8 : 0);
                w = Math.Max(w, tw);
            }
            // Border and inner offset on both sides.
            int b = 2 * (st.BorderWidth + st.ItemsBrOffset);
            // The last row needs no gap, so one ItemsOffset is removed: caption 20, 3 rows of 22
            // with offset 2, border 1 and inner offset 2 give 20+66-2+6 = 90.
            return new Size(w + b, CaptionHeight(st) + rows.Count * RowHeight(st) - st.ItemsOffset + b);
        }

        /// <summary>рисует панель в PanelRect</summary>
        internal void Draw(Graphics g)
        {
            MenuStyleClass st = Style;
            Rectangle r = PanelRect;
            // Filling the whole rectangle with the border colour, then the inset area with the
            // background, leaves a frame BorderWidth thick.
            using (SolidBrush b = new SolidBrush(st.BorderColor))
                g.FillRectangle(b, r);
            Rectangle inner = Rectangle.Inflate(r, -st.BorderWidth, -st.BorderWidth);
            using (SolidBrush b = new SolidBrush(st.BackColor))
                g.FillRectangle(b, inner);
            // заголовок
            Rectangle cap = new Rectangle(inner.X, inner.Y, inner.Width, CaptionHeight(st));
            using (SolidBrush b = new SolidBrush(st.CaptionColor))
                g.FillRectangle(b, cap);
            using (SolidBrush b = new SolidBrush(st.CaptionFontColor))
                g.DrawString(Name, st.CaptionFont.Font, b, new RectangleF(cap.X + 4, cap.Y, cap.Width - 24, cap.Height), fmt);
            // строки, с прокруткой к выбранной
            ArrayList rows = Rows();
            int rowH = RowHeight(st);
            int left = inner.X + st.ItemsBrOffset;
            int y0 = cap.Bottom + st.ItemsBrOffset;
            // Rows that fit below the caption; ItemsOffset is added back because the last row has
            // no trailing gap, e.g. 64 px free, offset 2, rowH 22 gives 66/22 = 3, and never fewer
            // than 1.
            int fit = Math.Max(1, (inner.Bottom - st.ItemsBrOffset - y0 + st.ItemsOffset) / rowH);
            MenuItemClass sel = SelectedItem;
            // -1 when nothing is selected or the selected item is hidden; then the window is only
            // clamped.
            int s = rows.IndexOf(sel);
            if (s >= 0 && s < top)
                top = s;
            // Scrolls just enough to show the selection: 10 rows, fit 3, s 7 moves top from 0 to
            // 5.
            if (s >= top + fit)
                top = s - fit + 1;
            // When all rows fit, the Min goes negative and the Max brings top back to 0.
            top = Math.Max(0, Math.Min(top, rows.Count - fit));
            // Rebuilt on every draw so it lists exactly the rows now on screen, top to bottom.
            Drawn.Clear();
            for (int i = top; i < rows.Count && i < top + fit; i++)
            {
                MenuItemClass it = (MenuItemClass)rows[i];
                Rectangle rr = new Rectangle(left, y0 + (i - top) * rowH, inner.Right - st.ItemsBrOffset - left, rowH - st.ItemsOffset);
                // Numbered by absolute row, not screen position, so numbers stay fixed while
                // scrolling.
                DrawItem(g, it, Label(it, i), rr, it == sel);
                Drawn.Add(it);
            }
            // стрелки прокрутки в заголовке
            using (SolidBrush b = new SolidBrush(st.CaptionFontColor))
            {
                // Up arrow when rows are hidden above, down arrow when rows are hidden below.
                int cx = cap.Right - 10, cy = cap.Y + cap.Height / 2;
                if (top > 0)
                    g.FillPolygon(b, new Point[] { new Point(cx - 5, cy - 1), new Point(cx + 5, cy - 1), new Point(cx, cy - 6) });
                if (top + fit < rows.Count)
                    g.FillPolygon(b, new Point[] { new Point(cx - 5, cy + 1), new Point(cx + 5, cy + 1), new Point(cx, cy + 6) });
            }
        }

        private void DrawItem(Graphics g, MenuItemClass it, string text, Rectangle rr, bool selected)
        {
            MenuStyleClass st = it.Style != null ? it.Style : Style;
            // выбранный пункт панели с фокусом - полосой, без фокуса - рамкой
            bool hi = selected && focused;
            if (hi)
                using (SolidBrush b = new SolidBrush(st.ItemSelColor))
                    g.FillRectangle(b, rr);
            else if (selected)
                using (Pen p = new Pen(st.ItemSelColor))
                    g.DrawRectangle(p, rr.X, rr.Y, rr.Width - 1, rr.Height - 1);
            // Arrow space is reserved even without an arrow, so value columns line up across rows.
            int pw = rr.Height / 2 + 6;     // место под стрелку
            // Both rectangles are stored on the item each draw; the value box sits right-aligned
            // just before the arrow space, ValueLength wide.
            it.Rect = rr;
            it.ValRect = new Rectangle(rr.Right - pw - it.ValueLength, rr.Y, it.ValueLength, rr.Height);
            int tx = rr.X + st.ItemsLeftBrOffset;
            // Text stops 4 px before the value box, or at the arrow space when there is no value.
            int tr = HasValue(it) ? it.ValRect.X - 4 : rr.Right - pw;
            // The selected font is used even without focus; the highlight colours apply only with
            // focus.
            Font f = (selected ? st.ItemFontSel : st.ItemFont).Font;
            using (SolidBrush b = new SolidBrush(hi ? st.ItemFontSelColor : st.ItemFontColor))
                g.DrawString(text, f, b, new RectangleF(tx, rr.Y, Math.Max(0, tr - tx), rr.Height), fmt);
            // значение: образец цвета или текст
            Color vc = hi ? st.ItemFontSelValColor : st.ItemFontValColor;
            Color c = it.ValColor;
            // A colour, static or from GetValColor, takes priority; if the callback throws, the
            // colour is Empty and drawing falls through to GetValStr text if set.
            if (it.GetValColor != null)
                try { c = it.GetValColor(); } catch { c = Color.Empty; }
            if (c != Color.Empty)
            {
                // Swatch is inset 3 px top and bottom and outlined in the value colour.
                Rectangle sw = Rectangle.Inflate(it.ValRect, 0, -3);
                using (SolidBrush b = new SolidBrush(c))
                    g.FillRectangle(b, sw);
                using (Pen p = new Pen(vc))
                    g.DrawRectangle(p, sw.X, sw.Y, sw.Width - 1, sw.Height - 1);
            }
            else if (it.GetValStr != null)
            {
                string v;
                // A throwing GetValStr draws an empty value.
                try { v = it.GetValStr(); } catch { v = ""; }
                using (SolidBrush b = new SolidBrush(vc))
                    g.DrawString(v, f, b, it.ValRect, fmt);
            }
            // стрелка перехода в подменю
            if (it.Type == ItemTypeEnum.Next || it.NextPanel != null)
            {
                int cx = rr.Right - pw / 2, cy = rr.Y + rr.Height / 2, h = rr.Height / 3;
                using (SolidBrush b = new SolidBrush(st.ItemSymbColor))
                    g.FillPolygon(b, new Point[] { new Point(cx - h / 2, cy - h), new Point(cx - h / 2, cy + h), new Point(cx + h / 2 + 1, cy) });
            }
        }
    }
}
