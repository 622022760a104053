/*
 * Drives a device over an MSComm serial port: a 100 ms timer polls the input buffer, echoes each
 * chunk to an optional text box and appends it, upper-cased, to a shared receive buffer. While an
 * AT command list runs (StartIniPort), replies advance it one command at a time; otherwise
 * HandleData parses the buffer, and a '%' frame with a valid checksum can switch into upgrade
 * mode. There the device requests lines with '$01', each answered by a packet GetByte builds from
 * the ClsModule table the frame's mode chose, until '$02' or '$03' ends it. m_strReceived and
 * m_strLeft carry partial text between ticks.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using MSCommLib;
using System.Timers;

namespace AVLSerialPort
{
	/// <summary>
	/// Raised for each '$01' line request during an upgrade, with the chosen table's line count,
	/// the requested line index and a fixed info string of eight zeros.
	/// </summary>
	public delegate void DeleUpgradeStepForward(int total,int current,string info);
	public delegate void DeleUpgradeFinished();
	/// <summary>
	/// Receives the text found between the echoed AT$GSN command and the following OK, with line
	/// breaks removed.
	/// </summary>
	public delegate void DeleGetModemID(string modemid);
	/// <summary>
	/// Receives m_modemid as last set by a modem ID reply, so it is null if no ID was read before
	/// the command list finished.
	/// </summary>
	public delegate void DeleIniSuccess(string modemid);

	public class ClsCOMPort
	{
		/// <summary>
		/// Selects which ClsModule upgrade table GetByte and the progress event use; HandleData
		/// sets it from the two-character mode field of a checked '%' frame.
		/// </summary>
		protected enum EnumUpgradeVersion:int
		{
			PSP=0,
			AVL=1,
			ZensaLiaAVL=2,
			SIM340AVL=3,
			SKYTELAVL=4,
            PT3=5,
			SIM340VT05=6,
			GE864AVL=7,
			GE864VT05=8,
            SAHPT3=9
		}

		protected MSComm m_MSComm;

		protected const string RETURNOK = "OK\r";
		protected const string RETURNRING = "RING\r\n";
		protected const string RETURNCONNECT = "CONNECT\r\n";
		protected const string RETURNNOANSWER = "NO ANSWER\r\n";
		protected const string RETURNNOCARRIER = "NO CARRIER\r\n";
		protected const string RETURNBUSY = "BUSY\r\n";
		protected const string RETURNERROR = "ERROR\r\n";
		/// <summary>
		/// Upper-cased input gathered since the last handler consumed it; cleared on every handled
		/// path.
		/// </summary>
		protected string m_strReceived = "";
		/// <summary>
		/// Unconsumed text, such as a frame still missing its CRLF, that HandleData puts in front
		/// of the next read.
		/// </summary>
		protected string m_strLeft = "";

		protected string[] m_strIniPort;

		protected bool m_bolIniNow = false;
		protected bool m_bolIniSuccess = false;
		/// <summary>
		/// Index of the command last sent from m_strIniPort; starts at -1 so the first IniPort call
		/// sends element 0.
		/// </summary>
		protected int m_intIniIndex;
		protected bool m_bolGetModemIDNow = false;

		protected System.Windows.Forms.TextBox m_TextBox;
	

		protected short m_shtportindex=1;
		protected string m_strbaudrate = "4800";
		protected bool m_bolopen=false;

		//For upgrade Function 
		
		protected int m_intLineIndex=0;
		/// <summary>
		/// Switches HandleData from '%' frame parsing to the '$' upgrade protocol; set by a mode
		/// frame, cleared by '$02' or '$03'.
		/// </summary>
		protected bool m_bolUpgrade=false;
		private DeleUpgradeStepForward m_UpgradeStepForward;
		private DeleUpgradeFinished m_UpgradeFinished;		
		private DeleGetModemID m_GetModemID;

        private DeleIniSuccess m_IniSuccess;

		protected string m_modemid;

		/// <summary>
		/// Polls every 100 ms; Receive stops it while a chunk is handled. The constructor starts it
		/// whether or not the port opened.
		/// </summary>
		protected System.Timers.Timer m_Timer = new System.Timers.Timer(100);

		/// <summary>
		/// Handlers are stored in the private delegate fields, which the code invokes directly
		/// after a null check.
		/// </summary>
		public event DeleUpgradeStepForward UpgradeStepForward
		{
			add
			{
				m_UpgradeStepForward += value;
			}
			remove
			{
				m_UpgradeStepForward -= value;
			}
		}
		public event DeleUpgradeFinished UpgradeFinished
		{
			add
			{
				m_UpgradeFinished += value;
			}
			remove
			{
				m_UpgradeFinished -= value;
			}
		}
		public event DeleGetModemID GetModemID
		{
			add
			{
				m_GetModemID += value;
			}
			remove
			{
				m_GetModemID -= value;
			}
		}

        public event DeleIniSuccess IniSuccess
        {
            add
            {
                m_IniSuccess += value;
            }
            remove
            {
                m_IniSuccess -= value;
            }
        }

		protected EnumUpgradeVersion m_updVersion = EnumUpgradeVersion.AVL;
		/// <summary>
		/// Starts true so the very first chunk gets a time stamp.
		/// </summary>
		protected bool m_bolLastIs0D0A = true;

		public string[] IniString
		{
			get
			{
				return m_strIniPort;
			}
		}
		public short PortIndex
		{
			get
			{
				return m_shtportindex;
			}
			set
			{
				m_shtportindex = value;
			}
		}
		public string BaudRate
		{
			get
			{
				return m_strbaudrate;
			}
			set
			{
				m_strbaudrate = value;
			}
		}
		public bool PortOpen
		{
			get
			{
				return m_bolopen;
			}
		}
		public System.Windows.Forms.TextBox InfoTextBox
		{
			get
			{
				return m_TextBox;
			}
			set
			{
				m_TextBox = value;
				// Receive then runs on the text box's thread, the only one that may scroll it.
				m_Timer.SynchronizingObject = value;
			}
		}
		public MSComm COMClass
		{
			get
			{
				return m_MSComm;
			}
		}

		public ClsCOMPort(short portindex,string baudrate,bool open)
		{
			m_shtportindex = portindex;
			m_strbaudrate = baudrate;
			m_bolopen =open;

			m_MSComm = new MSComm();
			
			m_MSComm.RTSEnable = true;				//打开请求发送
			m_MSComm.DTREnable = true;				//得到数据终端的准备
			m_MSComm.InBufferSize = 32766;			//接收缓存区的大小
			m_MSComm.OutBufferSize = 32766;			//发送缓存区的大小
			m_MSComm.RThreshold = 1;				//当接收到了多少个字节时激发OnComm事件
			m_MSComm.Handshaking = HandshakeConstants.comXOnXoff;	//端口初始化后初始的输入、输出方法
			m_MSComm.NullDiscard = true;				//输入时是否去掉NULL字符
			m_MSComm.InputMode = InputModeConstants.comInputModeText;			//指明以二进制或文本的形式读取数据

			m_MSComm.CommPort = portindex;			//指明要使用的端口
			m_MSComm.Settings = baudrate+",n,8,1";	//体制通讯端口的波特率、无校验位、8位另外再加1位停止位

			// An open failure leaves m_bolopen false and shows a warning only for the two error
			// codes below; other COM errors are silent.
			if( open == true && m_MSComm.PortOpen == false )
			{
				try
				{
					m_MSComm.PortOpen = true;				//打开端口
				}
				catch(COMException err)
				{			
					m_bolopen=false;
					switch (err.ErrorCode)
					{
							//The system could not find the specified port.
						case -2146820286:  // Such port doesn't exist
						MessageBox.Show("Port not exist!","AVLSerialPort",MessageBoxButtons.OK,MessageBoxIcon.Warning);
							break; 

							//The port is already open
						case -2146820283: //Port already open
                            MessageBox.Show("Port already open!", "AVLSerialPort", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							break;
						default:
							break;
					}
			
				}

			}
			else if(open==true && m_MSComm.PortOpen==true) m_MSComm.PortOpen=false;
		
			// Receive is hooked and polling starts even when the port is closed; CloseCOMPort
			// stops and OpenCOMPort restarts the timer.
			m_Timer.Elapsed+=new ElapsedEventHandler(Receive);		
			m_Timer.Start();
		}

		protected void ContinueIniPort()
		{
			// Needs a full CRLF OK line or a READY line; either clears the buffer and sends the
			// next command if one remains.
			if( m_strReceived.IndexOf("\r\nOK\r") != -1 || m_strReceived.IndexOf("READY\r\n") != -1 )
			{
				m_strReceived = "";
				if(m_intIniIndex < m_strIniPort.Length-1 )
				{
					m_intIniIndex++;
					COMPortOutput( m_strIniPort[m_intIniIndex] );
				}
			}
			else if(m_strReceived.IndexOf("ERROR")!=-1 )
			{
				// An ERROR ends the sequence without raising IniSuccess; later replies then go to
				// HandleData.
				m_bolIniNow = false;
				m_bolIniSuccess = false;
			}
		}
		/// <summary>
		/// Sends the commands one at a time, each after the OK of the one before; the last OK
		/// raises IniSuccess.
		/// </summary>
		public void StartIniPort(string[] strIniPort)
		{
			m_strIniPort = strIniPort;
			m_intIniIndex = -1;
			m_bolIniSuccess = false;
			m_bolIniNow = true;
			IniPort();
		}
		protected void IniPort()
		{
			// Clears replies left from before so an old OK cannot advance the new sequence.
			m_strReceived = "";
			if(m_intIniIndex < m_strIniPort.Length )
			{
				m_intIniIndex++;
				COMPortOutput( m_strIniPort[m_intIniIndex] );
			}
		 
		}
		/// <summary>
		/// Prefixes "0x" to the first even count of characters: "12345" gives "0x1234", the odd
		/// last character being dropped.
		/// </summary>
		protected string ModemIDToHexModemString(string ModemID)
		{
			string strHex = "0x";
			for(int i=0;i<ModemID.Length/2;i++)
				strHex +=	ModemID.Substring(2*i,2);		
			return strHex;
		}
		public void SendGetModemIDCommand()
		{			
			// Text left from earlier replies, such as an ERROR, must not end this query.
			m_strLeft="";
			m_strReceived="";
			m_bolGetModemIDNow=true;			
			COMPortOutput("AT$GSN\r\n"); //不要用AT$GSN=? 因为SIM340不支持	
		}
		/// <summary>
		/// Runs from System.Timers.Timer, on the InfoTextBox's thread once that box has a window and
		/// on a thread-pool thread before. The timer is stopped while a chunk is handled, so
		/// processing never overlaps; it restarts after, even when handling throws.
		/// </summary>
		public void Receive(object obj,System.Timers.ElapsedEventArgs e)
		{
			string str;

			// While the input buffer is empty nothing happens and the timer keeps running.
			if( m_MSComm.InBufferCount>0 )
			{
				m_Timer.Stop();
				str = m_MSComm.Input.ToString();
				try
				{	
					AddInfoToTextBox(str);
					// Upper-casing lets every later match ignore case; the text box gets the text
					// unchanged.
					m_strReceived+=str.ToUpper();

					if(m_bolIniNow)
					{						
						// Example with three commands: the OKs for indexes 0 and 1 go to
						// ContinueIniPort, which sends 1 and then 2; the OK at index 2 is the last
						// and raises IniSuccess.
						if( m_strReceived.IndexOf(RETURNOK) != -1 )
						{
							if(m_intIniIndex < m_strIniPort.Length-1 )
								ContinueIniPort();
							else
							{							
								m_bolIniSuccess = true;
								m_bolIniNow = false;
								if(m_IniSuccess!=null)m_IniSuccess(m_modemid);
							}
						}	
						else
							ContinueIniPort();
					}
					else
						HandleData();
				}
				catch(Exception err)
				{
					Debug.WriteLine(err.Message);
					// A chunk whose handling throws, such as a frame with non-hex length digits,
					// is dropped from m_strReceived.
					m_strReceived="";
				}
				
				m_Timer.Start();
			}

		}
		public virtual void HandleData()
		{	
			// Joins the carried-over tail with the new text so a reply split across ticks is
			// parsed whole.
			m_strReceived = m_strLeft+m_strReceived;
			m_strLeft = "";

			if(!m_bolUpgrade)
			{
				int intSharpIndex,intModeIndex;
				intSharpIndex = m_strReceived.IndexOf("%");
				intModeIndex = m_strReceived.IndexOf("MODE.");
							
				int intErrorIndex=m_strReceived.IndexOf(RETURNERROR);
					
				if(m_bolGetModemIDNow)
				{
					// An ERROR reply ends the ID query and drops the buffer without raising
					// GetModemID.
					if(intErrorIndex!=-1)
					{
						m_strReceived="";
						m_bolGetModemIDNow=false;
						return;
					}
					int intCommandIndex=m_strReceived.IndexOf("AT$GSN\r\n");					
					if(intCommandIndex!=-1)
					{
						int intOKIndex=m_strReceived.IndexOf("OK\r\n",intCommandIndex);
						if(intOKIndex!=-1)
						{
							// Example: "AT$GSN\r\n123456\r\n\r\nOK\r\n" yields "123456"; without
							// the echoed command the text falls through to frame parsing below.
							string strReturnModemID=m_strReceived.Substring(intCommandIndex+"AT$GSN\r\n"
								.Length,
								intOKIndex-intCommandIndex-"AT$GSN\r\n".Length).Replace("\r\n","");								
							m_modemid = strReturnModemID;
							m_bolGetModemIDNow=false;
							if(m_GetModemID!=null)
								m_GetModemID(strReturnModemID);							
							m_strLeft="";
							m_strReceived="";
							return;
						}
						else
						{
							// Echo seen but no OK yet: the whole text waits in m_strLeft for the
							// next read.
							m_strLeft = m_strReceived;
							m_strReceived = "";	
							return;
						}
					}
				}
				// With neither marker the whole text is kept for the next read.
				if( intModeIndex == -1 &&intSharpIndex==-1)
				{
					m_strLeft = m_strReceived;
					m_strReceived="";
				}				
				if( intModeIndex!=-1)
				{
					// Answers a "MODE." prompt with CRLF when ClsModule.g_bolAutoSendEnter is set.
					if(ClsModule.g_bolAutoSendEnter)
						COMPortOutput("\r\n");
					// A '%' frame in the same text is still parsed below.
					if(intSharpIndex==-1)
						m_strReceived="";
				}
				if(intSharpIndex!=-1)
				{
					int intEnterIndex;
					string strLine;
					intEnterIndex = m_strReceived.IndexOf("\r\n",intSharpIndex);
					// Without the CRLF the frame is incomplete, and text from the '%' on is kept
					// for the next read.
					if(intEnterIndex != -1)
					{
						// What follows the frame's line end waits for the next read.
						m_strLeft = m_strReceived.Substring(intEnterIndex+2);
						// A frame is '%' + 2 hex length digits N + N payload characters + 2 mode
						// hex + 2 checksum hex, ending at CRLF; after the '%' its length must be
						// N + 6.
						strLine = m_strReceived.Substring(intSharpIndex+1,intEnterIndex-intSharpIndex-1);
						
						// Frames for which ClsModule.IncludeUnicode returns true are discarded
						// unparsed.
						if( !ClsModule.IncludeUnicode(strLine) )
						{
							int intLength = Convert.ToInt32(strLine.Substring(0,2),16);
							if(strLine.Length == intLength +6)	
							{
								string strChecksum = strLine.Substring(4+intLength,2);
								int intSum = 0;
								for(int i=0;i<strLine.Length-2;i++)
									intSum += Convert.ToChar(strLine.Substring(i,1));   //37 is '%'
								// Example "%01A082F": length 01, payload "A", mode "08";
								// 48+49+65+48+56 = 266, plus 37 gives 303, and 303 % 256 = 47 =
								// 0x2F, which matches.
								int intCheckByte = (37+intSum)%256;
								if(intCheckByte == Convert.ToInt32(strChecksum,16))
								{	
									string strMODE=strLine.Substring(2+intLength,2);		

									// Each listed mode enters upgrade mode and picks a table; any
									// other mode, or a failed check, leaves the state unchanged.
									switch(strMODE)
									{
										case"08":
											m_bolUpgrade=true;
											m_updVersion = EnumUpgradeVersion.AVL;
											break;
										case"09":
											m_bolUpgrade=true;
											m_updVersion = EnumUpgradeVersion.SIM340AVL;
											break;
										case"10":
											m_bolUpgrade=true;
											m_updVersion = EnumUpgradeVersion.GE864AVL ;
											break;
										case"11":
											m_bolUpgrade=true;
											m_updVersion = EnumUpgradeVersion.SKYTELAVL;
											break;
										case"0A":
											m_bolUpgrade=true;
											m_updVersion = EnumUpgradeVersion.PT3;
											break;
                                        case "0B":
                                            m_bolUpgrade = true;
                                            m_updVersion = EnumUpgradeVersion.SAHPT3;
                                            break;
										case"25":
											m_bolUpgrade=true;
											m_updVersion = EnumUpgradeVersion.SIM340VT05;
											break;
										case"26":
											m_bolUpgrade=true;
											m_updVersion = EnumUpgradeVersion.GE864VT05;
											break;
									}
								}	
							}
						}
						else
							m_strReceived="";
					}
					else
						m_strLeft = m_strReceived.Substring(intSharpIndex);
					m_strReceived="";
				}
				m_strReceived="";
			}
			else
			{
				// Upgrade replies are '$', a two-character code and data, ended by CRLF; without
				// both the text is kept for the next read.
				int intDollarIndex = m_strReceived.IndexOf("$");
				if(intDollarIndex!=-1)
				{
					int intEnterIndex = m_strReceived.IndexOf("\r\n",intDollarIndex);

					if(intDollarIndex!=-1 && intEnterIndex != -1)
					{			
						string strCode=m_strReceived.Substring(intDollarIndex+1,2);
						switch (strCode)
						{							
							case "01"://recive upgrade string request
								string str = m_strReceived.Substring(intDollarIndex+3,4);
								int i=Convert.ToInt32(str,16);
								m_intLineIndex = i;
								// The packet goes out before UpgradeStepForward is raised.
								COMPortOutput(GetByte(i));
				
								if(m_UpgradeStepForward!=null)
								{
									if(m_updVersion == EnumUpgradeVersion.AVL)
										m_UpgradeStepForward(ClsModule.g_strUpgradeInfoAVL.Length,i,"00000000");
									else if(m_updVersion == EnumUpgradeVersion.SIM340AVL)
										m_UpgradeStepForward(ClsModule.g_strUpgradeInfoSIM340AVL.Length,i,"00000000");
									else if(m_updVersion == EnumUpgradeVersion.SKYTELAVL)
										m_UpgradeStepForward(ClsModule.g_strUpgradeInfoSkytelAVL.Length,i,"00000000");
									else if(m_updVersion == EnumUpgradeVersion.PT3)
										m_UpgradeStepForward(ClsModule.g_strUpgradeInfoPT3.Length,i,"00000000");
									else if(m_updVersion == EnumUpgradeVersion.SIM340VT05)
										m_UpgradeStepForward(ClsModule.g_strUpgradeSIM340VT05.Length,i,"00000000");
									else if(m_updVersion == EnumUpgradeVersion.GE864AVL )
										m_UpgradeStepForward(ClsModule.g_strUpgradeGE864AVL.Length,i,"00000000");
									else if(m_updVersion == EnumUpgradeVersion.GE864VT05)
										m_UpgradeStepForward(ClsModule.g_strUpgradeGE864VT05.Length,i,"00000000");
									else if(m_updVersion == EnumUpgradeVersion.SAHPT3)
										m_UpgradeStepForward(ClsModule.g_strUpgradeSAHPT3.Length,i,"00000000");
								}
								m_strReceived="";
								break;
							case "02":
								// Both end codes leave upgrade mode, so later input is parsed as
								// '%' frames again; only '02' raises UpgradeFinished.
								m_intLineIndex=0;
								m_bolUpgrade=false;
								if(m_UpgradeFinished!=null)
									m_UpgradeFinished();
								m_strReceived="";
								break;
							case "03":
								m_intLineIndex=0;
								m_bolUpgrade=false;
								MessageBox.Show("Upgrade  Failed,Please try again!");							
								m_strReceived="";
								break;
							default:
								// Unknown codes are dropped along with the rest of the buffer.
								m_strReceived="";
								break;
						}
					}
					else
						m_strLeft = m_strReceived;
				}
				else
					m_strLeft = m_strReceived;
				m_strReceived="";
			}
		}
		public void COMPortOutput(string str)
		{
			try
			{
				// Setting OutBufferCount to 0 discards output still queued before the new data is
				// written; a failure only goes to debug output.
				m_MSComm.RThreshold=1;
				m_MSComm.OutBufferCount=0; 
				m_MSComm.Output = str;
			}
			catch(Exception er)
			{
				Debug.WriteLine(er.Message);				
			}
		}
		public void COMPortOutput(byte[] byt)
		{
			try
			{	
				// As in the string overload, but a failure shows a message box instead.
				m_MSComm.RThreshold=1;
				m_MSComm.OutBufferCount=0; 
				m_MSComm.Output = byt;
			}
			catch(Exception)
			{
				MessageBox.Show("Port not open yet!");
			}
		}
		protected void AddInfoToTextBox(string str)
		{
			if(m_TextBox!=null)
			{	
				//补上第一行的前几个字符。

				//清空数据
				if( m_TextBox.Text.Length > 20120 )
					m_TextBox.Text = "";
				
				// Turns CRLF into LF, then every LF into CRLF, so bare LFs also become CRLF; a
				// bare CR stays as it is.
				str = str.Replace("\r\n","\n").Replace("\n","\r\n");		

				//判断是否是\r\n结尾
				int intIndex = str.LastIndexOf("\r\n");
				if(ClsModule.g_bolshowtime)
				{					
					//前几个字符
					if( m_bolLastIs0D0A == true )					
						str = DateTime.Now.ToString("MM-dd HH:mm:ss")+">>  "+str;
						
					//中间
					str = str.Replace("\r\n","\r\n"+DateTime.Now.ToString("MM-dd HH:mm:ss")+">>  ");
				}
				
				//是否结尾
				if(intIndex != -1 && intIndex == str.Length-2)
					m_bolLastIs0D0A = true;
				else
					m_bolLastIs0D0A = false;
				m_TextBox.AppendText( str );
				// The same text, stamps included, is passed to ClsModule.AppendInfo.
				ClsModule.AppendInfo( str);


			}
		}

		protected byte[] GetByte(int intLine)
		{
			string strUpgrade="";
			// A version with no table here leaves strUpgrade empty, which gives a packet with no
			// payload.
			if(m_updVersion == EnumUpgradeVersion.AVL)
				strUpgrade = ClsModule.g_strUpgradeInfoAVL[intLine];
			else if(m_updVersion == EnumUpgradeVersion.SIM340AVL)
				strUpgrade = ClsModule.g_strUpgradeInfoSIM340AVL[intLine];
			else if(m_updVersion == EnumUpgradeVersion.SKYTELAVL)
				strUpgrade = ClsModule.g_strUpgradeInfoSkytelAVL[intLine];
			else if(m_updVersion == EnumUpgradeVersion.PT3)
				strUpgrade = ClsModule.g_strUpgradeInfoPT3[intLine];
			else if(m_updVersion == EnumUpgradeVersion.SIM340VT05)
				strUpgrade = ClsModule.g_strUpgradeSIM340VT05[intLine];
			else if(m_updVersion == EnumUpgradeVersion.GE864AVL )
				strUpgrade = ClsModule.g_strUpgradeGE864AVL[intLine];
			else if(m_updVersion == EnumUpgradeVersion.GE864VT05)
                strUpgrade = ClsModule.g_strUpgradeGE864VT05[intLine];
            else if (m_updVersion == EnumUpgradeVersion.SAHPT3)
                strUpgrade = ClsModule.g_strUpgradeSAHPT3[intLine];

			// Table lines are hex pairs; an odd last character is ignored.
			int intLen = strUpgrade.Length/2;
			byte[] byt = new byte[intLen];
			for(int i=0;i<intLen;i++)
			{
				string str = strUpgrade.Substring(i*2,2).ToUpper();
				byt[i] = Convert.ToByte(str,16);
			}

			string strHead = "$FFFF"+intLine.ToString("X").PadLeft(4,'0')
				+byt.Length.ToString("X").PadLeft(2,'0');

			Debug.WriteLine(strHead);


			byte[] bytHead = System.Text.Encoding.ASCII.GetBytes(strHead);
			
			// Sum of the header's ASCII codes and the raw payload bytes, mod 256, sent as two
			// lowercase hex characters; for the example 611 + 10 + 11 = 632, and 632 % 256 = 120 =
			// "78".
			int intSum = 0;
			for(int i=0;i<bytHead.Length;i++)
				intSum+= bytHead[i];

			for(int i=0;i<byt.Length;i++)
				intSum+=byt[i];
			// Layout: ASCII header, raw payload bytes, two ASCII checksum characters; 11 + 2 + 2 =
			// 15 bytes for the example.
			byte[] bytPacket = new byte[bytHead.Length+byt.Length+2]; 
			System.Array.Copy(bytHead,bytPacket,bytHead.Length);
			System.Array.Copy(byt,0,bytPacket,bytHead.Length,byt.Length);
			string strChecksum = Convert.ToString(intSum%256,16).PadLeft(2,'0');
			byte[] bytChecksum = System.Text.Encoding.ASCII.GetBytes(strChecksum);
			bytPacket[bytPacket.Length-2]=bytChecksum[0];
			bytPacket[bytPacket.Length-1]=bytChecksum[1];

			return bytPacket;
		}
		public bool OpenCOMPort()
		{
			try
			{
				// An already open port returns true without applying PortIndex or BaudRate again.
				if( m_MSComm.PortOpen == false )
				{
					m_MSComm.CommPort = m_shtportindex;
					m_MSComm.Settings = m_strbaudrate+",n,8,1";
					m_MSComm.PortOpen = true;
					m_Timer.Start();
					m_bolopen = true;
				}
				return true;
			}
			catch(COMException err)
			{
				// Unlike the constructor, a failure here returns false and leaves m_bolopen
				// unchanged.
				switch (err.ErrorCode)
				{
					case -2146820286:  // Such port doesn't exist
						MessageBox.Show("Port not exist!You can't use this port now!","AVLSerialPort",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						break;
					case -2146820283: //Port already open
						MessageBox.Show("Port already open by another application!You can't use this port now!","AVLSerialPort",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						break;
					default:
						break;
				}
				return false;
			}
		}
		public virtual void CloseCOMPort()
		{
			if(m_MSComm.PortOpen == true )
			{
				m_MSComm.PortOpen = false;
				m_Timer.Stop();
				m_bolopen=false;
			}
		}

	}
}
