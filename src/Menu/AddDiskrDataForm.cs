/*
 * Lets the user pick one data item from the device's pens, events and peripherals, by keyboard or
 * by the Ok and Cancel labels, and passes the choice to a callback supplied by the caller.
 * ShowDialog stores the callback and the two source filters, shows the form and calls FillLists,
 * which builds the source column and the data column for its first entry. The KeyDown handler
 * moves between the two columns through hCurrPos and rebuilds the data column whenever the source
 * selection changes. Enter, Right or Ok in the data column call AddData with the source and data
 * indices. Every exit path calls Hide rather than Close.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Menu
{
  public class AddDiskrDataForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.ListBox DevList;
    /// <summary>
    /// When false, events are left out of the source column, and committed source indices past the
    /// pens are shifted up by the event count.
    /// </summary>
    private bool ShowEvent = true;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ListBox ChanList;
    /// <summary>
    /// Active column: 0 means the arrow keys move the source list, 1 means they move the data list;
    /// FillLists resets it to 0.
    /// </summary>
    private byte hCurrPos = 0;
    /// <summary>
    /// Peripherals shown in the source column, in the same order as their entries after the pens
    /// and events, so a source index minus those counts indexes this list.
    /// </summary>
    private ArrayList tmpPeriferals = new ArrayList();
    /// <summary>
    /// Scratch references reused by the fill and navigation loops; their values are only read
    /// inside the loop that set them.
    /// </summary>
    private SELVETIX.Variables.PeriferalsClass tmpPeriferal;
    private SELVETIX.Variables.PeriferalsClass.Channal_class tmpChannal;
    private bool ShowDin = true;
    /// <summary>
    /// Callback that receives the source index and the data index of the committed choice.
    /// </summary>
    private AddData_Handler AddData;
    private System.Windows.Forms.Label OkLbl;
    private System.Windows.Forms.Label CancelLbl;
    private System.Windows.Forms.Label label3;

    public AddDiskrDataForm()
    {
      InitializeComponent();
    }
    protected override void Dispose( bool disposing )
    {      base.Dispose( disposing );    }

    /// <summary>
    /// Both list boxes are disabled, so neither can take focus and the form's KeyDown handler does
    /// all navigation; OkLbl and CancelLbl act as buttons through their Click handlers.
    /// </summary>
    private void InitializeComponent()
    {
      this.DevList = new System.Windows.Forms.ListBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.ChanList = new System.Windows.Forms.ListBox();
      this.OkLbl = new System.Windows.Forms.Label();
      this.CancelLbl = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // DevList
      // 
      this.DevList.Enabled = false;
      this.DevList.Location = new System.Drawing.Point(8, 56);
      this.DevList.Name = "DevList";
      this.DevList.Size = new System.Drawing.Size(136, 173);
      this.DevList.TabIndex = 3;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 32);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(136, 21);
      this.label1.TabIndex = 2;
      this.label1.Text = "Источник";
      this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(152, 32);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(128, 24);
      this.label2.TabIndex = 0;
      this.label2.Text = "Данные";
      this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // ChanList
      // 
      this.ChanList.Enabled = false;
      this.ChanList.Location = new System.Drawing.Point(152, 56);
      this.ChanList.Name = "ChanList";
      this.ChanList.Size = new System.Drawing.Size(136, 173);
      this.ChanList.TabIndex = 1;
      // 
      // OkLbl
      // 
      this.OkLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.OkLbl.Location = new System.Drawing.Point(24, 240);
      this.OkLbl.Name = "OkLbl";
      this.OkLbl.Size = new System.Drawing.Size(96, 24);
      this.OkLbl.TabIndex = 4;
      this.OkLbl.Text = "Ok";
      this.OkLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.OkLbl.Click += new System.EventHandler(this.OkBtn_Click);
      // 
      // CancelLbl
      // 
      this.CancelLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.CancelLbl.Location = new System.Drawing.Point(168, 240);
      this.CancelLbl.Name = "CancelLbl";
      this.CancelLbl.Size = new System.Drawing.Size(96, 24);
      this.CancelLbl.TabIndex = 5;
      this.CancelLbl.Text = "Отмена";
      this.CancelLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.CancelLbl.Click += new System.EventHandler(this.CancelBtn_Click);
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(8, 0);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(288, 23);
      this.label3.TabIndex = 6;
      this.label3.Text = "Для выбора данных используйте клавиатуру - стрелки, ESC и Enter. ";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // AddDiskrDataForm
      // 
      this.AutoScale = false;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(304, 294);
      this.ControlBox = false;
      this.Controls.Add(this.label3);
      this.Controls.Add(this.CancelLbl);
      this.Controls.Add(this.OkLbl);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.ChanList);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.DevList);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AddDiskrDataForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Выбор данных";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AccessMenuForm_KeyDown);
      this.ResumeLayout(false);

    }

    #region  Form Handlers 
    /// <summary>
    /// Rebuilds both lists and returns to the source column; called each time the form is shown,
    /// not on repaint, so a redraw keeps the user's place. The data column is filled for the
    /// first source only.
    /// </summary>
    private void FillLists()
    {
      // Both lists are cleared first because ShowDialog may be called again on the same hidden
      // form.
      DevList.Items.Clear(); ChanList.Items.Clear();
      hCurrPos = 0;
      //PenClass
      for (byte i = 0; i < SELVETIX.MainForm.MForm.Device.Pen.Count ; i++) DevList.Items.Add(((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [i]).Name) ;
      //EventClass
      if (ShowEvent) for (byte i = 0; i < SELVETIX.MainForm.MForm.Device.Event.Count; i++) DevList.Items.Add(((SELVETIX.Variables.EventClass)SELVETIX.MainForm.MForm.Device.Event [i]).Name) ;
      //Periferals
      tmpPeriferals.Clear() ;
      // A peripheral is listed once, on its first channel with Type 1, and the break stops later
      // Type 1 channels from adding it again; peripherals with no such channel are skipped.
      if (ShowDin) for (byte i = 0; i < SELVETIX.MainForm.MForm.Device.Periferals.Count; i++)
        {
          tmpPeriferal = (SELVETIX.Variables.PeriferalsClass)SELVETIX.MainForm.MForm.Device.Periferals [i];
          for (byte u = 0; u < tmpPeriferal.Channal.Count; u++)
            {
              tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)tmpPeriferal.Channal [u];
              if (tmpChannal.Type == 1)
                {
                  tmpPeriferals.Add(tmpPeriferal);
                  DevList.Items.Add(tmpPeriferal.Name) ;
                  break;
                }
            }
        }

      // The first source is preselected so that the data column built below matches it.
      if (DevList.Items.Count > 0) DevList.SelectedIndex = 0;
      tmpPeriferals.TrimToSize();

      // The data column is built for whichever source type comes first in DevList: a pen if any
      // exist, else an event, else the first listed peripheral.
      if (SELVETIX.MainForm.MForm.Device.Pen.Count > 0)
      {
        // A pen's data items are two fixed entries followed by its Ust names, then its Trend
        // names, so with 2 Ust and 1 Trend the data indices run from 0 to 4.
        ChanList.Items.Add("Значение");
        ChanList.Items.Add("Ошибка");
        for (byte i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [0]).Ust.Count; i++) ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [0]).Ust [i]).Name) ;
        for (byte i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [0]).Trend.Count; i++) ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [0]).Trend [i]).Name) ;
        // No data item is selected until the user moves to the data column.
        ChanList.SelectedIndex = -1;
      }
      else if ((ShowEvent) && (SELVETIX.MainForm.MForm.Device.Event.Count > 0))
      {
        // Each event offers a single data item.
        ChanList.Items.Add("Состояние") ;
        return;
      }
      else if ((ShowDin) && (tmpPeriferals.Count > 0))
      {
        for (byte i = 0; i < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[0]).Channal.Count; i++)
        {
          tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[0]).Channal[i];
          // Only Type 1 channels are listed, so the data index counts those channels alone: with
          // channel types 0, 1, 1, the second shown item is channel 2.
          if (tmpChannal.Type == 1) ChanList.Items.Add(tmpChannal.Name);
        }
      }

     
      // Focus puts keyboard input on the form so that its KeyDown handler receives the keys.
      Focus();
    }
    /// <summary>
    /// Up and Down move within the active column, Right and Enter step into the data column or
    /// commit, Left steps back or hides, and Escape hides; each branch returns so that one key does
    /// one action.
    /// </summary>
    private void AccessMenuForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      int p;
      if (e.KeyCode == System.Windows.Forms.Keys.Up)
      {
        if (hCurrPos == 0)
        {
          // In the source column, moving the selection rebuilds the data column for the new source
          // and leaves it unselected.
          if (DevList.SelectedIndex > 0)
          {
             DevList.SelectedIndex --;
             ChanList.Items.Clear();
             if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Pen.Count)
             {
               ChanList.Items.Add("Значение");
               ChanList.Items.Add("Ошибка");
              for (byte i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [DevList.SelectedIndex]).Ust.Count; i++) ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [DevList.SelectedIndex]).Ust [i]).Name) ;
              for (byte i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [DevList.SelectedIndex]).Trend.Count; i++) ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [DevList.SelectedIndex]).Trend [i]).Name) ;
             }
             else
             {
               // The source index is split by position. For example, with 2 pens and 3 events
               // shown, index 6 gives p = 4, which is not an event, so p becomes 1 and
               // tmpPeriferals[1] supplies the channels.
               p = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Pen.Count;
               if ((ShowEvent) && (SELVETIX.MainForm.MForm.Device.Event.Count > 0) && (p < SELVETIX.MainForm.MForm.Device.Event.Count)) ChanList.Items.Add("Состояние") ;
               else  
               {
                 // The event count is subtracted only when events were listed; otherwise the
                 // peripherals follow the pens directly.
                 if (ShowEvent) p -= SELVETIX.MainForm.MForm.Device.Event.Count;
                 if ((ShowDin) && (tmpPeriferals.Count > 0) && (p < tmpPeriferals.Count))
                 {
                   for (byte i = 0; i < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[p]).Channal.Count; i++)
                   {
                     tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[p]).Channal[i];
                     if (tmpChannal.Type == 1) ChanList.Items.Add(tmpChannal.Name);
                   }
                 }
               }
             }
          }
        }
        else if (ChanList.SelectedIndex > 0) ChanList.SelectedIndex --;
        return;
      }
      if (e.KeyCode == System.Windows.Forms.Keys.Down)
      {
        if (hCurrPos == 0)
        {
           if (DevList.SelectedIndex < (DevList.Items.Count-1))
           {
             DevList.SelectedIndex ++;
             ChanList.Items.Clear();
             if (DevList.SelectedIndex < SELVETIX.MainForm.MForm.Device.Pen.Count)
             {
               ChanList.Items.Add("Значение");
               ChanList.Items.Add("Ошибка");
              for (byte i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [DevList.SelectedIndex]).Ust.Count; i++) ChanList.Items.Add(((SELVETIX.Variables.PenClass.UstClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [DevList.SelectedIndex]).Ust [i]).Name) ;
              for (byte i = 0; i < ((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [DevList.SelectedIndex]).Trend.Count; i++) ChanList.Items.Add(((SELVETIX.Variables.PenClass.TrendClass)((SELVETIX.Variables.PenClass)SELVETIX.MainForm.MForm.Device.Pen [DevList.SelectedIndex]).Trend [i]).Name) ;
             }
             else
             {
               // This uses the same index split as the Up branch.
               p = DevList.SelectedIndex - SELVETIX.MainForm.MForm.Device.Pen.Count;
               if ((ShowEvent) && (SELVETIX.MainForm.MForm.Device.Event.Count > 0) && (p < SELVETIX.MainForm.MForm.Device.Event.Count)) ChanList.Items.Add("Состояние") ;
               else   
               {
                 if (ShowEvent) p -= SELVETIX.MainForm.MForm.Device.Event.Count;
                 if ((ShowDin) && (tmpPeriferals.Count > 0) && (p < tmpPeriferals.Count))
                 {
                   for (byte i = 0; i < ((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[p]).Channal.Count; i++)
                   {
                     tmpChannal = (SELVETIX.Variables.PeriferalsClass.Channal_class)((SELVETIX.Variables.PeriferalsClass)tmpPeriferals[p]).Channal[i];
                     if (tmpChannal.Type == 1) ChanList.Items.Add(tmpChannal.Name);
                   }
                 }
               }
             }
           }
        }
        else if (ChanList.SelectedIndex < (ChanList.Items.Count-1)) ChanList.SelectedIndex ++;
        return;
      }
      if (e.KeyCode == System.Windows.Forms.Keys.Right)
      {
        if (hCurrPos == 0)
        {
          // Entering the data column selects its first item when there is one. With an empty data
          // column hCurrPos still becomes 1, but a commit needs a selection.
          if (ChanList.Items.Count > 0) ChanList.SelectedIndex = 0;
          hCurrPos = 1;
        }
        else
        {
          if ((DevList.SelectedIndex > -1) && (ChanList.SelectedIndex > -1))
          {
            p = DevList.SelectedIndex;
            // With 2 pens and 3 events but events hidden, source index 2 (the first peripheral)
            // becomes 5, the same value it has when events are listed.
            if (!ShowEvent)
            {
              if (p >= SELVETIX.MainForm.MForm.Device.Pen.Count) p += SELVETIX.MainForm.MForm.Device.Event.Count;
            }
            AddData(p, ChanList.SelectedIndex);
            Hide();
            // The main form's menu panel is redrawn after the callback has run.
            SELVETIX.MainForm.MForm.MenuPanel.Refresh();
          }
        }
        return;
      }
      if (e.KeyCode == System.Windows.Forms.Keys.Left)
      {
        if (hCurrPos == 1)
        {
          // Leaving the data column clears its selection; Left in the source column hides the form
          // instead.
          ChanList.SelectedIndex = -1;
          hCurrPos = 0;
        }
        else this.Hide();
       return;
     }
      // Enter behaves like Right: in the source column it steps into the data column, and in the
      // data column it commits.
      if (e.KeyCode == System.Windows.Forms.Keys.Return)
      {
        if (hCurrPos == 1)
        {
          if ((DevList.SelectedIndex > -1) && (ChanList.SelectedIndex > -1))
          {
            p = DevList.SelectedIndex;
            if (!ShowEvent)
            {
              // The index mapping is the same as in the Right branch.
              if (p >= SELVETIX.MainForm.MForm.Device.Pen.Count) p += SELVETIX.MainForm.MForm.Device.Event.Count;
            }
            AddData(p, ChanList.SelectedIndex);
            Hide();
            SELVETIX.MainForm.MForm.MenuPanel.Refresh();
            return;
          }
        } //if (hCurrPos == 1)
        else
        {
          if (ChanList.Items.Count > 0) ChanList.SelectedIndex = 0;
          hCurrPos = 1;
        }
        return;
      }
      if (e.KeyCode == System.Windows.Forms.Keys.Escape)
      {
        // Escape hides the form from either column without calling AddData.
        this.Hide();
        return;
      }

    }
    #endregion

    #region Other functikons
    /// <summary>
    /// Stores the callback and the source filters, then keeps the form inside the main form's area
    /// with a 5 px margin before showing it and filling the lists.
    /// </summary>
    public void ShowDialog(AddData_Handler AddData, bool ShowEvent, bool ShowDin)
    {
      this.AddData = AddData;
      this.ShowEvent = ShowEvent;
      this.ShowDin = ShowDin;
      // The form is moved up when its bottom passes the main form's client bottom. For example,
      // with the main form at Y 100 and client height 400, a 320-high form at Y 250 ends at 570
      // and moves to Y 175.
      if (this.Location.Y + this.Height > SELVETIX.MainForm.MForm.Location.Y + SELVETIX.MainForm.MForm.ClientSize.Height) this.Location = new System.Drawing.Point(this.Location.X, SELVETIX.MainForm.MForm.Location.Y + SELVETIX.MainForm.MForm.ClientSize.Height - 5 - this.Height);
      if (this.Location.X + this.Width > SELVETIX.MainForm.MForm.Location.X + SELVETIX.MainForm.MForm.ClientSize.Width) this.Location = new System.Drawing.Point(SELVETIX.MainForm.MForm.Location.X + SELVETIX.MainForm.MForm.ClientSize.Width - 5 - this.Width, this.Location.Y);
      // The form is shown before FillLists because the Focus call there only takes effect on a
      // visible form.
      this.Show();
      FillLists();
    }

    private void CancelBtn_Click(object sender, System.EventArgs e)
    {
      // The Cancel label hides the form without calling the callback.
      this.Hide();
    }

    private void OkBtn_Click(object sender, System.EventArgs e)
    {
      // Clicking Ok follows the Enter logic: a click in the source column moves to the data
      // column, and a click there commits.
      int p;
      if (hCurrPos == 1)
      {
        if ((DevList.SelectedIndex > -1) && (ChanList.SelectedIndex > -1))
        {
          p = DevList.SelectedIndex;
          if (!ShowEvent)
          {
            if (p >= SELVETIX.MainForm.MForm.Device.Pen.Count) p += SELVETIX.MainForm.MForm.Device.Event.Count;
          }
          AddData(p, ChanList.SelectedIndex);
          Hide();
          SELVETIX.MainForm.MForm.MenuPanel.Refresh();
          return;
        }
      } //if (hCurrPos == 1)
      else
      {
        if (ChanList.Items.Count > 0) ChanList.SelectedIndex = 0;
        hCurrPos = 1;
      }
    }

    #endregion
  }
}
