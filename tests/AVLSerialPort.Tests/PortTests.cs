/*
 * Drives ClsCOMPort through a SerialPair, where the test plays the unit on the far end of a linked
 * pseudo-terminal. The tests set ClsModule's global flags between sends and then check what
 * reaches the info TextBox, the save file or the unit. Waits are bounded polls, so a missing
 * result fails after a few seconds instead of hanging.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AVLSerialPort;
using Xunit;

namespace AVLSerialPort.Tests
{
	public class PortTests
	{
		/// <summary>
		/// Regex for the timestamp prefix the monitor puts before a line while g_bolshowtime is
		/// set: two digits, dash, two digits, a time, then "&gt;&gt;" and two spaces.
		/// </summary>
		private const string TIME = @"\d\d-\d\d \d\d:\d\d:\d\d>>  ";

		[Fact]
		public void Monitor_ShowsWhatArrivesTimeStampedAndSavedWhenSet()
		{
			using(SerialPair pair = new SerialPair())
			{
				TextBox txtRecord = new TextBox();
				pair.Port.InfoTextBox = txtRecord;
				// A bare random name, so the test expects the save file to land under
				// Application.StartupPath, as strSaveFile is built.
				ClsModule.g_strsavefile = Path.GetRandomFileName();
				string strSaveFile = Path.Combine(Application.StartupPath, ClsModule.g_strsavefile);
				ClsModule.g_bolshowtime = true;
				ClsModule.g_bolautosave = true;

				pair.UnitSend("one\r\n");
				// Polling the file's content, not the TextBox, proves the auto-save happened. Wait
				// swallows the IOException thrown while the file does not exist yet.
				SerialPair.Wait(() => File.ReadAllText(strSaveFile).Contains("one"));
				ClsModule.g_bolshowtime = false;
				ClsModule.g_bolautosave = false;
				pair.UnitSend("two\r\n");
				SerialPair.Wait(() => txtRecord.Text.EndsWith("two\r\n"));
				// A save file in a folder that does not exist does not stop the receiving.
				ClsModule.g_bolautosave = true;
				ClsModule.g_strsavefile = Path.Combine(Path.GetRandomFileName(), "Record.txt");
				pair.UnitSend("three\r\n");
				// There is nothing to poll for when the save fails, so a fixed pause lets "three"
				// be handled before autosave is turned off.
				Thread.Sleep(300);
				ClsModule.g_bolautosave = false;
				pair.UnitSend("four\r\n");
				SerialPair.Wait(() => txtRecord.Text.EndsWith("four\r\n"));

				// The second stamp sits before "two" although show-time was off when "two"
				// arrived, so the stamp for a line is expected as soon as the previous line ends.
				Assert.Matches("^" + TIME + "one\r\n" + TIME + "two\r\nthree\r\nfour\r\n$", txtRecord.Text);
				// The file therefore ends with that trailing stamp, and holds nothing after it
				// because autosave was off for "two" and "four".
				Assert.Matches("^" + TIME + "one\r\n" + TIME + "$", File.ReadAllText(strSaveFile));
				File.Delete(strSaveFile);
			}
		}

		[Fact]
		public void Port_OpensSendsAndCloses()
		{
			// false leaves the port closed, so the test can check PortOpen before and after
			// opening it itself.
			using(SerialPair pair = new SerialPair(false))
			{
				Assert.False(pair.Port.PortOpen);
				Assert.True(pair.Port.OpenCOMPort());
				pair.Port.COMPortOutput("AT+CSQ\r\n");
				Assert.Equal("AT+CSQ\r\n", pair.UnitRead("\r\n"));
				pair.Port.CloseCOMPort();
				Assert.False(pair.Port.PortOpen);
			}
		}

		[Fact]
		public void ModePrompt_AnsweredWithEnterOnlyWhenAutoSendEnter()
		{
			using(SerialPair pair = new SerialPair())
			{
				ClsModule.g_bolAutoSendEnter = false;
				pair.UnitSend("MODE.\r\n");
				// An empty string means nothing arrived within UnitRead's one-second limit.
				Assert.Equal("", pair.UnitRead("\r\n"));

				ClsModule.g_bolAutoSendEnter = true;
				pair.UnitSend("MODE.\r\n");
				Assert.Equal("\r\n", pair.UnitRead("\r\n"));
			}
		}
	}
}
