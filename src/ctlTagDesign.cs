using System;
using System.Windows.Forms;

namespace MitsubishiFX3UEthernet
{
    /// <summary>
    /// Designs a tag: its name, address, data type and client access.
    /// </summary>
    public partial class ctlTagDesign : UserControl
    {
        private readonly ATDriver driver;
        /// <summary>
        /// Set while the fields are filled from the driver, so that nothing is written back then.
        /// </summary>
        private bool filling = true;

        public ctlTagDesign(ATDriver driver)
        {
            InitializeComponent();
            this.driver = driver;
            txtTagName.Text = driver.TagNameDesignMode;
            txtTagAddress.Text = driver.TagAddressDesignMode;
            cbTagType.SelectedItem = driver.TagTypeDesignMode;
            cbClientAccess.SelectedItem = driver.TagClientAccessDesignMode;
            filling = false;
        }

        private void Field_Changed(object sender, EventArgs e)
        {
            if (filling) return;
            driver.TagNameDesignMode = txtTagName.Text;
            driver.TagAddressDesignMode = txtTagAddress.Text;
            driver.TagTypeDesignMode = cbTagType.SelectedItem as string;
            driver.TagClientAccessDesignMode = cbClientAccess.SelectedItem as string;
        }
    }
}
