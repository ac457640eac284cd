/*
 * Hosts the main window: a panel where the settings menu draws itself, three hidden editors (text,
 * list, time) that the menu shows for one item at a time, and a status line of labels and a
 * progress bar. The constructor publishes the form in the static MForm, creates the device and
 * user objects, builds the controls, subscribes to the global message events and then loads
 * program settings and, if asked, the last project. While no editor is visible, keys reach the
 * menu through the form's KeyDown. In an editor, Enter passes the value to whichever Set handler
 * the menu assigned, and Escape drops it. Messages and board search progress can arrive from
 * worker threads and are marshalled to the UI thread.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SELVETIX.Variables;
using Menu;

namespace SELVETIX
{
	/// <summary>
	/// Главное окно программы: меню настройки прибора на панели MenuPanel, редакторы значений
	/// пунктов меню, строка состояния.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>единственное главное окно программы</summary>
		public static MainForm MForm;

		/// <summary>начало заголовка окна (за ним меню дописывает имя проекта)</summary>
		public string ProgrammName = "SELVETIX";

		/// <summary>переменные прибора</summary>
		public DeviceVariables Device;

		/// <summary>пользователи и права доступа</summary>
		public Identify_User_class AccessC;

		/// <summary>меню настройки прибора</summary>
		public Menu.SELVETIX_Menu SelvetixMenu;

		#region Функции сохранения значений из редакторов
		/// <summary>сохранение строки из EditBox</summary>
		public Menu_SetStrVal_Handler SetVal;
		/// <summary>сохранение номера выбранной строки comboBox1</summary>
		public Menu_SetListVal_Handler SetListVal;
		/// <summary>сохранение времени из dateTimePicker1</summary>
		public Menu_SetTimeVal_Handler SetTimeVal;
		/// <summary>сохранение даты и времени из dateTimePicker1</summary>
		public Menu_SetDateVal_Handler SetDateVal;
		#endregion

		#region Элементы окна
		/// <summary>
		/// Public so that other classes can write to them directly: ConnectDev sets DevInfoLabel,
		/// and DeviceVariables reads and sets MenuPanel.BackColor when it saves and loads settings.
		/// </summary>
		public System.Windows.Forms.Panel MenuPanel;
		public System.Windows.Forms.TextBox EditBox;
		public System.Windows.Forms.ComboBox comboBox1;
		public System.Windows.Forms.DateTimePicker dateTimePicker1;
		public System.Windows.Forms.Label DeviceLabel;
		public System.Windows.Forms.Label DevInfoLabel;
		public System.Windows.Forms.Label InfoLabel;
		public System.Windows.Forms.ProgressBar progressBar;
		public System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem PropertiesMenuItem;
		#endregion

		// Конструктор
		public MainForm()
		{
			// меню читает MForm, Device и AccessC в инициализаторах своих полей
			MForm = this;
			Device = new DeviceVariables();
			AccessC = new Identify_User_class();

			// Has to run before Device.LoadSettings below, which reads and sets
			// MainForm.MForm.MenuPanel.BackColor.
			InitializeComponent();

			Constants_Enums.ErrorEvent += new VarERROREventHandler(OnVarError);
			Constants_Enums.ErrorWrEvent += new VarERROREventHandler(OnVarError);
			Constants_Enums.EVENTEvent += new VarEVENTEventHandler(OnVarEvent);

			// Created before LoadSettings, which fills this menu's BaseMenuStyle from the settings
			// file.
			SelvetixMenu = new Menu.SELVETIX_Menu();

			// настройки программы: папка проектов, последний проект, стиль меню
			Device.LoadSettings(SelvetixMenu.menu.BaseMenuStyle);
			Text = ProgrammName;
			// The last project opens only when the settings ask for it and its folder still
			// exists; only then does the title show its path.
			if (Device.LoadLastProject && Directory.Exists(Device.PrjName))
			{
				Device.LoadProject(Device.PrjName, false);
				Text = ProgrammName + " -[" + Device.PrjName + "]";
			}
			DeviceLabel.Text = Device.Name;
			Application.Idle += new EventHandler(OnIdle);
		}

		// Mono без оконного менеджера не возвращает фокус окну, когда закрывается MessageBox
		// или окно выбора данных: клавиши не доходили бы до меню
		private void OnIdle(object sender, EventArgs e)
		{
			// Focus is taken only when the form is visible, nothing inside it holds focus and no
			// other form is visible, so an open dialog keeps its own focus.
			if (ContainsFocus || !Visible) return;
			foreach (Form f in Application.OpenForms)
				if ((f != this) && f.Visible) return;
			Focus();
		}

		// Освободить все используемые ресурсы.
		protected override void Dispose(bool disposing)
		{
			// A new delegate for the same method and target compares equal, so these lines remove
			// the handlers added in the constructor; without this the static events would keep
			// calling into a disposed form.
			Constants_Enums.ErrorEvent -= new VarERROREventHandler(OnVarError);
			Constants_Enums.ErrorWrEvent -= new VarERROREventHandler(OnVarError);
			Constants_Enums.EVENTEvent -= new VarEVENTEventHandler(OnVarEvent);
			Application.Idle -= new EventHandler(OnIdle);
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.PropertiesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.MenuPanel = new System.Windows.Forms.Panel();
			this.EditBox = new System.Windows.Forms.TextBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
			this.DeviceLabel = new System.Windows.Forms.Label();
			this.DevInfoLabel = new System.Windows.Forms.Label();
			this.InfoLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.menuStrip.SuspendLayout();
			this.MenuPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.PropertiesMenuItem });
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Size = new System.Drawing.Size(800, 24);
			// 
			// PropertiesMenuItem
			// 
			this.PropertiesMenuItem.Text = "Настройки программы";
			this.PropertiesMenuItem.Click += new System.EventHandler(this.PropertiesMenuItem_Click);
			// 
			// EditBox
			// 
			this.EditBox.Visible = false;
			this.EditBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EditBox_KeyDown);
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Visible = false;
			this.comboBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox1_KeyDown);
			// 
			// dateTimePicker1
			// 
			this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePicker1.CustomFormat = "HH:mm:ss";
			this.dateTimePicker1.ShowUpDown = true;
			this.dateTimePicker1.Visible = false;
			this.dateTimePicker1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dateTimePicker1_KeyDown);
			// 
			// MenuPanel
			// 
			this.MenuPanel.BackColor = System.Drawing.Color.White;
			this.MenuPanel.Controls.Add(this.EditBox);
			this.MenuPanel.Controls.Add(this.comboBox1);
			this.MenuPanel.Controls.Add(this.dateTimePicker1);
			this.MenuPanel.Location = new System.Drawing.Point(0, 24);
			this.MenuPanel.Size = new System.Drawing.Size(800, 500);
			// 
			// DeviceLabel
			// 
			this.DeviceLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.DeviceLabel.Location = new System.Drawing.Point(2, 526);
			this.DeviceLabel.Size = new System.Drawing.Size(200, 20);
			this.DeviceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// DevInfoLabel
			// 
			this.DevInfoLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.DevInfoLabel.Location = new System.Drawing.Point(204, 526);
			this.DevInfoLabel.Size = new System.Drawing.Size(390, 20);
			this.DevInfoLabel.Text = "Связь не проверена";
			this.DevInfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(596, 526);
			this.progressBar.Size = new System.Drawing.Size(202, 20);
			// 
			// InfoLabel
			// 
			this.InfoLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.InfoLabel.Location = new System.Drawing.Point(2, 548);
			this.InfoLabel.Size = new System.Drawing.Size(796, 20);
			this.InfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.InfoLabel.Visible = false;
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(800, 570);
			this.Controls.Add(this.MenuPanel);
			this.Controls.Add(this.DeviceLabel);
			this.Controls.Add(this.DevInfoLabel);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.InfoLabel);
			this.Controls.Add(this.menuStrip);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MainMenuStrip = this.menuStrip;
			this.MaximizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.menuStrip.ResumeLayout(false);
			this.MenuPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		#region Меню
		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// пока открыт редактор значения, клавиши - его
			if (EditBox.Visible || comboBox1.Visible || dateTimePicker1.Visible) return;
			// When ProcessKey returns true the key counts as used: Handled and SuppressKeyPress
			// keep it, and its KeyPress, from reaching the focused control.
			if (SelvetixMenu.menu.ProcessKey(e.KeyCode))
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
			}
		}

		private void PropertiesMenuItem_Click(object sender, System.EventArgs e)
		{
			SelvetixMenu.ExecuteProperties();
		}
		#endregion

		#region Редакторы значений пунктов меню
		/// <summary>
		/// Закрывает редактор: клавиши снова идут в меню, меню перерисовывается.
		/// </summary>
		private void EndEdit(Control editor, KeyEventArgs e)
		{
			// The Enter or Escape that closes the editor produces no KeyPress. KeyPreview and
			// Focus then send keys to the form again, so MainForm_KeyDown feeds the menu, and
			// ReDraw shows the value just saved.
			e.Handled = true;
			e.SuppressKeyPress = true;
			editor.Visible = false;
			KeyPreview = true;
			ActiveControl = null;
			Focus();
			SelvetixMenu.menu.ReDraw();
		}

		private void EditBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				if (SetVal != null) SetVal(EditBox.Text);
				EndEdit(EditBox, e);
			}
			else if (e.KeyCode == Keys.Escape) EndEdit(EditBox, e);
		}

		private void comboBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// When the list has no selection nothing is saved; the position is cast to byte to
				// match the list setters, which take byte positions.
				if ((SetListVal != null) && (comboBox1.SelectedIndex >= 0)) SetListVal((byte)comboBox1.SelectedIndex);
				EndEdit(comboBox1, e);
			}
			else if (e.KeyCode == Keys.Escape) EndEdit(comboBox1, e);
		}

		private void dateTimePicker1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// ExecuteDateTimePar обнуляет SetTimeVal, ExecuteTimePar задаёт его
				if (SetTimeVal != null) SetTimeVal(dateTimePicker1.Value.TimeOfDay);
				else if (SetDateVal != null) SetDateVal(dateTimePicker1.Value);
				EndEdit(dateTimePicker1, e);
			}
			else if (e.KeyCode == Keys.Escape) EndEdit(dateTimePicker1, e);
		}
		#endregion

		#region Сообщения
		/// <summary>
		/// Показывает сообщение в InfoLabel; события приходят и из рабочих потоков.
		/// </summary>
		private void ShowInfo(string text, Color color)
		{
			// A worker thread can report after the window has closed. BeginInvoke queues the call
			// on the UI thread without waiting, so the reporting thread never blocks on the UI.
			if (IsDisposed) return;
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(delegate { ShowInfo(text, color); }));
				return;
			}
			InfoLabel.ForeColor = color;
			InfoLabel.Text = text;
			InfoLabel.Visible = true;
		}

		private void OnVarError(object sender, ErrorEventArgs e)
		{
			ShowInfo(e.ErrorParcel, e.color);
		}

		private void OnVarEvent(object sender, EVENTEventArgs e)
		{
			ShowInfo(e.EVENTParcel, e.color);
		}

		/// <summary>
		/// Ошибка обмена с прибором по COM-порту
		/// </summary>
		public void OnCOMPortExchangeError(object sender, PortErrorEventArgs e)
		{
			ShowInfo(e.ErrorParcel, Color.Red);
		}
		#endregion

		#region Поиск плат
		/// <summary>
		/// Показывает Device.Progress на progressBar.
		/// </summary>
		private void ShowProgress()
		{
			if (IsDisposed) return;
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(ShowProgress));
				return;
			}
			// Clamped to the bar's range because Device.Progress is a plain shared int written by
			// the search; a value outside the range would make ProgressBar.Value throw.
			progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, Device.Progress));
		}

		/// <summary>
		/// Поиск плат прибора (в потоке Threads.FindPeriferalsThread): опрашиваются все
		/// адреса плат; ответившие платы заменяют список Device.Periferals.
		/// </summary>
		public void FindDevices()
		{
			// Found boards are collected in a local list, and Device.Periferals is touched only
			// once, under its lock, after a complete scan; an interrupted or failed search leaves
			// the old list in place.
			ArrayList found = new ArrayList();
			int max = Device.MaxPeriferalsCount;
			int k;
			try
			{
				// Each board address is probed in turn; setting Device.StopFind from another
				// thread ends the loop before the next address.
				for (k = 0; (k < max) && !Device.StopFind; k++)
				{
					PeriferalsClass per = new PeriferalsClass(Device, "");
					// адрес платы на линии - Index+1
					per.Index = k;
					// Each board is probed through the port left open by the link test; if the
					// port is shown as not open, the exception below carries the port name.
					per.GetCOMParamsFromDevice();
					if (Device.oCOM.stop)
						throw new Exception("порт " + Constants_Enums.ComPort[Device.ComId] + " не открыт");
					// плата есть, если ответила своё имя или у неё есть каналы
					if (!String.IsNullOrEmpty(per.Name) || per.Channal.Count > 0)
					{
						if (String.IsNullOrEmpty(per.Name)) per.Name = "Плата " + (k + 1).ToString();
						found.Add(per);
					}
					// Example with max 8: after k = 0 the bar shows 12 %, after k = 3 it shows 50
					// %, after k = 7 it shows 100 %. When max is 0 the loop never runs, so no
					// division happens.
					Device.Progress = (k + 1) * 100 / max;
					ShowProgress();
				}
			}
			catch (Exception ex)
			{
				// состояние ошибки выставляет Threads.FindPeriferalsThread
				Device.Progress = 0;
				ShowProgress();
				ShowInfo("Ошибка: " + ex.Message, Color.Red);
				throw;
			}
			// k is below max only when StopFind ended the loop early.
			if (k < max)
			{
				Device.FindResult = "Поиск плат прерван";
			}
			else
			{
				// An empty scan keeps the current boards but still reports zero found.
				if (found.Count > 0)
				{
					lock (Device.Periferals.SyncRoot)
					{
						foreach (PeriferalsClass per in Device.Periferals) per.SetDeleted();
						Device.Periferals.Clear();
						Device.Periferals.AddRange(found);
					}
				}
				Device.FindResult = "Найдено плат: " + found.Count.ToString();
			}
			// 0 - идёт поиск, 1 - ошибка (Threads.FindPeriferalsThread), 2 - поиск закончен
			Device.FindState = 2;
			Device.Progress = 0;
			ShowProgress();
			ShowInfo(Device.FindResult, Color.Black);
			// The menu is redrawn on the UI thread, and only while the window exists and has a
			// handle, because BeginInvoke needs one.
			if (!IsDisposed && IsHandleCreated) BeginInvoke(new MethodInvoker(SelvetixMenu.menu.ReDraw));
		}
		#endregion
	}
}
