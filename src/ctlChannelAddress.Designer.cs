namespace MitsubishiFX3UEthernet
{
    partial class ctlChannelAddress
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lblPLCType = new System.Windows.Forms.Label();
            this.cbPLCType = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // lblPLCType
            // 
            this.lblPLCType.AutoSize = true;
            this.lblPLCType.Location = new System.Drawing.Point(3, 6);
            this.lblPLCType.Name = "lblPLCType";
            this.lblPLCType.Text = "PLC Type";
            // 
            // cbPLCType
            // 
            this.cbPLCType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPLCType.Location = new System.Drawing.Point(115, 3);
            this.cbPLCType.Name = "cbPLCType";
            this.cbPLCType.Size = new System.Drawing.Size(150, 21);
            this.cbPLCType.SelectedIndexChanged += new System.EventHandler(this.cbPLCType_SelectedIndexChanged);
            // 
            // ctlChannelAddress
            // 
            this.Controls.Add(this.lblPLCType);
            this.Controls.Add(this.cbPLCType);
            this.Name = "ctlChannelAddress";
            this.Size = new System.Drawing.Size(275, 30);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblPLCType;
        private System.Windows.Forms.ComboBox cbPLCType;
    }
}
