/*
 * Tests that settings saved through ClsModule and ClsConfig read back intact, that ClsConfig path,
 * group and child writes behave as expected, and that upgrade files are cleaned on reading. The
 * tests set the static ClsModule globals, so they share state with anything else that uses them.
 */
using System;
using System.IO;
using System.Configuration.MyConfig;
using AVLSerialPort;
using Xunit;

namespace AVLSerialPort.Tests
{
	public class ConfigTests
	{
		[Fact]
		public void Settings_SavedValuesAreReadBack()
		{
			// Each value differs from the default that GetModuleValueFromXML falls back on.
			string strPath = Path.GetTempFileName();
			// The empty Settings root gives ClsConfig a document to write into.
			File.WriteAllText(strPath, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Settings></Settings>");
			ClsModule.g_Config = new ClsConfig(strPath);
			ClsModule.g_bolopen = false;
			ClsModule.g_shtportindex = 7;
			ClsModule.g_strbaudrate = "115200";
			ClsModule.g_strmodemid = "0x1234";
			ClsModule.g_bolautosave = false;
			ClsModule.g_strsavefile = "Other.txt";
			ClsModule.g_bolshowtime = false;
			ClsModule.g_bolNeedMOD = false;
			ClsModule.g_bolAutoSendEnter = true;
			ClsModule.SaveModuleValueToXML();

			// A fresh ClsConfig on the same path makes the values come from the file and not from
			// the earlier object.
			ClsModule.g_Config = new ClsConfig(strPath);
			ClsModule.GetModuleValueFromXML();
			// Joining the values lets one assert cover all nine; booleans print as False and True.
			Assert.Equal("False 7 115200 0x1234 False Other.txt False False True", string.Join(" ",
				ClsModule.g_bolopen, ClsModule.g_shtportindex, ClsModule.g_strbaudrate, ClsModule.g_strmodemid,
				ClsModule.g_bolautosave, ClsModule.g_strsavefile, ClsModule.g_bolshowtime,
				ClsModule.g_bolNeedMOD, ClsModule.g_bolAutoSendEnter));
			File.Delete(strPath);
		}

		[Fact]
		public void ClsConfig_WritesPathsGroupsAndChildren()
		{
			// The random name is never created, so FileIsTrue is false, yet writes and reads still
			// work afterwards.
			ClsConfig config = new ClsConfig(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
			Assert.False(config.FileIsTrue);

			config.Write("A/B/C", "abc");
			Assert.Equal("abc", config.Read("A/B/C", "none"));
			Assert.Equal("none", config.Read("A/D", "none"));

			config.WriteNodes("List", "Item", new string[] { "1", "2", "3" });
			// The second call replaces the group: after 1,2,3 and then 5,4, only 5 and 4 remain.
			config.WriteNodes("List", "Item", new string[] { "5", "4" });
			Assert.Equal(new string[] { "5", "4" }, config.ReadNodes("List", "Item"));

			config.ChildWrite("List", "Head", "h");
			// Head is placed before the existing items, and "*" reads every child in order.
			Assert.Equal(new string[] { "h", "5", "4" }, config.ReadNodes("List", "*"));
			// The missing parent New is created for the child.
			config.ChildWrite("New", "Child", "c");
			Assert.Equal("c", config.Read("New", "Child", "none"));
		}

		[Fact]
		public void ReadUpgradeFile_DropsColonsAndBlankLines()
		{
			string strPath = Path.GetTempFileName();
			// The leading colon is dropped, and so are both the empty line and the whitespace-only
			// line.
			File.WriteAllText(strPath, ":0A0B\r\n\r\n  \r\n0C0D\r\n");
			string[] strLines;
			ClsModule.ReadUpgradeFile(strPath, out strLines);
			Assert.Equal(new string[] { "0A0B", "0C0D" }, strLines);

			File.Delete(strPath);
			// A missing file yields null rather than an exception.
			ClsModule.ReadUpgradeFile(strPath, out strLines);
			Assert.Null(strLines);
		}
	}
}
