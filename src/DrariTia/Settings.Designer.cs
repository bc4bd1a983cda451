namespace DrariTia
{
    partial class Settings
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
            this.Orig_label = new System.Windows.Forms.Label();
            this.Dest_label = new System.Windows.Forms.Label();
            this.Width_label = new System.Windows.Forms.Label();
            this.Orig_textBox = new System.Windows.Forms.TextBox();
            this.Dest_textBox = new System.Windows.Forms.TextBox();
            this.Width_textBox = new System.Windows.Forms.TextBox();
            this.UpdateDb_button = new System.Windows.Forms.Button();
            this.Save_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Orig_label
            // 
            this.Orig_label.AutoSize = true;
            this.Orig_label.Location = new System.Drawing.Point(20, 23);
            this.Orig_label.Name = "Orig_label";
            this.Orig_label.TabIndex = 0;
            this.Orig_label.Text = "Default Origin";
            // 
            // Dest_label
            // 
            this.Dest_label.AutoSize = true;
            this.Dest_label.Location = new System.Drawing.Point(20, 58);
            this.Dest_label.Name = "Dest_label";
            this.Dest_label.TabIndex = 2;
            this.Dest_label.Text = "Default Destination";
            // 
            // Width_label
            // 
            this.Width_label.AutoSize = true;
            this.Width_label.Location = new System.Drawing.Point(20, 93);
            this.Width_label.Name = "Width_label";
            this.Width_label.TabIndex = 4;
            this.Width_label.Text = "Route Width (nm)";
            // 
            // Orig_textBox
            // 
            this.Orig_textBox.Location = new System.Drawing.Point(160, 20);
            this.Orig_textBox.Name = "Orig_textBox";
            this.Orig_textBox.Size = new System.Drawing.Size(80, 23);
            this.Orig_textBox.TabIndex = 1;
            // 
            // Dest_textBox
            // 
            this.Dest_textBox.Location = new System.Drawing.Point(160, 55);
            this.Dest_textBox.Name = "Dest_textBox";
            this.Dest_textBox.Size = new System.Drawing.Size(80, 23);
            this.Dest_textBox.TabIndex = 3;
            // 
            // Width_textBox
            // 
            this.Width_textBox.Location = new System.Drawing.Point(160, 90);
            this.Width_textBox.Name = "Width_textBox";
            this.Width_textBox.Size = new System.Drawing.Size(80, 23);
            this.Width_textBox.TabIndex = 5;
            // 
            // UpdateDb_button
            // 
            this.UpdateDb_button.Location = new System.Drawing.Point(20, 135);
            this.UpdateDb_button.Name = "UpdateDb_button";
            this.UpdateDb_button.Size = new System.Drawing.Size(160, 28);
            this.UpdateDb_button.TabIndex = 6;
            this.UpdateDb_button.Text = "Update Airport Database";
            this.UpdateDb_button.Click += new System.EventHandler(this.UpdateDb_button_Click);
            // 
            // Save_button
            // 
            this.Save_button.Location = new System.Drawing.Point(190, 135);
            this.Save_button.Name = "Save_button";
            this.Save_button.Size = new System.Drawing.Size(70, 28);
            this.Save_button.TabIndex = 7;
            this.Save_button.Text = "Save";
            this.Save_button.Click += new System.EventHandler(this.Save_button_Click);
            // 
            // Settings
            // 
            this.AcceptButton = this.Save_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(280, 180);
            this.Controls.Add(this.Orig_label);
            this.Controls.Add(this.Orig_textBox);
            this.Controls.Add(this.Dest_label);
            this.Controls.Add(this.Dest_textBox);
            this.Controls.Add(this.Width_label);
            this.Controls.Add(this.Width_textBox);
            this.Controls.Add(this.UpdateDb_button);
            this.Controls.Add(this.Save_button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Settings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.Settings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label Orig_label;
        private System.Windows.Forms.Label Dest_label;
        private System.Windows.Forms.Label Width_label;
        private System.Windows.Forms.TextBox Orig_textBox;
        private System.Windows.Forms.TextBox Dest_textBox;
        private System.Windows.Forms.TextBox Width_textBox;
        private System.Windows.Forms.Button UpdateDb_button;
        private System.Windows.Forms.Button Save_button;
    }
}
