/*
 * Writes timestamped lines to a daily text log in a fixed folder and deletes old daily logs. The
 * constructor creates the folder and today's file. Each LogfileWrite call first runs CheckLogFile,
 * which switches to the current date's file name, so writing moves to a new file after midnight.
 * ClearLogs is separate and must be called explicitly to remove files older than about two months.
 */
using System;
using System.Linq;
using System.IO;


namespace QUAVENOR
{
    public class CLogfile
    {
        public string sLogPath = "C:\\LOG";
        public string sLogFile = "QUAVENORTacho.log";
        public string sLogFilePath = "";
 
        public FrmGKCardScan oParent = null;

        public CLogfile(Object oPA)
        {
            // The argument must be a FrmGKCardScan or null, otherwise the cast throws before any
            // file work happens.
            this.oParent = (FrmGKCardScan)oPA;
            this.sLogFile = "QUAVENORTime" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            sLogFilePath = Path.Combine(sLogPath, sLogFile);
            if (!Directory.Exists(sLogPath))
            {
                Directory.CreateDirectory(sLogPath);
            }

            if (!File.Exists(sLogFilePath))
            {
                File.Create(sLogFilePath).Dispose();
            }

        }

        ~CLogfile()
        {
        }


        /// <summary>
        /// Recomputes the path from today's date on every call, so that a process running past
        /// midnight writes into the new day's file. It does not recreate the folder, because the
        /// constructor already created it.
        /// </summary>
        private void CheckLogFile()
        {
            this.sLogFile = "QUAVENORTime" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            sLogFilePath = Path.Combine(sLogPath, sLogFile);
            if (!File.Exists(sLogFilePath))
            {
                File.Create(sLogFilePath).Dispose();
            }
        }

        public void ClearLogs()
        {
            string[] DNames = Directory.GetFiles(this.sLogPath);
            string sLine = "";
            string sReturn = "";
            bool bLog;
            DateTime datNow = DateTime.Now;
            DateTime datCreate = DateTime.Now;
            TimeSpan datDelete = new TimeSpan();
            for (int i = 0; i < DNames.Length; i++)
            {
                sLine = DNames[i];
                bLog = false;
                // DNames holds full paths, so the folder prefix puts the name part at an index
                // above zero. The check therefore only asks whether both texts occur anywhere in
                // the path.
                if ((sLine.IndexOf("QUAVENORTime") > 0) && (sLine.IndexOf(".log") > 0))
                    bLog = true;
                if (!bLog)
                    continue;
                datCreate = File.GetCreationTime(sLine);
                datDelete = datNow - datCreate;
                // Days counts whole days and drops any remainder, so a file 60 days and 23 hours
                // old gives 60 and is kept. Deletion starts at 61 full days.
                if (datDelete.Days < 61)
                    continue;

                //Alte Logfiles löschen//

                try
                {
                    // A file that cannot be deleted, for example because it is locked, is skipped
                    // and the loop continues with the next file.
                    File.Delete(sLine);
                }
                catch (Exception ex)
                {
                    sReturn = ex.Message;
                    sReturn = "";
                }
                if (sReturn.Length > 0)
                    sReturn = "";
                sLine = "";
            }
        }

        public void LogfileWrite(int iLogType, string sMeldung)
        {
            CheckLogFile();
            string sMessage = "";
            sMessage = DateTime.Now.ToString("yyyyMMddHHmmss");
            sMessage = "\r\n" + sMessage + ": " + sMeldung;
            // The mask is fixed at 1. For iLogType 1, (1 & 1) > 0 and the line is written. For
            // iLogType 2, (1 & 2) is 0, so nothing is written and the method returns.
            int LogType = 1;
            bool bWrite = false;
            //Writing
            if (((LogType & 2) > 0) && (iLogType == 2))
                bWrite = true;
            if (((LogType & 1) > 0) && (iLogType == 1))
                bWrite = true;
            if (!bWrite)
                return;
            FileStream fsNEU = null;
            string error;
            byte[] dataArray;
            // Each path through the body reaches the break, so the write is attempted only once
            // and a failure is not retried.
            while (true)
            {
                error = "";
                try
                {
                    fsNEU = File.Open(sLogFilePath, FileMode.Append, FileAccess.Write,
                       FileShare.Write);
                    // Each char is narrowed to one byte, keeping its low 8 bits. Characters up to
                    // U+00FF, such as German umlauts, come out as Latin-1 bytes.
                    dataArray = new byte[sMessage.Length];
                    for (int ii = 0; ii < sMessage.Length; ii++)
                        dataArray[ii] = (byte)sMessage[ii];
                    fsNEU.Write(dataArray, 0, sMessage.Length);
                    fsNEU.Close();
                    fsNEU = null;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                break;
            }
            // Closes the stream when an exception is thrown after File.Open succeeded but before
            // the normal Close ran.
            if (fsNEU != null)
                fsNEU.Close();

        }



    }
}
