/*
 * Plays a unit that asks ClsCOMPort for firmware lines. Each test first sends a "%" mode frame and
 * then "$" requests, and checks the packets the unit gets back and the progress and finish events.
 * The lines come from ClsModule.g_strUpgradeInfoAVL, which the tests set directly. The last test
 * instead checks that ClsModule.ReReadUpgradeFile reloads that array from a hex file whose write
 * time has changed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AVLSerialPort;
using Xunit;

namespace AVLSerialPort.Tests
{
	public class UpgradeTests
	{
		[Fact]
		public void Upgrade_AnswersLineRequestsAndReportsProgressAndFinish()
		{
			using(SerialPair pair = new SerialPair())
			{
				ClsModule.g_strUpgradeInfoAVL = new string[] { "0A0B", "10FF20" };
				string strStep = null;
				bool bolFinished = false;
				// Total is expected as the number of lines (2) and current as the requested index
				// (1), giving "2,1".
				pair.Port.UpgradeStepForward += delegate(int total, int current, string info) { strStep = total + "," + current; };
				pair.Port.UpgradeFinished += delegate { bolFinished = true; };

				pair.UnitSend("%0008ED\r\n");
				// Sending the mode frame and the request separately lets upgrade mode be entered
				// before the request arrives.
				Thread.Sleep(300);
				pair.UnitSend("$010001\r\n");
				// The header's and the bytes' sum is 911, whose low byte is 0x8f.
				string strPacket = "$FFFF000103\u0010\u00FF\u00208f";
				// The expected reply carries the index 0001 and the length 03 after "$FFFF", then
				// the three bytes and a two-hex-digit sum.
				Assert.Equal(strPacket, pair.UnitRead(strPacket));
				SerialPair.Wait(() => strStep != null);
				Assert.Equal("2,1", strStep);

				// "$02" is expected to end the upgrade and raise UpgradeFinished.
				pair.UnitSend("$02\r\n");
				SerialPair.Wait(() => bolFinished);
			}
		}

		[Fact]
		public void Upgrade_NotEnteredOnBadChecksumOrUnknownMode()
		{
			using(SerialPair pair = new SerialPair())
			{
				ClsModule.g_strUpgradeInfoAVL = new string[] { "0A0B" };
				// Mode 08 with a checksum one too high, then the unknown mode 12 with a good one.
				foreach(string strFrame in new string[] { "%0008EE\r\n", "%0012E8\r\n" })
				{
					pair.UnitSend(strFrame);
					Thread.Sleep(300);
					pair.UnitSend("$010000\r\n");
					// With no upgrade mode, nothing starting "$FFFF" comes back, so UnitRead times
					// out and returns "".
					Assert.Equal("", pair.UnitRead("$FFFF"));
				}
			}
		}

		[Fact]
		public void Upgrade_FrameFoundAfterNoiseAndInOneReadWithAModePrompt()
		{
			using(SerialPair pair = new SerialPair())
			{
				ClsModule.g_strUpgradeInfoAVL = new string[] { "0A0B" };
				ClsModule.g_bolAutoSendEnter = false;
				// A "%" that does not form a valid frame, sent alone, must not block finding the
				// good frame after it.
				pair.UnitSend("%Z\r\n");
				Thread.Sleep(300);
				// With AutoSendEnter off, the prompt draws no "\r\n" reply, so only the upgrade
				// packet reaches the unit.
				pair.UnitSend("MODE.\r\n%0008ED\r\n");
				Thread.Sleep(300);
				pair.UnitSend("$010000\r\n");
				Assert.StartsWith("$FFFF000002", pair.UnitRead("$FFFF000002"));
			}
		}

		[Fact]
		public void ReReadUpgradeFile_ReadsAChangedImageAgain()
		{
			// As Main leaves them: every image's FileInfo, with its times read, present or not.
			foreach(FieldInfo field in typeof(ClsModule).GetFields())
				if(field.FieldType == typeof(FileInfo))
					field.SetValue(null, new FileInfo(Path.Combine(Application.StartupPath, "absent.hex")));
			string strPath = Path.Combine(Application.StartupPath, "UpgradeAVL.hex");
			// The test expects the leading colon to be stripped when the lines are stored.
			File.WriteAllText(strPath, ":0A0B\r\n");
			ClsModule.g_fInfUpgradeAVL = new FileInfo(strPath);
			// Reading Exists makes this FileInfo load the file's attributes now, so they hold the
			// first write's time.
			Assert.True(ClsModule.g_fInfUpgradeAVL.Exists);

			File.WriteAllText(strPath, ":0C0D\r\n");
			// The write time is moved a minute ahead so it surely differs from the attributes
			// loaded above, even on a coarse clock.
			File.SetLastWriteTime(strPath, DateTime.Now.AddMinutes(1));
			ClsModule.ReReadUpgradeFile();
			Assert.Equal(new string[] { "0C0D" }, ClsModule.g_strUpgradeInfoAVL);
			File.Delete(strPath);
		}
	}
}
