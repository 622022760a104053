/*
 * Edits the ClsModule settings globals in one dialog instance that is reused. Each time it becomes
 * visible it reloads the controls from those globals, so edits left by Cancel do not survive. OK
 * writes every control back and saves the values to XML. It then passes the port index and baud
 * rate to the live port, reopening the port if it is open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AVLSerialPort
{
	/// <summary>
	/// Edits the values kept in Option.xml; OK saves them and applies the port ones.
	/// </summary>
	public class frmSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCOMPort;
		private System.Windows.Forms.NumericUpDown numCOMPort;
		private System.Windows.Forms.Label lblBaudRate;
		private System.Windows.Forms.ComboBox cboBaudRate;
		private System.Windows.Forms.CheckBox chkOpen;
		private System.Windows.Forms.Label lblModemID;
		private System.Windows.Forms.TextBox txtModemID;
		private System.Windows.Forms.CheckBox chkAutoSave;
		private System.Windows.Forms.Label lblSaveFile;
		private System.Windows.Forms.TextBox txtSaveFile;
		private System.Windows.Forms.CheckBox chkShowTime;
		private System.Windows.Forms.CheckBox chkNeedMOD;
		private System.Windows.Forms.CheckBox chkAutoSendEnter;
		private System.Windows.Forms.Button butOK;
		private System.Windows.Forms.Button butCancel;

		public frmSettings()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblCOMPort = new System.Windows.Forms.Label();
			this.numCOMPort = new System.Windows.Forms.NumericUpDown();
			this.lblBaudRate = new System.Windows.Forms.Label();
			this.cboBaudRate = new System.Windows.Forms.ComboBox();
			this.chkOpen = new System.Windows.Forms.CheckBox();
			this.lblModemID = new System.Windows.Forms.Label();
			this.txtModemID = new System.Windows.Forms.TextBox();
			this.chkAutoSave = new System.Windows.Forms.CheckBox();
			this.lblSaveFile = new System.Windows.Forms.Label();
			this.txtSaveFile = new System.Windows.Forms.TextBox();
			this.chkShowTime = new System.Windows.Forms.CheckBox();
			this.chkNeedMOD = new System.Windows.Forms.CheckBox();
			this.chkAutoSendEnter = new System.Windows.Forms.CheckBox();
			this.butOK = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numCOMPort)).BeginInit();
			this.SuspendLayout();
			// 
			// lblCOMPort
			// 
			this.lblCOMPort.Location = new System.Drawing.Point(8, 12);
			this.lblCOMPort.Name = "lblCOMPort";
			this.lblCOMPort.Size = new System.Drawing.Size(80, 20);
			this.lblCOMPort.Text = "COM port:";
			// 
			// numCOMPort
			// 
			this.numCOMPort.Location = new System.Drawing.Point(96, 10);
			this.numCOMPort.Maximum = new System.Decimal(32767);
			this.numCOMPort.Minimum = new System.Decimal(1);
			this.numCOMPort.Name = "numCOMPort";
			this.numCOMPort.Size = new System.Drawing.Size(80, 20);
			this.numCOMPort.TabIndex = 0;
			this.numCOMPort.Value = new System.Decimal(1);
			// 
			// lblBaudRate
			// 
			this.lblBaudRate.Location = new System.Drawing.Point(8, 40);
			this.lblBaudRate.Name = "lblBaudRate";
			this.lblBaudRate.Size = new System.Drawing.Size(80, 20);
			this.lblBaudRate.Text = "Baud rate:";
			// 
			// cboBaudRate
			// 
			this.cboBaudRate.Items.AddRange(new object[] {
				"1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200"});
			this.cboBaudRate.Location = new System.Drawing.Point(96, 38);
			this.cboBaudRate.Name = "cboBaudRate";
			this.cboBaudRate.Size = new System.Drawing.Size(80, 21);
			this.cboBaudRate.TabIndex = 1;
			// 
			// chkOpen
			// 
			this.chkOpen.Location = new System.Drawing.Point(8, 66);
			this.chkOpen.Name = "chkOpen";
			this.chkOpen.Size = new System.Drawing.Size(200, 20);
			this.chkOpen.TabIndex = 2;
			this.chkOpen.Text = "Open port at start";
			// 
			// lblModemID
			// 
			this.lblModemID.Location = new System.Drawing.Point(8, 96);
			this.lblModemID.Name = "lblModemID";
			this.lblModemID.Size = new System.Drawing.Size(80, 20);
			this.lblModemID.Text = "Modem ID:";
			// 
			// txtModemID
			// 
			this.txtModemID.Location = new System.Drawing.Point(96, 94);
			this.txtModemID.Name = "txtModemID";
			this.txtModemID.Size = new System.Drawing.Size(160, 20);
			this.txtModemID.TabIndex = 3;
			// 
			// chkAutoSave
			// 
			this.chkAutoSave.Location = new System.Drawing.Point(8, 122);
			this.chkAutoSave.Name = "chkAutoSave";
			this.chkAutoSave.Size = new System.Drawing.Size(200, 20);
			this.chkAutoSave.TabIndex = 4;
			this.chkAutoSave.Text = "Auto save";
			// 
			// lblSaveFile
			// 
			this.lblSaveFile.Location = new System.Drawing.Point(8, 152);
			this.lblSaveFile.Name = "lblSaveFile";
			this.lblSaveFile.Size = new System.Drawing.Size(80, 20);
			this.lblSaveFile.Text = "Save file:";
			// 
			// txtSaveFile
			// 
			this.txtSaveFile.Location = new System.Drawing.Point(96, 150);
			this.txtSaveFile.Name = "txtSaveFile";
			this.txtSaveFile.Size = new System.Drawing.Size(160, 20);
			this.txtSaveFile.TabIndex = 5;
			// 
			// chkShowTime
			// 
			this.chkShowTime.Location = new System.Drawing.Point(8, 178);
			this.chkShowTime.Name = "chkShowTime";
			this.chkShowTime.Size = new System.Drawing.Size(200, 20);
			this.chkShowTime.TabIndex = 6;
			this.chkShowTime.Text = "Show time";
			// 
			// chkNeedMOD
			// 
			this.chkNeedMOD.Location = new System.Drawing.Point(8, 202);
			this.chkNeedMOD.Name = "chkNeedMOD";
			this.chkNeedMOD.Size = new System.Drawing.Size(200, 20);
			this.chkNeedMOD.TabIndex = 7;
			this.chkNeedMOD.Text = "Need MOD";
			// 
			// chkAutoSendEnter
			// 
			this.chkAutoSendEnter.Location = new System.Drawing.Point(8, 226);
			this.chkAutoSendEnter.Name = "chkAutoSendEnter";
			this.chkAutoSendEnter.Size = new System.Drawing.Size(200, 20);
			this.chkAutoSendEnter.TabIndex = 8;
			this.chkAutoSendEnter.Text = "Auto send Enter";
			// 
			// butOK
			// 
			this.butOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.butOK.Location = new System.Drawing.Point(96, 256);
			this.butOK.Name = "butOK";
			this.butOK.TabIndex = 9;
			this.butOK.Text = "OK";
			this.butOK.Click += new System.EventHandler(this.butOK_Click);
			// 
			// butCancel
			// 
			this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel.Location = new System.Drawing.Point(180, 256);
			this.butCancel.Name = "butCancel";
			this.butCancel.TabIndex = 10;
			this.butCancel.Text = "Cancel";
			// 
			// frmSettings
			// 
			this.AcceptButton = this.butOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.butCancel;
			this.ClientSize = new System.Drawing.Size(268, 290);
			this.Controls.Add(this.lblCOMPort);
			this.Controls.Add(this.numCOMPort);
			this.Controls.Add(this.lblBaudRate);
			this.Controls.Add(this.cboBaudRate);
			this.Controls.Add(this.chkOpen);
			this.Controls.Add(this.lblModemID);
			this.Controls.Add(this.txtModemID);
			this.Controls.Add(this.chkAutoSave);
			this.Controls.Add(this.lblSaveFile);
			this.Controls.Add(this.txtSaveFile);
			this.Controls.Add(this.chkShowTime);
			this.Controls.Add(this.chkNeedMOD);
			this.Controls.Add(this.chkAutoSendEnter);
			this.Controls.Add(this.butOK);
			this.Controls.Add(this.butCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Settings";
			this.VisibleChanged += new System.EventHandler(this.frmSettings_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.numCOMPort)).EndInit();
			this.ResumeLayout(false);

		}

		private void frmSettings_VisibleChanged(object sender, System.EventArgs e)
		{
			// VisibleChanged also fires on hide, and reloading then would be wasted work.
			if(!this.Visible)
				return;
			// The control accepts 1 to 32767, and a stored index outside that range makes this
			// setter throw.
			this.numCOMPort.Value = ClsModule.g_shtportindex;
			// Setting Text rather than picking an item lets a rate that is not in the list still
			// show.
			this.cboBaudRate.Text = ClsModule.g_strbaudrate;
			this.chkOpen.Checked = ClsModule.g_bolopen;
			this.txtModemID.Text = ClsModule.g_strmodemid;
			this.chkAutoSave.Checked = ClsModule.g_bolautosave;
			this.txtSaveFile.Text = ClsModule.g_strsavefile;
			this.chkShowTime.Checked = ClsModule.g_bolshowtime;
			this.chkNeedMOD.Checked = ClsModule.g_bolNeedMOD;
			this.chkAutoSendEnter.Checked = ClsModule.g_bolAutoSendEnter;
		}

		private void butOK_Click(object sender, System.EventArgs e)
		{
			// The range 1 to 32767 fits in a short, so this cast never overflows.
			ClsModule.g_shtportindex = (short)this.numCOMPort.Value;
			ClsModule.g_strbaudrate = this.cboBaudRate.Text;
			ClsModule.g_bolopen = this.chkOpen.Checked;
			ClsModule.g_strmodemid = this.txtModemID.Text;
			ClsModule.g_bolautosave = this.chkAutoSave.Checked;
			ClsModule.g_strsavefile = this.txtSaveFile.Text;
			ClsModule.g_bolshowtime = this.chkShowTime.Checked;
			ClsModule.g_bolNeedMOD = this.chkNeedMOD.Checked;
			ClsModule.g_bolAutoSendEnter = this.chkAutoSendEnter.Checked;
			ClsModule.SaveModuleValueToXML();

			// The new port and baud rate take effect at once on an open port.
			ClsCOMPort clsport = ClsModule.g_ClsCOMPort;
			clsport.PortIndex = ClsModule.g_shtportindex;
			clsport.BaudRate = ClsModule.g_strbaudrate;
			// Close followed by open is what makes the new values apply; a closed port keeps them
			// until it is next opened.
			if(clsport.PortOpen)
			{
				clsport.CloseCOMPort();
				clsport.OpenCOMPort();
			}
		}
	}
}
