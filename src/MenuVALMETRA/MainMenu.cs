using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace MenuVALMETRA
{
    /// <summary>
    /// Меню, рисуемое на элементе управления BaseControl в границах bounds: корневая панель
    /// BaseNode и открытые из неё панели.
    /// </summary>
    public class MainMenu
    {
        private Control baseControl;
        private MenuStyleClass baseMenuStyle = new MenuStyleClass();
        private SubMenuPanel baseNode;
        private Rectangle bounds;
        /// <summary>все панели меню</summary>
        internal ArrayList Panels = new ArrayList();
        private bool drawing, again;

        public MainMenu(string caption, Control baseControl, Rectangle bounds)
        {
            this.baseControl = baseControl;
            this.bounds = bounds;
            baseNode = new SubMenuPanel(this, caption, null);
            baseNode.Focused = true;
            baseControl.Paint += new PaintEventHandler(BaseControl_Paint);
            baseControl.MouseDown += new MouseEventHandler(BaseControl_MouseDown);
        }

        /// <summary>элемент, на котором рисуется меню</summary>
        public Control BaseControl
        {
            get { return baseControl; }
        }

        /// <summary>стиль панелей и пунктов без своего стиля</summary>
        public MenuStyleClass BaseMenuStyle
        {
            get { return baseMenuStyle; }
        }

        /// <summary>корневая панель</summary>
        public SubMenuPanel BaseNode
        {
            get { return baseNode; }
        }

        /// <summary>
        /// Обработка клавиши: Up/Down - выбор пункта, Enter/Right - выполнение, Esc/Left - закрытие
        /// панели. Возвращает true, если клавиша использована меню.
        /// </summary>
        public bool ProcessKey(Keys key)
        {
            SubMenuPanel p = Current();
            if (p == null)
                return false;
            switch (key)
            {
                case Keys.Up:
                    p.Move(-1);
                    Refresh(false);
                    return true;
                case Keys.Down:
                    p.Move(1);
                    Refresh(false);
                    return true;
                case Keys.Enter:
                case Keys.Right:
                    p.Normalize();
                    if (p.SelectedItem != null)
                        Choose(p.SelectedItem);
                    return true;
                case Keys.Escape:
                case Keys.Left:
                    if (p == baseNode || p.ParentItem == null)
                        return false;
                    p.Hide();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Выбор пункта: вызов ExecuteItem (у строки добавления - CanAddedFunc), затем, если
        /// обработчик не вернул false, открытие NextPanel с фокусом с первого пункта. Иначе меню
        /// перерисовывается без BeforeRedraw: обработчик сам вызывает Redraw, если изменил данные.
        /// </summary>
        internal void Choose(MenuItemClass item)
        {
            if (!item.Visible || !item.Active)
                return;
            SubMenuPanel p = item.ParentPanel;
            Menu_ExecuteItem_Handler h = item == p.AddEntry ? p.CanAddedFunc : item.ExecuteItem;
            if ((h == null || h(item)) && item.NextPanel != null)
            {
                item.NextPanel.ParentItem = item;
                item.NextPanel.SelectedIndex = 0;
                item.NextPanel.Show();
            }
            else
                Refresh(false);
        }

        /// <summary>открытые панели от корня: каждая следующая открыта выбранным пунктом предыдущей</summary>
        private ArrayList Chain()
        {
            ArrayList list = new ArrayList();
            SubMenuPanel p = baseNode;
            while (p != null && p.Visible && !list.Contains(p))
            {
                list.Add(p);
                MenuItemClass it = p.SelectedItem;
                p = it != null ? it.NextPanel : null;
            }
            return list;
        }

        /// <summary>панель с фокусом; если её нет среди открытых - фокус у последней открытой</summary>
        private SubMenuPanel Current()
        {
            SubMenuPanel last = null;
            foreach (SubMenuPanel p in Chain())
            {
                if (p.Focused)
                    return p;
                last = p;
            }
            if (last != null)
                last.Focused = true;
            return last;
        }

        /// <summary>
        /// Перерисовка меню с вызовом BeforeRedraw открытых панелей. Из другого потока - через
        /// BeginInvoke в поток элемента.
        /// </summary>
        public void ReDraw()
        {
            Refresh(true);
        }

        /// <summary>
        /// Перерисовка; before = false (перемещение по пунктам, выбор пункта) - без BeforeRedraw
        /// </summary>
        private void Refresh(bool before)
        {
            if (baseControl.IsDisposed || !baseControl.IsHandleCreated)
                return;
            if (baseControl.InvokeRequired)
            {
                baseControl.BeginInvoke(new MethodInvoker(ReDraw));
                return;
            }
            if (drawing)
            {
                again = true;
                return;
            }
            using (Graphics g = baseControl.CreateGraphics())
                Draw(g, before);
        }

        private void BaseControl_Paint(object sender, PaintEventArgs e)
        {
            Draw(e.Graphics, true);
        }

        private void Draw(Graphics g, bool before)
        {
            if (drawing)
            {
                again = true;
                return;
            }
            drawing = true;
            try
            {
                // обработчики BeforeRedraw могут скрыть панели и запросить перерисовку
                for (int n = 0; n < 3; n++)
                {
                    again = false;
                    DrawAll(g, before || n > 0);
                    if (!again)
                        break;
                }
            }
            finally
            {
                drawing = false;
            }
        }

        /// <summary>рисует открытые панели в картинку и выводит её на элемент</summary>
        private void DrawAll(Graphics g, bool before)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            Current();
            using (Bitmap bmp = new Bitmap(bounds.Width, bounds.Height))
            using (Graphics bg = Graphics.FromImage(bmp))
            {
                bg.Clear(baseControl.BackColor);
                bg.TranslateTransform(-bounds.X, -bounds.Y);
                SubMenuPanel p = baseNode;
                for (int depth = 0; p != null && p.Visible && depth < 64; depth++)
                {
                    if (before && p.BeforeRedraw != null)
                        try { p.BeforeRedraw(p); } catch { }
                    if (!p.Visible)
                        break;
                    p.Normalize();
                    p.PanelRect = Place(bg, p);
                    p.Draw(bg);
                    MenuItemClass it = p.SelectedItem;
                    p = it != null ? it.NextPanel : null;
                }
                g.DrawImageUnscaled(bmp, bounds.X, bounds.Y);
            }
        }

        /// <summary>место панели: Paging и корневая - всё меню, Intersect - рядом с пунктом-родителем</summary>
        private Rectangle Place(Graphics g, SubMenuPanel p)
        {
            if (p == baseNode || p.ParentItem == null || p.Position == SubMenuPositionEnum.Paging)
                return bounds;
            Size s = p.NeedSize(g);
            int w = Math.Min(s.Width, bounds.Width);
            int h = Math.Min(s.Height, bounds.Height);
            Rectangle r = p.ParentItem.Rect;
            int x = Math.Max(bounds.X, Math.Min(r.X + r.Width / 3, bounds.Right - w));
            int y = Math.Max(bounds.Y, Math.Min(r.Y, bounds.Bottom - h));
            return new Rectangle(x, y, w, h);
        }

        /// <summary>щелчок по строке выбирает и выполняет пункт</summary>
        private void BaseControl_MouseDown(object sender, MouseEventArgs e)
        {
            ArrayList chain = Chain();
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                SubMenuPanel p = (SubMenuPanel)chain[i];
                if (!p.PanelRect.Contains(e.X, e.Y))
                    continue;
                foreach (MenuItemClass it in p.Drawn)
                {
                    if (it.Rect.Contains(e.X, e.Y) && it.Visible && it.Active)
                    {
                        // панели, открытые поверх этой, закрываются
                        if (i < chain.Count - 1)
                            ((SubMenuPanel)chain[i + 1]).FillHide();
                        p.Focused = true;
                        p.SelectedIndex = p.IndexOf(it);
                        Choose(it);
                        return;
                    }
                }
                return;
            }
        }
    }
}
