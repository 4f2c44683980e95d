using System;
using System.Windows.Forms;

namespace MitsubishiFX3UEthernet
{
    /// <summary>
    /// Designs a device: its name and the DeviceID "ip|port|timeout|blockDelay|blockSetting" that
    /// Read parses.
    /// </summary>
    public partial class ctlDeviceDesign : UserControl
    {
        private readonly ATDriver driver;
        /// <summary>
        /// Set while the fields are filled from the driver, so that no half-filled DeviceID is
        /// written back.
        /// </summary>
        private bool filling = true;

        public ctlDeviceDesign(ATDriver driver)
        {
            InitializeComponent();
            this.driver = driver;
            txtDeviceName.Text = driver.DeviceNameDesignMode;
            string[] deviceId = (driver.DeviceIDDesignMode ?? "").Split('|');
            if (deviceId.Length >= 5)
            {
                txtIpAddress.Text = deviceId[0];
                txtPort.Text = deviceId[1];
                txtTimeout.Text = deviceId[2];
                txtBlockDelay.Text = deviceId[3];
                txtBlockSetting.Text = deviceId[4];
            }
            filling = false;
        }

        private void Field_Changed(object sender, EventArgs e)
        {
            if (filling) return;
            driver.DeviceNameDesignMode = txtDeviceName.Text;
            driver.DeviceIDDesignMode = String.Join("|", txtIpAddress.Text, txtPort.Text, txtTimeout.Text, txtBlockDelay.Text, txtBlockSetting.Text);
        }
    }
}
