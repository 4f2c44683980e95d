namespace MitsubishiFX3UEthernet
{
    partial class ctlTagDesign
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
            this.lblTagName = new System.Windows.Forms.Label();
            this.txtTagName = new System.Windows.Forms.TextBox();
            this.lblTagAddress = new System.Windows.Forms.Label();
            this.txtTagAddress = new System.Windows.Forms.TextBox();
            this.lblTagType = new System.Windows.Forms.Label();
            this.cbTagType = new System.Windows.Forms.ComboBox();
            this.lblClientAccess = new System.Windows.Forms.Label();
            this.cbClientAccess = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // lblTagName
            // 
            this.lblTagName.AutoSize = true;
            this.lblTagName.Location = new System.Drawing.Point(3, 6);
            this.lblTagName.Name = "lblTagName";
            this.lblTagName.Text = "Tag Name";
            // 
            // txtTagName
            // 
            this.txtTagName.Location = new System.Drawing.Point(115, 3);
            this.txtTagName.Name = "txtTagName";
            this.txtTagName.Size = new System.Drawing.Size(150, 20);
            this.txtTagName.TextChanged += new System.EventHandler(this.Field_Changed);
            // 
            // lblTagAddress
            // 
            this.lblTagAddress.AutoSize = true;
            this.lblTagAddress.Location = new System.Drawing.Point(3, 32);
            this.lblTagAddress.Name = "lblTagAddress";
            this.lblTagAddress.Text = "Address";
            // 
            // txtTagAddress
            // 
            this.txtTagAddress.Location = new System.Drawing.Point(115, 29);
            this.txtTagAddress.Name = "txtTagAddress";
            this.txtTagAddress.Size = new System.Drawing.Size(150, 20);
            this.txtTagAddress.TextChanged += new System.EventHandler(this.Field_Changed);
            // 
            // lblTagType
            // 
            this.lblTagType.AutoSize = true;
            this.lblTagType.Location = new System.Drawing.Point(3, 58);
            this.lblTagType.Name = "lblTagType";
            this.lblTagType.Text = "Data Type";
            // 
            // cbTagType
            // 
            this.cbTagType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTagType.Items.AddRange(new object[] {
            "Bool",
            "Word",
            "Short",
            "DWord",
            "Long",
            "Float",
            "Double"});
            this.cbTagType.Location = new System.Drawing.Point(115, 55);
            this.cbTagType.Name = "cbTagType";
            this.cbTagType.Size = new System.Drawing.Size(150, 20);
            this.cbTagType.SelectedIndexChanged += new System.EventHandler(this.Field_Changed);
            // 
            // lblClientAccess
            // 
            this.lblClientAccess.AutoSize = true;
            this.lblClientAccess.Location = new System.Drawing.Point(3, 84);
            this.lblClientAccess.Name = "lblClientAccess";
            this.lblClientAccess.Text = "Client Access";
            // 
            // cbClientAccess
            // 
            this.cbClientAccess.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbClientAccess.Items.AddRange(new object[] {
            "Read Only",
            "Read/Write"});
            this.cbClientAccess.Location = new System.Drawing.Point(115, 81);
            this.cbClientAccess.Name = "cbClientAccess";
            this.cbClientAccess.Size = new System.Drawing.Size(150, 20);
            this.cbClientAccess.SelectedIndexChanged += new System.EventHandler(this.Field_Changed);
            // 
            // ctlTagDesign
            // 
            this.Controls.Add(this.lblTagName);
            this.Controls.Add(this.txtTagName);
            this.Controls.Add(this.lblTagAddress);
            this.Controls.Add(this.txtTagAddress);
            this.Controls.Add(this.lblTagType);
            this.Controls.Add(this.cbTagType);
            this.Controls.Add(this.lblClientAccess);
            this.Controls.Add(this.cbClientAccess);
            this.Name = "ctlTagDesign";
            this.Size = new System.Drawing.Size(275, 111);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblTagName;
        private System.Windows.Forms.TextBox txtTagName;
        private System.Windows.Forms.Label lblTagAddress;
        private System.Windows.Forms.TextBox txtTagAddress;
        private System.Windows.Forms.Label lblTagType;
        private System.Windows.Forms.ComboBox cbTagType;
        private System.Windows.Forms.Label lblClientAccess;
        private System.Windows.Forms.ComboBox cbClientAccess;
    }
}
