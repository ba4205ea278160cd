using System;
using System.IO;
using QUAVENOR;
using Xunit;

namespace QUAVENOR.Tests
{
    public class CLogfileTests
    {
        [Fact]
        public void WritesTheDaysLogAndClearsOnlyOldLogs()
        {
            string sLogPath = Path.Combine(Path.GetTempPath(), "QUAVENORLogTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sLogPath);
            CLogfile oLogfile = new CLogfile(null);
            oLogfile.sLogPath = sLogPath;

            oLogfile.LogfileWrite(1, "Karte gelesen");
            string sToday = Path.Combine(sLogPath, "QUAVENORTime" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            Assert.Equal(sToday, oLogfile.sLogFilePath);
            Assert.EndsWith(": Karte gelesen", File.ReadAllText(sToday));

            string sOld = Path.Combine(sLogPath, "QUAVENORTime" + DateTime.Now.AddDays(-62).ToString("yyyyMMdd") + ".log");
            File.WriteAllText(sOld, "old");
            File.SetLastWriteTime(sOld, DateTime.Now.AddDays(-62));
            oLogfile.ClearLogs();
            Assert.False(File.Exists(sOld));
            Assert.True(File.Exists(sToday));
            Directory.Delete(sLogPath, true);
        }
    }
}
