using System.Drawing;
using DrawingVALMETRA;

namespace MenuVALMETRA
{
    /// <summary>
    /// Стиль панели меню: заголовок, рамка, фон, пункты, значения и стрелка.
    /// </summary>
    public class MenuStyleClass
    {
        /// <summary>цвет полосы заголовка</summary>
        public Color CaptionColor = Color.SteelBlue;
        /// <summary>шрифт заголовка</summary>
        public FontVALMETRA CaptionFont = new FontVALMETRA("GenericSansSerif", 10, FontStyle.Bold);
        /// <summary>цвет текста заголовка</summary>
        public Color CaptionFontColor = Color.White;
        /// <summary>толщина рамки</summary>
        public int BorderWidth = 2;
        /// <summary>цвет рамки</summary>
        public Color BorderColor = Color.LightSteelBlue;
        /// <summary>цвет фона панели</summary>
        public Color BackColor = Color.MidnightBlue;
        /// <summary>шрифт пунктов</summary>
        public FontVALMETRA ItemFont = new FontVALMETRA("GenericSansSerif", 10, FontStyle.Bold);
        /// <summary>цвет текста пунктов</summary>
        public Color ItemFontColor = Color.Gold;
        /// <summary>цвет полосы выбранного пункта</summary>
        public Color ItemSelColor = Color.Gold;
        /// <summary>шрифт выбранного пункта</summary>
        public FontVALMETRA ItemFontSel = new FontVALMETRA("GenericSansSerif", 10, FontStyle.Bold);
        /// <summary>цвет текста выбранного пункта</summary>
        public Color ItemFontSelColor = Color.Black;
        /// <summary>цвет значения</summary>
        public Color ItemFontValColor = Color.White;
        /// <summary>цвет значения выбранного пункта</summary>
        public Color ItemFontSelValColor = Color.Navy;
        /// <summary>цвет стрелки перехода в подменю</summary>
        public Color ItemSymbColor = Color.OrangeRed;
        /// <summary>промежуток между пунктами</summary>
        public int ItemsOffset = 2;
        /// <summary>отступ пунктов от рамки</summary>
        public int ItemsBrOffset = 4;
        /// <summary>дополнительный отступ текста пунктов слева</summary>
        public int ItemsLeftBrOffset = 4;

        /// <summary>
        /// Копирует все поля другого стиля
        /// </summary>
        public void CopyStyleFrom(MenuStyleClass style)
        {
            CaptionColor = style.CaptionColor;
            CaptionFont = style.CaptionFont;
            CaptionFontColor = style.CaptionFontColor;
            BorderWidth = style.BorderWidth;
            BorderColor = style.BorderColor;
            BackColor = style.BackColor;
            ItemFont = style.ItemFont;
            ItemFontColor = style.ItemFontColor;
            ItemSelColor = style.ItemSelColor;
            ItemFontSel = style.ItemFontSel;
            ItemFontSelColor = style.ItemFontSelColor;
            ItemFontValColor = style.ItemFontValColor;
            ItemFontSelValColor = style.ItemFontSelValColor;
            ItemSymbColor = style.ItemSymbColor;
            ItemsOffset = style.ItemsOffset;
            ItemsBrOffset = style.ItemsBrOffset;
            ItemsLeftBrOffset = style.ItemsLeftBrOffset;
        }
    }
}
