namespace ExtendedForecast
{
    partial class Forecast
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
            this.dataGrid_MDL = new System.Windows.Forms.DataGridView();
            this.Key = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMark = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_DateTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_apId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_Dist = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_Brg = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_Rule = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_Temp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_DewPt = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_Winds = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_Vis = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_Sky = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mdl_Conditions = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WebView_MOS = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.btOk = new System.Windows.Forms.Button();
            this.Mdl_UpdateMessage = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid_MDL)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGrid_MDL
            // 
            this.dataGrid_MDL.AllowUserToAddRows = false;
            this.dataGrid_MDL.AllowUserToDeleteRows = false;
            this.dataGrid_MDL.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGrid_MDL.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid_MDL.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Key,
            this.colMark,
            this.mdl_DateTime,
            this.mdl_apId,
            this.mdl_Dist,
            this.mdl_Brg,
            this.mdl_Rule,
            this.mdl_Temp,
            this.mdl_DewPt,
            this.mdl_Winds,
            this.mdl_Vis,
            this.mdl_Sky,
            this.mdl_Conditions});
            this.dataGrid_MDL.Location = new System.Drawing.Point(12, 12);
            this.dataGrid_MDL.Name = "dataGrid_MDL";
            this.dataGrid_MDL.ReadOnly = true;
            this.dataGrid_MDL.RowHeadersVisible = false;
            this.dataGrid_MDL.Size = new System.Drawing.Size(900, 440);
            this.dataGrid_MDL.TabIndex = 0;
            // 
            // Key
            // 
            this.Key.Name = "Key";
            this.Key.Visible = false;
            // 
            // colMark
            // 
            this.colMark.Name = "colMark";
            this.colMark.HeaderText = "";
            this.colMark.Width = 20;
            // 
            // mdl_DateTime
            // 
            this.mdl_DateTime.Name = "mdl_DateTime";
            // 
            // mdl_apId
            // 
            this.mdl_apId.Name = "mdl_apId";
            // 
            // mdl_Dist
            // 
            this.mdl_Dist.Name = "mdl_Dist";
            // 
            // mdl_Brg
            // 
            this.mdl_Brg.Name = "mdl_Brg";
            // 
            // mdl_Rule
            // 
            this.mdl_Rule.Name = "mdl_Rule";
            // 
            // mdl_Temp
            // 
            this.mdl_Temp.Name = "mdl_Temp";
            // 
            // mdl_DewPt
            // 
            this.mdl_DewPt.Name = "mdl_DewPt";
            // 
            // mdl_Winds
            // 
            this.mdl_Winds.Name = "mdl_Winds";
            // 
            // mdl_Vis
            // 
            this.mdl_Vis.Name = "mdl_Vis";
            // 
            // mdl_Sky
            // 
            this.mdl_Sky.Name = "mdl_Sky";
            // 
            // mdl_Conditions
            // 
            this.mdl_Conditions.Name = "mdl_Conditions";
            // 
            // WebView_MOS
            // 
            this.WebView_MOS.Location = new System.Drawing.Point(12, 462);
            this.WebView_MOS.Name = "WebView_MOS";
            this.WebView_MOS.Size = new System.Drawing.Size(0, 0);
            this.WebView_MOS.TabIndex = 3;
            this.WebView_MOS.Visible = false;
            // 
            // btOk
            // 
            this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOk.Enabled = false;
            this.btOk.Location = new System.Drawing.Point(832, 462);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(80, 28);
            this.btOk.TabIndex = 1;
            this.btOk.Text = "OK";
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // Mdl_UpdateMessage
            // 
            this.Mdl_UpdateMessage.AutoSize = true;
            this.Mdl_UpdateMessage.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.Mdl_UpdateMessage.Location = new System.Drawing.Point(330, 200);
            this.Mdl_UpdateMessage.Name = "Mdl_UpdateMessage";
            this.Mdl_UpdateMessage.TabIndex = 2;
            this.Mdl_UpdateMessage.Text = "Extended Forecast Update in Progress";
            this.Mdl_UpdateMessage.Visible = false;
            // 
            // Forecast
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(924, 502);
            this.Controls.Add(this.Mdl_UpdateMessage);
            this.Controls.Add(this.dataGrid_MDL);
            this.Controls.Add(this.WebView_MOS);
            this.Controls.Add(this.btOk);
            this.Name = "Forecast";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Extended Forecast";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Forecast_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid_MDL)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DataGridView dataGrid_MDL;
        private System.Windows.Forms.DataGridViewTextBoxColumn Key;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMark;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_DateTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_apId;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_Dist;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_Brg;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_Rule;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_Temp;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_DewPt;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_Winds;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_Vis;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_Sky;
        private System.Windows.Forms.DataGridViewTextBoxColumn mdl_Conditions;
        private Microsoft.Web.WebView2.WinForms.WebView2 WebView_MOS;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Label Mdl_UpdateMessage;
    }
}
