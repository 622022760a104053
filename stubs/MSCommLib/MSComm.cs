// Stand-in for Microsoft's MSComm ActiveX control (MSCommLib), which can't be had here. It holds
// only the members ClsCOMPort calls and talks to the port's device file: CommPort n is the path
// in the environment variable COMn (for example COM1=/tmp/avl/A), else /dev/ttyS(n-1). A reader
// thread fills the input buffer; the line settings, handshaking and buffer sizes are kept but a
// device file needs none of them, and Input always hands on text.
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;

namespace MSCommLib
{
	public enum HandshakeConstants
	{
		comNone = 0,
		comXOnXoff = 1,
		comRTS = 2,
		comRTSXOnXOff = 3
	}

	public enum InputModeConstants
	{
		comInputModeText = 0,
		comInputModeBinary = 1
	}

	public class MSComm
	{
		private const int PORTNOTEXIST = -2146820286;
		private static readonly Encoding m_Encoding = Encoding.GetEncoding(28591);

		// One stream a direction: Mono's FileStream is not safe to read and write from two threads.
		private FileStream m_Input;
		private FileStream m_Output;
		private Thread m_Reader;
		private StringBuilder m_sbInput = new StringBuilder();

		public bool RTSEnable;
		public bool DTREnable;
		public short InBufferSize;
		public short OutBufferSize;
		public short RThreshold;
		public short OutBufferCount;
		public HandshakeConstants Handshaking;
		public bool NullDiscard;
		public InputModeConstants InputMode;
		public short CommPort;
		public string Settings;

		[StructLayout(LayoutKind.Sequential)]
		private struct PollFd
		{
			public int fd;
			public short events;
			public short revents;
		}

		[DllImport("libc")]
		private static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);

		public bool PortOpen
		{
			get
			{
				return m_Input != null;
			}
			set
			{
				if(value && m_Input == null)
				{
					string strDevice = Environment.GetEnvironmentVariable("COM" + CommPort);
					if(strDevice == null)
						strDevice = "/dev/ttyS" + (CommPort - 1);
					try
					{
						m_Output = new FileStream(strDevice, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
						m_Input = new FileStream(strDevice, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
					}
					catch(IOException)
					{
						throw new COMException("Port not exist: " + strDevice, PORTNOTEXIST);
					}
					m_Reader = new Thread(new ThreadStart(ReadDevice));
					m_Reader.IsBackground = true;
					m_Reader.Start();
				}
				else if(!value && m_Input != null)
				{
					FileStream fs = m_Input;
					m_Input = null;
					m_Reader.Join();
					fs.Close();
					m_Output.Close();
					lock(m_sbInput)
						m_sbInput.Length = 0;
				}
			}
		}

		public short InBufferCount
		{
			get
			{
				lock(m_sbInput)
					return (short)Math.Min(m_sbInput.Length, short.MaxValue);
			}
		}

		/// <summary>
		/// What arrived since the last read.
		/// </summary>
		public object Input
		{
			get
			{
				lock(m_sbInput)
				{
					string str = m_sbInput.ToString();
					m_sbInput.Length = 0;
					return str;
				}
			}
		}

		/// <summary>
		/// Writes a string or a byte array.
		/// </summary>
		public object Output
		{
			set
			{
				if(m_Input == null)
					throw new InvalidOperationException("Port is closed");
				byte[] byt = value as byte[];
				if(byt == null)
					byt = m_Encoding.GetBytes(value.ToString());
				m_Output.Write(byt, 0, byt.Length);
				m_Output.Flush();
			}
		}

		private void ReadDevice()
		{
			FileStream fs = m_Input;
			PollFd[] fds = new PollFd[1];
			fds[0].fd = (int)fs.SafeFileHandle.DangerousGetHandle();
			fds[0].events = 1;	// POLLIN
			byte[] byt = new byte[4096];
			while(m_Input == fs)
			{
				if(poll(fds, 1, 100) <= 0)
					continue;
				int intRead = 0;
				try
				{
					intRead = fs.Read(byt, 0, byt.Length);
				}
				catch(IOException)
				{
				}
				// A far end that has gone away reads as an error or as nothing.
				if(intRead <= 0)
				{
					Thread.Sleep(100);
					continue;
				}
				string str = m_Encoding.GetString(byt, 0, intRead);
				if(NullDiscard)
					str = str.Replace("\0", "");
				lock(m_sbInput)
					m_sbInput.Append(str);
			}
		}
	}
}
