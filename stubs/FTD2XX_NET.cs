// Stand-in for FTDI's managed D2XX wrapper (FTD2XX_NET.dll) and the FT240X signal device behind it,
// with only what FTDIHelper calls. The environment variable FTD2XX_DEVICE names a file that stands for
// one connected FT240X; unset, there is no device. Write puts the bytes it is given into that file,
// so that the file always holds the lights' current pattern.
using System;
using System.IO;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS : uint
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
            FT_IO_ERROR = 4
        }

        public enum FT_DEVICE
        {
            FT_DEVICE_X_SERIES
        }

        public class FT_DEVICE_INFO_NODE
        {
            public FT_DEVICE Type;
            public string Description;
        }

        private string sDeviceFile = null;

        public bool IsOpen
        {
            get { return sDeviceFile != null; }
        }

        private static string ConnectedDevice()
        {
            string sFile = Environment.GetEnvironmentVariable("FTD2XX_DEVICE");
            return string.IsNullOrEmpty(sFile) ? null : sFile;
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = ConnectedDevice() == null ? 0u : 1u;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            if (ConnectedDevice() == null) return FT_STATUS.FT_DEVICE_NOT_FOUND;
            devicelist[0] = new FT_DEVICE_INFO_NODE { Type = FT_DEVICE.FT_DEVICE_X_SERIES, Description = "FT240X USB FIFO" };
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenByIndex(uint index)
        {
            if (index != 0 || ConnectedDevice() == null) return FT_STATUS.FT_DEVICE_NOT_FOUND;
            sDeviceFile = ConnectedDevice();
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBitMode(byte ucMask, byte ucBitMode)
        {
            return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        // the FT240X is a FIFO chip without a virtual COM port
        public FT_STATUS GetCOMPort(out string sComPort)
        {
            sComPort = "";
            return IsOpen ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (!IsOpen) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            try
            {
                using (FileStream fsDevice = File.Create(sDeviceFile))
                    fsDevice.Write(dataBuffer, 0, numBytesToWrite);
            }
            catch (IOException)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            sDeviceFile = null;
            return FT_STATUS.FT_OK;
        }
    }
}
