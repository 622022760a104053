using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace AVLSerialPort
{
	/// <summary>
	/// The record window: ClsCOMPort writes what the unit sends into txtRecord.
	/// </summary>
	public class frmRecord : DockContent
	{
		public System.Windows.Forms.TextBox txtRecord;

		public frmRecord()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.txtRecord = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtRecord
			// 
			this.txtRecord.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtRecord.Multiline = true;
			this.txtRecord.Name = "txtRecord";
			this.txtRecord.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtRecord.TabIndex = 0;
			// 
			// frmRecord
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(560, 300);
			this.ControlBox = false;
			this.Controls.Add(this.txtRecord);
			this.Name = "frmRecord";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Record";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmRecord_Closing);
			this.ResumeLayout(false);
		}

		private void frmRecord_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// ClsCOMPort writes into txtRecord for as long as the program runs.
			e.Cancel = true;
		}
	}
}
