/*
 * Lists the driver's PLC types in a drop-down, preselects the current ChannelAddress and writes
 * each new selection back to the driver.
 */
using System;
using System.Windows.Forms;

namespace MitsubishiFX3UEthernet
{
    /// <summary>
    /// Picks the PLC type of a channel from the driver's PLCTypeSource.
    /// </summary>
    public partial class ctlChannelAddress : UserControl
    {
        private readonly ATDriver driver;

        public ctlChannelAddress(ATDriver driver)
        {
            InitializeComponent();
            this.driver = driver;
            cbPLCType.Items.AddRange(driver.PLCTypeSource.ToArray());
            // The handler is already wired, so a match here raises it and writes the same value
            // back.
            cbPLCType.SelectedItem = driver.ChannelAddress;
        }

        private void cbPLCType_SelectedIndexChanged(object sender, EventArgs e)
        {
            driver.ChannelAddress = cbPLCType.SelectedItem as string;
        }
    }
}
