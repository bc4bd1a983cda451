namespace DrariTia
{
    partial class myMsgBox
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
            this.Msg_label = new System.Windows.Forms.Label();
            this.Ok_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Msg_label
            // 
            this.Msg_label.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.Msg_label.Location = new System.Drawing.Point(20, 20);
            this.Msg_label.Name = "Msg_label";
            this.Msg_label.Size = new System.Drawing.Size(320, 160);
            this.Msg_label.TabIndex = 0;
            // 
            // Ok_button
            // 
            this.Ok_button.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.Ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Ok_button.Location = new System.Drawing.Point(140, 185);
            this.Ok_button.Name = "Ok_button";
            this.Ok_button.Size = new System.Drawing.Size(80, 28);
            this.Ok_button.TabIndex = 1;
            this.Ok_button.Text = "OK";
            // 
            // myMsgBox
            // 
            this.AcceptButton = this.Ok_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 225);
            this.Controls.Add(this.Ok_button);
            this.Controls.Add(this.Msg_label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "myMsgBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Message";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label Msg_label;
        private System.Windows.Forms.Button Ok_button;
    }
}
