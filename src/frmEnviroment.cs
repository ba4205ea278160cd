/*
 * A message window whose title, position and text come from public fields that the caller sets
 * before showing it. When it is first shown, iMessageNu selects the message. iParam can make the
 * window close itself, either after a two-second pause or at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace QUAVENOR
{
    public partial class frmEnviroment : Form
    {
        public Point viewPoint = new Point(5, 5);
        public int iMessageNu = 0;
        public int iParam = 0;
        public string sVersion = "";


        public frmEnviroment()
        {
            InitializeComponent();
        }


        private void frmEnviroment_Load(object sender, EventArgs e)
        {

        }

        private void frmEnviroment_Shown(object sender, EventArgs e)
        {
            this.Text = "QUAVENOR-TachoStationMini [" + sVersion + "]";
            this.Location = this.viewPoint;
            String sMessage = "";
            // Number 0, and any number without a case, leaves sMessage empty, so the designer's
            // default label text is cleared.
            switch (this.iMessageNu)
            {
                case 0:
                    sMessage = "";
                    break;
                case 1:
                    sMessage = "QUAVENOR-CardStation nicht gefunden!\r\nQUAVENOR-CardStation no found!";
                    break;
                case 2:
                    sMessage = "Kartenleser nicht gefunden";
                    break;
                case 3:
                    sMessage = "Mehr als ein Kartenleser aktiv";
                    break;
                case 4:
                    sMessage = "Neuer Kartenleser gefunden und deaktiviert!";
                    break;
                case 5:
                    sMessage = "Bitte QUAVENOR-CardStation abziehen,\r\nwieder anschließen\r\nund auf Weiter klicken.";
                    // Only this case renames the button. Clicking it still just closes the window.
                    this.button1.Text = "Weiter";
                    break;

            }
            this.LTS.Text = sMessage;
            if (iParam == 1)
            {
                // Sleep runs on the UI thread, so the window is frozen for those two seconds
                // before it closes.
                System.Threading.Thread.Sleep(2000);
                button1_Click(sender, new EventArgs());
            }
            if (iParam == 2)
                button1_Click(sender, new EventArgs());
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }


    }

}
