/*
 * Lets the user pick one data item for a pen, either with the arrow keys, Enter and Esc or with
 * the Ok and Отмена labels. ShowDialog(pen) fills the left list from the main form's Device,
 * peripherals first and pens after them, keeps the window inside the main form and opens it
 * modally. hCurrPos records which column the arrows move in. Confirm first switches to the right
 * column, and on a second call it hands both selected indices to Pen.AddData and closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELVETIX.Variables;

namespace Menu
{
  /// <summary>
  /// Выбор данных для пера: слева источник (сначала платы, затем перья), справа его данные
  /// (каналы платы; для пера «Значение», «Ошибка», уставки, тренды). Номер источника и номер
  /// данных передаются в PenClass.AddData(i, j) в том порядке, в котором их понимает DataClass.
  /// </summary>
  public class AddDataForPenForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.ListBox DevList;
    private System.Windows.Forms.ListBox ChanList;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label OkLbl;
    private System.Windows.Forms.Label CancelLbl;
    /// <summary>активный столбец: 0 - источники, 1 - данные</summary>
    private byte hCurrPos = 0;
    /// <summary>перо, которому добавляются данные</summary>
    private PenClass Pen;

    public AddDataForPenForm()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.DevList = new System.Windows.Forms.ListBox();
      this.ChanList = new System.Windows.Forms.ListBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.OkLbl = new System.Windows.Forms.Label();
      this.CancelLbl = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(8, 0);
      this.label3.Size = new System.Drawing.Size(288, 23);
      this.label3.Text = "Для выбора данных используйте клавиатуру - стрелки, ESC и Enter. ";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 32);
      this.label1.Size = new System.Drawing.Size(136, 21);
      this.label1.Text = "Источник";
      this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(152, 32);
      this.label2.Size = new System.Drawing.Size(128, 24);
      this.label2.Text = "Данные";
      this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      // 
      // DevList
      // 
      this.DevList.Enabled = false;
      this.DevList.Location = new System.Drawing.Point(8, 56);
      this.DevList.Size = new System.Drawing.Size(136, 173);
      // 
      // ChanList
      // 
      this.ChanList.Enabled = false;
      this.ChanList.Location = new System.Drawing.Point(152, 56);
      this.ChanList.Size = new System.Drawing.Size(136, 173);
      // 
      // OkLbl
      // 
      this.OkLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.OkLbl.Location = new System.Drawing.Point(24, 240);
      this.OkLbl.Size = new System.Drawing.Size(96, 24);
      this.OkLbl.Text = "Ok";
      this.OkLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.OkLbl.Click += new System.EventHandler(this.OkBtn_Click);
      // 
      // CancelLbl
      // 
      this.CancelLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
      this.CancelLbl.Location = new System.Drawing.Point(168, 240);
      this.CancelLbl.Size = new System.Drawing.Size(96, 24);
      this.CancelLbl.Text = "Отмена";
      this.CancelLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.CancelLbl.Click += new System.EventHandler(this.CancelBtn_Click);
      // 
      // AddDataForPenForm
      // 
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
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Выбор данных";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AddDataForPenForm_KeyDown);
      this.ResumeLayout(false);
    }

    #region Заполнение списков
    /// <summary>
    /// Данные выбранного источника: номер источника меньше числа плат - каналы платы,
    /// иначе перо (номер минус число плат) - «Значение», «Ошибка», уставки, тренды.
    /// </summary>
    private void FillChanList()
    {
      DeviceVariables Device = SELVETIX.MainForm.MForm.Device;
      // Worked example: with 3 peripherals, p = 0..2 shows a peripheral's channels and p = 4 shows
      // Device.Pen[1]. The split depends on ShowDialog having filled DevList in exactly that
      // order.
      int p = DevList.SelectedIndex;
      // The list is cleared before the range check, so with no source selected (p = -1) the data
      // column is left empty instead of showing the previous source's rows.
      ChanList.Items.Clear();
      if (p < 0) return;
      if (p < Device.Periferals.Count)
      {
        foreach (PeriferalsClass.Channal_class chan in ((PeriferalsClass)Device.Periferals[p]).Channal) ChanList.Items.Add(chan.Name);
        return;
      }
      PenClass pen = (PenClass)Device.Pen[p - Device.Periferals.Count];
      // For a pen the two fixed rows always come first. Setpoint k therefore sits at data index 2
      // + k, and the first trend at 2 + pen.Ust.Count; with 2 setpoints, index 4 is trend 0.
      ChanList.Items.Add("Значение");
      ChanList.Items.Add("Ошибка");
      foreach (PenClass.UstClass ust in pen.Ust) ChanList.Items.Add(ust.Name);
      foreach (PenClass.TrendClass trend in pen.Trend) ChanList.Items.Add(trend.Name);
    }
    #endregion

    #region Клавиатура и кнопки
    private void AddDataForPenForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case Keys.Up:
          // Refilling right after the move keeps the data column in step with the highlighted
          // source, and the Clear inside FillChanList drops any data selection. On the first or
          // last row the key does nothing.
          if (hCurrPos == 0) { if (DevList.SelectedIndex > 0) { DevList.SelectedIndex--; FillChanList(); } }
          else if (ChanList.SelectedIndex > 0) ChanList.SelectedIndex--;
          break;
        case Keys.Down:
          if (hCurrPos == 0) { if (DevList.SelectedIndex < DevList.Items.Count - 1) { DevList.SelectedIndex++; FillChanList(); } }
          else if (ChanList.SelectedIndex < ChanList.Items.Count - 1) ChanList.SelectedIndex++;
          break;
        case Keys.Right:
        case Keys.Return:
          // в столбце источников - переход к данным, в столбце данных - добавление
          Confirm();
          break;
        case Keys.Left:
          // в столбце данных - возврат к источникам, в столбце источников - выход без выбора
          if (hCurrPos == 1) { ChanList.SelectedIndex = -1; hCurrPos = 0; }
          else DialogResult = DialogResult.Cancel;
          break;
        case Keys.Escape:
          DialogResult = DialogResult.Cancel;
          break;
      }
    }

    private void Confirm()
    {
      if (hCurrPos == 0)
      {
        // A source with no data rows still switches the column, but ChanList.SelectedIndex stays
        // -1, so the guard below keeps AddData from being called until a row is chosen.
        if (ChanList.Items.Count > 0) ChanList.SelectedIndex = 0;
        hCurrPos = 1;
      }
      else if ((DevList.SelectedIndex > -1) && (ChanList.SelectedIndex > -1))
      {
        Pen.AddData(DevList.SelectedIndex, ChanList.SelectedIndex);
        DialogResult = DialogResult.OK;
      }
    }

    private void OkBtn_Click(object sender, System.EventArgs e)
    {
      Confirm();
    }

    private void CancelBtn_Click(object sender, System.EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }
    #endregion

    /// <summary>
    /// Заполняет списки и показывает окно модально, не выходя за главное окно программы.
    /// </summary>
    public void ShowDialog(PenClass pen)
    {
      DeviceVariables Device = SELVETIX.MainForm.MForm.Device;
      Pen = pen;
      // The menu keeps a single instance of this form, so the column, both lists and the data
      // selection are reset on every call.
      hCurrPos = 0;
      DevList.Items.Clear();
      foreach (PeriferalsClass per in Device.Periferals) DevList.Items.Add(per.Name);
      foreach (PenClass pn in Device.Pen) DevList.Items.Add(pn.Name);
      if (DevList.Items.Count > 0) DevList.SelectedIndex = 0;
      FillChanList();
      ChanList.SelectedIndex = -1;
      Form mf = SELVETIX.MainForm.MForm;
      // If the bottom edge would pass the main form's bottom, the window moves up so it ends 5 px
      // above it. Example: main form at Y 0 with client height 600, and a 320 px window at Y 400
      // (720 > 600), moves to Y 275.
      if (this.Location.Y + this.Height > mf.Location.Y + mf.ClientSize.Height) this.Location = new Point(this.Location.X, mf.Location.Y + mf.ClientSize.Height - 5 - this.Height);
      // The right edge follows the same rule. A window that lies left of or above the main form is
      // not moved.
      if (this.Location.X + this.Width > mf.Location.X + mf.ClientSize.Width) this.Location = new Point(mf.Location.X + mf.ClientSize.Width - 5 - this.Width, this.Location.Y);
      base.ShowDialog();
    }
  }
}
