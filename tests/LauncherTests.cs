/*
 * xUnit checks for the INI reader on a temporary file, the upgrade service proxy against
 * UpgradeServiceStub started in-process, and the local version string.
 */
using System.IO;
using System.Net;
using EIS.Common.Library.Enumerations;
using Xunit;
using 增值税电子普通发票软件;
using 增值税电子普通发票软件.UpgradeSvc;

namespace Launcher.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void IniFileReadsVersionCheckKeysAndGivesEmptyForWhatIsMissing()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // [Other] repeats the key with another value ahead of the wanted section, which shows
            // that sections scope the lookup. The padded lowercase header and key show trimming
            // and case-insensitive matching.
            File.WriteAllLines(path, new[] { "[Other]", "UnCheckDate=2000-01-01", " [ versioncheck ] ", "UnCheckDate=2026-12-13", " checkeddate = 2026-12-12 " });
            try
            {
                MyINIFile inifile = new MyINIFile(path);
                Assert.Equal("2026-12-13", inifile.IniReadValue("VersionCheck", "UnCheckDate"));
                Assert.Equal("2026-12-12", inifile.IniReadValue("VersionCheck", "CheckedDate"));
                Assert.Equal("", inifile.IniReadValue("VersionCheck", "Missing"));
                Assert.Equal("", inifile.IniReadValue("Missing", "UnCheckDate"));
            }
            finally
            {
                File.Delete(path);
            }
            // Runs after the delete, so it covers the missing-file branch, which gives an empty
            // string instead of throwing.
            Assert.Equal("", new MyINIFile(path).IniReadValue("VersionCheck", "UnCheckDate"));
        }

        [Fact]
        public void UpgradeServiceReturnsPublishedVersionAndFlag()
        {
            HttpListener listener = UpgradeServiceStub.Program.Start("1.0.0.5", "true");
            try
            {
                UpgradeService gmtaxpublisher = new UpgradeService();
                Assert.Equal("1.0.0.5", gmtaxpublisher.GetEISClientVer());
                Assert.Equal("true", gmtaxpublisher.GetIsMustUpdate());
            }
            finally
            {
                // Stopped in finally so that fixed port 8731 is released even when an assertion
                // fails.
                listener.Stop();
            }
        }

        [Fact]
        public void LocalVersionHasFourParts()
        {
            // Compares all four parts, so it holds only while the assembly containing
            // VersionHelper has the version 1.0.0.0.
            Assert.Equal(new[] { "1", "0", "0", "0" }, VersionHelper.GetVersionInfo().Version.Split('.'));
        }
    }
}
