/*
 * Binds screen objects to the menu panels and fills the list panels before they redraw.
 * ExecuteScreen attaches the chosen ScreenClass's getter and setter delegates to fixed slots of
 * ScreenPropertiesPanel. The add and delete handlers take the screen from
 * ScreenPropertiesPanel.ParentItem and change its analog (Pen) or discrete (DPen) list through the
 * shared AddDiskrForm dialog or a Yes/No prompt. The BeforeRedraw handlers hide and clear the item
 * slots, then copy names and objects from Device.Screen or the selected screen's lists while
 * holding each list's SyncRoot lock.
 */
using System;
using System.Drawing;
using MenuVALMETRA;
using SELVETIX.Variables;
using SELVETIX;

namespace Menu
{
	public partial class SELVETIX_Menu
	{
		// ==========================================
		// Screens
		// ==========================================
		private bool ExecuteScreen(MenuItemClass item)
		{
			// Slots 0-2 get both a getter and a setter; slots 1 and 2 use list setters, with
			// ItemObjectCollection supplying the allowed values. Slots 7-9 get only getters, and
			// slots 3-6 are not touched here.
			ScreenPropertiesPanel.GetItem(0).GetValStr=new Menu_GetStrVal_Handler((item.ItemObject as ScreenClass).Get_Name);
			ScreenPropertiesPanel.GetItem(0).ItemObject=new Menu_SetStrVal_Handler((item.ItemObject as ScreenClass).Set_Name);
			ScreenPropertiesPanel.GetItem(1).GetValStr=new Menu_GetStrVal_Handler((item.ItemObject as ScreenClass).Getstr_Type);
			ScreenPropertiesPanel.GetItem(1).ItemObject=new Menu_SetListVal_Handler((item.ItemObject as ScreenClass).Set_Type);
			ScreenPropertiesPanel.GetItem(1).ItemObjectCollection=Constants_Enums.ScreenType;
			ScreenPropertiesPanel.GetItem(2).GetValStr=new Menu_GetStrVal_Handler((item.ItemObject as ScreenClass).Getstr_Align);
			ScreenPropertiesPanel.GetItem(2).ItemObject=new Menu_SetListVal_Handler((item.ItemObject as ScreenClass).Set_Align);
			ScreenPropertiesPanel.GetItem(2).ItemObjectCollection=Constants_Enums.ScreenAlign;
		
			ScreenPropertiesPanel.GetItem(7).GetValStr=new Menu_GetStrVal_Handler((item.ItemObject as ScreenClass).Getstr_Graphic);
			ScreenPropertiesPanel.GetItem(8).GetValStr=new Menu_GetStrVal_Handler((item.ItemObject as ScreenClass).Getstr_Gistogram);
			ScreenPropertiesPanel.GetItem(9).GetValStr=new Menu_GetStrVal_Handler((item.ItemObject as ScreenClass).Getstr_Table);
			ScreenPropertiesPanel.GetItem(10).GetValStr=new Menu_GetStrVal_Handler((item.ItemObject as ScreenClass).Getstr_RowCount);
			ScreenPropertiesPanel.GetItem(10).ItemObject=new Menu_SetStrVal_Handler((item.ItemObject as ScreenClass).Set_RowCount);
			ScreenPropertiesPanel.GetItem(11).GetValStr=new Menu_GetStrVal_Handler((item.ItemObject as ScreenClass).Getstr_ColCount);
			ScreenPropertiesPanel.GetItem(11).ItemObject=new Menu_SetStrVal_Handler((item.ItemObject as ScreenClass).Set_ColCount);

			// Slot 12 holds the screen object itself rather than a delegate.
			ScreenPropertiesPanel.GetItem(12).ItemObject=item.ItemObject;
			return true;
		}

		// ==========================================
		// Analog
		// ==========================================
		private bool AddAnalData(MenuItemClass item)
		{
			ScreenClass scr=ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass;
			// Analog pens are normally capped at MaxPenCount, but histogram screens may hold up to
			// 240. For example, with MaxPenCount 8, a histogram screen that already has 10 pens
			// fails the first test, passes the second, and the dialog still opens.
			if((scr.Pen.Count<scr.MaxPenCount)||((scr.Type==(byte)Screen_Type.Histogram)&&(scr.Pen.Count<240)))
			{	
				// Places the dialog at the clicked item's right edge, 4 pixels inside it, offset
				// by the main form's screen position.
				AddDiskrForm.Location=new Point(SELVETIX.MainForm.MForm.Location.X+item.Rect.X+item.Rect.Width-4,SELVETIX.MainForm.MForm.Location.Y+item.Rect.Y);
				// The first flag is false for analog data; the discrete handler passes true.
				AddDiskrForm.ShowDialog(new AddData_Handler(scr.AddPen),false,false);
				item.ParentPanel.Redraw();
				return true;
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(Constants_Enums.ExtLimitStrText,Constants_Enums.WarningCaption);
				return false;
			}
		}

		private bool DelAnalData(MenuItemClass item)
		{
			try
			{
				// Answering No leaves the list unchanged and still returns true.
				if(System.Windows.Forms.MessageBox.Show(Constants_Enums.DelDataStrText,Constants_Enums.DelDataStrCaption,System.Windows.Forms.MessageBoxButtons.YesNo)==System.Windows.Forms.DialogResult.Yes)
				{
					// The pen to remove is the one at the panel's SelectedIndex. Any exception
					// during removal, such as a bad index, makes the method return false.
					item.ParentPanel.Hide();
					item.ParentPanel.ParentItem.ParentPanel.Focused=false;
					ScreenClass scr=ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass;
					scr.RemovePenAt(item.ParentPanel.SelectedIndex);
					item.ParentPanel.Redraw();
				}
			}
			catch
			{
				return false;
			}
			return true;
		}


		// ==========================================
		// Diskret
		// ==========================================
		private bool AddDiskrData(MenuItemClass item)
		{
			ScreenClass scr=ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass;
			// Discrete pens have no histogram exception; MaxDPenCount is the only limit.
			if(scr.DPen.Count<scr.MaxDPenCount)
			{	
				AddDiskrForm.Location=new Point(SELVETIX.MainForm.MForm.Location.X+item.Rect.X+item.Rect.Width-4,SELVETIX.MainForm.MForm.Location.Y+item.Rect.Y);
				AddDiskrForm.ShowDialog(new AddData_Handler(scr.AddDPen),true,false);
				item.ParentPanel.Redraw();
				return true;
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(Constants_Enums.ExtLimitStrText,Constants_Enums.WarningCaption);
				return false;
			}
		}

		private bool DelDiskrData(MenuItemClass item)
		{
			try
			{
				if(System.Windows.Forms.MessageBox.Show(Constants_Enums.DelDataStrText,Constants_Enums.DelDataStrCaption,System.Windows.Forms.MessageBoxButtons.YesNo)==System.Windows.Forms.DialogResult.Yes)
				{
					item.ParentPanel.Hide();
					item.ParentPanel.ParentItem.ParentPanel.Focused=false;
					ScreenClass scr=ScreenPropertiesPanel.ParentItem.ItemObject as ScreenClass;
					scr.RemoveDPenAt(item.ParentPanel.SelectedIndex);
					item.ParentPanel.Redraw();
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		// ==========================================
		// Initialization
		// ==========================================

		private void BeforeRedrawScreenListPanel(SubMenuPanel panel) 
		{ 
			// New screens can be added only in NoLink mode.
			if(Device.MODE==(byte)Device_MODE.NoLink)
				panel.CanAdded=true; 
			else
				panel.CanAdded=false; 
			int imax=panel.ItemsCount;
			// In NoLink mode the last slot is not cleared, matching the data list panels, where
			// the last slot is the Add button.
			if(Device.MODE==(byte)Device_MODE.NoLink)
				imax--;
			for(int i=0;i<imax;i++)
			{
				panel.GetItem(i).Visible=false;
				panel.GetItem(i).ItemObject=null;
			}
			MenuItemClass mi;
			int mycountinfo=0;
			lock(Device.Screen.SyncRoot) // Device.Screen
			{
				if(Device.Screen.Count>0)
				{
					foreach(ScreenClass iobj in Device.Screen)
					{
						mi=panel.GetItem(mycountinfo);
						// If there are more screens than slots, the extra screens are not shown.
						if (mi==null) break;
						mi.Name=iobj.Name;
						// Every listed screen opens ScreenPropertiesPanel when chosen.
						mi.NextPanel=ScreenPropertiesPanel;
						mi.ItemObject=iobj;
						mi.Visible=true;
						mycountinfo++;
					}	
				}
			}
		}

		private void BeforeRedrawAnalDataListPanel(SubMenuPanel panel) 
		{
			try
			{
				// The screen comes from the item selected in ScreenListPanel. If that read or the
				// cast throws, the exception is swallowed before any slot is cleared, so the panel
				// keeps its previous contents.
				ScreenClass scr=(ScreenClass)ScreenListPanel.SelectedItem.ItemObject;
				for(int i=0;i<panel.ItemsCount-1;i++) // -1 - Add Button пропускаем
				{
					panel.GetItem(i).Visible=false;
					panel.GetItem(i).ItemObject=null;
				}
				MenuItemClass mi;
				int mycountinfo=0;
				lock(scr.Pen.SyncRoot)
				{
					foreach(PenClass pn in scr.Pen)
					{
						mi=panel.GetItem(mycountinfo);
						if (mi==null) break;
						mi.Name=pn.Name;
						mi.ItemObject=pn;
						if (pn!=null) mi.Visible=true;
						// The slot index advances once per pen, so pens map to slots in list
						// order.
						mycountinfo++;
					}
				}
			}
			catch
			{}
		}

		private void BeforeRedrawDiskrDataListPanel(SubMenuPanel panel) 
		{
			try
			{
				// Same source and failure behaviour as the analog list: an exception here leaves
				// the panel unchanged.
				ScreenClass scr=(ScreenClass)ScreenListPanel.SelectedItem.ItemObject;
				for(int i=0;i<panel.ItemsCount-1;i++) // -1 - Add Button пропускаем
				{
					panel.GetItem(i).Visible=false;
					panel.GetItem(i).ItemObject=null;
				}
				MenuItemClass mi;
				int mycountinfo=0;
				lock(scr.DPen.SyncRoot)
				{
					foreach(DPenClass pn in scr.DPen)
					{
						mi=panel.GetItem(mycountinfo);
						if (mi==null) break;
						mi.Name=pn.Name;
						mi.ItemObject=pn;
						if (pn!=null) mi.Visible=true;
						mycountinfo++;
					}	
				}
			}
			catch
			{}
		}
	}
}
