/*
 * Watches a single smart card reader on a timer, reads each newly inserted card into a DDD file
 * and drives signal lights through an FTDI helper. Load sets up logging, license info and the FTDI
 * device, then builds a one-row reader table that the tick handler reads and updates. Any failure
 * during Load shows an environment dialog and closes the form before the timer is started. Each
 * tick compares the current ATR with LastATR, so each insertion or removal is handled once.
 * ReadCard then reports the library's messages and errors and sets the final light value.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;


namespace QUAVENOR
{
    public partial class FrmGKCardScan : Form
    {
        // Modulnummer der TachoStationMini im Lizenzmonitor
        private const int iModulNr = 1;

        public CLogfile oLogfile = null;
        public LicHelper oLicHelper = null;
        public FTDIHelper oFTDI = null;
        public GKReader oReader = null;
        public DataTable DT_CardReaders = null;


        public FrmGKCardScan()
        {
            InitializeComponent();
        }


        private void FrmGKCardScan_Load(object sender, EventArgs e)
        {
            string sMeld = "";
            oLogfile = new CLogfile(this);
            oLogfile.ClearLogs();

            oLicHelper = new LicHelper(this);
            oLicHelper.GetLicInfo(iModulNr, ref sMeld);
            oLogfile.LogfileWrite(1, sMeld);

            // QUAVENOR-CardStation (FTDI signal lights)
            oFTDI = new FTDIHelper(Application.StartupPath);
            // OpenMyDev must return 1. Any other value logs the helper's message and ends with
            // environment message 1, so the timer never runs without the device.
            if (oFTDI.OpenMyDev() != 1)
            {
                oLogfile.LogfileWrite(1, oFTDI.sFTMessage);
                ShowEnviroment(1);
                return;
            }

            // exactly one card reader
            oReader = new GKReader();
            DT_CardReaders = new DataTable();
            // The columns must exist before GKGetDTReaders fills the table; the tick handler uses
            // Name, ATR and LastATR of row 0.
            foreach (string sColumn in new[] { "Name", "ATR", "LastATR", "Work", "Mini" })
                DT_CardReaders.Columns.Add(sColumn);
            oReader.GKGetDTReaders(ref DT_CardReaders);
            if (DT_CardReaders.Rows.Count != 1)
            {
                // Zero readers gives message 2, and two or more give message 3; for example, two
                // readers shows message 3.
                ShowEnviroment(DT_CardReaders.Rows.Count == 0 ? 2 : 3);
                return;
            }
            ShowInfo("Kartenleser: " + DT_CardReaders.Rows[0]["Name"].ToString());

            // Light value 0 is written before polling starts, the same value the tick handler
            // writes when a card is removed.
            oFTDI.WriteFTDI(0);
            timer1.Start();
        }


        /// <summary>
        /// shows the message of frmEnviroment and ends the program
        /// </summary>
        private void ShowEnviroment(int iMessageNu)
        {
            oLogfile.LogfileWrite(1, "Environment message " + iMessageNu.ToString());
            using (frmEnviroment oEnviroment = new frmEnviroment())
            {
                oEnviroment.iMessageNu = iMessageNu;
                oEnviroment.sVersion = Application.ProductVersion;
                oEnviroment.viewPoint = this.Location;
                oEnviroment.ShowDialog();
            }
            // Closing here raises FormClosing, which stops the timer and closes the FTDI device.
            this.Close();
        }


        private void timer1_Tick(object sender, EventArgs e)
        {
            DataRow oRow = DT_CardReaders.Rows[0];
            string sName = oRow["Name"].ToString();
            string sAtr = "";
            oReader.GKGetATRbyName(sName, ref sAtr);
            oRow["ATR"] = sAtr;
            // LastATR starts unset, and a DBNull value gives "" from ToString, so an empty reader
            // does nothing on the first tick. A card that stays inserted keeps its ATR and is read
            // only once.
            if (sAtr == oRow["LastATR"].ToString())
                return;
            oRow["LastATR"] = sAtr;

            // An empty ATR that differs from the last one means the card was removed.
            if (sAtr.Length == 0)
            {
                // card taken out
                ShowInfo("Karte entnommen");
                oFTDI.WriteFTDI(0);
                return;
            }
            ReadCard(sName);
        }


        /// <summary>
        /// reads the new card and saves it as DDD file; blue while reading, then green if all went well, yellow on an error
        /// </summary>
        private void ReadCard(string sReaderName)
        {
            int iRetCode = 0;
            string sFName = "", sNName = "", sVer = "", sMeld = "";
            string sDDDPath = "", sDLCPath = "", sDDDFile = "", sDLCFile = "";
            string sDDDFolder = Path.Combine(Application.StartupPath, "DDD");

            oFTDI.WriteFTDI(5);
            oReader.GKClearAllInfos();
            // The loop body runs at most once. Each break skips the remaining steps and leaves
            // iRetCode negative when a call failed.
            while (true)  // try-break loop
            {
                iRetCode = oReader.GKReadCard(sReaderName);
                if (iRetCode < 0) break;
                oReader.GKGetCardInfo(ref sFName, ref sNName, ref sVer);
                ShowInfo("Karte: " + sNName + ", " + sFName + " " + sVer);

                // The DDD folder under the startup path is created on first use, before GKMakeDDD
                // writes into it.
                if (!Directory.Exists(sDDDFolder)) Directory.CreateDirectory(sDDDFolder);
                iRetCode = oReader.GKMakeDDD(0, sDDDFolder, ref sMeld);
                if (iRetCode < 0) break;
                oReader.GKGetFileInfo(ref sDDDPath, ref sDLCPath, ref sDDDFile, ref sDLCFile);
                ShowInfo("DDD-Datei: " + Path.Combine(sDDDPath, sDDDFile));
                break;
            }

            // messages and errors of the card library
            string sText = "";
            // Messages and errors are listed whether or not reading succeeded, because every exit
            // from the loop reaches this point.
            int iMessages = oReader.GKGetMessageCounter();
            for (int i = 0; i < iMessages; i++)
            {
                oReader.GKGetMessageData(i, ref sText);
                ShowInfo(sText);
            }
            int iErrors = oReader.GKGetErrorCounter();
            for (int i = 0; i < iErrors; i++)
            {
                oReader.GKGetErrorData(i, ref sText);
                ShowInfo("Fehler: " + sText);
            }
            // Value 2 is written if a call returned a negative code or the library counted any
            // error, otherwise 1. For example, iRetCode 0 with one error gives 2.
            oFTDI.WriteFTDI(iRetCode < 0 || iErrors > 0 ? 2 : 1);
        }


        private void ShowInfo(string sText)
        {
            oLogfile.LogfileWrite(1, sText);
            listBox1.Items.Add(sText);
            // Scrolls so the newest line stays visible.
            listBox1.TopIndex = listBox1.Items.Count - 1;
        }


        private void FrmGKCardScan_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stopping the timer first keeps later ticks from writing to the lights once the
            // device is closed.
            timer1.Stop();
            if (oFTDI != null) oFTDI.CloseMyDev();
        }


    }

}
