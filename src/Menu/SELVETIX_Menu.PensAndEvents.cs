/*
 * Builds and drives the menu panels for channels (pens), their settings, trends and data records,
 * and for events with their properties and data records. The BeforeRedraw methods refill a panel's
 * reusable item slots from a model collection in the same order as that collection, each under the
 * collection's SyncRoot lock, and attach the model object to each item. The Execute, Add and Del
 * methods react to item presses: they bind getter and setter delegates, open the shared edit box
 * or a dialog, or change the collection. Deletions remove by the list panel's SelectedIndex, so
 * they rely on that fill order. Adding is offered only while the device mode is NoLink.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Menu
{
    /// <summary>
    /// Класс меню установки параметров прибора и каналов
    /// </summary>
    public partial class SELVETIX_Menu
    {
        #region функции установок канала
        /// <summary>
        /// Вид панели списка установок
        /// </summary>
        /// <param name="panel">Панель списка установок</param>
        private void BeforeRedrawUstListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Adding settings to this list is allowed only while the device has no link; in any
            // other mode the panel is built without the add option.
            if (Device.MODE == (byte)SELVETIX.Variables.Device_MODE.NoLink) panel.CanAdded = true; else panel.CanAdded = false;
            // Every slot except the last is hidden and detached from its object, so entries left
            // over from a previously shown pen do not stay visible; the last slot is not touched
            // by this loop.
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuVALMETRA.MenuItemClass item;

            // The pen is reached three levels up: this panel's parent item lives in the pen
            // properties panel, whose parent item holds the PenClass. Locking Ust.SyncRoot keeps
            // enumeration in step with other code that locks the same root.
            lock ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Ust.SyncRoot)
            {
                if ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Ust.Count > 0)
                {
                    int i = 0;
                    // Slots are filled in collection order from index 0, so a slot's position
                    // equals the setting's index in Ust; DelUst depends on this when it removes by
                    // SelectedIndex.
                    foreach (SELVETIX.Variables.PenClass.UstClass ust in (panel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Ust)
                    {
                        item = panel.GetItem(i);
                        // GetItem gives null once the slot pool runs out, so settings beyond the
                        // available slots are not shown rather than causing an error.
                        if (item == null) break;
                        item.Name = ust.Name;
                        // Pressing a setting opens the setting properties panel, whose content is
                        // then built from this item's ItemObject.
                        item.NextPanel = UstPropertiesPanel;
                        item.ItemObject = ust;
                        item.Visible = true;
                        i++;
                    }
                }
            }           
        }
        /// <summary>
        /// Вид панели св-в установки
        /// </summary>
        /// <param name="panel">Панели св-в установки</param>
        private void BeforeRedrawUstPrListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Any exception, for example when the settings list has no selected item, ends the
            // refill silently and leaves the panel as far as it was built.
            try
            {
                // The setting is taken from the selected item of the settings list panel, not from
                // this panel's parent chain, so that selection must be current when this panel
                // redraws.
                SELVETIX.Variables.PenClass.UstClass ust = (SELVETIX.Variables.PenClass.UstClass)UstListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuVALMETRA.MenuItemClass item;
                int j = 0;
                // Each profile value of the setting becomes one row, named after its parent
                // profile, with its value text read through Getstr_Value each time the row is
                // drawn.
                lock (ust.ProfileValues.SyncRoot)
                {
                    foreach (SELVETIX.Variables.ProfileValClass prfVal in ust.ProfileValues)
                    {
                        item = panel.GetItem(j);
                        if (item == null) break;
                        item.Name = prfVal.ParentProfile.Name;
                        item.ItemObject = prfVal;
                        if (prfVal != null)
                        {
                            // The getter is stored as a delegate, so the row shows the live value
                            // rather than a copy taken at refill time.
                            item.GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(prfVal.Getstr_Value);
                            item.Visible = true;
                        }
                        j++;
                    }
                }
            }
            catch
            {
               
            }
        }
        /// <summary>
        /// Обработка нажатия на элемент панели св-в установок
        /// </summary>
        /// <param name="item">Элемент панели св-в установок</param>
        private bool ExecuteUstPr(MenuVALMETRA.MenuItemClass item)
        {
            // Opens in-place editing for a profile value row; returns false only when an exception
            // is raised, and true otherwise, including when the row holds something other than a
            // profile value.
            try
            {

                if (item.ItemObject is SELVETIX.Variables.ProfileValClass)
                {
                    // The shared edit box is laid over the value column of the pressed row: X and
                    // size come from ValRect, Y from the row's Rect. For a row at Rect.Y 40 with
                    // ValRect (150, 40, 80, 18) the box sits at (150, 40) with size 80 by 18.
                    SELVETIX.MainForm.MForm.EditBox.Location = new Point(item.ValRect.X, item.Rect.Y);
                    SELVETIX.MainForm.MForm.EditBox.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                    SELVETIX.MainForm.MForm.EditBox.Text = item.GetValStr();
                    // The row is kept in Tag and the setter in SetVal, so whatever handles the end
                    // of editing on the main form can write the text back through Setstr_Value of
                    // this profile value.
                    SELVETIX.MainForm.MForm.EditBox.Tag = item;
                    SELVETIX.MainForm.MForm.EditBox.Visible = true;
                    SELVETIX.MainForm.MForm.EditBox.Focus();
                    SELVETIX.MainForm.MForm.SetVal = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.ProfileValClass).Setstr_Value);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Вид списка свойств тренда
        /// </summary>
        /// <param name="panel">панель св-в тренда</param>
        private void BeforeRedrawTrdPrListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Same refill as for setting properties, but for a trend taken from the selected item
            // of the trend list; exceptions are swallowed here as well.
            try
            {
                SELVETIX.Variables.PenClass.TrendClass trend = (SELVETIX.Variables.PenClass.TrendClass)TrdListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuVALMETRA.MenuItemClass item;
                int j = 0;
                // The trend's ProfileValues collection is locked while it is enumerated into rows.
                lock (trend.ProfileValues.SyncRoot)
                {
                    foreach (SELVETIX.Variables.ProfileValClass prfVal in trend.ProfileValues)
                    {
                        item = panel.GetItem(j);
                        if (item == null) break;
                        item.Name = prfVal.ParentProfile.Name;
                        item.ItemObject = prfVal;
                        if (prfVal != null)
                        {
                            item.GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(prfVal.Getstr_Value);
                            item.Visible = true;
                        }
                        j++;
                    }
                }
            }
            catch { }
           
        }
        #endregion
        /// <summary>
        /// Добавление тренда
        /// </summary>
        /// <param name="item">Элемент для добавления тренда</param>
        private bool AddTrd(MenuVALMETRA.MenuItemClass item)
        {
            // The pen sits four steps up from the pressed item: item, its panel, that panel's
            // parent item, its panel, and that panel's parent item.
            SELVETIX.Variables.PenClass pf = item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass;
            // A new trend is added only while the count is below MaxTrendCount; with a limit of 8
            // and 8 trends present the warning is shown and nothing changes.
            if (pf.Trend.Count < pf.MaxTrendCount)
            {
                // The trend is created with an empty name and the list panel is redrawn at once so
                // the new entry appears through BeforeRedrawTrdListPanel.
                pf.AddTrend("");
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(SELVETIX.Variables.Constants_Enums.ExtLimitStrText, SELVETIX.Variables.Constants_Enums.WarningCaption);
                return false;
            }
        }
        /// <summary>
        /// Вид панели списка трендов
        /// </summary>
        /// <param name="panel">Панель списка трендов</param>
        private void BeforeRedrawTrdListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // As with settings, trends can be added only while the device mode is NoLink.
            if (Device.MODE == (byte)SELVETIX.Variables.Device_MODE.NoLink) panel.CanAdded = true; else panel.CanAdded = false;
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuVALMETRA.MenuItemClass item;
            // The pen is found through the same parent chain as in the settings list, and its
            // Trend collection is locked while the slots are filled.
            lock ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Trend.SyncRoot)
            {
                if ((panel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Trend.Count > 0)
                {
                    int i = 0;
                    // Trends are laid out in collection order from slot 0, which keeps slot
                    // positions equal to Trend indices for DelTrd.
                    foreach (SELVETIX.Variables.PenClass.TrendClass trd in (panel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Trend)
                    {
                        item = panel.GetItem(i);
                        if (item == null) break;
                        item.Name = trd.Name;
                        // Pressing a trend opens the trend properties panel, which reads the trend
                        // back through TrdListPanel's selected item.
                        item.NextPanel = TrdPropertiesPanel;
                        item.ItemObject = trd;
                        item.Visible = true;
                        i++;
                    }
                }
            }            
        }
        #region функции уставок
        /// <summary>
        /// Удаление уставки
        /// </summary>
        /// <param name="item">Элемент, по которому применяем функцию</param>
        private bool DelUst(MenuVALMETRA.MenuItemClass item)
        {
            // Nothing happens unless the user confirms with Yes; a No answer returns false.
            if (MessageBox.Show(SELVETIX.Variables.Constants_Enums.DelUstStrText, SELVETIX.Variables.Constants_Enums.DelUstStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The pen is six steps up from the pressed item because the delete command sits in
                // the properties panel of a setting, one level below the settings list.
                if ((item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Ust.Count > 0)
                {                    
                    // The properties panel and the settings list are hidden, and focus is taken
                    // from the panel above the list, before the model changes, so no panel shows
                    // the setting while it is removed.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Hide();
                    // DeleteSettings runs on the setting object first, then the setting is removed
                    // from Ust at the list panel's SelectedIndex, which matches the collection
                    // index because the list was filled in order.
                    item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    (item.ItemObject as SELVETIX.Variables.PenClass.UstClass).DeleteSettings();
                    (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Ust.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                    // Showing the settings list again brings it back without the removed entry.
                    item.ParentPanel.ParentItem.ParentPanel.Show();
                    return true;
                }
                else return false;
            }
            else return false;
        }
        #endregion

        #region функции трендов
        /// <summary>
        /// Удаление тренда
        /// </summary>
        /// <param name="item">Тренд, к которому применяем функцию</param>
        private bool DelTrd(MenuVALMETRA.MenuItemClass item)
        {
            // Same confirmation and order of steps as setting deletion, applied to the pen's Trend
            // collection.
            if (MessageBox.Show(SELVETIX.Variables.Constants_Enums.DelTrendStrText, SELVETIX.Variables.Constants_Enums.DelTrendStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The pen is reached six levels up, from the delete command in the trend
                // properties panel through the trend list.
                if ((item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Trend.Count > 0)
                {
                    // Panels are hidden and focus is cleared before the trend's settings are
                    // deleted and the trend is removed from the collection.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    (item.ItemObject as SELVETIX.Variables.PenClass.TrendClass).DeleteSettings();
                    (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Trend.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                    // After the removal the trend list is shown again; false is returned when the
                    // user declines or the pen has no trends.
                    item.ParentPanel.ParentItem.ParentPanel.Show();
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Диагностика

        /// <summary>
        /// Adds a data record to the pen whose properties panel is open; the pen comes from
        /// PenPropertiesPanel's parent item rather than from the pressed item.
        /// </summary>
        private bool AddPenData(MenuVALMETRA.MenuItemClass item)
        {
            SELVETIX.Variables.PenClass pen = PenPropertiesPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass;
            // The add dialog is shown only while the pen holds fewer than MaxDataCount records;
            // otherwise a limit warning is shown and false is returned.
            if (pen.Data.Count < pen.MaxDataCount)
            {
                // The dialog is placed in screen coordinates just to the right of the pressed row,
                // overlapping it by 4 pixels. With the form at (100, 50) and a row Rect of (10,
                // 30, 120, 20), X is 100 + 10 + 120 - 4 = 226 and Y is 50 + 30 = 80.
                AddDataForm.Location = new Point(SELVETIX.MainForm.MForm.Location.X + item.Rect.X + item.Rect.Width - 4, SELVETIX.MainForm.MForm.Location.Y + item.Rect.Y);                
                // ShowDialog blocks until the dialog closes, so the redraw that follows already
                // sees any record it added.
                AddDataForm.ShowDialog(pen);
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(SELVETIX.Variables.Constants_Enums.ExtLimitStrText, SELVETIX.Variables.Constants_Enums.WarningCaption);
                return false;
            }
        }
        /// <summary>
        /// Удаление записи о состоянии перифератийного устройства
        /// </summary>
        /// <param name="item">Элемент, по которому применяем функцию</param>
        private bool DelPenData(MenuVALMETRA.MenuItemClass item)
        {
            // Any exception during deletion is caught and reported as false; a declined
            // confirmation still returns true.
            try
            {
                if (MessageBox.Show(SELVETIX.Variables.Constants_Enums.DelDataStrText, SELVETIX.Variables.Constants_Enums.DelDataStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The data list is hidden and focus is taken from the panel above it before
                    // the record is removed.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    SELVETIX.Variables.PenClass pen = PenPropertiesPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass;
                    // The record is removed at the data list's SelectedIndex, which lines up with
                    // the pen's Data collection because BeforeRedrawPenDataListPanel fills slots
                    // in the same order.
                    pen.RemoveDataAt(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.Redraw();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Функции каналов
        /// <summary>
        /// Копирование параметров канала в другой канал
        /// </summary>
        /// <param name="item">Элемент, по которому применяем функцию</param>
        private bool CopyPenData(MenuVALMETRA.MenuItemClass item)
        {
            // Copies the parameters of the pen selected in the pen list onto the pen stored in the
            // pressed row, after a Yes confirmation.
            try
            {
                if (MessageBox.Show(SELVETIX.Variables.Constants_Enums.CopyChDataStrText, SELVETIX.Variables.Constants_Enums.CopyChDataStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The source is the pen list's current selection and the target is the row's
                    // own object; the target list never contains the source, so a pen is not
                    // copied onto itself from here.
                    SELVETIX.Variables.PenClass pen1 = (SELVETIX.Variables.PenClass)PenListPanel.SelectedItem.ItemObject;
                    SELVETIX.Variables.PenClass pen2 = (SELVETIX.Variables.PenClass)item.ItemObject;
                    // CopyTo is called on the source with the target as argument; the panel is
                    // redrawn afterwards to show the updated names.
                    pen1.CopyTo(pen2);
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
        /// Lists every pen of the device except the one selected in the pen list, as targets for
        /// copying.
        /// </summary>
        private void BeforeRedrawCopyPenListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            try
            {
                SELVETIX.Variables.PenClass pen1 = (SELVETIX.Variables.PenClass)PenListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuVALMETRA.MenuItemClass item;
                int j = 0;
                // Device.Pen is locked while the targets are enumerated.
                lock (Device.Pen.SyncRoot)
                {
                    foreach (SELVETIX.Variables.PenClass pen2 in Device.Pen)
                    {
                        // The selected pen is skipped, so slot indices are shifted relative to
                        // Device.Pen after it; CopyPenData reads the target from ItemObject and
                        // therefore does not use the index.
                        if (pen2 != pen1)
                        {
                            item = panel.GetItem(j);
                            if (item == null) break;
                            item.Name = pen2.Name;
                            item.ItemObject = pen2;
                            if (pen2 != null) item.Visible = true;
                            j++;
                        }
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Добавление канала в список
        /// </summary>
        /// <param name="item">Элемент, по которому применяем функцию</param>
        private bool AddPen(MenuVALMETRA.MenuItemClass item)
        {
            // A new pen is added only while Device.Pen holds fewer than MaxPenCount entries;
            // otherwise a limit warning is shown and false is returned.
            if (Device.Pen.Count < Device.MaxPenCount)
            {
                // The new pen gets an empty name, and the list redraw makes it appear as a new
                // row.
                Device.AddPen("");
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(SELVETIX.Variables.Constants_Enums.ExtLimitStrText, SELVETIX.Variables.Constants_Enums.WarningCaption);
                return false;
            }
        }
        /// <summary>
        /// Удаление канала
        /// </summary>
        /// <param name="item">Элемент, по которому применяем функцию</param>
        private bool DelPen(MenuVALMETRA.MenuItemClass item)
        {
            // Removes a pen after a Yes confirmation; the pressed item sits in the pen properties
            // panel and holds the pen itself.
            if (MessageBox.Show(SELVETIX.Variables.Constants_Enums.DelPenStrText, SELVETIX.Variables.Constants_Enums.DelPenStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                if (Device.Pen.Count > 0)
                {
                    // The properties panel and the pen list are hidden and focus is cleared on the
                    // panel above the list before the pen is changed.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Hide();
                    // SetDeleted and DeleteSettings run on the pen before it leaves the
                    // collection, and in that order.
                    item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    (item.ItemObject as SELVETIX.Variables.PenClass).SetDeleted();
                    (item.ItemObject as SELVETIX.Variables.PenClass).DeleteSettings();
                    // The removal index is the pen list's SelectedIndex, which equals the pen's
                    // position in Device.Pen because the pen list is filled in collection order.
                    Device.Pen.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                    // The pen list is shown again after the removal; false is returned when the
                    // user declines or no pens exist.
                    item.ParentPanel.ParentItem.ParentPanel.Show();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Обработка нажатия на элемент сп-в канала
        /// </summary>
        /// <param name="item">Элемент свойств</param>
        private bool ExecutePen(MenuVALMETRA.MenuItemClass item)
        {
            // Binds the fixed rows of the pen properties panel to the chosen pen. Each row gets a
            // getter for its displayed text, and ItemObject receives a setter delegate of the kind
            // the row edits: string, list choice or time.
            PenPropertiesPanel.GetItem(0).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Get_Name);
            PenPropertiesPanel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_Name);            
            PenPropertiesPanel.GetItem(1).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Get_RazmStr);

            // The unit selection panel has two rows for the same unit text: row 0 picks from the
            // RazmRus list through Set_Razm, row 1 takes free text through Set_RazmStr.
            RazmSelectPanel.GetItem(0).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Get_RazmStr);
            RazmSelectPanel.GetItem(0).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_Razm);
            RazmSelectPanel.GetItem(0).ItemObjectCollection = SELVETIX.Variables.Constants_Enums.RazmRus;

            RazmSelectPanel.GetItem(1).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Get_RazmStr);
            RazmSelectPanel.GetItem(1).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_RazmStr);

            
                        
            // Row 2 shows the pen colour through a colour getter and gets no setter here; the
            // colour is changed through ExecutePenColor.
            PenPropertiesPanel.GetItem(2).GetValColor = new MenuVALMETRA.Menu_GetColorVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Get_Color);
            PenPropertiesPanel.GetItem(3).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_width);
            PenPropertiesPanel.GetItem(3).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_width);
            PenPropertiesPanel.GetItem(6).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Get_Calc);
            PenPropertiesPanel.GetItem(6).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_Calc);

            // List-choice rows also get ItemObjectCollection, the set of strings offered, and
            // their setter receives the chosen entry.
            PenPropertiesPanel.GetItem(7).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_DType);
            PenPropertiesPanel.GetItem(7).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_DType);
            PenPropertiesPanel.GetItem(7).ItemObjectCollection = SELVETIX.Variables.Constants_Enums.DTypeList;

            PenPropertiesPanel.GetItem(8).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_MaxVar);
            PenPropertiesPanel.GetItem(8).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_MaxVar);

            PenPropertiesPanel.GetItem(9).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_MaxSkip);
            PenPropertiesPanel.GetItem(9).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_MaxSkip);

            PenPropertiesPanel.GetItem(11).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_zn);
            PenPropertiesPanel.GetItem(11).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_zn);

            PenPropertiesPanel.GetItem(12).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_MaxVal);
            PenPropertiesPanel.GetItem(12).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_MaxVal);
      
            PenPropertiesPanel.GetItem(13).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_MinVal);
            PenPropertiesPanel.GetItem(13).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_MinVal);

            // Archiving and the GMode row both use the OnOff list; the row in between uses the
            // DataToDB list.
            PenPropertiesPanel.GetItem(17).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_ArchivationEnable);
            PenPropertiesPanel.GetItem(17).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_ArchivationEnable);
            PenPropertiesPanel.GetItem(17).ItemObjectCollection = SELVETIX.Variables.Constants_Enums.OnOff;

            PenPropertiesPanel.GetItem(18).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_DataToDB);
            PenPropertiesPanel.GetItem(18).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_DataToDB);
            PenPropertiesPanel.GetItem(18).ItemObjectCollection = SELVETIX.Variables.Constants_Enums.DataToDB;

            // The two period rows use time setters rather than string setters.
            PenPropertiesPanel.GetItem(19).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_Period);
            PenPropertiesPanel.GetItem(19).ItemObject = new Menu_SetTimeVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_Period);

            PenPropertiesPanel.GetItem(20).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_PeriodF);
            PenPropertiesPanel.GetItem(20).ItemObject = new Menu_SetTimeVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_PeriodF);

            PenPropertiesPanel.GetItem(22).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Getstr_GMode);
            PenPropertiesPanel.GetItem(22).ItemObject = new Menu_SetListVal_Handler((item.ItemObject as SELVETIX.Variables.PenClass).Set_GMode);
            PenPropertiesPanel.GetItem(22).ItemObjectCollection = SELVETIX.Variables.Constants_Enums.OnOff;

            // Row 23 holds the pen object itself instead of a delegate; rows 4, 5, 10, 14 to 16
            // and 21 are not bound by this method.
            PenPropertiesPanel.GetItem(23).ItemObject = item.ItemObject;
            // The method always reports success.
            return true;
        }
        /// <summary>
        /// Обработка нажатия на выделенный элемент цвета в палитре
        /// </summary>
        /// <param name="item">Выделенный элемент</param>
        private bool ExecutePenColor(MenuVALMETRA.MenuItemClass item)
        {
            // The palette row index is used directly as the colour number, so row 3 selects colour
            // 3 when ColorList has more than 3 entries.
            byte b = (byte)item.ParentPanel.SelectedIndex;
            // An index outside ColorList leaves the pen colour unchanged, but the palette is still
            // hidden below.
            if (b < SELVETIX.Variables.Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.PenClass).Set_color(b);
            }
            // The palette closes after every press, whether or not a colour was set.
            item.ParentPanel.Hide();
            return true;
        }
        /// <summary>
        /// Вид панели списка каналов
        /// </summary>
        /// <param name="panel">Панель списка каналов</param>
        private void BeforeRedrawPenListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Pens can be added only while the device mode is NoLink.
            if (Device.MODE == (byte)SELVETIX.Variables.Device_MODE.NoLink) panel.CanAdded = true; else panel.CanAdded = false;
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuVALMETRA.MenuItemClass item;
            // Device.Pen is locked while slots are filled in collection order, which DelPen relies
            // on when it removes by SelectedIndex.
            lock (Device.Pen.SyncRoot)
            {
                if (Device.Pen.Count > 0)
                {
                    int i = 0;
                    foreach (SELVETIX.Variables.PenClass pen in Device.Pen)
                    {
                        item = panel.GetItem(i);
                        if (item == null) break;
                        item.Name = pen.Name;
                        // Every pen row opens the pen properties panel; ExecutePen binds that
                        // panel to the pressed pen.
                        item.NextPanel = PenPropertiesPanel;
                        item.ItemObject = pen;
                        item.Visible = true;
                        i++;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Вид панели списка записей о состоянии перифератийного устройства
        /// </summary>
        /// <param name="panel">Панель списка записей о состоянии перифератийного устройства</param>
        private void BeforeRedrawPenDataListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Builds the list of data records of the pen selected in the pen list; an exception
            // ends the refill silently.
            try
            {
                SELVETIX.Variables.PenClass pen = (SELVETIX.Variables.PenClass)PenListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuVALMETRA.MenuItemClass item;
                int j = 0;
                // The pen's Data collection is locked while records are laid out in order, so slot
                // positions match the indices DelPenData removes by.
                lock (pen.Data.SyncRoot)
                {
                    foreach (SELVETIX.Variables.PenClass.DataClass  data in pen.Data)
                    {
                        item = panel.GetItem(j);
                        if (item == null) break;
                        item.Name = data.Name;
                        item.ItemObject = data;
                        if (data != null)
                        {                            
                            item.Visible = true;
                        }
                        j++;
                    }
                }
            }
            catch
            {
            }
        }

        #region функции св-в событий
        /// <summary>
        /// Вид панели св-в событий
        /// </summary>
        /// <param name="panel">Панель св-в событий</param>
        private void BeforeRedrawEventPropertiesPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // The panel's parent item is replaced by the current selection in the event list each
            // time it is drawn; AddEventData and DelEventData read the event from this parent
            // item, so they depend on this having run.
            panel.ParentItem = EventListPanel.SelectedItem;
            // The panel title is the event prefix followed by the selected event's name.
            panel.Name = "Событие: " + panel.ParentItem.Name;
            // The first event in the list is handled differently: rows 0 and 1 become inactive and
            // row 5 is hidden, and the method returns before those rows are made active again.
            if (panel.ParentItem.ParentPanel.SelectedIndex == 0)
            {
                panel.GetItem(0).Active = false;
                panel.GetItem(1).Active = false;
                panel.GetItem(5).Visible = false;
                return;
            }
            else
            {
                // For any other event row 5 is shown only while the device mode is NoLink.
                if (Device.MODE == (byte)SELVETIX.Variables.Device_MODE.NoLink) panel.GetItem(5).Visible = true; else panel.GetItem(5).Visible = false;
                
            }
            // Rows 0 and 1 are made active again, undoing the state left when the first event was
            // shown before.
            panel.GetItem(0).Active = true;
            panel.GetItem(1).Active = true;    
        }
        /// <summary>
        /// Добавление записи о состоянии канала
        /// </summary>
        /// <param name="item">Элемент, к которому применяем функцию</param>
        private bool AddEventData(MenuVALMETRA.MenuItemClass item)
        {           
            // The event comes from the properties panel's parent item, set by
            // BeforeRedrawEventPropertiesPanel.
            SELVETIX.Variables.EventClass ev = EventPropertiesPanel.ParentItem.ItemObject as SELVETIX.Variables.EventClass;
            // The dialog opens only while the event holds fewer than MaxDataCount records;
            // otherwise a limit warning is shown and false is returned.
            if (ev.Data.Count < ev.MaxDataCount)
            {
                
                // The dialog is placed next to the pressed row using the same screen arithmetic as
                // AddPenData.
                AddDiskrForm.Location = new Point(SELVETIX.MainForm.MForm.Location.X + item.Rect.X + item.Rect.Width - 4, SELVETIX.MainForm.MForm.Location.Y + item.Rect.Y);
                // Unlike the pen case, the dialog gets the event's AddData method as a delegate
                // and two true flags, so records are added through the event itself.
                AddDiskrForm.ShowDialog(new AddData_Handler(ev.AddData), true, true);
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(SELVETIX.Variables.Constants_Enums.ExtLimitStrText, SELVETIX.Variables.Constants_Enums.WarningCaption);
                return false;
            }
        }
        /// <summary>
        /// Удаление записи о состоянии канала
        /// </summary>
        /// <param name="item">Элемент, по которому применяем функцию</param>
        private bool DelEventData(MenuVALMETRA.MenuItemClass item)
        {
            // A declined confirmation returns true; only an exception gives false.
            try
            {
                if (MessageBox.Show(SELVETIX.Variables.Constants_Enums.DelDataStrText, SELVETIX.Variables.Constants_Enums.DelDataStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The data list is hidden and focus is cleared on the panel above before
                    // removing the record at the list's SelectedIndex.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    SELVETIX.Variables.EventClass ev = EventPropertiesPanel.ParentItem.ItemObject as SELVETIX.Variables.EventClass;
                    ev.RemoveDataAt(item.ParentPanel.SelectedIndex);
                    item.ParentPanel.Redraw();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Функции для событий
        /// <summary>
        /// Добавление события
        /// </summary>
        /// <param name="item">Элемент, к которому применяем функцию</param>
        private bool AddEvent(MenuVALMETRA.MenuItemClass item)
        {
            // New events are created with an empty name while Device.Event holds fewer than
            // MaxEventCount entries.
            if (Device.Event.Count < Device.MaxEventCount)
            {
                Device.AddEvent("");
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(SELVETIX.Variables.Constants_Enums.ExtLimitStrText, SELVETIX.Variables.Constants_Enums.WarningCaption);
                return false;
            }
        }
        /// <summary>
        /// Удаление события
        /// </summary>
        /// <param name="item">Элемент, по которому применяем функцию</param>
        private bool DelEvnt(MenuVALMETRA.MenuItemClass item)
        {
            // Removes an event after a Yes confirmation, with the same hide, delete settings,
            // remove and show order as pen deletion.
            if (MessageBox.Show(SELVETIX.Variables.Constants_Enums.DelEventStrText, SELVETIX.Variables.Constants_Enums.DelEventStrCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                if (Device.Event.Count > 0)
                {
                    // The properties panel and the event list are hidden and focus is cleared
                    // before the model is changed.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    (item.ItemObject as SELVETIX.Variables.EventClass).DeleteSettings();
                    // The event is removed at the event list's SelectedIndex, which matches
                    // Device.Event because the list is filled in order.
                    Device.Event.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);                    
                    // The event list is shown again; false is returned when the user declines or
                    // there are no events.
                    item.ParentPanel.ParentItem.ParentPanel.Show();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Обработка нажатия на выделенный элемент сп-в события
        /// </summary>
        /// <param name="item">Элемент св-в события</param>
        private bool ExecuteEvent(MenuVALMETRA.MenuItemClass item)
        {
            // Binds the event properties rows: row 0 name with getter and setter, row 1 colour
            // display only, row 3 with its text getter and setter, and row 5 holding the event
            // object itself.
            EventPropertiesPanel.GetItem(0).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.EventClass).Get_Name);
            EventPropertiesPanel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.EventClass).Set_Name);

            EventPropertiesPanel.GetItem(1).GetValColor = new MenuVALMETRA.Menu_GetColorVal_Handler((item.ItemObject as SELVETIX.Variables.EventClass).Get_Color);

            EventPropertiesPanel.GetItem(3).GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler((item.ItemObject as SELVETIX.Variables.EventClass).Get_Calc);
            EventPropertiesPanel.GetItem(3).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.EventClass).Set_Calc);

            EventPropertiesPanel.GetItem(5).ItemObject = item.ItemObject;
            // The method always reports success.
            return true;
        }
        /// <summary>
        /// Вид списка свойств события
        /// </summary>
        /// <param name="panel">панель списка записей сопутствующего списка событий</param>
        private void BeforeRedrawEvntPrListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Lists the profile values of the event selected in the event list; unlike the
            // pen-side lists, the displayed text comes from Getstr_StrValue.
            try
            {
                SELVETIX.Variables.EventClass  evnt = (SELVETIX.Variables.EventClass)EventListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuVALMETRA.MenuItemClass item;
                int j = 0;
                // The event's ProfileValues collection is locked while it is enumerated into rows.
                lock (evnt.ProfileValues.SyncRoot)
                {
                    foreach (SELVETIX.Variables.ProfileValClass evntVal in evnt.ProfileValues)
                    {
                        item = panel.GetItem(j);
                        if (item == null) break;
                        item.Name = evntVal.ParentProfile.Name;
                        item.ItemObject = evntVal;
                        if (evntVal != null)
                        {
                            item.GetValStr = new MenuVALMETRA.Menu_GetStrVal_Handler(evntVal.Getstr_StrValue);
                            item.Visible = true;
                        }
                        j++;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Обработка нажатия на элемент панели св-в событий
        /// </summary>
        /// <param name="item">Элемент панели св-в событий</param>
        private bool ExecuteEvntPr(MenuVALMETRA.MenuItemClass item)
        {
            // In-place editing for event profile values works as in ExecuteUstPr, but writes back
            // through Setstr_StrValue.
            try
            {

                if (item.ItemObject is SELVETIX.Variables.ProfileValClass)
                {
                    // The edit box is placed over the value column of the pressed row, with X and
                    // size from ValRect and Y from the row's Rect.
                    SELVETIX.MainForm.MForm.EditBox.Location = new Point(item.ValRect.X, item.Rect.Y);
                    SELVETIX.MainForm.MForm.EditBox.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                    SELVETIX.MainForm.MForm.EditBox.Text = item.GetValStr();
                    SELVETIX.MainForm.MForm.EditBox.Tag = item;
                    SELVETIX.MainForm.MForm.EditBox.Visible = true;
                    SELVETIX.MainForm.MForm.EditBox.Focus();
                    // SetVal gets the string setter, so the main form can write the edited text to
                    // this profile value.
                    SELVETIX.MainForm.MForm.SetVal = new Menu_SetStrVal_Handler((item.ItemObject as SELVETIX.Variables.ProfileValClass).Setstr_StrValue);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Вид панели списка записей о состоянии канала
        /// </summary>
        /// <param name="panel">Панель списка записей о состоянии канала</param>
        private void BeforeRedrawEventDataListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Lists the data records of the event selected in the event list; each record is a
            // DPenClass and is shown by its name.
            try
            {
                SELVETIX.Variables.EventClass  evnt = (SELVETIX.Variables.EventClass)EventListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuVALMETRA.MenuItemClass item;
                int j = 0;
                // The event's Data collection is locked while the records are laid out in order,
                // matching the indices DelEventData removes by.
                lock (evnt.Data.SyncRoot)
                {
                    foreach (SELVETIX.Variables.DPenClass data in evnt.Data)
                    {
                        item = panel.GetItem(j);
                        if (item == null) break;
                        item.Name = data.Name;
                        item.ItemObject = data;
                        if (data != null)
                        {
                            item.Visible = true;
                        }
                        j++;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Обработка нажатия на выделенный элемент цвета в палитре
        /// </summary>
        /// <param name="item">Выделенный элемент</param>
        private bool ExecuteEventColor(MenuVALMETRA.MenuItemClass item)
        {
            // Same palette handling as for pens: the row index is the colour number and applies
            // only when it is below ColorList's length.
            byte b = (byte)item.ParentPanel.SelectedIndex;
            if (b < SELVETIX.Variables.Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as SELVETIX.Variables.EventClass).Set_color(b);
            }
            // The palette is hidden after every press.
            item.ParentPanel.Hide();
            return true;
        }
        /// <summary>
        /// Вид панели списка событий
        /// </summary>
        /// <param name="panel">Панель списка событий</param>
        private void BeforeRedrawEventListPanel(MenuVALMETRA.SubMenuPanel panel)
        {
            // Events can be added only while the device mode is NoLink.
            if (Device.MODE == (byte)SELVETIX.Variables.Device_MODE.NoLink) panel.CanAdded = true; else panel.CanAdded = false;
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuVALMETRA.MenuItemClass item;

            // Device.Event is locked while slots are filled in collection order; each row opens
            // the event properties panel.
            lock (Device.Event.SyncRoot)
            {
                if (Device.Event.Count > 0)
                {
                    int i = 0;
                    foreach (SELVETIX.Variables.EventClass evl in Device.Event)
                    {
                        item = panel.GetItem(i);
                        if (item == null) break;
                        item.Name = evl.Name;
                        item.NextPanel = EventPropertiesPanel;
                        item.ItemObject = evl;
                        item.Visible = true;
                        i++;
                    }
                }
            }
        }
        #endregion
    }
}
