/*
 * Runs the main window, which turns menu picks and the Send button into calls on the one
 * ClsCOMPort held in ClsModule and shows that port's events in the status bar and progress bar.
 * The constructor builds the port from the ClsModule settings globals and subscribes the four
 * event handlers. It then creates the record window and hands its text box to the port, so the
 * port's text lands there. Load only places and shows that window, so the constructor must have
 * created it first. Closing the form closes the port.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AVLSerialPort
{
	/// <summary>
	/// The main window: opens and closes the port, sends the typed command and shows what
	/// ClsCOMPort reports.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuPort;
		private System.Windows.Forms.MenuItem menuOpenPort;
		private System.Windows.Forms.MenuItem menuClosePort;
		private System.Windows.Forms.MenuItem menuSettings;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuModem;
		private System.Windows.Forms.MenuItem menuGetModemID;
		private System.Windows.Forms.MenuItem menuInitialize;
		private System.Windows.Forms.MenuItem menuIniCommand;
		private System.Windows.Forms.MenuItem menuReloadUpgrade;
		private System.Windows.Forms.TextBox txtCommand;
		private System.Windows.Forms.Button butSend;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.StatusBar statusBar1;

		public frmMain()
		{
			InitializeComponent();
			// Width and Height already hold the designer size here, and StartPosition is Manual,
			// so these centred bounds are not moved again when the form is shown.
			this.Bounds = ClsModule.getScreenCenterRectangle(this.Width, this.Height);

			// The port takes whatever port index, baud rate and open flag the ClsModule globals
			// hold when the form is built.
			ClsModule.g_ClsCOMPort = new ClsCOMPort(ClsModule.g_shtportindex, ClsModule.g_strbaudrate, ClsModule.g_bolopen);
			ClsModule.g_ClsCOMPort.GetModemID += new DeleGetModemID(this.ClsCOMPort_GetModemID);
			ClsModule.g_ClsCOMPort.IniSuccess += new DeleIniSuccess(this.ClsCOMPort_IniSuccess);
			ClsModule.g_ClsCOMPort.UpgradeStepForward += new DeleUpgradeStepForward(this.ClsCOMPort_UpgradeStepForward);
			ClsModule.g_ClsCOMPort.UpgradeFinished += new DeleUpgradeFinished(this.ClsCOMPort_UpgradeFinished);
			ClsModule.g_frmRecord = new frmRecord();
			// frmRecord cancels its own Closing, so this text box stays alive for as long as the
			// port writes into it.
			ClsModule.g_ClsCOMPort.InfoTextBox = ClsModule.g_frmRecord.txtRecord;
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuPort = new System.Windows.Forms.MenuItem();
			this.menuOpenPort = new System.Windows.Forms.MenuItem();
			this.menuClosePort = new System.Windows.Forms.MenuItem();
			this.menuSettings = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuModem = new System.Windows.Forms.MenuItem();
			this.menuGetModemID = new System.Windows.Forms.MenuItem();
			this.menuInitialize = new System.Windows.Forms.MenuItem();
			this.menuIniCommand = new System.Windows.Forms.MenuItem();
			this.menuReloadUpgrade = new System.Windows.Forms.MenuItem();
			this.txtCommand = new System.Windows.Forms.TextBox();
			this.butSend = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuPort,
				this.menuModem});
			// 
			// menuPort
			// 
			this.menuPort.Index = 0;
			this.menuPort.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuOpenPort,
				this.menuClosePort,
				this.menuSettings,
				this.menuExit});
			this.menuPort.Text = "&Port";
			// 
			// menuOpenPort
			// 
			this.menuOpenPort.Index = 0;
			this.menuOpenPort.Text = "&Open Port";
			this.menuOpenPort.Click += new System.EventHandler(this.menuOpenPort_Click);
			// 
			// menuClosePort
			// 
			this.menuClosePort.Index = 1;
			this.menuClosePort.Text = "&Close Port";
			this.menuClosePort.Click += new System.EventHandler(this.menuClosePort_Click);
			// 
			// menuSettings
			// 
			this.menuSettings.Index = 2;
			this.menuSettings.Text = "&Settings...";
			this.menuSettings.Click += new System.EventHandler(this.menuSettings_Click);
			// 
			// menuExit
			// 
			this.menuExit.Index = 3;
			this.menuExit.Text = "E&xit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuModem
			// 
			this.menuModem.Index = 1;
			this.menuModem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuGetModemID,
				this.menuInitialize,
				this.menuIniCommand,
				this.menuReloadUpgrade});
			this.menuModem.Text = "&Modem";
			// 
			// menuGetModemID
			// 
			this.menuGetModemID.Index = 0;
			this.menuGetModemID.Text = "Get Modem &ID";
			this.menuGetModemID.Click += new System.EventHandler(this.menuGetModemID_Click);
			// 
			// menuInitialize
			// 
			this.menuInitialize.Index = 1;
			this.menuInitialize.Text = "&Initialize";
			this.menuInitialize.Click += new System.EventHandler(this.menuInitialize_Click);
			// 
			// menuIniCommand
			// 
			this.menuIniCommand.Index = 2;
			this.menuIniCommand.Text = "Init &Commands...";
			this.menuIniCommand.Click += new System.EventHandler(this.menuIniCommand_Click);
			// 
			// menuReloadUpgrade
			// 
			this.menuReloadUpgrade.Index = 3;
			this.menuReloadUpgrade.Text = "&Reload Upgrade Files";
			this.menuReloadUpgrade.Click += new System.EventHandler(this.menuReloadUpgrade_Click);
			// 
			// txtCommand
			// 
			this.txtCommand.Location = new System.Drawing.Point(8, 10);
			this.txtCommand.Name = "txtCommand";
			this.txtCommand.Size = new System.Drawing.Size(360, 20);
			this.txtCommand.TabIndex = 0;
			this.txtCommand.Text = "";
			// 
			// butSend
			// 
			this.butSend.Location = new System.Drawing.Point(376, 8);
			this.butSend.Name = "butSend";
			this.butSend.TabIndex = 1;
			this.butSend.Text = "Send";
			this.butSend.Click += new System.EventHandler(this.butSend_Click);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 40);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(444, 16);
			this.progressBar1.TabIndex = 3;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 68);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(460, 22);
			this.statusBar1.TabIndex = 2;
			// 
			// frmMain
			// 
			this.AcceptButton = this.butSend;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(460, 90);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.butSend);
			this.Controls.Add(this.txtCommand);
			this.Menu = this.mainMenu1;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "AVLSerialPort";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.ResumeLayout(false);

		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// Bounds is final by Load, so the record window opens directly below the main window
			// with the same left edge.
			ClsModule.g_frmRecord.Location = new System.Drawing.Point(this.Left, this.Bottom);
			ClsModule.g_frmRecord.Show();
		}

		private void menuOpenPort_Click(object sender, System.EventArgs e)
		{
			ClsModule.g_ClsCOMPort.OpenCOMPort();
		}

		private void menuClosePort_Click(object sender, System.EventArgs e)
		{
			ClsModule.g_ClsCOMPort.CloseCOMPort();
		}

		private void menuSettings_Click(object sender, System.EventArgs e)
		{
			// g_frmSettings is shown modally with this form as owner; unlike g_frmIniCommand
			// below, it is not created here.
			ClsModule.g_frmSettings.ShowDialog(this);
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuGetModemID_Click(object sender, System.EventArgs e)
		{
			ClsModule.g_ClsCOMPort.SendGetModemIDCommand();
		}

		private void menuInitialize_Click(object sender, System.EventArgs e)
		{
			// Each non-blank line is kept untrimmed with CRLF added, so the lines "AT+A", "" and "
			// " give the single command "AT+A\r\n".
			string strfilepath = Application.StartupPath + "\\inicommand.dat";
			ArrayList alCommands = new ArrayList();
			if(File.Exists(strfilepath))
			{
				foreach(string strLine in File.ReadAllLines(strfilepath))
					if(strLine.Trim().Length > 0)
						alCommands.Add(strLine + "\r\n");
			}
			// A missing file and a file of only blank lines both end here, with nothing sent.
			if(alCommands.Count == 0)
			{
				MessageBox.Show("No initialize command in inicommand.dat!","AVLSerialPort",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			// As ModemTests shows, the port sends each command only after an OK to the one before
			// it.
			ClsModule.g_ClsCOMPort.StartIniPort((string[])alCommands.ToArray(typeof(string)));
		}

		private void menuIniCommand_Click(object sender, System.EventArgs e)
		{
			// A new window is made when none exists or the user has closed the old one, which
			// disposes it; otherwise the same window is shown again.
			if(ClsModule.g_frmIniCommand == null || ClsModule.g_frmIniCommand.IsDisposed)
				ClsModule.g_frmIniCommand = new frmIniCommand();
			ClsModule.g_frmIniCommand.Show();
		}

		private void menuReloadUpgrade_Click(object sender, System.EventArgs e)
		{
			ClsModule.ReReadUpgradeFile();
		}

		private void ClsCOMPort_UpgradeStepForward(int total, int current, string info)
		{
			// Maximum is set before Value so the new Value is within range; with total 200 and
			// current 150, setting Value first while Maximum was still 100 would throw
			// ArgumentOutOfRangeException.
			this.progressBar1.Maximum = total;
			this.progressBar1.Value = current;
			this.statusBar1.Text = "Upgrading: line " + current + " of " + total;
		}

		private void ClsCOMPort_UpgradeFinished()
		{
			this.progressBar1.Value = 0;
			this.statusBar1.Text = "Upgrade finished";
		}

		private void ClsCOMPort_GetModemID(string modemid)
		{
			this.statusBar1.Text = "Modem ID: " + modemid;
		}

		private void ClsCOMPort_IniSuccess(string modemid)
		{
			this.statusBar1.Text = "Initialize succeeded, Modem ID: " + modemid;
		}

		private void butSend_Click(object sender, System.EventArgs e)
		{
			// CRLF is always appended, so an empty box sends just "\r\n".
			ClsModule.g_ClsCOMPort.COMPortOutput(this.txtCommand.Text + "\r\n");
		}

		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The port is closed however the window closes, whether through Exit or the title bar.
			ClsModule.g_ClsCOMPort.CloseCOMPort();
		}
	}
}
