/*
 * Drives ClsCOMPort through SerialPair, which exposes the port and a unit end that the test reads
 * from and writes to directly. Replies are sent in pieces with pauses so the port takes each piece
 * in separately. The tests check how the modem ID and initialization sequences respond to OK,
 * ERROR and split input.
 */
using System;
using System.Threading;
using AVLSerialPort;
using Xunit;

namespace AVLSerialPort.Tests
{
	public class ModemTests
	{
		[Fact]
		public void ModemID_ParsedFromReplyInPiecesAndErrorEndsQuietly()
		{
			using(SerialPair pair = new SerialPair())
			{
				string strModemID = null;
				pair.Port.GetModemID += delegate(string modemid) { strModemID = modemid; };

				pair.Port.SendGetModemIDCommand();
				Assert.Equal("AT$GSN\r\n", pair.UnitRead("\r\n"));
				// An echo followed by ERROR must not report any ID.
				pair.UnitSend("AT$GSN\r\n\r\nERROR\r\n");
				Thread.Sleep(300);
				// The ERROR answer to another command stays unread until the next query.
				pair.UnitSend("ERROR\r\n");
				Thread.Sleep(300);
				Assert.Null(strModemID);

				pair.Port.SendGetModemIDCommand();
				pair.UnitRead("\r\n");
				// The ID arrives in two pieces, "8601" and then "23", and must come out joined as
				// "860123", so the ID is not taken before the OK.
				pair.UnitSend("AT$GSN\r\n\r\n8601");
				Thread.Sleep(300);
				pair.UnitSend("23\r\n\r\nOK\r\n");
				SerialPair.Wait(() => strModemID != null);
				Assert.Equal("860123", strModemID);
			}
		}

		[Fact]
		public void Initialize_SendsEachCommandAfterTheOkBeforeAndErrorStopsIt()
		{
			using(SerialPair pair = new SerialPair())
			{
				string strModemID = null;
				string strIniModemID = null;
				int intIniSuccess = 0;
				pair.Port.GetModemID += delegate(string modemid) { strModemID = modemid; };
				pair.Port.IniSuccess += delegate(string modemid) { intIniSuccess++; strIniModemID = modemid; };
				pair.Port.SendGetModemIDCommand();
				pair.UnitRead("\r\n");
				pair.UnitSend("AT$GSN\r\n\r\n860123\r\n\r\nOK\r\n");
				SerialPair.Wait(() => strModemID != null);

				pair.Port.StartIniPort(new string[] { "AT+A\r\n", "AT+B\r\n" });
				Assert.Equal("AT+A\r\n", pair.UnitRead("\r\n"));
				pair.UnitSend("AT+A\r\n");
				// The echo alone must not bring the next command.
				Assert.Equal("", pair.UnitRead("\r\n"));
				pair.UnitSend("\r\nOK\r\n");
				Assert.Equal("AT+B\r\n", pair.UnitRead("\r\n"));
				Assert.Equal(0, intIniSuccess);
				pair.UnitSend("AT+B\r\n\r\nOK\r\n");
				// IniSuccess fires once, after the last OK, carrying the ID from the earlier
				// query.
				SerialPair.Wait(() => intIniSuccess == 1);
				Assert.Equal("860123", strIniModemID);

				pair.Port.StartIniPort(new string[] { "AT+C\r\n", "AT+D\r\n" });
				Assert.Equal("AT+C\r\n", pair.UnitRead("\r\n"));
				// ERROR ends the sequence, so AT+D is never sent and the success count stays at
				// one.
				pair.UnitSend("AT+C\r\n\r\nERROR\r\n");
				Thread.Sleep(300);
				// A later OK neither sends the next command nor counts as success.
				pair.UnitSend("\r\nOK\r\n");
				Assert.Equal("", pair.UnitRead("\r\n"));
				Assert.Equal(1, intIniSuccess);
			}
		}
	}
}
