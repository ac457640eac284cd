using System.Drawing;

namespace DrawingVALMETRA
{
    /// <summary>
    /// Шрифт меню: семейство, размер и начертание. "GenericSansSerif" означает системный
    /// шрифт без засечек.
    /// </summary>
    public class FontVALMETRA
    {
        private string family;
        private float size;
        private FontStyle style;
        private Font font;

        public FontVALMETRA(string family, float size, FontStyle style)
        {
            this.family = family;
            this.size = size;
            this.style = style;
        }

        /// <summary>Размер в пунктах</summary>
        public float Size
        {
            get { return size; }
        }

        /// <summary>Начертание</summary>
        public FontStyle Style
        {
            get { return style; }
        }

        /// <summary>Шрифт для рисования (создаётся при первом обращении)</summary>
        internal Font Font
        {
            get
            {
                if (font == null)
                {
                    if (family == "GenericSansSerif")
                        font = new Font(FontFamily.GenericSansSerif, size, style);
                    else
                        font = new Font(family, size, style);
                }
                return font;
            }
        }
    }
}
