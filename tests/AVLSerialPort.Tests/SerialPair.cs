/*
 * Links two pseudo-terminals with a socat process so that ClsCOMPort and a test-held MSComm can
 * exchange bytes. The link paths go into environment variables named COM1 and COM2 before either
 * port opens. Dispose closes both ports before killing socat and removing the link folder. Test
 * parallelization is turned off for the assembly because the tests share ClsModule's static flags
 * and these process-wide variables.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using AVLSerialPort;
using MSCommLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AVLSerialPort.Tests
{
	/// <summary>
	/// A socat pair of linked pseudo-terminals: the program's ClsCOMPort on COM1, and the unit's
	/// end on COM2, which the test plays.
	/// </summary>
	public class SerialPair : IDisposable
	{
		public ClsCOMPort Port;
		private MSComm m_Unit = new MSComm();
		/// <summary>
		/// Collects what the unit has read across polls until UnitRead returns and empties it.
		/// </summary>
		private StringBuilder m_sbUnitRead = new StringBuilder();
		private Process m_Socat;
		private string m_strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public SerialPair(bool bolOpen = true)
		{
			Directory.CreateDirectory(m_strDir);
			m_Socat = Process.Start("socat", "pty,link=" + m_strDir + "/A,raw,echo=0 pty,link=" + m_strDir + "/B,raw,echo=0");
			// socat creates the links asynchronously after starting, so the ports cannot be opened
			// until both link files exist.
			Wait(() => File.Exists(m_strDir + "/A") && File.Exists(m_strDir + "/B"));
			Environment.SetEnvironmentVariable("COM1", m_strDir + "/A");
			Environment.SetEnvironmentVariable("COM2", m_strDir + "/B");
			m_Unit.CommPort = 2;
			m_Unit.PortOpen = true;
			// Built after the unit's end is open, so when bolOpen is true, bytes the program sends
			// at once have a reader.
			Port = new ClsCOMPort(1, "9600", bolOpen);
		}

		public void UnitSend(string str)
		{
			m_Unit.Output = str;
		}

		/// <summary>
		/// What the unit received, once it holds strUntil or after a second.
		/// </summary>
		public string UnitRead(string strUntil)
		{
			DateTime dtEnd = DateTime.Now.AddSeconds(1);
			// Reads Input every 20 ms until the text holds strUntil or one second passes. On a
			// timeout it returns whatever partial text arrived, or "".
			while(!m_sbUnitRead.ToString().Contains(strUntil) && DateTime.Now < dtEnd)
			{
				m_sbUnitRead.Append(m_Unit.Input);
				Thread.Sleep(20);
			}
			string str = m_sbUnitRead.ToString();
			// Clearing the buffer means that each call sees only bytes that arrived after the
			// previous call.
			m_sbUnitRead.Length = 0;
			return str;
		}

		public static void Wait(Func<bool> condition)
		{
			// Polls every 20 ms for up to five seconds and treats an IOException as not yet true.
			DateTime dtEnd = DateTime.Now.AddSeconds(5);
			while(DateTime.Now < dtEnd)
			{
				try
				{
					if(condition())
						return;
				}
				catch(IOException)
				{
				}
				Thread.Sleep(20);
			}
			// One last check outside the try, so a timeout fails the test and an IOException on
			// this call propagates.
			Assert.True(condition());
		}

		public void Dispose()
		{
			// Ports close before socat is killed, and WaitForExit comes before the link folder is
			// deleted.
			Port.CloseCOMPort();
			m_Unit.PortOpen = false;
			m_Socat.Kill();
			m_Socat.WaitForExit();
			Directory.Delete(m_strDir, true);
		}
	}
}
