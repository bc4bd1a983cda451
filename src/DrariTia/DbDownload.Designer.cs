namespace DrariTia
{
    partial class DbDownload
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DbDownload));
            this.label1 = new System.Windows.Forms.Label();
            this.dbProgress = new System.Windows.Forms.ProgressBar();
            this.DbUpdate_Timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label1.Location = new System.Drawing.Point(22, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(204, 102);
            this.label1.TabIndex = 0;
            this.label1.Text = "Airport Database\r\nUpdate in Progress\r\n\r\n\r\n\r\nWindow will close once complete.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // dbProgress
            // 
            this.dbProgress.Enabled = false;
            this.dbProgress.Location = new System.Drawing.Point(12, 65);
            this.dbProgress.Maximum = 350;
            this.dbProgress.Name = "dbProgress";
            this.dbProgress.Size = new System.Drawing.Size(223, 24);
            this.dbProgress.Step = 1;
            this.dbProgress.TabIndex = 1;
            // 
            // DbUpdate_Timer
            // 
            this.DbUpdate_Timer.Interval = 500;
            // 
            // DbDownload
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(247, 135);
            this.ControlBox = false;
            this.Controls.Add(this.dbProgress);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DbDownload";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Database Update";
            this.Load += new System.EventHandler(this.DbDownload_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private ProgressBar dbProgress;
        private System.Windows.Forms.Timer DbUpdate_Timer;
    }
}
