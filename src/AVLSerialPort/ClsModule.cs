/*
 * Holds the program's shared state and start-up sequence as static fields: Main loads serial-port
 * and logging settings from Option.xml, reads each firmware upgrade file that exists beside the
 * executable, opens the record database and then runs the main window. Forms and other classes
 * read and change these globals directly. SaveModuleValueToXML writes them back, and
 * ReReadUpgradeFile reloads only the images whose file times changed. Main must run first, because
 * both of those methods depend on the fields it assigns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Configuration.MyConfig;
using System.Resources;
using System.Text.RegularExpressions;

namespace AVLSerialPort
{
	public partial class ClsModule
	{

		/// <summary>
		/// Settings defaults apply only until GetModuleValueFromXML overwrites them. Its own
		/// fallbacks differ in places, such as "9600" for the baud rate.
		/// </summary>
		public static short		g_shtportindex = 1;
		public static string	g_strbaudrate = "4800";
		public static bool		g_bolopen = true;
		public static string	g_strmodemid = "";
		public static bool		g_bolautosave = true;
		public static bool		g_bolshowtime = true;
		public static string	g_strsavefile = "";
		public static bool		g_bolNeedMOD = true;
		public static bool		g_bolAutoSendEnter = false;

		public static frmMain	g_frmMain;
		public static frmSettings g_frmSettings;
		public static frmIniCommand g_frmIniCommand;
		public static frmRecord g_frmRecord;
		public static ClsConfig	g_Config;
		public static ClsCOMPort g_ClsCOMPort;
		/// <summary>
		/// Each FileInfo keeps the creation and write times seen at the last read.
		/// ReReadUpgradeFile compares against them to decide whether a reload is needed.
		/// </summary>
		public static FileInfo	g_fInfUpgradeAVL;
		public static FileInfo	g_fInfUpgradeSIM340AVL;
		public static FileInfo	g_fInfUpgradeSkytelAVL;
		public static FileInfo	g_fInfUpgradePT3;
		public static FileInfo	g_fInfUpgradeSIM340VT05;
		public static FileInfo	g_fInfUpgradeGE864AVL;
		public static FileInfo	g_fInfUpgradeGE864VT05;
		public static FileInfo	g_fInfUpgradeSAHPT3;
		/// <summary>
		/// These arrays stay null while their file is absent, so readers must check for null before
		/// using them.
		/// </summary>
		public static string[] g_strUpgradeInfoAVL;
		public static string[] g_strUpgradeInfoSIM340AVL;
		public static string[] g_strUpgradeInfoSkytelAVL;
		public static string[] g_strUpgradeInfoPT3;
		public static string[] g_strUpgradeSIM340VT05;
		public static string[] g_strUpgradeGE864AVL;
		public static string[] g_strUpgradeGE864VT05;
		public static string[] g_strUpgradeSAHPT3;
		public static ClsDB g_clsdb;

		public ClsModule()
		{
		}

		[STAThread]
		private static void Main()
		{
			
			// Option.xml is resolved against the executable's folder, not the working directory,
			// so the program finds it however it is launched.
			string strconfigpath = Application.StartupPath + "\\" + "Option.xml";

			if(File.Exists(strconfigpath))
			{
				g_Config = new ClsConfig(strconfigpath);
				GetModuleValueFromXML();
			}
			else
			{
				// Without the config file the program exits here, before any form, upgrade image
				// or database object is created.
				MessageBox.Show("Config file not exist!","AVLSerialPort",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}

			// A FileInfo is stored even when the file is missing, so ReReadUpgradeFile always has
			// a previous snapshot to compare against.
			g_fInfUpgradeAVL = new FileInfo(Application.StartupPath + "\\UpgradeAVL.hex");
			if(g_fInfUpgradeAVL.Exists)
				ReadUpgradeFile(Application.StartupPath + "\\UpgradeAVL.hex",out g_strUpgradeInfoAVL);

			g_fInfUpgradeSIM340AVL = new FileInfo(Application.StartupPath + "\\UpgradeSIM340AVL.hex");
			if(g_fInfUpgradeSIM340AVL.Exists)
				ReadUpgradeFile(Application.StartupPath + "\\UpgradeSIM340AVL.hex", out g_strUpgradeInfoSIM340AVL);

			g_fInfUpgradeSkytelAVL = new FileInfo(Application.StartupPath + "\\SkyUpgrade.hex");
			if(g_fInfUpgradeSkytelAVL.Exists)
				ReadUpgradeFile(Application.StartupPath + "\\SkyUpgrade.hex", out g_strUpgradeInfoSkytelAVL);

			g_fInfUpgradePT3 = new FileInfo(Application.StartupPath + "\\PT3.hex");
			if(g_fInfUpgradePT3.Exists)
				ReadUpgradeFile(Application.StartupPath + "\\PT3.hex", out g_strUpgradeInfoPT3);

			g_fInfUpgradeSIM340VT05 = new FileInfo(Application.StartupPath + "\\UpdateSIM340VT05.hex");
			if(g_fInfUpgradeSIM340VT05.Exists)
				ReadUpgradeFile(Application.StartupPath + "\\UpdateSIM340VT05.hex", out g_strUpgradeSIM340VT05);

			g_fInfUpgradeGE864AVL = new FileInfo(Application.StartupPath + "\\upgradeGE864avl.hex");
			if(g_fInfUpgradeGE864AVL.Exists)
				ReadUpgradeFile(Application.StartupPath + "\\upgradeGE864avl.hex", out g_strUpgradeGE864AVL);

			g_fInfUpgradeGE864VT05 = new FileInfo(Application.StartupPath + "\\UpdateGE864VT05.hex");
			if(g_fInfUpgradeGE864VT05.Exists)
				ReadUpgradeFile(Application.StartupPath + "\\UpdateGE864VT05.hex", out g_strUpgradeGE864VT05);

			g_fInfUpgradeSAHPT3 = new FileInfo(Application.StartupPath + "\\PT3_SAH.hex");
			if(g_fInfUpgradeSAHPT3.Exists)
				ReadUpgradeFile(Application.StartupPath + "\\PT3_SAH.hex", out g_strUpgradeSAHPT3);

			// The Jet database is record.mdb in the executable's folder. ClsDB receives only this
			// connection string.
			g_clsdb = new ClsDB("Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Registry Path=;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Database Password=;Data Source=\"" + Application.StartupPath + "\\record.mdb\";Password=;Jet OLEDB:Engine Type=5;Jet OLEDB:Global Bulk Transactions=1;Provider=\"Microsoft.Jet.OLEDB.4.0\";Jet OLEDB:System database=;Jet OLEDB:SFP=False;Extended Properties=;Mode=Share Deny None;Jet OLEDB:New Database Password=;Jet OLEDB:Create System Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;User ID=Admin;Jet OLEDB:Encrypt Database=False");

			// The settings form is created before the message loop starts, so it exists before the
			// main window first needs it.
			g_frmMain = new frmMain();
			g_frmSettings = new frmSettings();

			// Application.Run blocks until the main form closes, and that ends the program.
			Application.Run(g_frmMain);
		}


		/// <summary>
		/// Keys under "COMSettings" use the three-argument Read; the other keys use the
		/// two-argument form. The last argument is the fallback. Convert.ToBoolean accepts only
		/// "True" or "False" text, ignoring case, and throws otherwise. Convert.ToInt16 throws on
		/// text outside the short range.
		/// </summary>
		public static void GetModuleValueFromXML()
		{
			if(g_Config != null)
			{
				g_bolopen		= Convert.ToBoolean(g_Config.Read("COMSettings","Open","True"));
				g_shtportindex	= Convert.ToInt16(g_Config.Read("COMSettings","COMPort","1"));
				g_strbaudrate	= g_Config.Read("COMSettings","BaudRate","9600");

				g_strmodemid = g_Config.Read("ModemID","1");
				g_bolautosave = Convert.ToBoolean(g_Config.Read("AutoSave","True"));
				g_strsavefile = g_Config.Read("SaveFile","Record.txt");
				g_bolshowtime = Convert.ToBoolean(g_Config.Read("ShowTime","True"));

				g_bolNeedMOD	= Convert.ToBoolean(g_Config.Read("NeedMOD","True"));

				g_bolAutoSendEnter = Convert.ToBoolean(g_Config.Read("AutoSendEnter","False"));

			}

		}

		/// <summary>
		/// Writes the same keys that GetModuleValueFromXML reads, so a value saved here is loaded
		/// on the next start. Nothing reaches disk until Save is called at the end.
		/// </summary>
		public static void SaveModuleValueToXML()
		{
			if(g_Config != null)
			{
				g_Config.Write("COMSettings","Open",g_bolopen.ToString());
				g_Config.Write("COMSettings","COMPort",g_shtportindex.ToString());
				g_Config.Write("COMSettings","BaudRate",g_strbaudrate);
				g_Config.Write("ModemID",g_strmodemid);
				g_Config.Write("AutoSave",g_bolautosave.ToString());
				g_Config.Write("SaveFile",g_strsavefile);
				g_Config.Write("ShowTime",g_bolshowtime.ToString());
				g_Config.Write("NeedMOD",g_bolNeedMOD.ToString());

				g_Config.Write("AutoSendEnter",g_bolAutoSendEnter.ToString());

				g_Config.Save();
			}

		}

		/// <summary>
		/// Each file is reloaded when either its creation time or its last-write time differs from
		/// the stored snapshot. An unchanged file keeps its cached array. The snapshot is replaced
		/// before reading, so a change is picked up only once.
		/// </summary>
		public static void ReReadUpgradeFile()
		{
			FileInfo finfo_curr;

			finfo_curr = new FileInfo(Application.StartupPath + "\\UpgradeAVL.hex");
			if((finfo_curr.CreationTime != g_fInfUpgradeAVL.CreationTime) 
				|| (finfo_curr.LastWriteTime != g_fInfUpgradeAVL.LastWriteTime))
			{
				g_fInfUpgradeAVL = finfo_curr;
				ReadUpgradeFile(Application.StartupPath + "\\UpgradeAVL.hex",out g_strUpgradeInfoAVL);
			}

			finfo_curr = new FileInfo(Application.StartupPath + "\\UpgradeSIM340AVL.hex");
			if((finfo_curr.CreationTime != g_fInfUpgradeSIM340AVL.CreationTime) 
				|| (finfo_curr.LastWriteTime != g_fInfUpgradeSIM340AVL.LastWriteTime))
			{
				g_fInfUpgradeSIM340AVL = finfo_curr;
				ReadUpgradeFile(Application.StartupPath + "\\UpgradeSIM340AVL.hex",out g_strUpgradeInfoSIM340AVL);
			}

			finfo_curr = new FileInfo(Application.StartupPath + "\\SkyUpgrade.hex");
			if((finfo_curr.CreationTime != g_fInfUpgradeSkytelAVL.CreationTime) 
				|| (finfo_curr.LastWriteTime != g_fInfUpgradeSkytelAVL.LastWriteTime))
			{
				g_fInfUpgradeSkytelAVL = finfo_curr;
				ReadUpgradeFile(Application.StartupPath + "\\SkyUpgrade.hex",out g_strUpgradeInfoSkytelAVL);
			}

			finfo_curr = new FileInfo(Application.StartupPath + "\\PT3.hex");
			if((finfo_curr.CreationTime != g_fInfUpgradePT3.CreationTime) 
				|| (finfo_curr.LastWriteTime != g_fInfUpgradePT3.LastWriteTime))
			{
				g_fInfUpgradePT3 = finfo_curr;
				ReadUpgradeFile(Application.StartupPath + "\\PT3.hex",out g_strUpgradeInfoPT3);
			}

			finfo_curr = new FileInfo(Application.StartupPath + "\\UpdateSIM340VT05.hex");
			if((finfo_curr.CreationTime != g_fInfUpgradeSIM340VT05.CreationTime) 
				|| (finfo_curr.LastWriteTime != g_fInfUpgradeSIM340VT05.LastWriteTime))
			{
				g_fInfUpgradeSIM340VT05 = finfo_curr;
				ReadUpgradeFile(Application.StartupPath + "\\UpdateSIM340VT05.hex",out g_strUpgradeSIM340VT05);
			}

			finfo_curr = new FileInfo(Application.StartupPath + "\\upgradeGE864avl.hex");
			if((finfo_curr.CreationTime != g_fInfUpgradeGE864AVL.CreationTime) 
				|| (finfo_curr.LastWriteTime != g_fInfUpgradeGE864AVL.LastWriteTime))
			{
				g_fInfUpgradeGE864AVL = finfo_curr;
				ReadUpgradeFile(Application.StartupPath + "\\upgradeGE864avl.hex",out g_strUpgradeGE864AVL);
			}

			finfo_curr = new FileInfo(Application.StartupPath + "\\UpdateGE864VT05.hex");
			if((finfo_curr.CreationTime != g_fInfUpgradeGE864VT05.CreationTime) 
				|| (finfo_curr.LastWriteTime != g_fInfUpgradeGE864VT05.LastWriteTime))
			{
				g_fInfUpgradeGE864VT05 = finfo_curr;
				ReadUpgradeFile(Application.StartupPath + "\\UpdateGE864VT05.hex",out g_strUpgradeGE864VT05);
			}

			finfo_curr = new FileInfo(Application.StartupPath + "\\PT3_SAH.hex");
			if((finfo_curr.CreationTime != g_fInfUpgradeSAHPT3.CreationTime) 
				|| (finfo_curr.LastWriteTime != g_fInfUpgradeSAHPT3.LastWriteTime))
			{
				g_fInfUpgradeSAHPT3 = finfo_curr;
				ReadUpgradeFile(Application.StartupPath + "\\PT3_SAH.hex",out g_strUpgradeSAHPT3);
			}
		}

		/// <summary>
		/// Reads an upgrade image, one entry per non-blank line of hex text, with the leading ':'
		/// of an Intel HEX line dropped. A file that is gone leaves the array null.
		/// </summary>
		public static void ReadUpgradeFile(string strfilepath, out string[] strUpgradeInfo)
		{
			strUpgradeInfo = null;
			if(!File.Exists(strfilepath))
				return;

			System.Collections.ArrayList alLines = new System.Collections.ArrayList();
			// Trim runs before TrimStart, so whitespace ahead of the colon does not keep it in
			// place. For example, "  :1000AB  " becomes "1000AB". TrimStart removes every leading
			// ':' character, not just one.
			foreach(string strLine in File.ReadAllLines(strfilepath))
				if(strLine.Trim().Length > 0)
					alLines.Add(strLine.Trim().TrimStart(':'));
			strUpgradeInfo = (string[])alLines.ToArray(typeof(string));
		}

		public static bool IncludeUnicode(string strOut)
		{
			// Returns true when the text contains at least one character in the given code-point
			// range. The "+" does not change the outcome.
			if(Regex.IsMatch(strOut, "[\\u4e00-\\u9fa5]+"))
				return true;
			else
				return false;
		}

		/// <summary>
		/// 返回屏幕居中的Rectangle
		/// </summary>
		/// <param name="width">窗口宽度</param>
		/// <param name="height">窗口高度</param>
		public static Rectangle getScreenCenterRectangle(int width,int height){
			Rectangle defaultRect=Screen.PrimaryScreen.Bounds;
			// The offset is half the leftover space. For a 1024×768 screen and a 400×300 window,
			// the result is (312, 234, 400, 300). A window larger than the screen gets negative
			// offsets.
			Rectangle ReturnRect =new Rectangle((defaultRect.Width-width)/2,(defaultRect.Height-height)/2,width,height);
			return ReturnRect;
		}

		public static void AppendInfo(string info)
		{
			if(g_bolautosave)
			{
				// The file is opened in append mode, and created if it is missing, on every call,
				// then closed again. The name is always joined onto the executable's folder. When
				// auto-save is off, the text is dropped.
				StreamWriter sw_record = new StreamWriter(Application.StartupPath + "\\" + g_strsavefile, true);
				sw_record.Write(info);
				sw_record.Close();
			}
		}
	}
}
