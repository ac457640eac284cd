/*
 * Provides a modal-looking but modeless settings window for menu appearance and a few general
 * options. The constructor builds a private sample menu, TestMenu, inside MenuPanel, and every
 * appearance control edits TestMenu's style at once and redraws it. ShowProperties must be called
 * before OK is pressed, because it stores the real menu that LoadSettings and OkBtn_Click
 * dereference. Only OK copies TestMenu's style and background back to that menu, writes the
 * general options to MainForm.MForm.Device and saves them. Cancel just hides the form, so the real
 * menu and device settings stay as they were.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SELVETIX
{
	// Организация параметров программы
	public class ProgProperties : System.Windows.Forms.Form
	{
        /// <summary>
        /// The menu being configured; null until ShowProperties assigns it, and both LoadSettings
        /// and OkBtn_Click read it.
        /// </summary>
        public MenuVALMETRA.MainMenu menu;  // ссылка на отображаемое меню
        /// <summary>
        /// Preview menu drawn in MenuPanel; all control edits land here first and reach the real
        /// menu only through OkBtn_Click.
        /// </summary>
        public MenuVALMETRA.MainMenu TestMenu;  // ссылка на тестовое меню
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage GeneralPage;
        private System.Windows.Forms.TabPage ViewPage;
        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.Button ChancelBtn;
        private System.Windows.Forms.Panel MenuPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// The three font-size lists hold "8" to "15", so the list index is always size minus 8.
        /// </summary>
        private System.Windows.Forms.ComboBox CaptionFontSize;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker CaptionFontColor;
        private System.Windows.Forms.ComboBox CaptionFontStyle;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Its items start at "1", so index = width - 1, unlike the offset lists below, which start
        /// at "0" and so index equals value.
        /// </summary>
        private System.Windows.Forms.ComboBox BorderWidth;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker CaptionColor;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker BorderColor;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker WindowColor;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker MenuColor;
        private System.Windows.Forms.ComboBox ItemFontStyle;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker ItemFontColor;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox ItemFontSize;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox ItemSelFontStyle;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker ItemSelFontColor;
        private System.Windows.Forms.ComboBox ItemSelFontSize;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker ItemSelColor;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker ValSelColor;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker ValColor;
        private Infragistics.Win.UltraWinEditors.UltraColorPicker PointerColor;
        private System.Windows.Forms.ComboBox ItemOffset;
        private System.Windows.Forms.ComboBox ItemsBrOffset;
        private System.Windows.Forms.ComboBox ItemsLeftBrOffset;
        private System.Windows.Forms.CheckBox chAutoLoad;
        private System.Windows.Forms.CheckBox chAutoConnect;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Button DirSelectBtn;
        private System.Windows.Forms.TextBox PrjDir;

		// Требуется переменная конструктора.
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Value source for two sample subitems, so the preview also shows how item values are
        /// coloured.
        /// </summary>
        private string ExempleVal()
        {
            return "12345";
        }

        // Конструктор
        public ProgProperties()
		{
			// Требуется для поддержки конструктора форм Windows Forms.
			InitializeComponent();

            // Sample menu rectangle is inset 5 pixels from the panel's client area on the left,
            // top, right and bottom.
            TestMenu = new MenuVALMETRA.MainMenu("Меню", MenuPanel, new Rectangle(MenuPanel.ClientRectangle.X + 5, 5,
                                            MenuPanel.ClientRectangle.Width - 10, MenuPanel.ClientRectangle.Height - 10));
            TestMenu.BaseNode.AddItem("Пример пункта 1 ");
            // Only item 2 is of type Next, and SelectedIndex 1 (zero-based) selects exactly that
            // item, so the submenu built below hangs off the selected entry.
            TestMenu.BaseNode.AddItem("Пример пункта 2 ").Type = MenuVALMETRA.ItemTypeEnum.Next;
            TestMenu.BaseNode.AddItem("Пример пункта 3 ");
            TestMenu.BaseNode.AddItem("Пример пункта 4 ");
            TestMenu.BaseNode.AddItem("Пример пункта 5 ");
            TestMenu.BaseNode.Visible = true;
            TestMenu.BaseNode.SelectedIndex = 1;
            TestMenu.BaseNode.Focused = false;
            
            // This is item 2, selected just above, which becomes the parent of the sample submenu.
            MenuVALMETRA.MenuItemClass item = TestMenu.BaseNode.SelectedItem;
            MenuVALMETRA.SubMenuPanel panel = item.CreateNextPanel("Подменю");
            panel.AddItem("Подпункт 1").Type = MenuVALMETRA.ItemTypeEnum.Next;
            item = panel.AddItem("Подпункт 2");
            item.GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(ExempleVal);
            panel.AddItem("Подпункт 3").Type = MenuVALMETRA.ItemTypeEnum.Next;
            panel.AddItem("Подпункт 4");
            item = panel.AddItem("Подпункт 5");
            item.Type = MenuVALMETRA.ItemTypeEnum.Next;
            item.GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(ExempleVal);
            panel.AddItem("Подпункт 6").Type = MenuVALMETRA.ItemTypeEnum.Next;
            // The submenu takes focus and selects index 4, the fifth subitem, which carries both
            // the Next type and a value. This makes the preview show the selected-item and
            // selected-value styles together.
            panel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
            panel.Focused = true;
            panel.Numerical = true;
            panel.SelectedIndex = 4;
		}

		// Освободить все используемые ресурсы.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Код, автоматически созданный конструктором форм Windows
		/// <summary>
		/// Обязательный метод для поддержки конструктора - не изменяйте
		/// содержимое данного метода при помощи редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.GeneralPage = new System.Windows.Forms.TabPage();
            this.ViewPage = new System.Windows.Forms.TabPage();
            this.label15 = new System.Windows.Forms.Label();
            this.ItemsLeftBrOffset = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.ItemsBrOffset = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.ItemOffset = new System.Windows.Forms.ComboBox();
            this.PointerColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label12 = new System.Windows.Forms.Label();
            this.ValSelColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label10 = new System.Windows.Forms.Label();
            this.ValColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label11 = new System.Windows.Forms.Label();
            this.ItemSelFontStyle = new System.Windows.Forms.ComboBox();
            this.ItemSelFontColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label8 = new System.Windows.Forms.Label();
            this.ItemSelFontSize = new System.Windows.Forms.ComboBox();
            this.ItemSelColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label9 = new System.Windows.Forms.Label();
            this.ItemFontStyle = new System.Windows.Forms.ComboBox();
            this.ItemFontColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label7 = new System.Windows.Forms.Label();
            this.ItemFontSize = new System.Windows.Forms.ComboBox();
            this.MenuColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label6 = new System.Windows.Forms.Label();
            this.WindowColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.BorderWidth = new System.Windows.Forms.ComboBox();
            this.CaptionFontStyle = new System.Windows.Forms.ComboBox();
            this.CaptionFontColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label3 = new System.Windows.Forms.Label();
            this.BorderColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label2 = new System.Windows.Forms.Label();
            this.CaptionColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
            this.label1 = new System.Windows.Forms.Label();
            this.CaptionFontSize = new System.Windows.Forms.ComboBox();
            this.MenuPanel = new System.Windows.Forms.Panel();
            this.OkBtn = new System.Windows.Forms.Button();
            this.ChancelBtn = new System.Windows.Forms.Button();
            this.chAutoLoad = new System.Windows.Forms.CheckBox();
            this.chAutoConnect = new System.Windows.Forms.CheckBox();
            this.PrjDir = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.DirSelectBtn = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.GeneralPage.SuspendLayout();
            this.ViewPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PointerColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ValSelColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ValColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemSelFontColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemSelColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemFontColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MenuColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.WindowColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CaptionFontColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BorderColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CaptionColor)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.GeneralPage);
            this.tabControl1.Controls.Add(this.ViewPage);
            this.tabControl1.Location = new System.Drawing.Point(7, 7);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(515, 448);
            this.tabControl1.TabIndex = 0;
            // 
            // GeneralPage
            // 
            this.GeneralPage.Controls.Add(this.DirSelectBtn);
            this.GeneralPage.Controls.Add(this.label16);
            this.GeneralPage.Controls.Add(this.PrjDir);
            this.GeneralPage.Controls.Add(this.chAutoConnect);
            this.GeneralPage.Controls.Add(this.chAutoLoad);
            this.GeneralPage.Location = new System.Drawing.Point(4, 22);
            this.GeneralPage.Name = "GeneralPage";
            this.GeneralPage.Size = new System.Drawing.Size(507, 422);
            this.GeneralPage.TabIndex = 0;
            this.GeneralPage.Text = "Общие";
            // 
            // ViewPage
            // 
            this.ViewPage.Controls.Add(this.label15);
            this.ViewPage.Controls.Add(this.ItemsLeftBrOffset);
            this.ViewPage.Controls.Add(this.label14);
            this.ViewPage.Controls.Add(this.ItemsBrOffset);
            this.ViewPage.Controls.Add(this.label13);
            this.ViewPage.Controls.Add(this.ItemOffset);
            this.ViewPage.Controls.Add(this.PointerColor);
            this.ViewPage.Controls.Add(this.label12);
            this.ViewPage.Controls.Add(this.ValSelColor);
            this.ViewPage.Controls.Add(this.label10);
            this.ViewPage.Controls.Add(this.ValColor);
            this.ViewPage.Controls.Add(this.label11);
            this.ViewPage.Controls.Add(this.ItemSelFontStyle);
            this.ViewPage.Controls.Add(this.ItemSelFontColor);
            this.ViewPage.Controls.Add(this.label8);
            this.ViewPage.Controls.Add(this.ItemSelFontSize);
            this.ViewPage.Controls.Add(this.ItemSelColor);
            this.ViewPage.Controls.Add(this.label9);
            this.ViewPage.Controls.Add(this.ItemFontStyle);
            this.ViewPage.Controls.Add(this.ItemFontColor);
            this.ViewPage.Controls.Add(this.label7);
            this.ViewPage.Controls.Add(this.ItemFontSize);
            this.ViewPage.Controls.Add(this.MenuColor);
            this.ViewPage.Controls.Add(this.label6);
            this.ViewPage.Controls.Add(this.WindowColor);
            this.ViewPage.Controls.Add(this.label5);
            this.ViewPage.Controls.Add(this.label4);
            this.ViewPage.Controls.Add(this.BorderWidth);
            this.ViewPage.Controls.Add(this.CaptionFontStyle);
            this.ViewPage.Controls.Add(this.CaptionFontColor);
            this.ViewPage.Controls.Add(this.label3);
            this.ViewPage.Controls.Add(this.BorderColor);
            this.ViewPage.Controls.Add(this.label2);
            this.ViewPage.Controls.Add(this.CaptionColor);
            this.ViewPage.Controls.Add(this.label1);
            this.ViewPage.Controls.Add(this.CaptionFontSize);
            this.ViewPage.Controls.Add(this.MenuPanel);
            this.ViewPage.Location = new System.Drawing.Point(4, 22);
            this.ViewPage.Name = "ViewPage";
            this.ViewPage.Size = new System.Drawing.Size(507, 422);
            this.ViewPage.TabIndex = 1;
            this.ViewPage.Text = "Вид";
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(258, 139);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(121, 20);
            this.label15.TabIndex = 39;
            this.label15.Text = "Доп. отступ слева";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ItemsLeftBrOffset
            // 
            this.ItemsLeftBrOffset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ItemsLeftBrOffset.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15"});
            this.ItemsLeftBrOffset.Location = new System.Drawing.Point(383, 139);
            this.ItemsLeftBrOffset.Name = "ItemsLeftBrOffset";
            this.ItemsLeftBrOffset.Size = new System.Drawing.Size(120, 21);
            this.ItemsLeftBrOffset.TabIndex = 38;
            this.ItemsLeftBrOffset.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(258, 113);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(121, 20);
            this.label14.TabIndex = 37;
            this.label14.Text = "Отступ до границ";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ItemsBrOffset
            // 
            this.ItemsBrOffset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ItemsBrOffset.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.ItemsBrOffset.Location = new System.Drawing.Point(383, 113);
            this.ItemsBrOffset.Name = "ItemsBrOffset";
            this.ItemsBrOffset.Size = new System.Drawing.Size(120, 21);
            this.ItemsBrOffset.TabIndex = 36;
            this.ItemsBrOffset.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(258, 87);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(121, 20);
            this.label13.TabIndex = 35;
            this.label13.Text = "Отступ пунктов";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ItemOffset
            // 
            this.ItemOffset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ItemOffset.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.ItemOffset.Location = new System.Drawing.Point(383, 87);
            this.ItemOffset.Name = "ItemOffset";
            this.ItemOffset.Size = new System.Drawing.Size(120, 21);
            this.ItemOffset.TabIndex = 34;
            this.ItemOffset.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // PointerColor
            // 
            this.PointerColor.DefaultColor = System.Drawing.Color.Black;
            this.PointerColor.Location = new System.Drawing.Point(383, 61);
            this.PointerColor.Name = "PointerColor";
            this.PointerColor.Size = new System.Drawing.Size(120, 21);
            this.PointerColor.TabIndex = 33;
            this.PointerColor.Text = "Black";
            this.PointerColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(258, 61);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(127, 20);
            this.label12.TabIndex = 32;
            this.label12.Text = "Цвет стрелки";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ValSelColor
            // 
            this.ValSelColor.DefaultColor = System.Drawing.Color.Black;
            this.ValSelColor.Location = new System.Drawing.Point(383, 35);
            this.ValSelColor.Name = "ValSelColor";
            this.ValSelColor.Size = new System.Drawing.Size(120, 21);
            this.ValSelColor.TabIndex = 31;
            this.ValSelColor.Text = "Black";
            this.ValSelColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(258, 35);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(127, 20);
            this.label10.TabIndex = 30;
            this.label10.Text = "Цвет актив. значения";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ValColor
            // 
            this.ValColor.DefaultColor = System.Drawing.Color.Black;
            this.ValColor.Location = new System.Drawing.Point(383, 9);
            this.ValColor.Name = "ValColor";
            this.ValColor.Size = new System.Drawing.Size(120, 21);
            this.ValColor.TabIndex = 29;
            this.ValColor.Text = "Black";
            this.ValColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(258, 9);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(127, 20);
            this.label11.TabIndex = 28;
            this.label11.Text = "Цвет значения";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ItemSelFontStyle
            // 
            this.ItemSelFontStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ItemSelFontStyle.Items.AddRange(new object[] {
            "Ж",
            "К",
            "--"});
            this.ItemSelFontStyle.Location = new System.Drawing.Point(212, 217);
            this.ItemSelFontStyle.Name = "ItemSelFontStyle";
            this.ItemSelFontStyle.Size = new System.Drawing.Size(40, 21);
            this.ItemSelFontStyle.TabIndex = 27;
            this.ItemSelFontStyle.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // ItemSelFontColor
            // 
            this.ItemSelFontColor.DefaultColor = System.Drawing.Color.Gold;
            this.ItemSelFontColor.Location = new System.Drawing.Point(175, 217);
            this.ItemSelFontColor.Name = "ItemSelFontColor";
            this.ItemSelFontColor.Size = new System.Drawing.Size(40, 21);
            this.ItemSelFontColor.TabIndex = 26;
            this.ItemSelFontColor.Text = "Gold";
            this.ItemSelFontColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 217);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(121, 20);
            this.label8.TabIndex = 25;
            this.label8.Text = "Шрифт актив. пунктов";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ItemSelFontSize
            // 
            this.ItemSelFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ItemSelFontSize.Items.AddRange(new object[] {
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15"});
            this.ItemSelFontSize.Location = new System.Drawing.Point(133, 217);
            this.ItemSelFontSize.Name = "ItemSelFontSize";
            this.ItemSelFontSize.Size = new System.Drawing.Size(40, 21);
            this.ItemSelFontSize.TabIndex = 24;
            this.ItemSelFontSize.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // ItemSelColor
            // 
            this.ItemSelColor.DefaultColor = System.Drawing.Color.Black;
            this.ItemSelColor.Location = new System.Drawing.Point(133, 191);
            this.ItemSelColor.Name = "ItemSelColor";
            this.ItemSelColor.Size = new System.Drawing.Size(120, 21);
            this.ItemSelColor.TabIndex = 23;
            this.ItemSelColor.Text = "Black";
            this.ItemSelColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 191);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(127, 20);
            this.label9.TabIndex = 22;
            this.label9.Text = "Цвет выделения";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ItemFontStyle
            // 
            this.ItemFontStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ItemFontStyle.Items.AddRange(new object[] {
            "Ж",
            "К",
            "--"});
            this.ItemFontStyle.Location = new System.Drawing.Point(212, 165);
            this.ItemFontStyle.Name = "ItemFontStyle";
            this.ItemFontStyle.Size = new System.Drawing.Size(40, 21);
            this.ItemFontStyle.TabIndex = 21;
            this.ItemFontStyle.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // ItemFontColor
            // 
            this.ItemFontColor.DefaultColor = System.Drawing.Color.Gold;
            this.ItemFontColor.Location = new System.Drawing.Point(175, 165);
            this.ItemFontColor.Name = "ItemFontColor";
            this.ItemFontColor.Size = new System.Drawing.Size(40, 21);
            this.ItemFontColor.TabIndex = 20;
            this.ItemFontColor.Text = "Gold";
            this.ItemFontColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 165);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(121, 20);
            this.label7.TabIndex = 19;
            this.label7.Text = "Шрифт пунктов";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ItemFontSize
            // 
            this.ItemFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ItemFontSize.Items.AddRange(new object[] {
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15"});
            this.ItemFontSize.Location = new System.Drawing.Point(133, 165);
            this.ItemFontSize.Name = "ItemFontSize";
            this.ItemFontSize.Size = new System.Drawing.Size(40, 21);
            this.ItemFontSize.TabIndex = 18;
            this.ItemFontSize.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // MenuColor
            // 
            this.MenuColor.Color = System.Drawing.Color.Lavender;
            this.MenuColor.DefaultColor = System.Drawing.Color.Black;
            this.MenuColor.Location = new System.Drawing.Point(133, 9);
            this.MenuColor.Name = "MenuColor";
            this.MenuColor.Size = new System.Drawing.Size(120, 21);
            this.MenuColor.TabIndex = 17;
            this.MenuColor.Text = "Lavender";
            this.MenuColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 9);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(125, 20);
            this.label6.TabIndex = 16;
            this.label6.Text = "Цвет фона меню";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WindowColor
            // 
            this.WindowColor.DefaultColor = System.Drawing.Color.Black;
            this.WindowColor.Location = new System.Drawing.Point(133, 139);
            this.WindowColor.Name = "WindowColor";
            this.WindowColor.Size = new System.Drawing.Size(120, 21);
            this.WindowColor.TabIndex = 15;
            this.WindowColor.Text = "Black";
            this.WindowColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 139);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(121, 20);
            this.label5.TabIndex = 14;
            this.label5.Text = "Цвет фона окна";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 87);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(121, 20);
            this.label4.TabIndex = 13;
            this.label4.Text = "Толщина границ";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BorderWidth
            // 
            this.BorderWidth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BorderWidth.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.BorderWidth.Location = new System.Drawing.Point(133, 87);
            this.BorderWidth.Name = "BorderWidth";
            this.BorderWidth.Size = new System.Drawing.Size(120, 21);
            this.BorderWidth.TabIndex = 12;
            this.BorderWidth.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // CaptionFontStyle
            // 
            this.CaptionFontStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CaptionFontStyle.Items.AddRange(new object[] {
            "Ж",
            "К",
            "--"});
            this.CaptionFontStyle.Location = new System.Drawing.Point(212, 61);
            this.CaptionFontStyle.Name = "CaptionFontStyle";
            this.CaptionFontStyle.Size = new System.Drawing.Size(40, 21);
            this.CaptionFontStyle.TabIndex = 11;
            this.CaptionFontStyle.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // CaptionFontColor
            // 
            this.CaptionFontColor.DefaultColor = System.Drawing.Color.Gold;
            this.CaptionFontColor.Location = new System.Drawing.Point(175, 61);
            this.CaptionFontColor.Name = "CaptionFontColor";
            this.CaptionFontColor.Size = new System.Drawing.Size(40, 21);
            this.CaptionFontColor.TabIndex = 10;
            this.CaptionFontColor.Text = "Gold";
            this.CaptionFontColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(121, 20);
            this.label3.TabIndex = 9;
            this.label3.Text = "Шрифт заголовка";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BorderColor
            // 
            this.BorderColor.DefaultColor = System.Drawing.Color.Black;
            this.BorderColor.Location = new System.Drawing.Point(133, 113);
            this.BorderColor.Name = "BorderColor";
            this.BorderColor.Size = new System.Drawing.Size(120, 21);
            this.BorderColor.TabIndex = 8;
            this.BorderColor.Text = "Black";
            this.BorderColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 113);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(121, 20);
            this.label2.TabIndex = 7;
            this.label2.Text = "Цвет границ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CaptionColor
            // 
            this.CaptionColor.DefaultColor = System.Drawing.Color.Black;
            this.CaptionColor.Location = new System.Drawing.Point(133, 35);
            this.CaptionColor.Name = "CaptionColor";
            this.CaptionColor.Size = new System.Drawing.Size(120, 21);
            this.CaptionColor.TabIndex = 6;
            this.CaptionColor.Text = "Black";
            this.CaptionColor.ColorChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(127, 20);
            this.label1.TabIndex = 5;
            this.label1.Text = "Цвет заголовка окна";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CaptionFontSize
            // 
            this.CaptionFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CaptionFontSize.Items.AddRange(new object[] {
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15"});
            this.CaptionFontSize.Location = new System.Drawing.Point(133, 61);
            this.CaptionFontSize.Name = "CaptionFontSize";
            this.CaptionFontSize.Size = new System.Drawing.Size(40, 21);
            this.CaptionFontSize.TabIndex = 4;
            this.CaptionFontSize.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // MenuPanel
            // 
            this.MenuPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MenuPanel.BackColor = System.Drawing.Color.Lavender;
            this.MenuPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.MenuPanel.Location = new System.Drawing.Point(7, 239);
            this.MenuPanel.Name = "MenuPanel";
            this.MenuPanel.Size = new System.Drawing.Size(493, 173);
            this.MenuPanel.TabIndex = 3;
            this.MenuPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.MenuPanel_Paint);
            // 
            // OkBtn
            // 
            this.OkBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OkBtn.Location = new System.Drawing.Point(428, 462);
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.Size = new System.Drawing.Size(94, 20);
            this.OkBtn.TabIndex = 1;
            this.OkBtn.Text = "Ok";
            this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // ChancelBtn
            // 
            this.ChancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ChancelBtn.Location = new System.Drawing.Point(7, 462);
            this.ChancelBtn.Name = "ChancelBtn";
            this.ChancelBtn.Size = new System.Drawing.Size(93, 20);
            this.ChancelBtn.TabIndex = 2;
            this.ChancelBtn.Text = "Отмена";
            this.ChancelBtn.Click += new System.EventHandler(this.ChancelBtn_Click);
            // 
            // chAutoLoad
            // 
            this.chAutoLoad.Location = new System.Drawing.Point(8, 56);
            this.chAutoLoad.Name = "chAutoLoad";
            this.chAutoLoad.Size = new System.Drawing.Size(456, 24);
            this.chAutoLoad.TabIndex = 0;
            this.chAutoLoad.Text = "Автозагрузка последнего открытого проекта";
            // 
            // chAutoConnect
            // 
            this.chAutoConnect.Location = new System.Drawing.Point(8, 88);
            this.chAutoConnect.Name = "chAutoConnect";
            this.chAutoConnect.Size = new System.Drawing.Size(456, 24);
            this.chAutoConnect.TabIndex = 1;
            this.chAutoConnect.Text = "Считывать настройки прибора при входе в программу";
            // 
            // PrjDir
            // 
            this.PrjDir.Location = new System.Drawing.Point(8, 32);
            this.PrjDir.Name = "PrjDir";
            this.PrjDir.Size = new System.Drawing.Size(400, 20);
            this.PrjDir.TabIndex = 2;
            this.PrjDir.Text = "textBox1";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(8, 14);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(456, 16);
            this.label16.TabIndex = 3;
            this.label16.Text = "Директория проектов по умолчанию";
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // DirSelectBtn
            // 
            this.DirSelectBtn.Location = new System.Drawing.Point(416, 30);
            this.DirSelectBtn.Name = "DirSelectBtn";
            this.DirSelectBtn.Size = new System.Drawing.Size(80, 23);
            this.DirSelectBtn.TabIndex = 4;
            this.DirSelectBtn.Text = "Выбрать";
            this.DirSelectBtn.Click += new System.EventHandler(this.DirSelectBtn_Click);
            // 
            // ProgProperties
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(528, 486);
            this.ControlBox = false;
            this.Controls.Add(this.OkBtn);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.ChancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Параметры";
            this.TopMost = true;
            this.tabControl1.ResumeLayout(false);
            this.GeneralPage.ResumeLayout(false);
            this.ViewPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PointerColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ValSelColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ValColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemSelFontColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemSelColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ItemFontColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MenuColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.WindowColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CaptionFontColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BorderColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CaptionColor)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Fills the controls from Device and menu.BaseMenuStyle. Setting a control here can raise
        /// comboBox_SelectedIndexChanged, which writes the same value into TestMenu, whose style
        /// was already copied. Any exception, such as an index past the end of a list, is swallowed
        /// by the empty catch, and later controls then keep their previous state.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                PrjDir.Text = MainForm.MForm.Device.ProjectsDir;
                chAutoLoad.Checked = MainForm.MForm.Device.LoadLastProject;
                chAutoConnect.Checked = MainForm.MForm.Device.LoadLastDevSettings;
                MenuColor.Color = menu.BaseControl.BackColor;
                CaptionColor.Color = menu.BaseMenuStyle.CaptionColor;
                // Sizes below 8 clamp to the first entry; otherwise the size is truncated to int,
                // e.g. 12 gives index 4 ("12") and 10.5 gives index 2 ("10").
                if (menu.BaseMenuStyle.CaptionFont.Size < 8)
                    CaptionFontSize.SelectedIndex = 0;
                else
                    CaptionFontSize.SelectedIndex = (int)(menu.BaseMenuStyle.CaptionFont.Size - 8);
                // FontStyle Bold = 1 and Italic = 2, so Bold gives index 0 ("Ж"), Italic 1 ("К"),
                // and Bold|Italic = 3 gives 2 ("--"). Regular (0) gives -1, which clears the
                // selection.
                CaptionFontStyle.SelectedIndex = (int)menu.BaseMenuStyle.CaptionFont.Style - 1;
                CaptionFontColor.Color = menu.BaseMenuStyle.CaptionFontColor;
                // Widths below 1 clamp to the first entry; e.g. width 3 gives index 2, which shows
                // "3".
                if (menu.BaseMenuStyle.BorderWidth < 1)
                    BorderWidth.SelectedIndex = 0;
                else
                    BorderWidth.SelectedIndex = menu.BaseMenuStyle.BorderWidth - 1;
                BorderColor.Color = menu.BaseMenuStyle.BorderColor;
                WindowColor.Color = menu.BaseMenuStyle.BackColor;
                ItemFontColor.Color = menu.BaseMenuStyle.ItemFontColor;
                if (menu.BaseMenuStyle.ItemFont.Size < 8)
                    ItemFontSize.SelectedIndex = 0;
                else
                    ItemFontSize.SelectedIndex = (int)(menu.BaseMenuStyle.ItemFont.Size - 8);
                ItemFontStyle.SelectedIndex = (int)menu.BaseMenuStyle.ItemFont.Style - 1;
                ItemSelColor.Color = menu.BaseMenuStyle.ItemSelColor;
                ItemSelFontColor.Color = menu.BaseMenuStyle.ItemFontSelColor;
                if (menu.BaseMenuStyle.ItemFontSel.Size < 8)
                    ItemSelFontSize.SelectedIndex = 0;
                else
                    ItemSelFontSize.SelectedIndex = (int)(menu.BaseMenuStyle.ItemFontSel.Size - 8);
                ItemSelFontStyle.SelectedIndex = (int)menu.BaseMenuStyle.ItemFontSel.Style - 1;
                ValColor.Color = menu.BaseMenuStyle.ItemFontValColor;
                ValSelColor.Color = menu.BaseMenuStyle.ItemFontSelValColor;
                PointerColor.Color = menu.BaseMenuStyle.ItemSymbColor;
                // Offsets map directly to indexes, 0–10 for the first two lists and 0–15 for the
                // left offset.
                ItemOffset.SelectedIndex = menu.BaseMenuStyle.ItemsOffset;
                ItemsBrOffset.SelectedIndex = menu.BaseMenuStyle.ItemsBrOffset;
                ItemsLeftBrOffset.SelectedIndex = menu.BaseMenuStyle.ItemsLeftBrOffset;
            }
            catch { }
        }

        // Отображение формы
        public void ShowProperties(MenuVALMETRA.MainMenu menu)
        {
            // The style must be copied into TestMenu before LoadSettings, so the preview starts
            // from the real menu's style and change events raised while loading only repeat values
            // it already holds.
            this.menu = menu;
            TestMenu.BaseMenuStyle.CopyStyleFrom(menu.BaseMenuStyle);
            LoadSettings();
            // The checkbox is hidden every time, yet OK still saves its Checked state as loaded
            // from Device.
            chAutoConnect.Visible = false;
            Show();
        }

        /// <summary>
        /// Repaints the preview whenever the panel is painted, because TestMenu draws onto
        /// MenuPanel.
        /// </summary>
        private void MenuPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            TestMenu.ReDraw();
        }

        /// <summary>
        /// Hides the form instead of closing it so the same instance can be shown again; nothing is
        /// written back, and TestMenu's edits are overwritten by the next ShowProperties.
        /// </summary>
        private void ChancelBtn_Click(object sender, System.EventArgs e)
        {
            Visible = false;
        }

        /// <summary>
        /// Copies the previewed style and background to the real menu, stores the general options
        /// on Device, then saves and redraws.
        /// </summary>
        private void OkBtn_Click(object sender, System.EventArgs e)
        {
            menu.BaseMenuStyle.CopyStyleFrom(TestMenu.BaseMenuStyle);
            menu.BaseControl.BackColor = TestMenu.BaseControl.BackColor;
            MainForm.MForm.Device.ProjectsDir = PrjDir.Text;
            MainForm.MForm.Device.LoadLastProject = chAutoLoad.Checked;
            MainForm.MForm.Device.LoadLastDevSettings = chAutoConnect.Checked;
            // Must follow the CopyStyleFrom above, since it persists menu.BaseMenuStyle, which
            // holds the new values only after that copy.
            MainForm.MForm.Device.SaveSettings(menu.BaseMenuStyle);
            menu.ReDraw();
            Visible = false;
        }

        /// <summary>
        /// One handler for every list and colour picker; it picks the style field by comparing
        /// sender with each control, then redraws the preview once.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (sender == MenuColor)
                    TestMenu.BaseControl.BackColor = MenuColor.Color;
                if (sender == CaptionColor) 
                    TestMenu.BaseMenuStyle.CaptionColor = CaptionColor.Color;
                // Font edits rebuild the font while keeping its other part: a size change keeps
                // the current style, and a style change keeps the size, e.g. index 1 becomes
                // (FontStyle)2, Italic.
                if (sender == CaptionFontSize)
                    TestMenu.BaseMenuStyle.CaptionFont = new DrawingVALMETRA.FontVALMETRA("GenericSansSerif", Convert.ToInt32(CaptionFontSize.Text), 
                                                                        TestMenu.BaseMenuStyle.CaptionFont.Style);
                if (sender == CaptionFontStyle)
                    TestMenu.BaseMenuStyle.CaptionFont = new DrawingVALMETRA.FontVALMETRA("GenericSansSerif", TestMenu.BaseMenuStyle.CaptionFont.Size,
                                                                        (FontStyle)(CaptionFontStyle.SelectedIndex + 1));
                if (sender == CaptionFontColor)
                    TestMenu.BaseMenuStyle.CaptionFontColor = CaptionFontColor.Color;
                if (sender == BorderWidth)
                    TestMenu.BaseMenuStyle.BorderWidth = Convert.ToInt32(BorderWidth.Text);
                if (sender == BorderColor)
                    TestMenu.BaseMenuStyle.BorderColor = BorderColor.Color;
                if (sender == WindowColor)
                    TestMenu.BaseMenuStyle.BackColor = WindowColor.Color;
                if (sender == ItemFontColor)
                    TestMenu.BaseMenuStyle.ItemFontColor = ItemFontColor.Color;
                if (sender == ItemFontSize)
                    TestMenu.BaseMenuStyle.ItemFont = new DrawingVALMETRA.FontVALMETRA("GenericSansSerif", Convert.ToInt32(ItemFontSize.Text),
                                                                        TestMenu.BaseMenuStyle.ItemFont.Style);
                if (sender == ItemFontStyle)
                    TestMenu.BaseMenuStyle.ItemFont = new DrawingVALMETRA.FontVALMETRA("GenericSansSerif", TestMenu.BaseMenuStyle.ItemFont.Size,
                                                                        (FontStyle)(ItemFontStyle.SelectedIndex + 1));
                if (sender == ItemSelColor)
                    TestMenu.BaseMenuStyle.ItemSelColor = ItemSelColor.Color;
                if (sender == ItemSelFontColor)
                    TestMenu.BaseMenuStyle.ItemFontSelColor = ItemSelFontColor.Color;
                if (sender == ItemSelFontSize)
                    TestMenu.BaseMenuStyle.ItemFontSel = new DrawingVALMETRA.FontVALMETRA("GenericSansSerif", Convert.ToInt32(ItemSelFontSize.Text),
                                                                        TestMenu.BaseMenuStyle.ItemFontSel.Style);
                if (sender == ItemSelFontStyle)
                    TestMenu.BaseMenuStyle.ItemFontSel = new DrawingVALMETRA.FontVALMETRA("GenericSansSerif", TestMenu.BaseMenuStyle.ItemFontSel.Size,
                                                                        (FontStyle)(ItemSelFontStyle.SelectedIndex + 1));
                if (sender == ValColor)
                    TestMenu.BaseMenuStyle.ItemFontValColor = ValColor.Color;
                if (sender == ValSelColor)
                    TestMenu.BaseMenuStyle.ItemFontSelValColor = ValSelColor.Color;
                if (sender == PointerColor)
                    TestMenu.BaseMenuStyle.ItemSymbColor = PointerColor.Color;
                // Index is used as the pixel count directly because these lists start at "0".
                if (sender == ItemOffset)
                    TestMenu.BaseMenuStyle.ItemsOffset = ItemOffset.SelectedIndex;
                if (sender == ItemsBrOffset)
                    TestMenu.BaseMenuStyle.ItemsBrOffset = ItemsBrOffset.SelectedIndex;
                if (sender == ItemsLeftBrOffset)
                    TestMenu.BaseMenuStyle.ItemsLeftBrOffset = ItemsLeftBrOffset.SelectedIndex;
                // Reached only if no branch threw; the empty catch skips the redraw on failure.
                TestMenu.ReDraw();
            }
            catch { }
        }

        /// <summary>
        /// The dialog opens at Device.ProjectsDir, not at the text currently typed in PrjDir.
        /// </summary>
        private void DirSelectBtn_Click(object sender, System.EventArgs e)
        {
            folderBrowserDialog1.ShowNewFolderButton = true;
            folderBrowserDialog1.Description = "Создайте директорию или выберите существующую...";
            folderBrowserDialog1.SelectedPath = MainForm.MForm.Device.ProjectsDir;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                // Only the box changes; OK copies it to ProjectsDir, Cancel drops it.
                PrjDir.Text = folderBrowserDialog1.SelectedPath;
            }
        }

	}
}
