// Stand-in for a vehicle-tracking unit's GSM modem at the far end of the serial line, for trying
// the program without a unit. It echoes each line it receives and answers AT$GSN with the modem
// ID given on its command line, other AT commands with OK and anything else with ERROR. In
// upgrade mode it asks for an upgrade instead: it sends the '%' frame of a mode code, asks for
// lines 0 to count-1 one after the other, checks each packet's checksum, writes the packets' data
// bytes as hex lines to a file and ends with $02, or with $03 at the first bad checksum.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace UnitStandIn
{
	public class ClsUnit
	{
		// One stream a direction: Mono's FileStream would write back what it has read.
		private static FileStream m_Input;
		private static FileStream m_Output;

		public static void Main(string[] args)
		{
			if(args.Length < 2 || (args[1] == "upgrade" && args.Length < 5))
			{
				Console.WriteLine("usage: UnitStandIn.exe <device> <modem ID>");
				Console.WriteLine("       UnitStandIn.exe <device> upgrade <mode code> <line count> <output file>");
				return;
			}
			m_Input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
			m_Output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
			if(args[1] == "upgrade")
			{
				Upgrade(args[2], Convert.ToInt32(args[3]), args[4]);
				return;
			}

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

		private static void Upgrade(string strMode, int intCount, string strOutFile)
		{
			// A frame with no payload: length 00, the mode code, then the low byte of the sum of
			// the characters before it, '%' included.
			string strFrame = "%00" + strMode;
			int intSum = 0;
			foreach(char ch in strFrame)
				intSum += ch;
			Write(strFrame + (intSum % 256).ToString("X2") + "\r\n");
			Thread.Sleep(500);

			StreamWriter sw = new StreamWriter(strOutFile);
			string strEnd = "$02\r\n";
			for(int intLine = 0; intLine < intCount; intLine++)
			{
				Write("$01" + intLine.ToString("X4") + "\r\n");
				// "$FFFF", the line and the byte count in hex, the bytes, then two hex digits of the
				// low byte of the sum of all that comes before them.
				byte[] bytHead = ReadBytes(11);
				byte[] bytData = ReadBytes(Convert.ToInt32(Encoding.ASCII.GetString(bytHead, 9, 2), 16));
				int intCheck = Convert.ToInt32(Encoding.ASCII.GetString(ReadBytes(2)), 16);
				intSum = 0;
				foreach(byte byt in bytHead)
					intSum += byt;
				foreach(byte byt in bytData)
					intSum += byt;
				if(intCheck != intSum % 256)
				{
					strEnd = "$03\r\n";
					break;
				}
				sw.WriteLine(BitConverter.ToString(bytData).Replace("-", ""));
				Console.WriteLine("line " + intLine + " of " + intCount);
			}
			sw.Close();
			Write(strEnd);
		}

		private static byte[] ReadBytes(int intCount)
		{
			byte[] byt = new byte[intCount];
			for(int i = 0; i < intCount; i++)
			{
				int intByte = m_Input.ReadByte();
				if(intByte == -1)
					throw new EndOfStreamException();
				byt[i] = (byte)intByte;
			}
			return byt;
		}

		/// <summary>
		/// The next line without its CR and LF, or null at the end of the input.
		/// </summary>
		private static string ReadLine()
		{
			StringBuilder sbLine = new StringBuilder();
			int intByte;
			while((intByte = m_Input.ReadByte()) != '\n')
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
			m_Output.Write(byt, 0, byt.Length);
			m_Output.Flush();
		}
	}
}
