using System.Windows.Forms;
using QUAVENOR;
using Xunit;

namespace QUAVENOR.Tests
{
    public class FrmEnviromentTests
    {
        [Fact]
        public void ShowsTheMessageAndClosesAtOnceWithParam2()
        {
            using (frmEnviroment oEnv = new frmEnviroment())
            {
                oEnv.iMessageNu = 5;
                oEnv.sVersion = "1.2";
                oEnv.Show();
                Application.DoEvents();
                Assert.True(oEnv.Visible);
                Assert.Equal("Bitte QUAVENOR-CardStation abziehen,\r\nwieder anschließen\r\nund auf Weiter klicken.", oEnv.Controls["LTS"].Text);
                Assert.Equal("Weiter", oEnv.Controls["button1"].Text);
                Assert.Equal("QUAVENOR-TachoStationMini [1.2]", oEnv.Text);
                oEnv.Close();
            }

            using (frmEnviroment oEnv = new frmEnviroment())
            {
                oEnv.iParam = 2;
                oEnv.Show();
                Application.DoEvents();
                Assert.True(oEnv.IsDisposed);
            }
        }
    }
}
