using System;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using SELVETIX.Variables;
using MenuVALMETRA;

using SELVETIX;
namespace Menu
{
	/// <summary>
	/// Метод для построения меню для РМТ-39
	/// </summary>
	public partial class SELVETIX_Menu
	{
		#region Объявление переменных

		/// <summary>поле верхнего меню</summary>
		public MenuVALMETRA.MainMenu menu;

		/// <summary>поток для чтения данных из прибора</summary>
		public Thread LoadThread;

		/// <summary>поток для записи данных в прибор</summary>
		public Thread SaveThread;

		#region Панели меню настройки реле

		/// <summary>панель меню настроек реле</summary>
		private SubMenuPanel RelayPropertiesPanel;

		/// <summary>панель меню со списком реле</summary>
		private SubMenuPanel RelayListPanel;

		#endregion

		#region Панели меню настройки токового выхода

		/// <summary>панель меню настроек токового выхода</summary>
		private SubMenuPanel PVIPropertiesPanel;

		/// <summary>панель меню со списком токовых выходов</summary>
		private SubMenuPanel PVIListPanel;

		#endregion

		/// <summary>панель меню настроек Ethernet</summary>
		private SubMenuPanel EthernetPanel;

		#region Панели меню для настройки каналов

		/// <summary>панель меню настроек каналов</summary>
		private SubMenuPanel ChanPropertiesPanel;

		/// <summary>панель меню со списком каналов</summary>
		private SubMenuPanel ChanListPanel;

		#endregion

		#region Панели меню для настройки периферийных модулей

		/// <summary>панель меню настроек периферийного модуля</summary>
		private SubMenuPanel PerifPropertiesPanel;

		/// <summary>панель меню со списком периферийных модулей</summary>
		private SubMenuPanel PerifListPanel;

		#endregion

		#region Панели меню для настройки пользователей

		/// <summary>панель меню настроек пользователей</summary>
		private SubMenuPanel UserListPanel;

		#endregion

		#region Панели меню для настройки профилей

		/// <summary>панель меню настроек профиля</summary>
		private SubMenuPanel ProfilePropertiesPanel;

		/// <summary>панель меню настроек уставки в профиле</summary>
		private SubMenuPanel prUstListPanel;

		/// <summary>панель меню настроек запаздывания в профиле</summary>
		private SubMenuPanel prTrdListPanel;

		/// <summary>панель меню настроек реле в профиле</summary>
		private SubMenuPanel prRelayListPanel;

		/// <summary> панель меню списка событий в профиле</summary>
		private SubMenuPanel prEventListPanel;

		/// <summary>панель меню со списком профилей</summary>
		private SubMenuPanel ProfileListPanel;

		#endregion

		#region Панели меню для ввода данных

		/// <summary>панель меню для ввода данных в дискретных каналах</summary>
		private SubMenuPanel PenPropertiesPanel;

		/// <summary>панель меню выбора размерности данных</summary>
		private SubMenuPanel RazmSelectPanel;

		#endregion

		#region Панели меню для уставок

		/// <summary>панель меню уставок</summary>
		private SubMenuPanel UstListPanel;

		/// <summary>панель меню профилей уставок</summary>
		private SubMenuPanel UstPrListPanel;

		/// <summary>панель меню запаздывания</summary>
		private SubMenuPanel TrdListPanel;

		/// <summary>панель меню профилей запаздывания</summary>
		private SubMenuPanel TrdPrListPanel;

		/// <summary>панель меню настройки уставок</summary>
		private SubMenuPanel UstPropertiesPanel;

		/// <summary>панель меню настройки запаздывания</summary>
		private SubMenuPanel TrdPropertiesPanel;

		#endregion

		#region Панели меню для событий

		/// <summary>панель меню со списком дискретных входов</summary>
		private SubMenuPanel PenListPanel;

		/// <summary>панель меню настроек события</summary>
		private SubMenuPanel EventPropertiesPanel;

		/// <summary>панель меню со списком событий</summary>
		private SubMenuPanel EventListPanel;
		#endregion

		#region Панели меню для отчётов

		/// <summary>панель меню настроек отчётов</summary>
		private SubMenuPanel ReportPropertiesPanel;

		/// <summary>панель меню списка отчётов</summary>
		private SubMenuPanel ReportListPanel;

		#endregion

		#region Панели меню для Экранов

		/// <summary>панель меню настроек отображения на экране</summary>
		private SubMenuPanel ScreenPropertiesPanel;

		/// <summary>панель меню списка случаев отображения на экране</summary>
		private SubMenuPanel ScreenListPanel;

		#endregion

		#endregion

		#region Обработчики меню

		/// <summary>
		/// обработчик подготовки к отрисовке главного меню
		/// </summary>
		/// <param name="panel">ссылка на панель главного меню</param>
		private void BeforeRedrawMainPanel(SubMenuPanel panel)
		{
			switch(Device.MODE)
			{
				case (byte)Device_MODE.Right://когда связь
				case (byte)Device_MODE.NoLink://когда нет связи
					break;
			}
		}

		/// <summary>
		/// обработчик меню для подключения к устройству через com-порт
		/// </summary>
		private bool ExecuteConnect(MenuItemClass item)
		{
			ConnectDevForm.ShowProperties(Device);
			return true;
		}
			
		/// <summary>
		/// метод для выполнения в отдельном потоке процесса загрузки настроек прибора из
		/// EEPROM
		/// </summary>
		private void LoadCOMPars()
		{
			Device.LoadCOMProject();
            // Clearing the reference before the menu is re-enabled means the next press of the
            // read item builds a fresh thread, since a finished Thread object cannot be started
            // again.
            LoadThread = null;
            // This runs on the load thread, so the label and the menu items below are handed to
            // the thread that owns the form.
			if (MainForm.MForm.IsDisposed || !MainForm.MForm.IsHandleCreated) return;
			MainForm.MForm.BeginInvoke(new MethodInvoker(delegate
			{
				MainForm.MForm.DeviceLabel.Text = Device.Name; 
				// Items 0, 2, 3 and 4 of the root panel are the ones greyed out when reading starts;
				// item 1 is left as it is, and this list must match the one that disables them.
				SubMenuPanel par = menu.BaseNode;
				MenuStyleClass style = par.Style;
				par.GetItem(0).Style = style;
				par.GetItem(0).Active = true;
				par.GetItem(2).Style = style;
				par.GetItem(2).Active = true;
				par.GetItem(3).Style = style;
				par.GetItem(3).Active = true;
				par.GetItem(4).Style = style;
				par.GetItem(4).Active = true;
				par.Redraw();
			}));
		}

		/// <summary>
		/// обработчик кнопки чтения конфигурации прибора
		/// </summary>
		private bool ExecuteRead(MenuItemClass item)
		{
			// A thread object is created even when nothing is running, only so IsAlive can be
			// asked below; if the user then declines the start, the reference is dropped again.
			if(LoadThread==null)
			{
				LoadThread = new Thread(new ThreadStart(LoadCOMPars));
			}			
			if(LoadThread.IsAlive)//происходит чтение данных
			{
                if(MessageBox.Show("Идёт чтение настроек прибора. Прервать процесс?",Constants_Enums.WarningCaption,MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					try
					{
						// Abort raises ThreadAbortException inside the load thread, so LoadCOMPars
						// never reaches its own re-enable code; this branch re-enables the same
						// items in its place.
						LoadThread.Abort();//прерывание потока загрузки данных из прибора
						// The one second pause gives the aborted thread time to unwind before the
						// reference is dropped and the menu is restored.
						Thread.Sleep(1000);
						LoadThread = null;

						MessageBox.Show("Процесс чтения по СОМ-порту прерван.","Чтение настроек",MessageBoxButtons.OK);
						MainForm.MForm.DeviceLabel.Text = Device.Name;
						MenuStyleClass style = item.ParentPanel.Style;
						item.ParentPanel.GetItem(0).Style = style;
						item.ParentPanel.GetItem(0).Active = true;
						item.ParentPanel.GetItem(2).Style = style;
						item.ParentPanel.GetItem(2).Active = true;
						item.ParentPanel.GetItem(3).Style = style;
						item.ParentPanel.GetItem(3).Active = true;
						item.ParentPanel.GetItem(4).Style = style;
						item.ParentPanel.GetItem(4).Active = true;
						item.ParentPanel.Redraw();
					}
					catch
					{;}
				}					
			}
			else //не происходит чтение - запускаем его
			{
				if(MessageBox.Show("Выполнить чтение настроек из прибора? Текущая конфигурация будет изменена. Продолжить?",Constants_Enums.WarningCaption,MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					if(LoadThread==null)
					{
						LoadThread = new Thread(new ThreadStart(LoadCOMPars));
					}
					// The grey style is copied from the panel's own style each time, so only the
					// font colour differs from the active items.
					DisabledStyle.CopyStyleFrom(item.ParentPanel.Style);
					DisabledStyle.ItemFontColor = Color.Gray;

					item.ParentPanel.GetItem(0).Style = DisabledStyle;
					item.ParentPanel.GetItem(0).Active = false;
					item.ParentPanel.GetItem(2).Style = DisabledStyle;
					item.ParentPanel.GetItem(2).Active = false;
					item.ParentPanel.GetItem(3).Style = DisabledStyle;
					item.ParentPanel.GetItem(3).Active = false;
					item.ParentPanel.GetItem(4).Style = DisabledStyle;
					item.ParentPanel.GetItem(4).Active = false;
					item.ParentPanel.Redraw();
					// The thread starts only after the items are disabled and redrawn, so the user
					// cannot pick another action from the menu while the read is running.
					LoadThread.Start();
				}	
				else
				{LoadThread = null;}
			}
			return true;
		}

		/// <summary>
		/// метод для выполнения в отдельном потоке процесса записи настроек в прибор
		/// </summary>
		private void SaveCOMPars()
		{
			Device.SaveCOMProject();
			// Clearing the reference before the menu is re-enabled means the next press of the
			// write item builds a fresh thread, since a finished Thread object cannot be started
			// again.
			SaveThread = null;
			// This runs on the save thread, so the menu items below are handed to the thread that
			// owns the form.
			if (MainForm.MForm.IsDisposed || !MainForm.MForm.IsHandleCreated) return;
			MainForm.MForm.BeginInvoke(new MethodInvoker(delegate
			{
				SubMenuPanel par = menu.BaseNode;
				// Items 0, 1, 2 and 4 of the root panel are the ones greyed out when writing starts;
				// item 3 is left as it is, and this list must match the one that disables them.
				MenuStyleClass style = par.Style;
				par.GetItem(0).Style = style;
				par.GetItem(0).Active = true;
				par.GetItem(1).Style = style;
				par.GetItem(1).Active = true;
				par.GetItem(2).Style = style;
				par.GetItem(2).Active = true;
				par.GetItem(4).Style = style;
				par.GetItem(4).Active = true;
				par.Redraw();
			}));
		}

		/// <summary>
		/// обработчик кнопки записи конфигурации прибора
		/// </summary>
		private bool ExecuteRecord(MenuItemClass item)
		{
			// A thread object is created even when nothing is running, only so IsAlive can be
			// asked below; if the user then declines the start, the reference is dropped again.
			if(SaveThread==null)
			{
				SaveThread = new Thread(new ThreadStart(SaveCOMPars));
			}
			if(SaveThread.IsAlive)//происходит запись данных
			{
				if(MessageBox.Show("Идёт запись настроек прибора. Прервать процесс?",Constants_Enums.WarningCaption,MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					try
					{
						// Abort stops SaveCOMPars before it re-enables the menu, so this branch
						// restores items 0, 1, 2 and 4 itself.
						SaveThread.Abort();//прерывание потока записи данных в прибор
						Thread.Sleep(1000);
						SaveThread = null;
						MessageBox.Show("Процесс записи по СОМ-порту прерван.","Запись настроек",MessageBoxButtons.OK);
						MenuStyleClass style = item.ParentPanel.Style;
						item.ParentPanel.GetItem(0).Style = style;
						item.ParentPanel.GetItem(0).Active = true;
						item.ParentPanel.GetItem(1).Style = style;
						item.ParentPanel.GetItem(1).Active = true;
						item.ParentPanel.GetItem(2).Style = style;
						item.ParentPanel.GetItem(2).Active = true;
						item.ParentPanel.GetItem(4).Style = style;
						item.ParentPanel.GetItem(4).Active = true;
						item.ParentPanel.Redraw();
					}
					catch
					{;}
				}					
			}
			else //не происходит запись - запускаем её
			{
				if(MessageBox.Show("Выполнить запись всех настроек в текущий прибор?",Constants_Enums.WarningCaption,MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					if(SaveThread==null)
					{
						SaveThread = new Thread(new ThreadStart(SaveCOMPars));
					}
					// As with reading, the write thread starts only after the items are disabled,
					// so a short write (no port) cannot re-enable the menu before it is greyed.
					DisabledStyle.CopyStyleFrom(item.ParentPanel.Style);
					DisabledStyle.ItemFontColor = Color.Gray;
					item.ParentPanel.GetItem(0).Style = DisabledStyle;
					item.ParentPanel.GetItem(0).Active = false;
					item.ParentPanel.GetItem(1).Style = DisabledStyle;
					item.ParentPanel.GetItem(1).Active = false;
					item.ParentPanel.GetItem(2).Style = DisabledStyle;
					item.ParentPanel.GetItem(2).Active = false;
					item.ParentPanel.GetItem(4).Style = DisabledStyle;
					item.ParentPanel.GetItem(4).Active = false;
					item.ParentPanel.Redraw();
					SaveThread.Start();
				}
				else
				{SaveThread = null;}
			}
			return true;
		}

        /// <summary>
        /// Метод, открывающий меню основных настроек программы
        /// </summary>
		public bool ExecuteProperties()
		{		
			MainPropertiesForm.ShowProperties(menu);
			return true;
		}

		#endregion

		#region Меню для настроек с выводом значений в EditBox
		/// <summary>
		/// Метод вывода на редактирование переменной, полученый из пункта меню
		/// </summary>
		private bool ExecuteDevicePar(MenuItemClass item)
		{
			try
			{
				if((item.ItemObject!=null) && (item.GetValStr!=null))
				{					
					// Key preview is switched off so key presses go to the inline editor and not
					// to the form's menu navigation.
					MainForm.MForm.KeyPreview = false;
					// The editor sits over the value column of the item: X comes from ValRect but
					// Y from the whole item's Rect.
					MainForm.MForm.EditBox.Location = new Point(item.ValRect.X,item.Rect.Y);
					MainForm.MForm.EditBox.Size = new Size(item.ValRect.Width,item.ValRect.Height);
					MainForm.MForm.EditBox.Text = item.GetValStr();
					// The item is kept in Tag so the edited text can be traced back to its menu
					// item when editing ends.
					MainForm.MForm.EditBox.Tag = item;
					MainForm.MForm.EditBox.Visible = true;
					MainForm.MForm.EditBox.Focus();
					//устанавливаем функцию для сохранения данных
					MainForm.MForm.SetVal = item.ItemObject as Menu_SetStrVal_Handler;				
				}				
				return true;
			}
			catch
			{return false;}
		}
		#endregion

		#region Меню для настроек с выводом значений в ComboBox
		/// <summary>
		/// Метод вывода на редактирование переменной, полученый из пункта меню
		/// </summary>
		private bool ExecuteListPar(MenuItemClass item)
		{
			try
			{
				// Both the setter and the getter must be present; without them no editor is shown
				// and the handler still returns true.
				if((item.ItemObject!=null) && (item.GetValStr!=null))
				{
					MainForm.MForm.KeyPreview = false;
					MainForm.MForm.comboBox1.Location = new Point(item.ValRect.X,item.Rect.Y);
					MainForm.MForm.comboBox1.Size = new Size(item.ValRect.Width,item.ValRect.Height);					
					// The list is rebuilt on every open, because the same combo box is shared by
					// every list-type item.
					MainForm.MForm.comboBox1.Items.Clear();
					if(item.ItemObjectCollection != null)
					{MainForm.MForm.comboBox1.Items.AddRange(item.ItemObjectCollection);}
					MainForm.MForm.comboBox1.Text = item.GetValStr();
					MainForm.MForm.comboBox1.Visible = true;
					MainForm.MForm.comboBox1.Focus();
					//////устанавливаем функцию для сохранения данных
					MainForm.MForm.SetListVal = item.ItemObject as Menu_SetListVal_Handler;
				}				
				return true;
			}				
			catch
			{return false;}
		}
		#endregion

        #region Меню для настроек с выводом значений в TimePicker
        /// <summary>
        /// Метод вывода на редактирование переменной, полученый из пункта меню
        /// </summary>
        private bool ExecuteTimePar(MenuItemClass item)
        {
            try
            {
                if ((item.ItemObject != null) && (item.GetValStr != null))
                {
                    MainForm.MForm.KeyPreview = false;
                    // The picker is shared with date editing, so the format is set each time: here
                    // only hours, minutes and seconds are shown.
                    MainForm.MForm.dateTimePicker1.CustomFormat = "HH:mm:ss";
                    MainForm.MForm.dateTimePicker1.Location = new Point(item.ValRect.X, item.Rect.Y);
                    MainForm.MForm.dateTimePicker1.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                    MainForm.MForm.dateTimePicker1.Text = item.GetValStr();
                    MainForm.MForm.dateTimePicker1.Visible = true;
                    MainForm.MForm.dateTimePicker1.Focus();
                    //////устанавливаем функцию для сохранения данных
                    MainForm.MForm.SetTimeVal = item.ItemObject as Menu_SetTimeVal_Handler;
                }
                return true;
            }
            catch
            { return false; }
        }
        #endregion
        /// <summary>
        /// Метод вывода на редактирование DateTimePicker
        /// </summary>
        private bool ExecuteDateTimePar(MenuItemClass item)
        {
            try
            {
                if ((item.ItemObject != null) && (item.GetValStr != null))
                {
                    MainForm.MForm.KeyPreview = false;
                    // The shared picker is switched to a date and time format, for example
                    // 05.03.24 14:07:09.
                    MainForm.MForm.dateTimePicker1.CustomFormat = "dd.MM.yy HH:mm:ss";
                    MainForm.MForm.dateTimePicker1.Location = new Point(item.ValRect.X, item.Rect.Y);
                    MainForm.MForm.dateTimePicker1.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                    MainForm.MForm.dateTimePicker1.Text = item.GetValStr();
                    MainForm.MForm.dateTimePicker1.Visible = true;
                    MainForm.MForm.dateTimePicker1.Focus();
                    //////устанавливаем функцию для сохранения данных
                    MainForm.MForm.SetTimeVal = null;
                    MainForm.MForm.SetDateVal = item.ItemObject as Menu_SetDateVal_Handler;
                }
                return true;
            }
            catch
            { return false; }
        }

		#region Меню для настроек каналов управления реле

		#region Общие обработчики меню для настройки каналов

		/// <summary>
		/// обработчик подготовки к отрисовке панели подробных настроек канала
		/// </summary>
		/// <param name="panel">ссылка на панель меню на отрисовку</param>
		private void BeforeRedrawRelayPropertiesPanel(SubMenuPanel panel)
		{
			// The properties panel takes as its parent whichever relay is selected in the list, so
			// the title and the data handlers follow that channel.
			panel.ParentItem = RelayListPanel.SelectedItem;
			panel.Name = "Реле: "+panel.ParentItem.Name;

		}

        private bool AddRelData(MenuItemClass item)
        {
            PeriferalsClass.Channal_class ChPar = RelayPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;

            // New data is accepted only while the channel holds fewer than MaxDataCount entries;
            // at the limit a warning is shown instead.
            if (ChPar.Data.Count < ChPar.MaxDataCount)
            {
                // The dialog opens just right of the pressed item, in screen coordinates: form
                // position plus item position, overlapping the item's right edge by 4 pixels.
                AddDiskrForm.Location = new Point(MainForm.MForm.Location.X + item.Rect.X + item.Rect.Width - 4, MainForm.MForm.Location.Y + item.Rect.Y);
                AddDiskrForm.ShowDialog(new AddData_Handler(ChPar.AddData), true, true);
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption);
                return false;
            }
        }

        private bool DelRelData(MenuItemClass item)
        {
            try
            {
                if (MessageBox.Show(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The panel is hidden and its parent panel unfocused before the entry is
                    // removed, so the list is not drawn with the old number of entries.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    PeriferalsClass.Channal_class ChPar = RelayPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
                    // The entry removed is the one at the panel's selected index, so the panel
                    // order must match the order of the channel's Data list.
                    ChPar.RemoveDataAt(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.Redraw();
                }
             }
             catch
             {
                    return false;
             }
            return true;
        }

		/// <summary>
		/// метод, вызываемый перед отрисовкой панели со списком каналов
		/// </summary>
		/// <param name="panel">панель, которая будет отрисовываться</param>
		private void BeforeRedrawRelayListPanel(SubMenuPanel panel)
		{
			// The last item of the panel is left untouched; only the items before it are cleared
			// and hidden for refilling.
			for(int i = 0;i < panel.ItemsCount-1;i++)
			{
				panel.GetItem(i).Visible = false;
				panel.GetItem(i).ItemObject = null;
			}
			MenuItemClass item;
			int ind = 0;
			// The device list is locked while it is walked, because the load thread may be
			// replacing its contents at the same time.
			lock(Device.Periferals.SyncRoot)
			{
				foreach(PeriferalsClass per in Device.Periferals)
				{
					foreach(PeriferalsClass.Channal_class chan in per.Channal)
					{
						// Only channels of type 2 get a row in the relay list.
						if((chan.Type == 2))//реле
						{
							item = panel.GetItem(ind);
							// When the panel runs out of items, only the inner loop stops; later
							// peripherals try again and also find no free item.
							if(item== null)
							{break;}
							item.Name = chan.Name;
							item.NextPanel = RelayPropertiesPanel;
							item.ItemObject = chan;
							item.Visible = true;
							ind++;
						}
					}
				}
			}
        }
        #endregion

        #region Обработчики меню для управления реле

        /// <summary>
		/// обработчик меню управления реле
		/// </summary>
		private bool ExecuteRelay(MenuItemClass item)
		{
			// Items 1 and 3 of the relay properties panel are bound to the chosen channel: item 1
			// edits Calc as text, item 3 picks Major from the MajorType list.
			RelayPropertiesPanel.GetItem(1).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Calc;
			RelayPropertiesPanel.GetItem(1).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Calc);
			RelayPropertiesPanel.GetItem(3).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_sMajor;
			RelayPropertiesPanel.GetItem(3).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Major);
			RelayPropertiesPanel.GetItem(3).ItemObjectCollection = Constants_Enums.MajorType;
			return true;
		}

		/// <summary>
		/// обработчик подготовки к отрисовке списка профилей реле
		/// </summary>
		/// <param name="panel">ссылка на панель меню на отрисовку</param>
		private void BeforeRedrawRelayPrListPanel(SubMenuPanel panel)
		{
			try
			{
				// If nothing is selected or the item holds no channel, the exception is swallowed
				// and the list is left as it was.
				PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)RelayListPanel.SelectedItem.ItemObject;

				for(int i = 0;i < panel.ItemsCount-1;i++)
				{
					panel.GetItem(i).Visible = false;
					panel.GetItem(i).ItemObject = null;
				}
				MenuItemClass item;
				int ind = 0;
				lock(chan.ProfileValues.SyncRoot)
				{
					foreach(ProfileValClass val in chan.ProfileValues)
					{

						item = panel.GetItem(ind);
						if(item== null)
						{break;}
						item.ItemObject = val;
						if(val != null)
						{
							item.Name = val.ParentProfile.Name;
							item.GetValStr = val.Getstr_StrValue;
							item.Visible = true;
						}
						ind++;
					}
				}
			}
			catch{;}
		}

		/// <summary>
		/// обработчик подготовки к отрисовке списка
		/// </summary>
		/// <param name="panel">ссылка на панель меню на отрисовку</param>
		private void BeforeRedrawRelayDataListPanel(SubMenuPanel panel)
		{
			try
			{
				PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)RelayListPanel.SelectedItem.ItemObject;

				for(int i = 0;i < panel.ItemsCount;i++)
				{
					panel.GetItem(i).Visible = false;
					panel.GetItem(i).ItemObject = null;
				}
				MenuItemClass item;
				int ind = 0;
				lock(chan.Data.SyncRoot)
				{
					foreach(DPenClass val in chan.Data)
					{

						item = panel.GetItem(ind);
						if(item== null)
						{break;}
						item.Name = val.Name;
						item.ItemObject = val;
						if(val != null)
						{
							item.Visible = true;
						}
						ind++;
					}
				}
			}
			catch{;}
		}

        #endregion

        #endregion

		#region Меню для настроек каналов токового выхода

		#region Общие обработчики меню для настройки каналов

		/// <summary>
		/// обработчик подготовки к отрисовке панели подробных настроек канала
		/// </summary>
		/// <param name="panel">ссылка на панель меню на отрисовку</param>
		private void BeforeRedrawPVIPropertiesPanel(SubMenuPanel panel)
		{
			panel.GetItem(0).Visible = true;
			panel.GetItem(1).Visible = true;//Multipl
			// Device type 0x50 hides items 0 and 1 of the current-output panel; for 0x2E and any
			// other type they stay visible.
			switch(Device.Type)
			{
                case Constants_Enums.SELVETIX_46:
					panel.GetItem(0).Visible = true;
					panel.GetItem(1).Visible = true;//Multipl
					break;
                case Constants_Enums.SELVETIX_80:
					panel.GetItem(0).Visible = false;
					panel.GetItem(1).Visible = false;//Multipl
					break;
			}
			panel.ParentItem = PVIListPanel.SelectedItem;
			panel.Name = "Токовый выход: "+panel.ParentItem.Name;

		}

        private bool AddPVIData(MenuItemClass item)
        {
            // The channel is taken from the panel's parent item, set when the panel was last
            // drawn, not from the list's current selection.
            PeriferalsClass.Channal_class ChPar = PVIPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;

            if (ChPar.Data.Count < ChPar.MaxDataCount)
            {
                AddDiskrForm.Location = new Point(MainForm.MForm.Location.X + item.Rect.X + item.Rect.Width - 4, MainForm.MForm.Location.Y + item.Rect.Y);
                AddDiskrForm.ShowDialog(new AddData_Handler(ChPar.AddData), true, true);
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption);
                return false;
            }
        }

        private bool DelPVIData(MenuItemClass item)
        {
            try
            {
                if (MessageBox.Show(Constants_Enums.DelDataStrText, Constants_Enums.DelDataStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    PeriferalsClass.Channal_class ChPar = PVIPropertiesPanel.ParentItem.ItemObject as PeriferalsClass.Channal_class;
                    // The entry removed is the one at the panel's selected index, so the panel
                    // order must match the order of the channel's Data list.
                    ChPar.RemoveDataAt(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.Redraw();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// метод, вызываемый перед отрисовкой панели со списком токовых выходов
		/// </summary>
		/// <param name="panel">панель, которая будет отрисовываться</param>
		private void BeforeRedrawPVIListPanel(SubMenuPanel panel)
		{
			// The last item of the panel is left untouched; only the items before it are cleared
			// and hidden for refilling.
			for(int i = 0;i < panel.ItemsCount-1;i++)
			{
				panel.GetItem(i).Visible = false;
				panel.GetItem(i).ItemObject = null;
			}
			MenuItemClass item;
			int ind = 0;
			lock(Device.Periferals.SyncRoot)
			{
				foreach(PeriferalsClass per in Device.Periferals)
				{
					if((ind >= (Device.Pen.Count>>1)) && (Device.Type == Constants_Enums.SELVETIX_80))
						break;
					foreach(PeriferalsClass.Channal_class chan in per.Channal)
					{
						// Only channels of type 3 get a row in the current-output list.
						if((chan.Type == 3))//токовый выход					
						{
							item = panel.GetItem(ind);
							if(item== null)
							{break;}
							item.Name = chan.Name;
							item.NextPanel = PVIPropertiesPanel;
							item.ItemObject = chan;
							item.Visible = true;
							ind++;
							// For device type 0x50 the list shows no more outputs than half the
							// Pen count, for example 8 pens give at most 4 outputs; this break
							// ends the channel loop, the check above ends the board loop.
							if((ind >= (Device.Pen.Count>>1)) && (Device.Type == Constants_Enums.SELVETIX_80))
								break;
						}
					}
				}
			}
        }
        #endregion

        #region Обработчики меню для управления исполнительными устройствами
        /// <summary>
		/// обработчик меню управления токовым выходом
		/// </summary>
		private bool ExecutePVI(MenuItemClass item)
		{
			// Items 1 to 4 of the current-output panel are bound to the chosen channel: Calc as
			// text, the output type from the ChanPVIType list, then the dPH and dPL values as
			// text.
			PVIPropertiesPanel.GetItem(1).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_Calc;
			PVIPropertiesPanel.GetItem(1).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Calc);
			PVIPropertiesPanel.GetItem(2).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SPVIType;
			PVIPropertiesPanel.GetItem(2).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_PVIType);
			PVIPropertiesPanel.GetItem(2).ItemObjectCollection = Constants_Enums.ChanPVIType;
			PVIPropertiesPanel.GetItem(3).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SdPH;
			PVIPropertiesPanel.GetItem(3).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_dPH);
			PVIPropertiesPanel.GetItem(4).GetValStr = (item.ItemObject as PeriferalsClass.Channal_class).Get_SdPL;
			PVIPropertiesPanel.GetItem(4).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_dPL);
			return true;
		}
        /// <summary>
		/// обработчик подготовки к отрисовке списка
		/// </summary>
		/// <param name="panel">ссылка на панель меню на отрисовку</param>
		private void BeforeRedrawPVIDataListPanel(SubMenuPanel panel)
		{
			try
			{
				PeriferalsClass.Channal_class chan = (PeriferalsClass.Channal_class)PVIListPanel.SelectedItem.ItemObject;

				for(int i = 0;i < panel.ItemsCount;i++)
				{
					panel.GetItem(i).Visible = false;
					panel.GetItem(i).ItemObject = null;
				}
				MenuItemClass item;
				int ind = 0;
				lock(chan.Data.SyncRoot)
				{
					foreach(DPenClass val in chan.Data)
					{

						item = panel.GetItem(ind);
						if(item== null)
						{break;}
						item.Name = val.Name;
						item.ItemObject = val;
						if(val != null)
						{
							item.Visible = true;
						}
						ind++;
					}
				}
			}
			catch{;}
		}

        #endregion
        #endregion

        #region Меню для настроек каналов

        #region Общие обработчики меню для настройки каналов

		/// <summary>
		/// обработчик подготовки к отрисовке панели подробных настроек канала
		/// </summary>
		/// <param name="panel">ссылка на панель меню на отрисовку</param>
		private void BeforeRedrawChanPropertiesPanel(SubMenuPanel panel)
		{
			panel.ParentItem = ChanListPanel.SelectedItem;
			panel.Name = "Канал: "+panel.ParentItem.Name;
			// Peripheral channels and channels on an external device hide items 3 to 22 of the
			// panel; other channels show them all again.
			byte chanType = (panel.ParentItem.ItemObject as PeriferalsClass.Channal_class).Type;
			bool Ext = (panel.ParentItem.ItemObject as PeriferalsClass.Channal_class).ParentPeriferal.ExternalDevice;
			//первые два пункта - выбор перферийного модуля и выбор внешнего устройства
			if((chanType != 0) || Ext)
				for(int u = 3;u < 23;u++)
				    panel.GetItem(u).Visible = false;
			else
			{
				// Separators and "Копировать" too, or they stay hidden after a relay or input channel.
				for(int t = 3;t < 23;t++)
				{
					panel.GetItem(t).Visible = true;
				}
			}
		}

		#endregion

        #endregion
    }
}
