/*
 * Provides a dockable editor for the inicommand.dat file in the executable's folder. On load it
 * creates the file empty if needed and shows its contents. Save overwrites the file and hides the
 * window. The two flags track unsaved edits so that closing with pending changes asks for
 * confirmation.
 */
using System;
using System.Resources;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace AVLSerialPort
{
	public class frmIniCommand : DockContent
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox txtIniCommand;
		private System.Windows.Forms.Button butSave;
		private bool m_boleditnotsaved = false;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Stays true until Load finishes, so the TextChanged raised when the file contents are
		/// assigned does not count as a user edit.
		/// </summary>
		private bool m_bolonload = true;
		private System.ComponentModel.Container components = null;

		public frmIniCommand()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmIniCommand));
			this.panel1 = new System.Windows.Forms.Panel();
			this.txtIniCommand = new System.Windows.Forms.TextBox();
			this.butSave = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.txtIniCommand);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(560, 382);
			this.panel1.TabIndex = 0;
			// 
			// txtIniCommand
			// 
			this.txtIniCommand.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtIniCommand.Location = new System.Drawing.Point(0, 0);
			this.txtIniCommand.Multiline = true;
			this.txtIniCommand.Name = "txtIniCommand";
			this.txtIniCommand.Size = new System.Drawing.Size(560, 382);
			this.txtIniCommand.TabIndex = 1;
			this.txtIniCommand.Text = "";
			this.txtIniCommand.TextChanged += new System.EventHandler(this.txtIniCommand_TextChanged);
			// 
			// butSave
			// 
			this.butSave.Location = new System.Drawing.Point(232, 8);
			this.butSave.Name = "butSave";
			this.butSave.TabIndex = 0;
			this.butSave.Text = "Save";
			this.butSave.Click += new System.EventHandler(this.butSave_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.butSave);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 342);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(560, 40);
			this.panel2.TabIndex = 3;
			// 
			// frmIniCommand
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(560, 382);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmIniCommand";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Initialize Command Settings";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmIniCommand_Closing);
			this.Load += new System.EventHandler(this.frmIniCommand_Load);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void frmIniCommand_Load(object sender, System.EventArgs e)
		{			
			string strfilepath = Application.StartupPath + "\\inicommand.dat";
			if(!System.IO.File.Exists(strfilepath))
			{
				// Creating an empty file first means the reader below always opens an existing
				// file, and a first run shows a blank editor.
				System.IO.FileStream fs = System.IO.File.Create(strfilepath);
				fs.Close();
			}

			System.IO.StreamReader sr = new System.IO.StreamReader(strfilepath);
			string newlineall = sr.ReadToEnd();

			this.txtIniCommand.Text = newlineall;
			sr.Close();

			m_bolonload = false;
		}

		private void butSave_Click(object sender, System.EventArgs e)
		{			
			string strfilepath = Application.StartupPath + "\\inicommand.dat";
			// This StreamWriter has no append flag, so it replaces the whole file with the current
			// text.
			System.IO.StreamWriter sw = new System.IO.StreamWriter(strfilepath);
			sw.Write(this.txtIniCommand.Text);
			sw.Close();
			this.Visible = false;	// DockContent.Hide acts only inside a DockPanel

			m_boleditnotsaved = false;
		}

		private void txtIniCommand_TextChanged(object sender, System.EventArgs e)
		{
			if(!m_bolonload)
				m_boleditnotsaved = true;
		}

		/// <summary>
		/// Answering Yes hides the window and lets the close go ahead. Answering No cancels the
		/// close and keeps the edits. A window with no unsaved edits closes without asking.
		/// </summary>
		private void frmIniCommand_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(m_boleditnotsaved)
			{
				DialogResult result = MessageBox.Show("Are you sure you want exit without saving changes?","Exit",MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if(result == DialogResult.Yes)
				{
					this.Hide();
				}
				else
				{
					e.Cancel = true;
				}
			}
		}


	}
}
