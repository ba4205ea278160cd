using System;
using System.Collections.Generic;

namespace QUAVENOR
{
    /// <summary>
    /// Drives the signal lights through the first FT240X found, in bit-bang mode, by writing one
    /// byte whose bits switch the colour pins.
    /// </summary>
    public class FTDIHelper
    {
        /// <summary>
        /// Single-bit pin masks. The lower group (PFU) uses bits 0-2 and the upper group (PFO) uses
        /// bits 4-6, so bits 3 and 7 are never driven.
        /// </summary>
        private byte bPFU_Rot = 0x02;
        private byte bPFU_Green = 0x04;
        private byte bPFU_Blue = 0x01;
        private byte bPFO_Rot = 0x20;
        private byte bPFO_Green = 0x40;
        private byte bPFO_Blue = 0x10;
        /// <summary>
        /// The mixed colours stay 0x00 until MakeMixColor runs from the constructor.
        /// </summary>
        private byte bPFU_White = 0x00;
        private byte bPFO_White = 0x00;
        private byte bPFU_Yellow = 0x00;
        private byte bPFO_Yellow = 0x00;
        private byte bPFU_Magenta = 0x00;
        private byte bPFO_Magenta = 0x00;
        private byte bPFU_Cyan = 0x00;
        private byte bPFO_Cyan = 0x00;
        /// <summary>
        /// Only element 0 is ever sent, because WriteFTDI writes a count of 1.
        /// </summary>
        private byte[] SendByte = new byte[2];
        private string sAppPath = "";


        public bool bFTDIOK = false;
        public string sFTMessage = "";
        public int iFirstFoundIndex = -1;

        // FTDI-Elemente
        FTD2XX_NET.FTDI.FT_STATUS FTDIStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;
        uint FTDIDeviceCount = 0;
        FTD2XX_NET.FTDI MyFTDI = null;
        /// <summary>
        /// All loops over this list stop at the smaller of the device count and this fixed length
        /// of 20.
        /// </summary>
        FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] FT_NodeList = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[20];
        public string sFTComName = "";
        /// <summary>
        /// FTDIHelper-Class-Constructor
        /// this Dll help's to work with FTDI FT240 chip for Signal operation
        /// </summary>
        public FTDIHelper(string sApp_Path)
        {
            sAppPath = sApp_Path;

            MyFTDI = new FTD2XX_NET.FTDI();
            // Must run before any WriteFTDI call, otherwise white and yellow would send 0x00.
            MakeMixColor();
        }


        /// <summary>
        /// FTDIHelper-Class-Destructor
        /// </summary>
        ~FTDIHelper()
        {
            // closing FTDI Device
            if (MyFTDI != null && MyFTDI.IsOpen)
            {
                // Releases the handle when the object is collected without CloseMyDev having been
                // called.
                FTDIStatus = MyFTDI.Close();
                sFTComName = "";
            }
        }


        /// <summary>
        /// for all 16 Pins of FTDI chip is defined only 8 , that mean the FT240 chip can work only on one line.
        /// that's a big Hardwareproblem, but we help only to switch the station signall, only for 6 construction, that mean T=off,0=white,E=yellow,1=green,O=red,2=blue
        /// in this subroutine we make for the construction 0 white light around station, yellow for error, green for first, red for next, and blue for new card
        /// </summary>
        private void MakeMixColor()
        {
            // make white
            bPFU_White = (byte)(bPFU_Blue + bPFU_Green + bPFU_Rot);
            // Each mask sets a different bit, so adding them is the same as OR-ing them. White is
            // 0x01+0x04+0x02 = 0x07 below and 0x70 above.
            bPFO_White = (byte)(bPFO_Blue + bPFO_Green + bPFO_Rot);
            // make yellow
            bPFU_Yellow = (byte)(bPFU_Rot + bPFU_Green);
            // Yellow is 0x06 below and 0x60 above, magenta 0x03/0x30, and cyan 0x05/0x50.
            bPFO_Yellow = (byte)(bPFO_Rot + bPFO_Green);
            // make magenta
            bPFU_Magenta = (byte)(bPFU_Blue + bPFU_Rot);
            bPFO_Magenta = (byte)(bPFO_Blue + bPFO_Rot);
            // make cyan
            bPFU_Cyan = (byte)(bPFU_Blue + bPFU_Green);
            bPFO_Cyan = (byte)(bPFO_Blue + bPFO_Green);
            // GetDevCount's search loop uses this count, which only OpenMyDev refreshes, so the
            // loop does nothing before OpenMyDev has run.
            FTDIDeviceCount = 0;
        }


        /// <summary>
        /// this sub routine closed the FTDI device if is open
        /// </summary>
        /// <returns>FTDIstatus-Wert</returns>
        public int CloseMyDev()
        {
            // Always returns 0. The Close status is kept only in FTDIStatus.
            int M_RetCode = 0;

            // closing FTDI Device
            FTDIStatus = MyFTDI.Close();
            sFTComName = "";

            bFTDIOK = false;
            sFTMessage = "Device is closed";
            return M_RetCode;

        }


        /// <summary>
        /// this sub-routine counted the FTDI devices
        /// </summary>
        /// <returns>found Devices, OpenState and Errormessage</returns>
        public int GetDevCount()
        {
            int iRetCode = 0;
            FTD2XX_NET.FTDI.FT_STATUS myStatus;

            uint lDevCount = 0;

            // Each failed check breaks out with its own code: -1 when there is no FTDI object, -2
            // when there is no device or the count call fails, and -4 when the list call fails.
            while (true)  // try-break loop
            {

                // check the FTDI-Dll
                if (MyFTDI == null)
                {
                    iRetCode = -1;
                    sFTMessage = "FTDI-Dll not load";
                    break;
                }

                myStatus = MyFTDI.GetNumberOfDevices(ref lDevCount);
                if (myStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK || lDevCount == 0)
                {
                    iRetCode = -2;
                    sFTMessage = "No Device found";
                    break;
                }

                // get List of Devices
                FTDIStatus = MyFTDI.GetDeviceList(FT_NodeList);
                if (FTDIStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK || FT_NodeList.Length == 0) { iRetCode = -4; sFTMessage = "No Device found"; break; }

                // list the Listing
                string sDescription = "";

                for (int i = 0; i < Math.Min((int)FTDIDeviceCount, FT_NodeList.Length); i++)
                {
                    sDescription = FT_NodeList[i].Description;
                    if (FT_NodeList[i].Type == FTD2XX_NET.FTDI.FT_DEVICE.FT_DEVICE_X_SERIES && sDescription == "FT240X USB FIFO")
                    {
                        // is the right FTDI Device (QUAVENOR Null-Modem)
                        lDevCount++;
                        break;
                    }
                }
                bFTDIOK = true;

                iRetCode = (int)lDevCount;
                break;
            }  // end try-break-loop

            return iRetCode;

        }


        /// <summary>
        /// this sub routine is the OPEN method of the FTDI "QUAVENOR  Null Modem" device
        /// </summary>
        /// <returns>DevCount, Openstate and Errormessage</returns>
        public int OpenMyDev()
        {
            // Stays "NoCom" unless every step succeeds up to GetCOMPort.
            sFTComName = "NoCom";
            int iRetCode = 0;
            bFTDIOK = false;

            while (true)  // try-break loop
            {

                // check the FTDI-Dll
                if (MyFTDI == null)
                {
                    iRetCode = -1;
                    sFTMessage = "FTDI-Dll not load";
                    break;
                }

                // get Number of Device
                FTDIStatus = MyFTDI.GetNumberOfDevices(ref FTDIDeviceCount);
                if (FTDIStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK || FTDIDeviceCount == 0)
                {
                    iRetCode = -2;
                    sFTMessage = "No Device found";
                    break;
                }

                // get List of Devices
                FTDIStatus = MyFTDI.GetDeviceList(FT_NodeList);
                if (FTDIStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK || FT_NodeList.Length == 0) { iRetCode = -4; sFTMessage = "No Device found"; break; }

                // find correct device
                iFirstFoundIndex = -1;
                string sDescription = "";

                for (int i = 0; i < Math.Min((int)FTDIDeviceCount, FT_NodeList.Length); i++)
                {
                    sDescription = FT_NodeList[i].Description;
                    // Only an X-series device whose description is exactly "FT240X USB FIFO"
                    // qualifies. The first match wins.
                    if (FT_NodeList[i].Type == FTD2XX_NET.FTDI.FT_DEVICE.FT_DEVICE_X_SERIES && sDescription == "FT240X USB FIFO")
                    {
                        iFirstFoundIndex = i;
                        break;
                    }
                }
                if (iFirstFoundIndex == -1) { iRetCode = -5; sFTMessage = "No pass Device found"; break; }
                // The list index and the open index refer to the same enumeration order.
                FTDIStatus = MyFTDI.OpenByIndex((uint)iFirstFoundIndex);
                // If opening, SetBitMode or GetCOMPort fails, the method returns 0 and sFTMessage
                // is left unchanged.
                if (FTDIStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) { break; }

                // Mask 0xff makes all eight data pins outputs, and mode 0x01 selects asynchronous
                // bit-bang, so each written byte appears directly on the pins.
                FTDIStatus = MyFTDI.SetBitMode(0xff, 0x01);
                if (FTDIStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) { break; }

                // Open Com port
                FTDIStatus = MyFTDI.GetCOMPort(out sFTComName);
                if (FTDIStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
                bFTDIOK = true;
                sFTMessage = "Device is open";
                // Returns 1 on success. Failures return -1, -2, -4, -5 or 0.
                iRetCode = 1;
                break;

            }  // end try-break-loop

            return iRetCode;

        }


        /// <summary>
        /// this sub routine is for the signal operation of the QUAVENOR- FTDI Device
        /// for the card , reader signal the number is defined
        /// </summary>
        /// <param name="iSigNr">the defined number for signal operation</param>
        /// <returns>written bytes, if error than zero</returns>
        public int WriteFTDI(int iSigNr)
        {
            int iRetCode = 0;
            uint lWritten = 0;

            while (true)
            {
                // Sending the same signal again writes nothing and returns 0.
                if (iLastSignal == iSigNr) { break; }
                // An out-of-range number leaves iLastSignal unchanged.
                if (iSigNr <0 || iSigNr > 10) { break; }

                if (MyFTDI == null) break;
                // A closed device also leaves iLastSignal unchanged, so the same signal is still
                // sent after reopening.
                if (MyFTDI.IsOpen == false) break;

                switch (iSigNr)
                {
                    // Bytes sent: 0 gives 0x77, 1 gives 0x44, 2 gives 0x66, 4 gives 0x22, 5 gives
                    // 0x11 and 9 gives 0x21. 3, 6, 7, 8 and 10 switch everything off.
                    case 0:
                        // All on white
                        SendByte[0] = (byte)(bPFU_White + bPFO_White);
                        SendByte[1] = 0x00;
                        break;
                    case 1:
                        // Sign 1: All on green
                        SendByte[0] = (byte)(bPFU_Green + bPFO_Green);
                        SendByte[1] = 0x00;
                        break;
                    case 2:
                        // Sign 2: All on yellow
                        SendByte[0] = (byte)(bPFU_Yellow + bPFO_Yellow);
                        SendByte[1] = 0x00;
                        break;
                    case 3:
                        // Sign 3: This is for cards
                        SendByte[0] = 0x00;
                        SendByte[1] = 0x00;
                        break;
                    case 4:
                        // Sign 4: Red Signal
                        SendByte[0] = (byte)(bPFU_Rot + bPFO_Rot);
                        SendByte[1] = 0x00;
                        break;
                    case 5:
                        // Sign 5: Blue Signal
                        SendByte[0] = (byte)(bPFU_Blue + bPFO_Blue);
                        SendByte[1] = 0x00;
                        break;
                    case 6:
                        // Sign 6: Nothing at all
                        SendByte[0] = 0x00;
                        SendByte[1] = 0x00;
                        break;
                    case 9:
                        // Sign 9: blue below, red above
                        SendByte[0] = (byte)(bPFU_Blue + bPFO_Rot);
                        SendByte[1] = 0x00;
                        break;

                    default:
                        SendByte[0] = 0x00;
                        SendByte[1] = 0x00;
                        break;
                }
                // Set before Write, so a failed write is not repeated by a second call with the
                // same number.
                iLastSignal = iSigNr;
                MyFTDI.Write(SendByte, 1, ref lWritten);
                // The Write status is ignored. The caller sees only the byte count, which is 1
                // when the byte went out.
                iRetCode = (int)lWritten;
                break;
            }
            return iRetCode;
        }


        /// <summary>
        /// just a private so save the last signal, that we can avoid signal double
        /// </summary>
        private int iLastSignal = -1;
    }
}
