// Stand-in for a vehicle-tracking unit's GSM modem at the far end of the serial line, for trying
// the program without a unit. It echoes each line it receives and answers AT$GSN with the modem
// ID given on its command line, other AT commands with OK and anything else with ERROR.
using System;
using System.IO;
using System.Text;

namespace UnitStandIn
{
	public class ClsUnit
	{
		private static FileStream m_Stream;

		public static void Main(string[] args)
		{
			if(args.Length < 2)
			{
				Console.WriteLine("usage: UnitStandIn.exe <device> <modem ID>");
				return;
			}
			m_Stream = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);

			string strLine;
			while((strLine = ReadLine()) != null)
			{
				string strAnswer;
				if(strLine == "AT$GSN")
					strAnswer = "\r\n" + args[1] + "\r\n\r\nOK\r\n";
				else if(strLine.StartsWith("AT"))
					strAnswer = "\r\nOK\r\n";
				else
					strAnswer = "\r\nERROR\r\n";
				Write(strLine + "\r\n" + strAnswer);
			}
		}

		/// <summary>
		/// The next line without its CR and LF, or null at the end of the input.
		/// </summary>
		private static string ReadLine()
		{
			StringBuilder sbLine = new StringBuilder();
			int intByte;
			while((intByte = m_Stream.ReadByte()) != '\n')
			{
				if(intByte == -1)
					return null;
				if(intByte != '\r')
					sbLine.Append((char)intByte);
			}
			return sbLine.ToString();
		}

		private static void Write(string str)
		{
			byte[] byt = Encoding.ASCII.GetBytes(str);
			m_Stream.Write(byt, 0, byt.Length);
			m_Stream.Flush();
		}
	}
}
