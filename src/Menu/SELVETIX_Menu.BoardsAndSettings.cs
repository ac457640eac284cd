/*
 * Provides the handlers behind the configuration menu for the device, its external units and their
 * channels, plus the loading, saving and creating of projects. Each BeforeRedraw method runs
 * before its panel draws: it fills panel slots from Device data and binds getter and setter
 * delegates, so the panel reads and writes the model directly. Execute methods run when an item is
 * chosen, bind the next panel to the chosen object, and return true or false to report the
 * outcome. The list panels depend on a fixed nesting, unit list to unit properties to channel
 * list, that the ParentItem and ParentPanel chains walk back through. Access to Device.Periferals
 * and to each unit's Channal list takes the SyncRoot lock of that collection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using System.IO.Ports;

using MenuVALMETRA;
using SELVETIX.Variables;
using static SELVETIX.MainForm;

namespace Menu
{
    public partial class SELVETIX_Menu
    {
        /// <summary>
        /// Binds the channel properties panel to the chosen channel by putting that channel's
        /// getter and setter methods into fixed slots. Text fields get a Menu_SetStrVal_Handler,
        /// and choice fields get a Menu_SetListVal_Handler together with the list of options in
        /// ItemObjectCollection. The panel then shows and edits this channel until it is bound to
        /// another one.
        /// </summary>
        private bool ExecuteChannal(MenuItemClass item)
        {
            //данные канала
            ChanPropertiesPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_Name);
            ChanPropertiesPanel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Name);

            // Slots 1 and 2 receive only a display getter here, so this method gives them no
            // setter.
            ChanPropertiesPanel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_Number);
            ChanPropertiesPanel.GetItem(2).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_sType);
            ChanPropertiesPanel.GetItem(4).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_Stypedat);
            ChanPropertiesPanel.GetItem(4).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_typedat);
            // The options list must match the value that Set_typedat expects from the panel.
            ChanPropertiesPanel.GetItem(4).ItemObjectCollection = Constants_Enums.ChanDatType;

            ChanPropertiesPanel.GetItem(5).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SSxema);
            ChanPropertiesPanel.GetItem(5).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Sxema);
            ChanPropertiesPanel.GetItem(5).ItemObjectCollection = Constants_Enums.ChanSxema;

            ChanPropertiesPanel.GetItem(6).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SUsr);
            ChanPropertiesPanel.GetItem(6).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Usr);
            ChanPropertiesPanel.GetItem(7).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SR0);
            ChanPropertiesPanel.GetItem(7).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_R0);
            ChanPropertiesPanel.GetItem(8).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SRprov);
            ChanPropertiesPanel.GetItem(8).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Rprov);
            ChanPropertiesPanel.GetItem(9).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SDiapMax);
            ChanPropertiesPanel.GetItem(9).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_DiapMax);
            ChanPropertiesPanel.GetItem(10).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SDiapMin);
            ChanPropertiesPanel.GetItem(10).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_DiapMin);
            ChanPropertiesPanel.GetItem(11).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SCutHi);
            ChanPropertiesPanel.GetItem(11).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_CutHi);
            ChanPropertiesPanel.GetItem(12).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SCutLo);
            ChanPropertiesPanel.GetItem(12).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_CutLow);
            // Slot 13 likewise receives only a display getter.
            ChanPropertiesPanel.GetItem(13).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_Stypecomp);
            ChanPropertiesPanel.GetItem(14).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SPcomp0);
            ChanPropertiesPanel.GetItem(14).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Pcomp0);
            ChanPropertiesPanel.GetItem(15).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SKvKor);
            ChanPropertiesPanel.GetItem(15).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_KvKor);
            // Slots 15 and 20 share the YesNo option list, while slot 16 uses LnKvKor.
            ChanPropertiesPanel.GetItem(15).ItemObjectCollection = Constants_Enums.YesNo;
            ChanPropertiesPanel.GetItem(16).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SLinKvKor);
            ChanPropertiesPanel.GetItem(16).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_LinKvKor);
            ChanPropertiesPanel.GetItem(16).ItemObjectCollection = Constants_Enums.LnKvKor;
            ChanPropertiesPanel.GetItem(18).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SCorr0);
            ChanPropertiesPanel.GetItem(18).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_Corr0);
            ChanPropertiesPanel.GetItem(19).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SCorrDiap);
            ChanPropertiesPanel.GetItem(19).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_CorrDiap);
            ChanPropertiesPanel.GetItem(20).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Get_SCorrEnable);
            ChanPropertiesPanel.GetItem(20).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass.Channal_class).Set_CorrEnable);
            ChanPropertiesPanel.GetItem(20).ItemObjectCollection = Constants_Enums.YesNo;
            return true;
        }
        /// <summary>
        /// Copies the settings of the channel selected in ChanListPanel onto the channel behind the
        /// clicked item, after the user confirms. Any exception, such as a cast that fails or a
        /// missing selection, makes it return false. A "No" answer still returns true.
        /// </summary>
        private bool CopyChData(MenuItemClass item)
        {
            try
            {
                if (MessageBox.Show(Constants_Enums.CopyChDataStrText, Constants_Enums.CopyChDataStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The source comes from the current selection in the channel list panel and
                    // not from the item argument, so that selection has to stay in place while the
                    // copy panel is open.
                    PeriferalsClass.Channal_class srcchan = (PeriferalsClass.Channal_class)ChanListPanel.SelectedItem.ItemObject;
                    PeriferalsClass.Channal_class dstchan = (PeriferalsClass.Channal_class)item.ItemObject;
                    srcchan.CopyTo(dstchan);
                    // The panel is redrawn so that it shows the copied values.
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
        /// Fills the copy target panel with every channel, across all units, that has the same Type
        /// as the selected source channel, leaving out the source itself. Each slot is named "unit
        /// / channel". The slot counter id keeps running across units, so the list is continuous.
        /// For example, with two matches in unit A and one in unit B, slots 0 and 1 hold A's
        /// channels and slot 2 holds B's. Any exception ends the fill quietly, and the slots filled
        /// up to that point remain.
        /// </summary>
        private void BeforeRedrawCopyChListPanel(SubMenuPanel panel)
        {
            try
            {
                PeriferalsClass.Channal_class srcchan = (PeriferalsClass.Channal_class)ChanListPanel.SelectedItem.ItemObject;
                int i;
                // Slots are hidden and unbound first, so that the refill below decides which ones
                // show.
                for (i = 0; i < (panel.ItemsCount - 1); i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuItemClass item;
                int id = 0;
                // The outer lock guards the unit list, and the inner lock guards each unit's
                // channel list for as long as it is enumerated.
                lock (Device.Periferals.SyncRoot)
                {
                    foreach (PeriferalsClass Perif in Device.Periferals)
                    {
                        lock (Perif.Channal.SyncRoot)
                        {
                            foreach (PeriferalsClass.Channal_class chan in Perif.Channal)
                            {
                                if ((chan != srcchan) && (chan.Type == srcchan.Type))
                                {
                                    item = panel.GetItem(id);
                                    // When the panel runs out of slots, the inner loop stops.
                                    if (item == null) break;
                                    item.Name = Perif.Name + " / " + chan.Name;
                                    item.ItemObject = chan;
                                    if (chan != null) item.Visible = true;
                                    id++;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        //перерисовка панелей
        private void BeforeRedrawPerifPropertiesPanel(SubMenuPanel panel)
        {
            // Takes the currently selected unit item as the parent, which makes the panel title
            // and later ParentItem chains refer to that unit.
            panel.ParentItem = PerifListPanel.SelectedItem;
            panel.Name = "Устройство: " + panel.ParentItem.Name;
        }
        /// <summary>
        /// Fills the channel list panel from the channels of the unit reached through
        /// ParentItem.ParentPanel.ParentItem, so the panel must be opened from a unit properties
        /// panel that is in turn opened from the unit list.
        /// </summary>
        private void BeforeRedrawChanListPanel(SubMenuPanel panel)
        {
            // Slots are hidden and unbound before the refill, so that those not reached by the
            // loop stay hidden.
            for (int i = 0; i < (panel.ItemsCount - 1); i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuItemClass item;
            lock ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal.SyncRoot)
            {
                if ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal.Count > 0)
                {
                    int id = 0;
                    foreach (PeriferalsClass.Channal_class chan in (panel.ParentItem.ParentPanel.ParentItem.ItemObject as PeriferalsClass).Channal)
                    {
                        item = panel.GetItem(id);
                        if (item == null) break;
                        item.Name = chan.Name;
                        // Every channel slot leads to the same channel properties panel, which
                        // ExecuteChannal then binds to the chosen channel.
                        item.NextPanel = ChanPropertiesPanel;
                        item.ItemObject = chan;
                        item.Visible = true;
                        id++;
                        // On SELVETIX_80 the channel list stops after half the pen count, so 12 pens
                        // show at most 6 channels. Other types list every channel that fits the
                        // panel.
                        if (id >= (Device.Pen.Count >> 1))
                        {
                            // The cap is checked after id is increased, so the item that reaches
                            // the limit is still shown before the loop stops.
                            if (Device.Type == Constants_Enums.SELVETIX_80) break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds a new unit only while the count is below Device.MaxPeriferalsCount. Otherwise it
        /// shows a warning and returns false.
        /// </summary>
        private bool AddPeriferal(MenuItemClass item)
        {
            if (Device.Periferals.Count < Device.MaxPeriferalsCount)
            {
                PeriferalsClass Perif = Device.AddPeriferal("Новое устройство ");
                // The new unit's channel list and input, relay, ADC and PVI counts are reset,
                // whatever AddPeriferal put into them.
                Perif.Channal.Clear();
                Perif.DInCount = 0;
                Perif.RelayCount = 0;
                Perif.ADCCount = 0;
                Perif.PVICount = 0;

                // The unit then gets a fixed set of six channels, each made by a call to
                // AddChannal with "0".
                for (int i = 0; i < 6; i++)
                {
                    Perif.AddChannal("0");
                }

                // The redraw makes the unit list show the new entry.
                item.ParentPanel.Redraw();
                return true;
            }
            MessageBox.Show(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption);
            return false;
        }

        /// <summary>
        /// Deletes the unit behind the item after confirmation. The two open panels above it are
        /// hidden first, and the unit list is shown again afterwards.
        /// </summary>
        private bool DelPeriferal(MenuItemClass item)
        {
            if (MessageBox.Show(Constants_Enums.DelStrText, Constants_Enums.DelStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                if (Device.Periferals.Count > 0)
                {
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Hide();
                    // Focus is taken from the panel three levels up so that it does not keep input
                    // while the panels below it are being rebuilt.
                    item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Focused = false;

                    (item.ItemObject as PeriferalsClass).SetDeleted();
                    (item.ItemObject as PeriferalsClass).DeleteSettings();                    
                    // The removal index is the selected index of the unit list panel. This depends
                    // on panel slots matching list positions, which the skip logic in
                    // BeforeRedrawPerifListPanel keeps even on SELVETIX_80.
                    Device.Periferals.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);

                    // Showing the unit list again runs its BeforeRedraw handler, which rebuilds
                    // the slots from the shortened list.
                    item.ParentPanel.ParentItem.ParentPanel.Show();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Binds the unit properties panel to the chosen unit. Slot 0 edits the name, slot 1 picks
        /// the type from DeviceTypeArray, slot 2 shows the address, and slot 4 receives the unit
        /// object itself.
        /// </summary>
        private bool ExecutePerif(MenuItemClass item)
        {
            PerifPropertiesPanel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass).Get_Name);
            PerifPropertiesPanel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as PeriferalsClass).Set_Name);
            PerifPropertiesPanel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass).Get_TypeS);
            PerifPropertiesPanel.GetItem(1).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as PeriferalsClass).Set_TypeS);
            PerifPropertiesPanel.GetItem(1).ItemObjectCollection = Constants_Enums.DeviceTypeArray;
            PerifPropertiesPanel.GetItem(2).GetValStr = new Menu_GetStrVal_Handler((item.ItemObject as PeriferalsClass).Get_Address);
            PerifPropertiesPanel.GetItem(4).ItemObject = item.ItemObject;
            return true;
        }

        private void BeforeRedrawPerifListPanel(SubMenuPanel panel) //PeriferalsListPanel
        {
            // New units can be added only while the device is in the NoLink mode.
            if (Device.MODE == (byte)Device_MODE.NoLink) panel.CanAdded = true;
            else panel.CanAdded = false;
            // Unlike the other list fills, this reset runs over all ItemsCount slots.
            for (int i = 0; i < panel.ItemsCount; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuItemClass item;
            lock (Device.Periferals.SyncRoot)
            {
                if (Device.Periferals.Count > 0)
                {
                    int id = 0;
                    // Each unit takes the slot equal to its list position, and the slot leads to
                    // the unit properties panel.
                    foreach (PeriferalsClass Perif in Device.Periferals)
                    {
                        // On SELVETIX_80 only the unit at list index 1 is shown. The others are
                        // skipped, but id still advances, so each shown unit sits in the panel
                        // slot equal to its list index. For example, with three units only slot 1
                        // becomes visible, and slots 0 and 2 stay hidden.
                        if ((id != 1) && (Device.Type == Constants_Enums.SELVETIX_80))
                        {
                            id++;
                            continue;
                        }
                        item = panel.GetItem(id);
                        // Units that go beyond the panel's slots are not shown.
                        if (item == null) break;
                        item.Name = Perif.Name;
                        item.NextPanel = PerifPropertiesPanel;
                        item.ItemObject = Perif;
                        item.Visible = true;
                        id++;
                    }
                }
            }
        }

        /// <summary>
        /// Sets which items of the settings group panel are visible, according to the device type.
        /// </summary>
        private void BeforeRedrawSetPanel(SubMenuPanel panel)
        {
            // All three items are made visible first, then the device type hides some: SELVETIX_70
            // hides item 1, and SELVETIX_80 hides items 0 and 4.
            panel.GetItem(0).Visible = true;
            panel.GetItem(1).Visible = true;
            panel.GetItem(4).Visible = true;
            // The visibility is reset before every redraw, so the hiding never carries over when
            // Device.Type changes.
            switch (Device.Type)
            {
                case Constants_Enums.SELVETIX_70:
                    panel.GetItem(1).Visible = false;
                    break;
                case Constants_Enums.SELVETIX_80:
                    panel.GetItem(0).Visible = false;
                    panel.GetItem(4).Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Binds the general device settings panel to Device: name, type, serial number, address,
        /// baud rate, start screen, screen scrolling and device time.
        /// </summary>
        private void BeforeRedrawSettingsPanel(SubMenuPanel panel)
        {
            panel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler(Device.Get_Name);
            panel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler(Device.Set_DeviceName);
            panel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler(Device.Get_DeviceType);
            panel.GetItem(2).GetValStr = new Menu_GetStrVal_Handler(Device.Get_ZavNumber);
            panel.GetItem(4).GetValStr = new Menu_GetStrVal_Handler(Device.Get_DevAddr);
            panel.GetItem(4).ItemObject = new Menu_SetStrVal_Handler(Device.Set_DevAddr);
            panel.GetItem(5).GetValStr = new Menu_GetStrVal_Handler(Device.Getstr_OutCOM_BaudRate);
            // The baud rate choice indexes ComSpeedArray, the same array that ExecuteLoad indexes
            // with OutCOM_BaudRate for the status text.
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(Device.Set_OutCOM_BaudRate);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.ComSpeedArray;

            panel.GetItem(10).GetValStr = new Menu_GetStrVal_Handler(Device.Getstr_StartScreen);
            // The start screen setter is cleared first and set only when screens exist, so with no
            // screens the item has no setter.
            panel.GetItem(10).ItemObject = null;
            if (Device.Screen.Count > 0)
            {
                panel.GetItem(10).ItemObject = new Menu_SetListVal_Handler(Device.Set_StartScreen);
                // The option list is rebuilt on each redraw from the current screen names, in
                // Device.Screen order. With three screens it holds three names at indices 0 to 2.
                panel.GetItem(10).ItemObjectCollection = new string[Device.Screen.Count];
                for (int i = 0; i < Device.Screen.Count; i++)
                {
                    panel.GetItem(10).ItemObjectCollection[i] = (Device.Screen[i] as ScreenClass).Name;
                }
            }
            panel.GetItem(11).GetValStr = new Menu_GetStrVal_Handler(Device.Getstr_ScreenScroll);
            panel.GetItem(11).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScreenScroll);
            panel.GetItem(11).ItemObjectCollection = Constants_Enums.ScreenScroll;
            // Slot 12 is shown by default, and only SELVETIX_70 and SELVETIX_80 hide it.
            panel.GetItem(12).Visible = true;
            switch (Device.Type)
            {
                case Constants_Enums.SELVETIX_46:
                    panel.GetItem(12).Visible = true;                    
                    break;
                case Constants_Enums.SELVETIX_70:
                    panel.GetItem(12).Visible = false;
                    break;
                case Constants_Enums.SELVETIX_80:
                    panel.GetItem(12).Visible = false;
                    break;
            }
            panel.GetItem(13).GetValStr = new Menu_GetStrVal_Handler(Device.Get_DeviceTime);
            // The date is set through this class's Set_DeviceTime, which asks for confirmation,
            // rather than directly through Device.
            panel.GetItem(13).ItemObject = new Menu_SetDateVal_Handler(Set_DeviceTime);
        }

        /// <summary>
        /// Binds the data recording panel. On/off switches use the OnOff list, start, stop and
        /// before and after times use time setters, and the alarm save mode uses DataAlarmSaveMode.
        /// Slots 9 to 16 are the second group, with the F suffix.
        /// </summary>
        private void BeforeRedrawRegistrPanel(SubMenuPanel panel)
        {
            panel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strDataConstSave);
            panel.GetItem(1).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataConstSave);
            panel.GetItem(1).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(2).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strDataTimeSave);
            panel.GetItem(2).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataTimeSave);
            panel.GetItem(2).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(3).GetValStr = new Menu_GetStrVal_Handler(Device.Get_stronTime);
            panel.GetItem(3).ItemObject = new Menu_SetTimeVal_Handler(Device.Set_onTime);
            panel.GetItem(4).GetValStr = new Menu_GetStrVal_Handler(Device.Get_stroffTime);
            panel.GetItem(4).ItemObject = new Menu_SetTimeVal_Handler(Device.Set_offTime);
            panel.GetItem(5).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strDataAlarmSave);
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSave);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(6).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strDataButtonSave);
            panel.GetItem(6).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataButtonSave);
            panel.GetItem(6).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(9).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strDataTimeSaveF);
            panel.GetItem(9).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataTimeSaveF);
            panel.GetItem(9).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(10).GetValStr = new Menu_GetStrVal_Handler(Device.Get_stronTimeF);
            panel.GetItem(10).ItemObject = new Menu_SetTimeVal_Handler(Device.Set_onTimeF);
            panel.GetItem(11).GetValStr = new Menu_GetStrVal_Handler(Device.Get_stroffTimeF);
            panel.GetItem(11).ItemObject = new Menu_SetTimeVal_Handler(Device.Set_offTimeF);
            panel.GetItem(13).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strDataAlarmSaveF);
            panel.GetItem(13).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSaveF);
            panel.GetItem(13).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(14).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strDataAlarmSaveMode);
            panel.GetItem(14).ItemObject = new Menu_SetListVal_Handler(Device.Set_DataAlarmSaveMode);
            panel.GetItem(14).ItemObjectCollection = Constants_Enums.DataAlarmSaveMode;
            panel.GetItem(15).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strPredTimeF);
            panel.GetItem(15).ItemObject = new Menu_SetTimeVal_Handler(Device.Set_PredTimeF);
            panel.GetItem(16).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strPostTimeF);
            panel.GetItem(16).ItemObject = new Menu_SetTimeVal_Handler(Device.Set_PostTimeF);
        }

        /// <summary>
        /// Binds the screen saver panel. The two switches get OnOff lists, while the event object
        /// in slot 1 and the wait time in slot 4 get only display getters.
        /// </summary>
        private void BeforeRedrawScrSavePanel(SubMenuPanel panel)
        {
            panel.GetItem(0).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strScrSaveOnEvent);
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScrSaveOnEvent);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(1).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strEventObject);
            panel.GetItem(3).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strScrSaveOnTime);
            panel.GetItem(3).ItemObject = new Menu_SetListVal_Handler(Device.Set_ScrSaveOnTime);
            panel.GetItem(3).ItemObjectCollection = Constants_Enums.OnOff;
            panel.GetItem(4).GetValStr = new Menu_GetStrVal_Handler(Device.Get_strWaitTime);
        }

        /// <summary>
        /// Loads a project from a folder the user picks, after confirmation, and then refreshes the
        /// window title, the link status and the device label from the loaded Device state.
        /// </summary>
        private bool ExecuteLoad(MenuItemClass item)
        {
            MForm.folderBrowserDialog.ShowNewFolderButton = false;
            MForm.folderBrowserDialog.Description = "Выберите директорию проекта...";
            // The dialog opens at Device.ProjectsDir, and the new folder button is turned off
            // because loading needs an existing folder.
            MForm.folderBrowserDialog.SelectedPath = Device.ProjectsDir;

            if (MForm.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                if (MessageBox.Show("Загрузить в программу выбранную конфигурацию?", Constants_Enums.WarningCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    MForm.InfoLabel.Text = "Идет загрузка конфигурации...";
                    MForm.InfoLabel.Visible = true;
                    // Refresh draws the progress text at once, because LoadProject runs on this
                    // thread and blocks repainting until it returns.
                    MForm.InfoLabel.Refresh();
                    bool loaded = Device.LoadProject(MForm.folderBrowserDialog.SelectedPath, false);
                    MForm.Text = MForm.ProgrammName + " -[" + Device.PrjName + "]";
                    // TestConection decides between the two status texts. Both show the port, the
                    // speed and the address, and they differ only in the prefix.
                    if (Device.TestConection())
                        MForm.DevInfoLabel.Text = "на связи - " + Constants_Enums.ComPort[Device.ComId] + " / " + Constants_Enums.ComSpeedArray[Device.OutCOM_BaudRate] + " / адрес " + Device.DevAddress.ToString();
                    else MForm.DevInfoLabel.Text = "НЕТ связи - " + Constants_Enums.ComPort[Device.ComId] + " / " + Constants_Enums.ComSpeedArray[Device.OutCOM_BaudRate] + " / адрес " + Device.DevAddress.ToString();
                    MForm.DeviceLabel.Text = Device.Name;
                    // сообщение об ошибке загрузки остаётся в строке
                    MForm.InfoLabel.Visible = !loaded;
                    MForm.Refresh();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the project into a folder the user picks or creates. After confirmation, files in
        /// that folder are overwritten.
        /// </summary>
        private bool ExecuteSave(MenuItemClass item)
        {
            MForm.folderBrowserDialog.ShowNewFolderButton = true;
            MForm.folderBrowserDialog.Description = "Создайте директорию для проекта или выберите существующую...";
            MForm.folderBrowserDialog.SelectedPath = Device.ProjectsDir;

            if (MForm.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                if (MessageBox.Show("Сохранить конфигурацию в выбранную директорию? При совпадении файлы будут перезаписаны.",
                                    Constants_Enums.WarningCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    MForm.InfoLabel.Text = "Идет сохранение конфигурации...";
                    MForm.InfoLabel.Visible = true;
                    MForm.InfoLabel.Refresh();
                    // The folder is passed as the project location. The title is then rebuilt from
                    // Device.PrjName, which reflects the name after the save.
                    Device.SaveProject(MForm.folderBrowserDialog.SelectedPath, true);
                    MForm.Text = MForm.ProgrammName + " -[" + Device.PrjName + "]";
                    // The progress text is hidden once the save returns, whatever the save
                    // reports.
                    MForm.InfoLabel.Visible = false;
                    MForm.Refresh();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts an empty project after confirmation. It clears all of the device's object
        /// collections, resets the event object, and saves at once into the chosen folder under
        /// ProgrammDir\Projects.
        /// </summary>
        private bool ExecuteNew(MenuItemClass item)
        {
            MForm.folderBrowserDialog.ShowNewFolderButton = true;
            MForm.folderBrowserDialog.Description = "Создайте директорию для нового проекта...";
            MForm.folderBrowserDialog.SelectedPath = Device.ProgrammDir + "\\Projects";

            if (MForm.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                if (MessageBox.Show("Создать новый проект и удалить все объекты?", Constants_Enums.WarningCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The collections are cleared before the save, so the saved project contains
                    // none of the previous objects.
                    Device.Periferals.Clear();
                    Device.Pen.Clear();
                    Device.Event.Clear();
                    Device.Report.Clear();
                    Device.Screen.Clear();
                    Device.Profile.Clear();
                    Device.EventObject = null;
                    Device.SaveProject(MForm.folderBrowserDialog.SelectedPath, true);
                    MForm.Text = MForm.ProgrammName + " -[" + Device.PrjName + "]";
                    MForm.Refresh();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handler for the date item of the settings panel. It asks the user to confirm the chosen
        /// value, formatted as day.month.two-digit year and 24-hour time, and only then sends it to
        /// the device.
        /// </summary>
        private void Set_DeviceTime(DateTime val)
        {
            if (MessageBox.Show("Установить в приборе дату и время " + val.ToString("dd.MM.yy HH:mm:ss") + " ?", Constants_Enums.WarningCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Device.Set_DeviceTime(val);                
            }
            // The picker's format is set back to time only on both answers, so the picker returns
            // to a time-only display after a date has been edited.
            MForm.dateTimePicker1.CustomFormat = "HH:mm:ss";
        }

        //Обработчик добавления записи в таблицу событий
        private bool AddScreenSygnalData(MenuItemClass item)
        {
            // Places the dialog just to the right of the clicked item, four pixels to the left of
            // its right edge. For example, a form at X 100 and an item with Rect.X 20 and Width
            // 200 put the dialog at X 316, level with the item's top.
            AddDiskrForm.Location = new Point(MForm.Location.X + item.Rect.X + item.Rect.Width - 4, MForm.Location.Y + item.Rect.Y);
            // Device.AddEventObject is passed in as the callback, so the dialog stores the chosen
            // entry itself. The parent panel is redrawn afterwards so that it shows the entry.
            AddDiskrForm.ShowDialog(new AddData_Handler(Device.AddEventObject), true, true);
            item.ParentPanel.Redraw();
            return true;
        }
    }    
}
