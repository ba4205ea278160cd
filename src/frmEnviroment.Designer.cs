namespace QUAVENOR
{
    partial class frmEnviroment
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEnviroment));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.LTS = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(69, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(380, 330);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // LTS
            // 
            this.LTS.Font = new System.Drawing.Font("BahamasHeavy", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LTS.ForeColor = System.Drawing.Color.Red;
            this.LTS.Location = new System.Drawing.Point(12, 338);
            this.LTS.Name = "LTS";
            this.LTS.Size = new System.Drawing.Size(389, 77);
            this.LTS.TabIndex = 1;
            this.LTS.Text = "QUAVENOR-CardStation nicht gefunden!\r\nNo QUAVENOR-CardStationMini found!";
            this.LTS.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(407, 381);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(96, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Beenden";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // frmEnviroment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(515, 413);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.LTS);
            this.Controls.Add(this.pictureBox1);
            this.Name = "frmEnviroment";
            this.Load += new System.EventHandler(this.frmEnviroment_Load);
            this.Shown += new System.EventHandler(this.frmEnviroment_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label LTS;
        private System.Windows.Forms.Button button1;
    }
}
