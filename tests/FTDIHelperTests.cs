using System;
using System.IO;
using QUAVENOR;
using Xunit;

// the device stand-in is chosen by an environment variable, so the tests run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUAVENOR.Tests
{
    public class FTDIHelperTests
    {
        [Fact]
        public void OpenMyDevWithoutDeviceFindsNone()
        {
            Environment.SetEnvironmentVariable("FTD2XX_DEVICE", null);
            FTDIHelper oFTDI = new FTDIHelper(AppDomain.CurrentDomain.BaseDirectory);

            Assert.Equal(-2, oFTDI.OpenMyDev());
            Assert.Equal("No Device found", oFTDI.sFTMessage);
            Assert.Equal(0, oFTDI.WriteFTDI(1));
        }

        [Fact]
        public void WriteFTDIWritesTheColourOnceForTheSameSignal()
        {
            string sDevice = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("FTD2XX_DEVICE", sDevice);
            FTDIHelper oFTDI = new FTDIHelper(AppDomain.CurrentDomain.BaseDirectory);

            Assert.Equal(1, oFTDI.OpenMyDev());
            Assert.Equal(1, oFTDI.WriteFTDI(1));
            Assert.Equal(new byte[] { 0x44 }, File.ReadAllBytes(sDevice));   // green above and below
            File.Delete(sDevice);
            Assert.Equal(0, oFTDI.WriteFTDI(1));
            Assert.False(File.Exists(sDevice));
            Assert.Equal(1, oFTDI.WriteFTDI(2));
            Assert.Equal(new byte[] { 0x66 }, File.ReadAllBytes(sDevice));   // yellow = red + green
            Assert.Equal(1, oFTDI.WriteFTDI(9));
            Assert.Equal(new byte[] { 0x21 }, File.ReadAllBytes(sDevice));   // blue below, red above
            oFTDI.CloseMyDev();
            Environment.SetEnvironmentVariable("FTD2XX_DEVICE", null);
        }
    }
}
