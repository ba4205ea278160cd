using System;
using System.Windows.Forms;


namespace QUAVENOR
{
    public partial class FrmGKCardScan : Form
    {
        public CLogfile oLogfile = null;


        public FrmGKCardScan()
        {
            InitializeComponent();
        }


        private void FrmGKCardScan_Load(object sender, EventArgs e)
        {
            oLogfile = new CLogfile(this);
        }


    }

}
