using System.Drawing;

namespace MenuVALMETRA
{
    /// <summary>
    /// Пункт панели меню.
    /// </summary>
    public class MenuItemClass
    {
        /// <summary>текст пункта</summary>
        public string Name;
        /// <summary>вид пункта (стрелка рисуется у пунктов Next)</summary>
        public ItemTypeEnum Type = ItemTypeEnum.None;
        /// <summary>вызывается при выборе пункта; false - подменю не открывается</summary>
        public Menu_ExecuteItem_Handler ExecuteItem;
        /// <summary>панель, открываемая при выборе пункта</summary>
        public SubMenuPanel NextPanel;
        /// <summary>текст значения пункта</summary>
        public Menu_GetStrVal_Handler GetValStr;
        /// <summary>цвет значения пункта (образец цвета)</summary>
        public Menu_GetColorVal_Handler GetValColor;
        /// <summary>постоянный цвет значения, если GetValColor не задан</summary>
        public Color ValColor = Color.Empty;
        /// <summary>ширина колонки значения</summary>
        public int ValueLength = 100;
        /// <summary>объект пользователя, связанный с пунктом</summary>
        public object ItemObject;
        /// <summary>список значений для выбора</summary>
        public object[] ItemObjectCollection;
        /// <summary>скрытый пункт не занимает строки</summary>
        public bool Visible = true;
        /// <summary>неактивный пункт рисуется, но не выбирается</summary>
        public bool Active = true;
        /// <summary>свой стиль пункта (null - стиль панели)</summary>
        public MenuStyleClass Style;
        /// <summary>где строка пункта нарисована последний раз (координаты BaseControl)</summary>
        public Rectangle Rect;
        /// <summary>где колонка значения нарисована последний раз</summary>
        public Rectangle ValRect;

        private SubMenuPanel parentPanel;

        internal MenuItemClass(SubMenuPanel parent, string name)
        {
            parentPanel = parent;
            Name = name;
        }

        /// <summary>панель, в которой находится пункт</summary>
        public SubMenuPanel ParentPanel
        {
            get { return parentPanel; }
        }

        /// <summary>
        /// Создаёт панель, открываемую этим пунктом
        /// </summary>
        public SubMenuPanel CreateNextPanel(string caption)
        {
            NextPanel = new SubMenuPanel(parentPanel.Menu, caption, this);
            return NextPanel;
        }
    }
}
