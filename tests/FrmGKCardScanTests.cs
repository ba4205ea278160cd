using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using QUAVENOR;
using Xunit;

namespace QUAVENOR.Tests
{
    public class FrmGKCardScanTests
    {
        [Fact]
        public void CardInTheReaderIsSavedAsDDDAndTheLightTurnsGreen()
        {
            string sRoot = Path.Combine(Path.GetTempPath(), "QUAVENORStation" + Guid.NewGuid().ToString("N"));
            string sSurname = "Fahrer" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string sLights = Path.Combine(sRoot, "lights");
            string sDDDFolder = Path.Combine(Application.StartupPath, "DDD");
            byte[] bCard = Encoding.ASCII.GetBytes("3B9F9681\n" + sSurname + "|Max|G2\ncard data");
            Directory.CreateDirectory(Path.Combine(sRoot, "Reader 1"));
            File.WriteAllBytes(Path.Combine(sRoot, "Reader 1", "card"), bCard);
            Environment.SetEnvironmentVariable("TACHOSTATION_READERS", sRoot);
            Environment.SetEnvironmentVariable("FTD2XX_DEVICE", sLights);
            string[] sFiles = new string[0];

            using (FrmGKCardScan oForm = new FrmGKCardScan())
            {
                oForm.Show();
                DateTime datEnd = DateTime.Now.AddSeconds(10);
                while (sFiles.Length == 0 && DateTime.Now < datEnd)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                    if (Directory.Exists(sDDDFolder)) sFiles = Directory.GetFiles(sDDDFolder, sSurname + "_Max_*.DDD");
                }

                Assert.Single(sFiles);
                Assert.Equal(bCard, File.ReadAllBytes(sFiles[0]));
                Assert.Equal(new byte[] { 0x44 }, File.ReadAllBytes(sLights));
                Assert.Contains("Karte: " + sSurname + ", Max G2", File.ReadAllText(oForm.oLogfile.sLogFilePath));
                oForm.Close();
            }
            File.Delete(sFiles[0]);
            if (Directory.GetFileSystemEntries(sDDDFolder).Length == 0) Directory.Delete(sDDDFolder);
            Directory.Delete(sRoot, true);
            Environment.SetEnvironmentVariable("FTD2XX_DEVICE", null);
        }
    }
}
