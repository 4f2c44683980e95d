namespace MitsubishiFX3UEthernet
{
    partial class ctlDeviceDesign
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
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.txtDeviceName = new System.Windows.Forms.TextBox();
            this.lblIpAddress = new System.Windows.Forms.Label();
            this.txtIpAddress = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.txtTimeout = new System.Windows.Forms.TextBox();
            this.lblBlockDelay = new System.Windows.Forms.Label();
            this.txtBlockDelay = new System.Windows.Forms.TextBox();
            this.lblBlockSetting = new System.Windows.Forms.Label();
            this.txtBlockSetting = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.AutoSize = true;
            this.lblDeviceName.Location = new System.Drawing.Point(3, 6);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.Text = "Device Name";
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.Location = new System.Drawing.Point(115, 3);
            this.txtDeviceName.Name = "txtDeviceName";
            this.txtDeviceName.Size = new System.Drawing.Size(150, 20);
            this.txtDeviceName.TextChanged += new System.EventHandler(this.Field_Changed);
            // 
            // lblIpAddress
            // 
            this.lblIpAddress.AutoSize = true;
            this.lblIpAddress.Location = new System.Drawing.Point(3, 32);
            this.lblIpAddress.Name = "lblIpAddress";
            this.lblIpAddress.Text = "IP Address";
            // 
            // txtIpAddress
            // 
            this.txtIpAddress.Location = new System.Drawing.Point(115, 29);
            this.txtIpAddress.Name = "txtIpAddress";
            this.txtIpAddress.Size = new System.Drawing.Size(150, 20);
            this.txtIpAddress.TextChanged += new System.EventHandler(this.Field_Changed);
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(3, 58);
            this.lblPort.Name = "lblPort";
            this.lblPort.Text = "Port";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(115, 55);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(150, 20);
            this.txtPort.TextChanged += new System.EventHandler(this.Field_Changed);
            // 
            // lblTimeout
            // 
            this.lblTimeout.AutoSize = true;
            this.lblTimeout.Location = new System.Drawing.Point(3, 84);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Text = "Timeout (ms)";
            // 
            // txtTimeout
            // 
            this.txtTimeout.Location = new System.Drawing.Point(115, 81);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Size = new System.Drawing.Size(150, 20);
            this.txtTimeout.TextChanged += new System.EventHandler(this.Field_Changed);
            // 
            // lblBlockDelay
            // 
            this.lblBlockDelay.AutoSize = true;
            this.lblBlockDelay.Location = new System.Drawing.Point(3, 110);
            this.lblBlockDelay.Name = "lblBlockDelay";
            this.lblBlockDelay.Text = "Block Delay (ms)";
            // 
            // txtBlockDelay
            // 
            this.txtBlockDelay.Location = new System.Drawing.Point(115, 107);
            this.txtBlockDelay.Name = "txtBlockDelay";
            this.txtBlockDelay.Size = new System.Drawing.Size(150, 20);
            this.txtBlockDelay.TextChanged += new System.EventHandler(this.Field_Changed);
            // 
            // lblBlockSetting
            // 
            this.lblBlockSetting.AutoSize = true;
            this.lblBlockSetting.Location = new System.Drawing.Point(3, 136);
            this.lblBlockSetting.Name = "lblBlockSetting";
            this.lblBlockSetting.Text = "Block Setting";
            // 
            // txtBlockSetting
            // 
            this.txtBlockSetting.Location = new System.Drawing.Point(115, 133);
            this.txtBlockSetting.Name = "txtBlockSetting";
            this.txtBlockSetting.Size = new System.Drawing.Size(150, 20);
            this.txtBlockSetting.TextChanged += new System.EventHandler(this.Field_Changed);
            // 
            // ctlDeviceDesign
            // 
            this.Controls.Add(this.lblDeviceName);
            this.Controls.Add(this.txtDeviceName);
            this.Controls.Add(this.lblIpAddress);
            this.Controls.Add(this.txtIpAddress);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.lblTimeout);
            this.Controls.Add(this.txtTimeout);
            this.Controls.Add(this.lblBlockDelay);
            this.Controls.Add(this.txtBlockDelay);
            this.Controls.Add(this.lblBlockSetting);
            this.Controls.Add(this.txtBlockSetting);
            this.Name = "ctlDeviceDesign";
            this.Size = new System.Drawing.Size(275, 163);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblDeviceName;
        private System.Windows.Forms.TextBox txtDeviceName;
        private System.Windows.Forms.Label lblIpAddress;
        private System.Windows.Forms.TextBox txtIpAddress;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label lblTimeout;
        private System.Windows.Forms.TextBox txtTimeout;
        private System.Windows.Forms.Label lblBlockDelay;
        private System.Windows.Forms.TextBox txtBlockDelay;
        private System.Windows.Forms.Label lblBlockSetting;
        private System.Windows.Forms.TextBox txtBlockSetting;
    }
}
