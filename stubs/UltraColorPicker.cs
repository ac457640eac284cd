// Замена для Infragistics.Win.UltraWinEditors.UltraColorPicker (коммерческий элемент
// управления, который не получить из реестров пакетов): только то, что использует
// SELVETIX.ProgProperties — Color, DefaultColor, событие ColorChanged и ISupportInitialize.
// Элемент показывает цвет и его имя; щелчок открывает ColorDialog для выбора другого цвета.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraColorPicker : Control, ISupportInitialize
    {
        private Color color = Color.Empty;

        /// <summary>Цвет, который показывается, пока Color не задан</summary>
        public Color DefaultColor = Color.Black;

        /// <summary>Изменение цвета (из программы или выбором пользователя)</summary>
        public event EventHandler ColorChanged;

        public UltraColorPicker()
        {
            BackColor = SystemColors.Window;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>Выбранный цвет</summary>
        public Color Color
        {
            get { return color.IsEmpty ? DefaultColor : color; }
            set
            {
                if (value == color) return;
                color = value;
                Invalidate();
                if (ColorChanged != null) ColorChanged(this, EventArgs.Empty);
            }
        }

        public void BeginInit() { }

        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle sw = new Rectangle(3, 3, Height - 7, Height - 7);
            using (SolidBrush br = new SolidBrush(Color))
                e.Graphics.FillRectangle(br, sw);
            e.Graphics.DrawRectangle(Pens.Black, sw);
            TextRenderer.DrawText(e.Graphics, Color.IsNamedColor ? Color.Name : "#" + Color.R.ToString("X2") + Color.G.ToString("X2") + Color.B.ToString("X2"),
                Font, new Rectangle(sw.Right + 4, 0, Width - sw.Right - 4, Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Sunken);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Под Mono окно с TopMost (ProgProperties) закрывает собой ColorDialog:
            // на время выбора цвета такое окно прячется
            Form f = FindForm();
            bool hide = (f != null) && f.TopMost;
            if (hide) f.Visible = false;
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = Color;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    Color = dlg.Color;
            }
            if (hide) f.Visible = true;
        }
    }
}
