using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace QUAVENOR
{
    public class LicHelper
    {
        [DllImport("MFC_IF_LicMonitor.dll", EntryPoint = "Lic_CheckModul", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int IFCheckModul(int iModul_Nr, [MarshalAs(UnmanagedType.SysUInt)] out IntPtr hMessage);


        private string sLicInfoPath = "";
        private string sLicMonitorPath = "";

        public FrmGKCardScan oMain = null;
        public MainIFMonitor oLicence = null;
        /// <summary>
        /// LicHelper class constructor
        /// this class is maybe the last one, that was in QUAVENOR DLLs, mit the Liecence Monitor 
        /// </summary>
        /// <param name="oPA">who is ther caller</param>
        public LicHelper(Object oPA)
        {
            oMain = (FrmGKCardScan)oPA;
            ReadRegistry();
        }


        /// <summary>
        /// LicHelper class destructor
        /// nothing is here to do
        /// </summary>
        ~LicHelper()
        {
        }


        /// <summary>
        /// with IFCheckModul Licence Monitor will be ask for this modul, if it is running correct
        /// and if the user has a valid licence on his server.
        /// </summary>
        /// <param name="iModulNr">the modul nr from the program</param>
        /// <param name="sMeld">Error message or the users licence</param>
        /// <returns>0 if all fine; 99 if nomodul found</returns>
        public int CheckModule(int iModulNr, ref string sMeld)
        {
            int iRetCode = -9;
            IntPtr hMessage = IntPtr.Zero;
            iRetCode = IFCheckModul(iModulNr, out hMessage);
            if (hMessage != IntPtr.Zero)    sMeld = Marshal.PtrToStringAnsi(hMessage);
            if (hMessage != IntPtr.Zero) Marshal.FreeHGlobal(hMessage);
            return iRetCode;
        }


        /// <summary>
        /// In this routine we search for the licence monitor EXE, maybe there is a new verion, this value will be set by the installations of this programm
        /// </summary>
        private void ReadRegistry()
        {
            string sReg = @"HKEY_LOCAL_MACHINE\SOFTWARE\QUAVENOR\QUAVENORLicence";
            string sMainReg = @"HKEY_LOCAL_MACHINE\SOFTWARE\GARTENIA\DKLicence";
            string sItem = "";

            sItem = "DKLicenceMonitor";
            try
            {
                sLicMonitorPath = Microsoft.Win32.Registry.GetValue(sMainReg, sItem, "").ToString();
            }
            catch
            {
                try
                {
                    sLicMonitorPath = Microsoft.Win32.Registry.GetValue(sReg, sItem, "").ToString();
                }
                catch
                {
                    sLicMonitorPath = "";
                }
            }

            sItem = "DKLicenceInfo";
            try
            {
                sLicInfoPath = Microsoft.Win32.Registry.GetValue(sMainReg, sItem, "").ToString();
            }
            catch
            {
                try
                {
                    sLicInfoPath = Microsoft.Win32.Registry.GetValue(sReg, sItem, "").ToString();
                }
                catch
                {
                    sLicInfoPath = "";
                }
            }
        }

        /// <summary>
        /// this routine start the licence program with specified parameter
        /// </summary>
        /// <param name="iModNr">the modul nr for showing more infos</param>
        /// <param name="iRunType">Monitor or Info</param>
        /// <returns></returns>
        public int showLicInfo(int iModNr, int iRunType)
        {
            int iRetCode = 0;

            string sLicPath = "";
            string sCmdLine = "Visible:1 Tille:QUAVENOR-TACHOStationMini";
            sCmdLine = sCmdLine + "LincenceList:" + iModNr.ToString();

            if (iRunType == 1 && File.Exists(sLicInfoPath))
            {
                sLicPath = sLicInfoPath;
            }
            if (iRunType == 2 && File.Exists(sLicMonitorPath))
            {
                sLicPath = sLicMonitorPath;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(sLicPath, sCmdLine);
            startInfo.UseShellExecute = true;
            startInfo.CreateNoWindow = false;
            Process processLic = new Process();
            processLic.StartInfo = startInfo;
            processLic.Start();
            processLic.WaitForExit();
            
            return iRetCode;
        }


        /// <summary>
        /// Builds the licence info text for the modul; the licence itself is not requested here.
        /// </summary>
        /// <param name="iModulNr">the modul nr </param>
        /// <param name="sMeld">users licence </param>
        /// <returns>0 if all fine; 6 on exception</returns>
        public int GetLicInfo(int iModulNr, ref string sMeld)
        {
            int iRetCode = -1;
            int iCounter = 0;
            sMeld = "";
            oMain.oLogfile.LogfileWrite(1, "Will CheckModulNumber " + iModulNr.ToString());
            while (true)  // try-break loop for error
            {

                try
                {
                    oMain.oLogfile.LogfileWrite(1, "CheckModulNumber " + iCounter.ToString() + " " + sMeld);

                    iRetCode = iCounter;

                    string sSerial = "";
                    int iStatus = -9;
                    UInt32 iRunDays = 0;

                    if (iCounter >= 0 && iCounter < 3)
                    {

                        if (iRetCode >= 0)
                        {
                            sMeld = "SN:" + sSerial + " Status:" + iStatus.ToString() + " Tage:" + iRunDays.ToString();
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    iRetCode = 6;
                    sMeld = ex.Message;
                    break;
                }

                break;
            } // End fixed Loop

            return iRetCode;
        }


        /// <summary>
        /// in the return value of users licence request, we find serveral licence, NOTICE the monitor return the list of licence.
        /// this routine find the next licence in days
        /// </summary>
        /// <param name="sInput">users licence</param>
        /// <param name="sSN">serial number</param>
        /// <param name="istatus">status</param>
        /// <param name="uiRunDays">days until the licence ends</param>
        /// <returns></returns>
        public int GetbestLic(string sInput, ref string sSN, ref int istatus, ref UInt32 uiRunDays)
        {
            int iRetCode = -1;
            istatus = -9;
            sSN = "";
            uiRunDays = 0;

            string[] s_Licences , sOneLic;
            string sSerial = "";
            string sEnd = "";
            int iCur_Status = 0;

            s_Licences = sInput.Split('|');

            DateTime dEnd_MaxDate = new DateTime(2000, 1,1,0,0,0,0);


            DateTime dEnd_Date = new DateTime(2000, 1,1,0,0,0,0);
            DateTime dRun_Date = DateTime.Now;
            TimeSpan tsSpan;

            for (int i = 0; i < s_Licences.Length; i++)
            {
                sOneLic = s_Licences[i].Split(';');
                if(sOneLic.Length != 3 ) continue;

                sEnd = sOneLic[2];
                dEnd_Date = new DateTime(2000, 1,1,0,0,0,0);
                DateTime.TryParse(sEnd , out dEnd_Date);

                if (dEnd_Date > dEnd_MaxDate)
                {
                    dEnd_MaxDate = dEnd_Date;
                    sEnd = sOneLic[1];

                    int.TryParse(sEnd, out iCur_Status);
                    sSerial = sOneLic[0];

                    tsSpan = dEnd_MaxDate - dRun_Date;
                    iRetCode = iCur_Status;
                    istatus = iCur_Status;
                    uiRunDays = (uint)tsSpan.Days;
                }
            }
            sSN = sSerial;
            return iRetCode;
        }
    
    }
}
