/*
 * Lets the user pick a serial port, a baud rate and a device address, test the link with them and,
 * only after the device answers, start a board search. ShowProperties fills the controls from a
 * DeviceVariables object and shows the dialog modally over the main form. TestBtn_Click writes the
 * choices back into that same object, reopens the port through TestConection and reports the
 * result here and in the main form's DevInfoLabel. FindBtn stays disabled until a test succeeds,
 * because the search uses the port that a successful test leaves open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELVETIX.Variables;

namespace SELVETIX
{
	/// <summary>
	/// Окно «Проверка связи»: порт, скорость и адрес прибора, проверка связи,
	/// после ответа прибора - поиск его плат.
	/// </summary>
	public class ConnectDev : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by ShowProperties; both click handlers read and change it, so the dialog has to be
		/// opened through ShowProperties.
		/// </summary>
		private DeviceVariables Device;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox PortBox;
		private System.Windows.Forms.ComboBox SpeedBox;
		private System.Windows.Forms.NumericUpDown AddrBox;
		private System.Windows.Forms.Button TestBtn;
		private System.Windows.Forms.Label AnswerLabel;
		private System.Windows.Forms.Button FindBtn;
		private System.Windows.Forms.Button CloseBtn;

		// Конструктор
		public ConnectDev()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.PortBox = new System.Windows.Forms.ComboBox();
			this.SpeedBox = new System.Windows.Forms.ComboBox();
			this.AddrBox = new System.Windows.Forms.NumericUpDown();
			this.TestBtn = new System.Windows.Forms.Button();
			this.AnswerLabel = new System.Windows.Forms.Label();
			this.FindBtn = new System.Windows.Forms.Button();
			this.CloseBtn = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.AddrBox)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Size = new System.Drawing.Size(110, 21);
			this.label1.Text = "Порт";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// PortBox
			// 
			this.PortBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.PortBox.Location = new System.Drawing.Point(128, 15);
			this.PortBox.Size = new System.Drawing.Size(150, 21);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 44);
			this.label2.Size = new System.Drawing.Size(110, 21);
			this.label2.Text = "Скорость";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// SpeedBox
			// 
			this.SpeedBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SpeedBox.Location = new System.Drawing.Point(128, 44);
			this.SpeedBox.Size = new System.Drawing.Size(150, 21);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 73);
			this.label3.Size = new System.Drawing.Size(110, 21);
			this.label3.Text = "Адрес прибора";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AddrBox
			// 
			this.AddrBox.Location = new System.Drawing.Point(128, 73);
			this.AddrBox.Maximum = new decimal(255);
			this.AddrBox.Minimum = new decimal(0);
			this.AddrBox.Size = new System.Drawing.Size(150, 21);
			// 
			// TestBtn
			// 
			this.TestBtn.Location = new System.Drawing.Point(12, 106);
			this.TestBtn.Size = new System.Drawing.Size(266, 25);
			this.TestBtn.Text = "Проверить связь";
			this.TestBtn.Click += new System.EventHandler(this.TestBtn_Click);
			// 
			// AnswerLabel
			// 
			this.AnswerLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.AnswerLabel.Location = new System.Drawing.Point(12, 137);
			this.AnswerLabel.Size = new System.Drawing.Size(266, 40);
			this.AnswerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// FindBtn
			// 
			this.FindBtn.Enabled = false;
			this.FindBtn.Location = new System.Drawing.Point(12, 185);
			this.FindBtn.Size = new System.Drawing.Size(130, 25);
			this.FindBtn.Text = "Поиск плат";
			this.FindBtn.Click += new System.EventHandler(this.FindBtn_Click);
			// 
			// CloseBtn
			// 
			this.CloseBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CloseBtn.Location = new System.Drawing.Point(148, 185);
			this.CloseBtn.Size = new System.Drawing.Size(130, 25);
			this.CloseBtn.Text = "Закрыть";
			// 
			// ConnectDev
			// 
			this.CancelButton = this.CloseBtn;
			this.ClientSize = new System.Drawing.Size(290, 222);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.PortBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.SpeedBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.AddrBox);
			this.Controls.Add(this.TestBtn);
			this.Controls.Add(this.AnswerLabel);
			this.Controls.Add(this.FindBtn);
			this.Controls.Add(this.CloseBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Проверка связи";
			((System.ComponentModel.ISupportInitialize)(this.AddrBox)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Показ окна с текущими настройками связи прибора
		/// </summary>
		public void ShowProperties(DeviceVariables Device)
		{
			this.Device = Device;
			PortBox.Items.Clear();
			PortBox.Items.AddRange(Constants_Enums.ComPort);
			// A stored index is applied only when it falls inside the list; otherwise the box
			// stays unselected and TestBtn_Click returns without testing.
			if (Device.ComId < PortBox.Items.Count) PortBox.SelectedIndex = Device.ComId;
			SpeedBox.Items.Clear();
			SpeedBox.Items.AddRange(Constants_Enums.ComSpeedArray);
			if (Device.OutCOM_BaudRate < SpeedBox.Items.Count) SpeedBox.SelectedIndex = Device.OutCOM_BaudRate;
			AddrBox.Value = Device.DevAddress;
			AnswerLabel.Text = (PortBox.Items.Count > 0) ? "" : "Последовательные порты не найдены";
			TestBtn.Enabled = PortBox.Items.Count > 0;
			FindBtn.Enabled = false;
			ShowDialog(MainForm.MForm);
		}

		private void TestBtn_Click(object sender, System.EventArgs e)
		{
			if (PortBox.SelectedIndex < 0 || SpeedBox.SelectedIndex < 0) return;
			Device.ComId = PortBox.SelectedIndex;
			Device.OutCOM_BaudRate = (byte)SpeedBox.SelectedIndex;
			Device.DevAddress = (byte)AddrBox.Value;
			// порт открывается заново с выбранными портом и скоростью
			Device.oCOM.Close();
			AnswerLabel.Text = "Идёт проверка связи...";
			// Refresh paints the waiting text now, because TestConection blocks the UI thread
			// until the device answers or the exchange fails.
			AnswerLabel.Refresh();
			Cursor = Cursors.WaitCursor;
			bool ok = Device.TestConection();
			Cursor = Cursors.Default;
			string par = Constants_Enums.ComPort[Device.ComId] + " / " + Constants_Enums.ComSpeedArray[Device.OutCOM_BaudRate] + " / адрес " + Device.DevAddress.ToString();
			if (ok)
			{
				AnswerLabel.Text = "Прибор ответил: " + Device.Get_DeviceType() + " " + Device.Get_ZavNumber();
				MainForm.MForm.DevInfoLabel.Text = "на связи - " + par;
			}
			else
			{
				AnswerLabel.Text = "Нет ответа от прибора";
				MainForm.MForm.DevInfoLabel.Text = "НЕТ связи - " + par;
			}
			// A failed test disables the search again, even if an earlier test had succeeded.
			FindBtn.Enabled = ok;
		}

		private void FindBtn_Click(object sender, System.EventArgs e)
		{
			Threads.StartFindThread();
		}
	}
}
