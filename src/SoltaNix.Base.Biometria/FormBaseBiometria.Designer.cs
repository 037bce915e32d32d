namespace SoltaNix.Base.Biometria
{
    partial class FormBaseBiometria
    {
        private void InitializeComponent()
        {
            this.pictureBoxDedo1 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo2 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo3 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo4 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo5 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo6 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo7 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo8 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo9 = new System.Windows.Forms.PictureBox();
            this.pictureBoxDedo10 = new System.Windows.Forms.PictureBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.labelMensagem = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxDedo1
            // 
            this.pictureBoxDedo1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo1.Location = new System.Drawing.Point(274, 190);
            this.pictureBoxDedo1.Name = "pictureBoxDedo1";
            this.pictureBoxDedo1.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo2
            // 
            this.pictureBoxDedo2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo2.Location = new System.Drawing.Point(324, 80);
            this.pictureBoxDedo2.Name = "pictureBoxDedo2";
            this.pictureBoxDedo2.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo3
            // 
            this.pictureBoxDedo3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo3.Location = new System.Drawing.Point(374, 60);
            this.pictureBoxDedo3.Name = "pictureBoxDedo3";
            this.pictureBoxDedo3.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo4
            // 
            this.pictureBoxDedo4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo4.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo4.Location = new System.Drawing.Point(424, 80);
            this.pictureBoxDedo4.Name = "pictureBoxDedo4";
            this.pictureBoxDedo4.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo5
            // 
            this.pictureBoxDedo5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo5.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo5.Location = new System.Drawing.Point(474, 120);
            this.pictureBoxDedo5.Name = "pictureBoxDedo5";
            this.pictureBoxDedo5.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo6
            // 
            this.pictureBoxDedo6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo6.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo6.Location = new System.Drawing.Point(220, 190);
            this.pictureBoxDedo6.Name = "pictureBoxDedo6";
            this.pictureBoxDedo6.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo7
            // 
            this.pictureBoxDedo7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo7.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo7.Location = new System.Drawing.Point(170, 80);
            this.pictureBoxDedo7.Name = "pictureBoxDedo7";
            this.pictureBoxDedo7.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo8
            // 
            this.pictureBoxDedo8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo8.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo8.Location = new System.Drawing.Point(120, 60);
            this.pictureBoxDedo8.Name = "pictureBoxDedo8";
            this.pictureBoxDedo8.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo9
            // 
            this.pictureBoxDedo9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo9.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo9.Location = new System.Drawing.Point(70, 80);
            this.pictureBoxDedo9.Name = "pictureBoxDedo9";
            this.pictureBoxDedo9.Size = new System.Drawing.Size(40, 90);
            // 
            // pictureBoxDedo10
            // 
            this.pictureBoxDedo10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxDedo10.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxDedo10.Location = new System.Drawing.Point(20, 120);
            this.pictureBoxDedo10.Name = "pictureBoxDedo10";
            this.pictureBoxDedo10.Size = new System.Drawing.Size(40, 90);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(534, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // labelMensagem
            // 
            this.labelMensagem.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelMensagem.Location = new System.Drawing.Point(0, 354);
            this.labelMensagem.Name = "labelMensagem";
            this.labelMensagem.Size = new System.Drawing.Size(534, 60);
            this.labelMensagem.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormBaseBiometria
            // 
            this.ClientSize = new System.Drawing.Size(534, 414);
            this.Controls.Add(this.pictureBoxDedo1);
            this.Controls.Add(this.pictureBoxDedo2);
            this.Controls.Add(this.pictureBoxDedo3);
            this.Controls.Add(this.pictureBoxDedo4);
            this.Controls.Add(this.pictureBoxDedo5);
            this.Controls.Add(this.pictureBoxDedo6);
            this.Controls.Add(this.pictureBoxDedo7);
            this.Controls.Add(this.pictureBoxDedo8);
            this.Controls.Add(this.pictureBoxDedo9);
            this.Controls.Add(this.pictureBoxDedo10);
            this.Controls.Add(this.labelMensagem);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormBaseBiometria";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected System.Windows.Forms.PictureBox pictureBoxDedo1;
        protected System.Windows.Forms.PictureBox pictureBoxDedo2;
        protected System.Windows.Forms.PictureBox pictureBoxDedo3;
        protected System.Windows.Forms.PictureBox pictureBoxDedo4;
        protected System.Windows.Forms.PictureBox pictureBoxDedo5;
        protected System.Windows.Forms.PictureBox pictureBoxDedo6;
        protected System.Windows.Forms.PictureBox pictureBoxDedo7;
        protected System.Windows.Forms.PictureBox pictureBoxDedo8;
        protected System.Windows.Forms.PictureBox pictureBoxDedo9;
        protected System.Windows.Forms.PictureBox pictureBoxDedo10;
        protected System.Windows.Forms.ToolStrip toolStrip1;
        protected System.Windows.Forms.ToolStripLabel toolStripLabel1;
        protected System.Windows.Forms.Label labelMensagem;
    }
}
