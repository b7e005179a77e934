/*
 * Tests AppConfig, which reads an XML settings file with element names matched without regard to
 * case, reads typed values, writes changes straight back to the file and reloads on request. It
 * also tests SonicLog, which appends timestamped lines to a log file and raises LogInfoEvnet for
 * each message. Parallel test runs are turned off for the assembly, since the tests share static
 * state such as SonicLog, the FileFuns search folders and the files under the test folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorveRel.Log;
using LorveRel.Security;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorveRel.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DefConfigAndLanguagesReadTheShippedConfigRsc()
        {
            // Values come from the config file shipped with the tests.
            Assert.Equal("127.0.0.1", AppConfig.DefConfig.ReadString("currentIPs"));
            Assert.Equal("LorveRel.log", AppConfig.DefConfig.ReadString("LogFile"));
            // No LanguagesPath setting: the language file is the environment config file too.
            Assert.Equal("127.0.0.1", AppConfig.Languages.ReadString("currentIPs"));
        }

        [Fact]
        public void OwnSettingsFileIsReadTypedSavedAndReloaded()
        {
            string lcFile = TestEnv.PathOf("own.rsc");
            File.WriteAllText(lcFile, "<Config><Name>abc</Name><Count>42</Count><On>yes</On><Rate>1.5</Rate>"
                + "<Empty></Empty><Group><Sub>x</Sub></Group></Config>");
            // "NAME" finds the Name element, and an empty element counts as missing, so the
            // default is returned.
            AppConfig loConfig = new AppConfig(lcFile);
            Assert.Equal("abc", loConfig.ReadString("NAME"));
            Assert.Equal("dflt", loConfig.ReadString("Empty", "dflt"));
            Assert.Equal("dflt", loConfig.ReadString("Missing", "dflt"));
            Assert.Equal(42, loConfig.ReadInt("Count"));
            Assert.True(loConfig.ReadBool("On"));
            Assert.Equal(1.5m, loConfig.ReadDouble("Rate"));
            Assert.Equal("x", loConfig.ReadNode("Group").GetChildValue("Sub"));

            // SetString saves at once, so a fresh AppConfig on the same file already sees "def".
            loConfig.SetString("Name", "def");
            Assert.Equal("def", new AppConfig(lcFile).ReadString("Name"));

            // A change made outside the object is not seen until RelandConfig(null) reloads the
            // file.
            File.WriteAllText(lcFile, "<Config><Name>ghi</Name></Config>");
            Assert.Equal("def", loConfig.ReadString("Name"));
            loConfig.RelandConfig(null);
            Assert.Equal("ghi", loConfig.ReadString("Name"));

            // ResetSetting with XML text replaces the settings and saves them. With "" it reloads
            // from the file instead.
            loConfig.ResetSetting("<Config><Name>jkl</Name></Config>");
            Assert.Equal("jkl", new AppConfig(lcFile).ReadString("Name"));
            File.WriteAllText(lcFile, "<Config><Name>mno</Name></Config>");
            loConfig.ResetSetting("");
            Assert.Equal("mno", loConfig.ReadString("Name"));

            // No file yet: settings read as absent, and the first SetString writes the file.
            string lcNew = TestEnv.PathOf("new.rsc");
            File.Delete(lcNew);
            AppConfig loNew = new AppConfig(lcNew);
            Assert.Equal("", loNew.ReadString("Name"));
            Assert.Equal("dflt", loNew.ReadString("Name", "dflt"));
            loNew.SetString("Name", "pqr");
            Assert.Equal("pqr", new AppConfig(lcNew).ReadString("Name"));
        }
    }

    public class LoggingTests
    {
        [Fact]
        public void SonicLogAppendsToTheLogFileAndRaisesTheEvent()
        {
            // A unique mark picks out this test's messages from everything else in the shared log
            // and event.
            string lcMark = Guid.NewGuid().ToString("N");
            List<string> llSeen = new List<string>();
            evLogInfo loHandler = (lcInfo, loType) => { if (lcInfo.Contains(lcMark)) llSeen.Add(loType + ":" + lcInfo); };
            // A static event, so the handler is removed in finally to keep it out of other tests.
            SonicLog.LogInfoEvnet += loHandler;
            try
            {
                SonicLog.LogWarning("warn " + lcMark);
                SonicLog.LogException(new InvalidOperationException("boom " + lcMark));
                // Dispose closes the log before the file is read.
                SonicLog.Dispose();
                string lcLogFile = Path.Combine(Security.AppEnv.LocalPath, "LorveRel.log");
                string lcLog = File.ReadAllText(lcLogFile);
                // A line is a millisecond timestamp, the message type and the text. An exception
                // is written as Error with Source and Message parts, and the event text starts
                // with "Source:".
                Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} Warning warn " + lcMark, lcLog);
                Assert.Contains("Error Source:", lcLog);
                Assert.Contains("Message:boom " + lcMark, lcLog);
                Assert.Equal(2, llSeen.Count);
                Assert.StartsWith("Warning:warn ", llSeen[0]);
                Assert.StartsWith("Error:Source:", llSeen[1]);

                // After Dispose the next message opens the file again and appends to it.
                SonicLog.LogCoding("coding " + lcMark);
                SonicLog.Dispose();
                lcLog = File.ReadAllText(lcLogFile);
                Assert.Contains("Warning warn " + lcMark, lcLog);
                Assert.Contains("Coding coding " + lcMark, lcLog);
            }
            finally
            {
                SonicLog.LogInfoEvnet -= loHandler;
            }
        }
    }
}
