/*
 * Menu callbacks for the report and screen editors: BeforeRedraw methods prepare a SubMenuPanel's
 * rows just before it is drawn, and the bool-returning methods act on a clicked MenuItemClass. The
 * prepare methods hide rows, bind getter delegates, setter handlers and choice lists to the
 * selected ReportClass or ScreenClass, and fill list panels from Device.Report or a report's Data.
 * Panels find the object they edit through ParentItem chains that start at ReportListPanel or
 * ScreenListPanel. Because of that, BeforeRedrawReportPropertiesPanel must set
 * ReportPropertiesPanel.ParentItem before AddReportData, DelReportData or AddSygnalData run. List
 * indices must also stay in the same order as the collections they were filled from.
 */
using System;
using MenuVALMETRA;
using SELVETIX.Variables;

namespace Menu
{
    public partial class SELVETIX_Menu
    {
        #region private
        #region Report Function
        /// <summary>
        /// Sets ParentItem to the item chosen in ReportListPanel; AddReportData, DelReportData and
        /// AddSygnalData later reach the report through
        /// ReportPropertiesPanel.ParentItem.ItemObject. The panel title is a fixed prefix followed
        /// by that report's name.
        /// </summary>
        private void BeforeRedrawReportPropertiesPanel(SubMenuPanel panel)
        {
            panel.ParentItem = ReportListPanel.SelectedItem;
            panel.Name = "Отчёт: "+panel.ParentItem.Name;
        }
        /// <summary>
        /// Adds a data entry to the report that ReportPropertiesPanel currently points at, but only
        /// while the report is below its limit. For example, with MaxDataCount 4, a report holding
        /// 3 entries opens the dialog and the method returns true, while one holding 4 shows the
        /// limit warning and returns false.
        /// </summary>
        private bool AddReportData(MenuItemClass item)
        {
            ReportClass report = ReportPropertiesPanel.ParentItem.ItemObject
                as SELVETIX.Variables.ReportClass;
            if (report.Data.Count < report.MaxDataCount)
            {
                // Places the dialog in screen coordinates: the main form's origin plus the clicked
                // row's rectangle. Its left edge sits 4 pixels inside the row's right edge, level
                // with the row's top.
                AddDiskrForm.Location = new System.Drawing.Point(
                    SELVETIX.MainForm.MForm.Location.X + item.Rect.X + item.Rect.Width - 4,
                    SELVETIX.MainForm.MForm.Location.Y + item.Rect.Y);
                // report.AddData is passed as the callback, so the dialog hands its result
                // straight to the report.
                AddDiskrForm.ShowDialog(report.AddData, false, false);
                // Redraw runs after ShowDialog returns, so BeforeRedrawReportDataListPanel can
                // refill the list with any new entry.
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show
                    (Constants_Enums.ExtLimitStrText,
                    Constants_Enums.WarningCaption);
                return false;
            }
        }
        /// <summary>
        /// Removes one data entry after a Yes/No confirmation. Answering No still returns true;
        /// false comes only from an exception thrown while hiding, unfocusing or removing.
        /// </summary>
        private bool DelReportData(MenuItemClass item)
        {
            try
            {
                if (System.Windows.Forms.MessageBox.Show
                    (Constants_Enums.DelDataStrText,
                    Constants_Enums.DelDataStrCaption,
                    System.Windows.Forms.MessageBoxButtons.YesNo)
                    == System.Windows.Forms.DialogResult.Yes)
                {
                    // Closes the panel of the clicked row and drops focus from the panel that
                    // opened it before the collection changes.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    ReportClass report = ReportPropertiesPanel.ParentItem.ItemObject
                        as SELVETIX.Variables.ReportClass;
                    // The panel's SelectedIndex is used as the position in report.Data. This works
                    // because BeforeRedrawReportDataListPanel fills rows 0, 1, 2 and so on in the
                    // same order as report.Data.
                    report.RemoveDataAt(item.ParentPanel.SelectedIndex);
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
        /// Unlike AddReportData, this does no count check and returns true in every case. It passes
        /// report.AddSyncObject to the dialog, with both flags set to true.
        /// </summary>
        private bool AddSygnalData(MenuItemClass item)
        {
            ReportClass report = ReportPropertiesPanel.ParentItem.ItemObject
                as SELVETIX.Variables.ReportClass;
            AddDiskrForm.Location = new System.Drawing.Point(
                    SELVETIX.MainForm.MForm.Location.X + item.Rect.X + item.Rect.Width - 4,
                    SELVETIX.MainForm.MForm.Location.Y + item.Rect.Y);
            AddDiskrForm.ShowDialog(report.AddSyncObject, true, true);
            item.ParentPanel.Redraw();
            return true;
        }


        /// <summary>
        /// Appends a report while Device.Report is below Device.MaxReportCount. For example, with a
        /// limit of 8, a count of 7 adds a report and returns true, while a count of 8 shows the
        /// limit warning and returns false.
        /// </summary>
        private bool AddReport(MenuItemClass item)
        {
            if (Device.Report.Count < Device.MaxReportCount)
            {
                // The report is created with an empty-string name argument; the following Redraw
                // makes BeforeRedrawReportListPanel list it.
                Device.AddReport("");
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show
                    (Constants_Enums.ExtLimitStrText,
                    Constants_Enums.WarningCaption);
                return false;
            }
        }
        /// <summary>
        /// Deletes a report after confirmation, returning false on No or when Device.Report is
        /// empty. The clicked row's panel is opened from a row of the report list, so
        /// item.ParentPanel.ParentItem.ParentPanel is the list itself.
        /// </summary>
        private bool DelReport(MenuItemClass item)
        {
            if (System.Windows.Forms.MessageBox.Show
                (Constants_Enums.DelReportStrText,
                Constants_Enums.DelReportStrCaption,
                System.Windows.Forms.MessageBoxButtons.YesNo)
                == System.Windows.Forms.DialogResult.Yes)
            {
                if (Device.Report.Count > 0)
                {
                    // Closes both the clicked panel and the report list, then clears focus on the
                    // panel one level above the list.
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Focused
                        = false;
                    (item.ItemObject as SELVETIX.Variables.ReportClass).DeleteSettings();
                    // The list's SelectedIndex is the position in Device.Report, because
                    // BeforeRedrawReportListPanel fills list rows in the collection's order.
                    Device.Report.RemoveAt(
                        item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                    // Reopens the report list so it is refilled without the removed report.
                    item.ParentPanel.ParentItem.ParentPanel.Show();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Binds the fixed rows of ReportPropertiesPanel to the report of the clicked row. Each
        /// editable row gets a GetValStr getter and a setter wrapped in Menu_SetStrVal_Handler for
        /// free text or Menu_SetListVal_Handler for a choice. Choice rows also get an
        /// ItemObjectCollection of allowed values. Rows 2, 5, 9 and 14 are not touched here, so
        /// these indices must match the panel's row layout. Returns true in every case.
        /// </summary>
        private bool ExecuteReport(MenuItemClass item)
        {
            SELVETIX.Variables.ReportClass currentItemReport = item.ItemObject
                as SELVETIX.Variables.ReportClass;
            
            // Row 0 holds the name: Get_Name supplies the displayed text and Set_Name receives the
            // edited string.
            ReportPropertiesPanel.GetItem(0).GetValStr = currentItemReport.Get_Name;
            ReportPropertiesPanel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler(currentItemReport.Set_Name);

            ReportPropertiesPanel.GetItem(1).GetValStr = currentItemReport.Getstr_ReportType;
            ReportPropertiesPanel.GetItem(1).ItemObject = new Menu_SetListVal_Handler(currentItemReport.Set_ReportType);
            // Choice rows take their options from a Constants_Enums collection; the list handler
            // is used instead of the string handler.
            ReportPropertiesPanel.GetItem(1).ItemObjectCollection = Constants_Enums.ReportType;

            ReportPropertiesPanel.GetItem(3).GetValStr = currentItemReport.Get_Calc;
            ReportPropertiesPanel.GetItem(3).ItemObject = new Menu_SetStrVal_Handler(currentItemReport.Set_Calc);

            ReportPropertiesPanel.GetItem(4).GetValStr = currentItemReport.Get_Razm;
            ReportPropertiesPanel.GetItem(4).ItemObject = new Menu_SetStrVal_Handler(currentItemReport.Set_Razm);

            ReportPropertiesPanel.GetItem(6).GetValStr = currentItemReport.Getstr_RepPeriod;
            ReportPropertiesPanel.GetItem(6).ItemObject = new Menu_SetListVal_Handler(currentItemReport.Set_RepPeriod);
            ReportPropertiesPanel.GetItem(6).ItemObjectCollection = Constants_Enums.RepPeriod;

            ReportPropertiesPanel.GetItem(7).GetValStr = currentItemReport.Get_SyncTime;
            ReportPropertiesPanel.GetItem(7).ItemObject = new Menu_SetStrVal_Handler(currentItemReport.Set_SyncTime);

            // Row 8 gets only a getter and no setter handler, so this method gives it no edit
            // path.
            ReportPropertiesPanel.GetItem(8).GetValStr = currentItemReport.Get_strSyncObject;

            ReportPropertiesPanel.GetItem(10).GetValStr = currentItemReport.Getstr_IntegrOn;
            ReportPropertiesPanel.GetItem(10).ItemObject = new Menu_SetListVal_Handler(currentItemReport.Set_IntegrOn);
            ReportPropertiesPanel.GetItem(10).ItemObjectCollection = Constants_Enums.OnOff;

            ReportPropertiesPanel.GetItem(11).GetValStr = currentItemReport.Getstr_IntegrNegFlow;
            ReportPropertiesPanel.GetItem(11).ItemObject = new Menu_SetListVal_Handler(currentItemReport.Set_IntegrNegFlow);
            ReportPropertiesPanel.GetItem(11).ItemObjectCollection = Constants_Enums.OnOff;

            ReportPropertiesPanel.GetItem(12).GetValStr = currentItemReport.Getstr_TimeScale;
            ReportPropertiesPanel.GetItem(12).ItemObject = new Menu_SetListVal_Handler(currentItemReport.Set_TimeScale);
            ReportPropertiesPanel.GetItem(12).ItemObjectCollection = Constants_Enums.TimeScale;

            ReportPropertiesPanel.GetItem(13).GetValStr = currentItemReport.Get_RazmInt;
            ReportPropertiesPanel.GetItem(13).ItemObject = new Menu_SetStrVal_Handler(currentItemReport.Set_RazmInt);

            ReportPropertiesPanel.GetItem(15).GetValStr = currentItemReport.Getstr_ReportState;
            ReportPropertiesPanel.GetItem(15).ItemObject = new Menu_SetListVal_Handler(currentItemReport.Set_ReportState);
            ReportPropertiesPanel.GetItem(15).ItemObjectCollection = Constants_Enums.OnOff;

            // Row 16 receives the ReportClass itself rather than a handler. A handler invoked from
            // that row can therefore cast it back to ReportClass, the same cast DelReport applies
            // to its item.
            ReportPropertiesPanel.GetItem(16).ItemObject = item.ItemObject;
            
            return true;
        }
        /// <summary>
        /// Rebuilds the report list before drawing. Adding is allowed only when Device.MODE equals
        /// NoLink.
        /// </summary>
        private void BeforeRedrawReportListPanel(SubMenuPanel panel)
        {
            if (Device.MODE == (byte)Device_MODE.NoLink)
            {
                panel.CanAdded = true;
            }
            else
            {
                panel.CanAdded = false;
            }

            int i;
            // Resets every row except the last, which this loop never touches. For example, with
            // 10 rows and 3 reports, rows 0–2 are shown, rows 3–8 stay hidden and row 9 keeps its
            // earlier state.
            for (i = 0; i < panel.ItemsCount - 1; ++i)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            MenuItemClass item;
            int j;
            // The lock on Device.Report.SyncRoot keeps the collection fixed while it is
            // enumerated, for any code that locks the same object.
            lock (Device.Report.SyncRoot)
            {
                if (Device.Report.Count > 0)
                {
                    j = 0;
                    foreach (SELVETIX.Variables.ReportClass r in Device.Report)
                    {
                        item = panel.GetItem(j);
                        // When there are more reports than rows, GetItem returns null and the rest
                        // are simply not listed.
                        if (item == null)
                            break;
                        item.Name = r.Name;
                        // Each listed report opens ReportPropertiesPanel and carries the
                        // ReportClass as ItemObject, which ExecuteReport and DelReport cast back.
                        item.NextPanel = ReportPropertiesPanel;
                        item.ItemObject = r;
                        item.Visible = true;
                        ++j;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the data list with the entries of the report selected in ReportListPanel, using
        /// the same reset pattern as BeforeRedrawReportListPanel. Any exception is swallowed, so
        /// the panel is drawn with whatever rows were set before the failure.
        /// </summary>
        private void BeforeRedrawReportDataListPanel(SubMenuPanel panel)
        {
            try
            {
                SELVETIX.Variables.ReportClass report =
                    (SELVETIX.Variables.ReportClass)ReportListPanel.SelectedItem.ItemObject;
                int i;
                for (i = 0; i < panel.ItemsCount - 1; ++i)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                MenuItemClass item;
                int j = 0;
                // Enumeration holds report.Data.SyncRoot, matching the locking used for the report
                // list.
                lock (report.Data.SyncRoot)
                {
                    foreach (SELVETIX.Variables.PenClass data in report.Data)
                    {
                        // Rows are assigned in collection order; DelReportData relies on that to
                        // map SelectedIndex back to a data position.
                        item = panel.GetItem(j);
                        if (item == null)
                            break;
                        item.Name = data.Name; 
                        item.ItemObject = data;
                        if (data != null)
                        {
                            item.Visible = true;
                        }
                        ++j;
                    }
                }
            }
            catch { }
        }

        #endregion
        #region Graphic Function
        /// <summary>
        /// Prepares a screen's property panel: it sets the parent to the selected screen, titles it
        /// with a fixed prefix plus the screen name, and sets which rows are shown. Row visibility
        /// is decided in three layers: device type for row 1, screen type for rows 2–12, then
        /// Device.MODE overrides a few rows.
        /// </summary>
        private void BeforeRedrawScreenPropertiesPanel(SubMenuPanel panel)
        {
            panel.ParentItem = ScreenListPanel.SelectedItem;
            panel.Name = "Экран: " + panel.ParentItem.Name;
            ScreenClass currentScreen = panel.ParentItem.ItemObject as ScreenClass;
            // If the panel is already open with row 1 selected, it is collapsed with FillHide. The
            // list's parent panel is then redrawn while ScreenListPanel is temporarily focused,
            // and focus is left as false afterwards.
            if ((panel.Visible)&&(panel.SelectedIndex==1))
            {
                panel.FillHide();
                ScreenListPanel.Focused = true;
                ScreenListPanel.ParentItem.ParentPanel.Redraw();                
                ScreenListPanel.Focused = false;
            }
            // Row 1 defaults to visible, so a device type matching neither case below keeps it.
            panel.GetItem(1).Visible = true;
            switch (Device.Type)
            {
                case Constants_Enums.SELVETIX_46:
                    panel.GetItem(1).Visible = true;
                    break;
                case Constants_Enums.SELVETIX_80:
                    panel.GetItem(1).Visible = false;
                    break;
            }
            // Screen types outside these three cases leave rows 2–12 as the previous redraw set
            // them. Graphic shows rows 2–9 and 12; Histogram shows 3, 4, 6, 10, 11 and 12; Table
            // shows only 12.
            switch (currentScreen.Type)
            {
                case (byte)Screen_Type.Graphic:
                    panel.GetItem(2).Visible = true;
                    panel.GetItem(3).Visible = true;
                    panel.GetItem(4).Visible = true;
                    panel.GetItem(5).Visible = true;
                    panel.GetItem(6).Visible = true;
                    panel.GetItem(7).Visible = true;
                    panel.GetItem(8).Visible = true;
                    panel.GetItem(9).Visible = true;
                    panel.GetItem(10).Visible = false;
                    panel.GetItem(11).Visible = false;
                    panel.GetItem(12).Visible = true;
                    break;
                case (byte)Screen_Type.Histogram:
                    panel.GetItem(2).Visible = false;
                    panel.GetItem(3).Visible = true;
                    panel.GetItem(4).Visible = true;
                    panel.GetItem(5).Visible = false;
                    panel.GetItem(6).Visible = true;
                    panel.GetItem(7).Visible = false;
                    panel.GetItem(8).Visible = false;
                    panel.GetItem(9).Visible = false;
                    panel.GetItem(10).Visible = true;
                    panel.GetItem(11).Visible = true;
                    panel.GetItem(12).Visible = true;
                    break;
                case (byte)Screen_Type.Table:
                    panel.GetItem(2).Visible = false;
                    panel.GetItem(3).Visible = false;
                    panel.GetItem(4).Visible = false;
                    panel.GetItem(5).Visible = false;
                    panel.GetItem(6).Visible = false;
                    panel.GetItem(7).Visible = false;
                    panel.GetItem(8).Visible = false;
                    panel.GetItem(9).Visible = false;
                    panel.GetItem(10).Visible = false;
                    panel.GetItem(11).Visible = false;
                    panel.GetItem(12).Visible = true;
                    break;
            }
            // Right mode hides rows 3–6, 10 and 11 whatever the screen type. For example, a
            // Histogram screen then shows only row 12 of rows 2–12, and a Graphic screen keeps
            // rows 2, 7, 8, 9 and 12.
            if (Device.MODE == (byte)Device_MODE.Right)
            { 
             panel.GetItem(3).Visible = false;
             panel.GetItem(4).Visible = false;
             panel.GetItem(5).Visible = false;
             panel.GetItem(6).Visible = false;
             panel.GetItem(10).Visible = false;
             panel.GetItem(11).Visible = false;
            }
        }
        /// <summary>
        /// Binds the graphic settings rows to ScreenClass.Graphic. The screen is found through
        /// panel.ParentItem.ParentPanel.ParentItem, the screen list item two hops up. Every binding
        /// repeats that lookup instead of caching it.
        /// </summary>
        private void BeforeRedrawGraphikPanel(SubMenuPanel panel)
        {
            panel.GetItem(0).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_Visible;
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_Visible);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;

            panel.GetItem(2).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_PaperSpeed;
            panel.GetItem(2).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_PaperSpeed);
            panel.GetItem(2).ItemObjectCollection = Constants_Enums.PaperSpeed;

            // Color rows 3, 8 and 16 get only a color getter. Changing the value goes through
            // ExecutePaperColor, ExecuteGridColor and ExecuteGrFontColor from a color list opened
            // one level deeper.
            panel.GetItem(3).GetValColor = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getcol_PaperColor;

            panel.GetItem(5).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_GridEnable;
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_GridEnable);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.YesNo;

            panel.GetItem(6).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_GridStep;
            panel.GetItem(6).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_GridStep);

            panel.GetItem(7).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_ShkalaNumElements;
            panel.GetItem(7).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_ShkalaNumElements);

            panel.GetItem(8).GetValColor = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getcol_GridColor;

            panel.GetItem(10).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_Scale;
            panel.GetItem(10).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_Scale);
            panel.GetItem(10).ItemObjectCollection = Constants_Enums.GraphicScale;
            
            panel.GetItem(11).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_UstEnable;
            panel.GetItem(11).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_UstEnable);
            panel.GetItem(11).ItemObjectCollection = Constants_Enums.YesNo;
            
            panel.GetItem(12).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_PerfEnable;
            panel.GetItem(12).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_PerfEnable);
            panel.GetItem(12).ItemObjectCollection = Constants_Enums.YesNo;
            
            panel.GetItem(13).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_PenEnable;
            panel.GetItem(13).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_PenEnable);
            panel.GetItem(13).ItemObjectCollection = Constants_Enums.YesNo;
            
            panel.GetItem(14).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_TimeEnable;
            panel.GetItem(14).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_TimeEnable);
            panel.GetItem(14).ItemObjectCollection = Constants_Enums.YesNo;
            
            panel.GetItem(15).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_DateEnable;
            panel.GetItem(15).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_DateEnable);
            panel.GetItem(15).ItemObjectCollection = Constants_Enums.YesNo;
            
            panel.GetItem(16).GetValColor = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getcol_FontColor;

            panel.GetItem(17).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Getstr_DiskrEnable;
            panel.GetItem(17).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Graphic.Set_DiskrEnable);
            panel.GetItem(17).ItemObjectCollection = Constants_Enums.YesNo;
        }
        /// <summary>
        /// Applies the row picked in a color list as Graphic's paper color. The chain from the
        /// color list goes back through the graphic row, the graphic panel, the screen property row
        /// and the screen property panel, ending at the same screen list item that
        /// BeforeRedrawGraphikPanel reads.
        /// </summary>
        private bool ExecutePaperColor(MenuItemClass item)
        {
            byte colorcode = (byte)(item.ParentPanel.SelectedIndex);
            // The selected index is the color code, and only codes inside
            // Constants_Enums.ColorList are applied. For example, with 16 colors, index 15 is set
            // and index 16 is ignored.
            if (colorcode < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.
                    ItemObject as ScreenClass).Graphic.Set_PaperColor(colorcode);
            }
            // The color list is closed and true returned whether or not a color was applied.
            item.ParentPanel.Hide();
            return true;
        }
        /// <summary>
        /// Same steps as ExecutePaperColor, but the chosen code goes to Graphic.Set_GridColor.
        /// </summary>
        private bool ExecuteGridColor(MenuItemClass item)
        {
            byte colorcode = (byte)(item.ParentPanel.SelectedIndex);
            if (colorcode < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.
                    ItemObject as ScreenClass).Graphic.Set_GridColor(colorcode);
            }
            item.ParentPanel.Hide();
            return true;
        }
        /// <summary>
        /// Same steps as ExecutePaperColor, but the chosen code sets Graphic's font color.
        /// </summary>
        private bool ExecuteGrFontColor(MenuItemClass item)
        {
            byte colorcode = (byte)(item.ParentPanel.SelectedIndex);
            if (colorcode < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.
                    ItemObject as ScreenClass).Graphic.Set_FontColor(colorcode);
            }
            item.ParentPanel.Hide();
            return true;
        }
        #endregion
        #region Gistogram Function
        /// <summary>
        /// Binds histogram rows to ScreenClass.Gistogram, found two hops up as in
        /// BeforeRedrawGraphikPanel. Row 6 is visible for SELVETIX_46 and any unlisted type, and
        /// hidden for SELVETIX_80, matching how row 1 is handled on the screen property panel.
        /// </summary>
        private void BeforeRedrawGistogrammPanel(SubMenuPanel panel)
        {
            panel.GetItem(6).Visible = true;
            switch (Device.Type)
            {
            	case Constants_Enums.SELVETIX_46:
                	panel.GetItem(6).Visible = true;
                    break;
                case Constants_Enums.SELVETIX_80:
                    panel.GetItem(6).Visible = false;
                    break;
            }
            panel.GetItem(0).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getstr_Visible;
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_Visible);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;

            // Row 2 only shows the paper color; it is changed through ExecuteBackColor.
            panel.GetItem(2).GetValColor = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getcol_PaperColor;

            panel.GetItem(3).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getstr_ShkalaNumElements;
            panel.GetItem(3).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_ShkalaNumElements);

            panel.GetItem(5).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getstr_Scale;
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_Scale);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.GraphicScale;

            panel.GetItem(6).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Getstr_ShowTableRamka;
            panel.GetItem(6).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Gistogram.Set_ShowTableRamka);
            panel.GetItem(6).ItemObjectCollection = Constants_Enums.YesNo;
        }
        /// <summary>
        /// Applies the selected color list index as the histogram paper color. It uses the same
        /// range check, hide and always-true result as ExecutePaperColor.
        /// </summary>
        private bool ExecuteBackColor(MenuItemClass item)
        {
            byte colorcode = (byte)(item.ParentPanel.SelectedIndex);
            if (colorcode < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.
                    ItemObject as ScreenClass).Gistogram.Set_PaperColor(colorcode);
            }
            item.ParentPanel.Hide();
            return true;
        }
        #endregion
        #region Table Function
        /// <summary>
        /// Binds the table rows to ScreenClass.Table through the same two-hop lookup. Row 2 shows
        /// the paper color only; rows 0, 3 and 4 get getters, handlers and choice lists.
        /// </summary>
        private void BeforeRedrawTablePanel(SubMenuPanel panel)
        {
            panel.GetItem(0).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Getstr_Visible;
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Set_Visible);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.OnOff;

            panel.GetItem(2).GetValColor = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Getcol_PaperColor;

            panel.GetItem(3).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Getstr_MaxMinEnable;
            panel.GetItem(3).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Set_MaxMinEnable);
            panel.GetItem(3).ItemObjectCollection = Constants_Enums.YesNo;

            panel.GetItem(4).GetValStr = (panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Getstr_HiLoEnable;
            panel.GetItem(4).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ParentPanel.ParentItem.ItemObject as ScreenClass).Table.Set_HiLoEnable);
            panel.GetItem(4).ItemObjectCollection = Constants_Enums.YesNo;
        }
        /// <summary>
        /// Table counterpart of ExecuteBackColor: an in-range index becomes Table's paper color,
        /// and the list closes either way.
        /// </summary>
        private bool ExecuteBackTColor(MenuItemClass item)
        {
            byte colorcode = (byte)(item.ParentPanel.SelectedIndex);
            if (colorcode < Constants_Enums.ColorList.Length)
            {
                (item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.ParentItem.
                    ItemObject as ScreenClass).Table.Set_PaperColor(colorcode);
            }
            item.ParentPanel.Hide();
            return true;
        }
        #endregion
        #region Screen Function
        /// <summary>
        /// Appends a screen while Device.Screen is below Device.MaxScreenCount, otherwise warns and
        /// returns false. This mirrors AddReport, including the empty-string argument and the
        /// redraw of the list.
        /// </summary>
        private bool AddScreen(MenuItemClass item)
        {
            if (Device.Screen.Count < Device.MaxScreenCount)
            {
                Device.AddScreen("");
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                System.Windows.Forms.MessageBox.Show
                    (Constants_Enums.ExtLimitStrText,
                    Constants_Enums.WarningCaption);
                return false;
            }
        }
        /// <summary>
        /// Mirrors DelReport for screens. After Yes, the panels are closed, DeleteSettings runs on
        /// the row's ScreenClass, and the screen at the list's SelectedIndex is removed before the
        /// list is shown again. It returns false on No or when there are no screens.
        /// </summary>
        private bool DelScreen(MenuItemClass item)
        {
            if (System.Windows.Forms.MessageBox.Show
                (Constants_Enums.DelScreenStrText,
                Constants_Enums.DelScreenStrCaption,
                System.Windows.Forms.MessageBoxButtons.YesNo)
                == System.Windows.Forms.DialogResult.Yes)
            {
                if (Device.Screen.Count > 0)
                {
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Focused
                        = false;
                    (item.ItemObject as SELVETIX.Variables.ScreenClass).DeleteSettings();
                    Device.Screen.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                    item.ParentPanel.ParentItem.ParentPanel.Show();
                    return true;
                }
            }
            return false;
        }
        #endregion
        #endregion
    }
}
