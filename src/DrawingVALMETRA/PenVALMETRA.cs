using System.Drawing;

namespace DrawingVALMETRA
{
    /// <summary>
    /// Перо для рисования графика: цвет и толщина.
    /// </summary>
    public class PenVALMETRA
    {
        private Pen pen;

        public PenVALMETRA(Color color, float width)
        {
            pen = new Pen(color, width);
        }

        /// <summary>Цвет пера</summary>
        public Color Color
        {
            get { return pen.Color; }
            set { pen.Color = value; }
        }

        /// <summary>Толщина пера</summary>
        public float Width
        {
            get { return pen.Width; }
            set { pen.Width = value; }
        }

        /// <summary>Освобождает перо</summary>
        public void Dispose()
        {
            pen.Dispose();
        }
    }
}
