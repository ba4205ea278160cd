using System;
using System.Data;
using System.IO;
using System.Linq;
using QUAVENOR;
using Xunit;

namespace QUAVENOR.Tests
{
    public class GKReaderTests : IDisposable
    {
        private readonly string sReaders = Path.Combine(Path.GetTempPath(), "QUAVENORReaders" + Guid.NewGuid().ToString("N"));
        private readonly GKReader oReader = new GKReader();

        public GKReaderTests()
        {
            Directory.CreateDirectory(Path.Combine(sReaders, "Reader B"));
            Directory.CreateDirectory(Path.Combine(sReaders, "Reader A"));
            Environment.SetEnvironmentVariable("TACHOSTATION_READERS", sReaders);
        }

        public void Dispose()
        {
            Directory.Delete(sReaders, true);
        }

        [Fact]
        public void ReadersLandInTheDataTable()
        {
            DataTable DT_CardReaders = new DataTable();
            foreach (string sColumn in new[] { "Name", "ATR", "LastATR", "Work", "Mini" })
                DT_CardReaders.Columns.Add(sColumn);

            Assert.Equal(2, oReader.GKGetDTReaders(ref DT_CardReaders));
            Assert.Equal(new[] { "Reader A", "Reader B" }, DT_CardReaders.Rows.Cast<DataRow>().Select(r => r["Name"].ToString()));
            Assert.Equal("", DT_CardReaders.Rows[0]["LastATR"]);
            Assert.Equal("0", DT_CardReaders.Rows[0]["Work"]);
        }

        [Fact]
        public void CardIsReadAndSavedAsDDD()
        {
            byte[] bCard = System.Text.Encoding.ASCII.GetBytes("3B9F9681\nMustermann|Max|G2\n")
                .Concat(Enumerable.Range(0, 5000).Select(i => (byte)i)).ToArray();
            File.WriteAllBytes(Path.Combine(sReaders, "Reader A", "card"), bCard);
            string sAtr = "", sFName = "", sNName = "", sVer = "", sMeld = "";
            string sDDDPath = "", sDLCPath = "", sDDDFile = "", sDLCFile = "";
            string sFolder = Path.Combine(sReaders, "DDD");
            Directory.CreateDirectory(sFolder);

            Assert.Equal(0, oReader.GKGetATRbyName("Reader A", ref sAtr));
            Assert.Equal("3B9F9681", sAtr);
            oReader.GKClearAllInfos();
            Assert.Equal(0, oReader.GKReadCard("Reader A"));
            oReader.GKGetCardInfo(ref sFName, ref sNName, ref sVer);
            Assert.Equal(new[] { "Mustermann", "Max", "G2" }, new[] { sNName, sFName, sVer });

            byte[] bBlock = null;
            int nSize = 0;
            Assert.Equal(2, oReader.GKGetCardCounter());
            Assert.Equal(0, oReader.GKGetCardData(1, ref bBlock, ref nSize));
            Assert.Equal(bCard.Skip(4096), bBlock);

            Assert.Equal(0, oReader.GKMakeDDD(0, sFolder, ref sMeld));
            Assert.Equal(bCard, File.ReadAllBytes(sMeld));
            oReader.GKGetFileInfo(ref sDDDPath, ref sDLCPath, ref sDDDFile, ref sDLCFile);
            Assert.Equal(sMeld, Path.Combine(sDDDPath, sDDDFile));
            Assert.StartsWith("Mustermann_Max_", sDDDFile);
            Assert.Equal(0, oReader.GKGetErrorCounter());
        }

        [Fact]
        public void ReaderWithoutCardGivesErrors()
        {
            string sAtr = "x", sMessage = "";
            oReader.GKClearAllInfos();

            Assert.Equal(-1, oReader.GKGetATRbyName("Reader B", ref sAtr));
            Assert.Equal("", sAtr);
            Assert.True(oReader.GKReadCard("Reader B") < 0);
            Assert.True(oReader.GKMakeDDD(0, sReaders, ref sMessage) < 0);
            Assert.Equal(2, oReader.GKGetErrorCounter());
            oReader.GKGetErrorData(0, ref sMessage);
            Assert.Equal("ReadCard: no card in reader Reader B", sMessage);
            Assert.Empty(Directory.GetFiles(sReaders));
        }
    }

    public class LicHelperTests
    {
        [Fact]
        public void CheckModuleIsRefused()
        {
            string sMeld = "";
            Assert.Equal(99, new LicHelper(null).CheckModule(7, ref sMeld));
            Assert.Contains("Modul 7", sMeld);
        }

        [Fact]
        public void GetbestLicPicksTheLicenceThatEndsLast()
        {
            string sSN = "";
            int iStatus = 0;
            UInt32 uiRunDays = 0;
            string sEnd = DateTime.Now.AddDays(400).ToString("yyyy-MM-dd");

            int iRetCode = new LicHelper(null).GetbestLic("SN1;1;2020-01-01|SN2;2;" + sEnd + "|SN3;3|SN4;4;2021-05-05;x", ref sSN, ref iStatus, ref uiRunDays);

            Assert.Equal(new object[] { 2, "SN2", 2, 399u }, new object[] { iRetCode, sSN, iStatus, uiRunDays });
        }
    }
}
