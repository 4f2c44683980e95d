/*
 * Drives the driver's design-time WinForms controls. Each test sets driver properties, checks that
 * the matching child controls show them, then edits the controls and checks that the driver
 * properties follow. The device test then builds a second driver from the edited device ID and
 * reads a word from a simulator, which shows the edit can be used and is not just stored.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PlcSimulator;
using Xunit;

namespace MitsubishiFX3UEthernet.Tests
{
    /// <summary>
    /// The design controls show what the driver holds and hand edits back to it.
    /// </summary>
    public class DesignControlTests
    {
        private static T Field<T>(Control control, string name) where T : Control
        {
            // Searches only the control's direct children by name and takes the first match. A
            // missing name throws on the empty result, and a control of another type fails the
            // cast.
            return (T)control.Controls.Find(name, false)[0];
        }

        [Fact]
        public void ChannelAddressPicksThePlcType()
        {
            var driver = new ATDriver { ChannelAddress = "FX3U" };
            var plcType = Field<ComboBox>(driver.ctlChannelAddress, "cbPLCType");
            // The combo box must list exactly the driver's PLC type source, in the same order.
            Assert.Equal(driver.PLCTypeSource, plcType.Items.Cast<string>());
            Assert.Equal("FX3U", plcType.SelectedItem);
            plcType.SelectedItem = "QnA Series";
            Assert.Equal("QnA Series", driver.ChannelAddress);
        }

        [Fact]
        public void DeviceDesignMakesADeviceIdThatReads()
        {
            var simulator = new Simulator(0);
            simulator.Words["D"][7] = 42;
            var driver = new ATDriver { DeviceNameDesignMode = "Device1", DeviceIDDesignMode = "127.0.0.1|5020|1000|100|D-0-0-10" };
            UserControl design = driver.ctlDeviceDesign;
            Assert.Equal("Device1", Field<TextBox>(design, "txtDeviceName").Text);
            Assert.Equal("D-0-0-10", Field<TextBox>(design, "txtBlockSetting").Text);

            Field<TextBox>(design, "txtDeviceName").Text = "Device2";
            // Editing the port box rewrites only the second field of the pipe-separated device ID.
            // The host, timeout, block delay and block setting stay as they were.
            Field<TextBox>(design, "txtPort").Text = simulator.Port.ToString();
            Assert.Equal("Device2", driver.DeviceNameDesignMode);
            Assert.Equal(String.Format("127.0.0.1|{0}|1000|100|D-0-0-10", simulator.Port), driver.DeviceIDDesignMode);

            var reader = DriverTests.NewDriver("FX3U", driver.DeviceIDDesignMode);
            // A fresh driver reads D7 through the edited ID, so the new port reaches the
            // simulator, which holds 42 there.
            Assert.Equal("42", DriverTests.Read(reader, "D7", "Word"));
            reader.Dispose();
        }

        [Fact]
        public void TagDesignEditsTheTag()
        {
            var driver = new ATDriver { TagNameDesignMode = "Speed", TagAddressDesignMode = "D10", TagTypeDesignMode = "Float", TagClientAccessDesignMode = "Read Only" };
            UserControl design = driver.ctlTagDesign;
            Assert.Equal("Speed", Field<TextBox>(design, "txtTagName").Text);
            Assert.Equal("D10", Field<TextBox>(design, "txtTagAddress").Text);
            Assert.Equal("Float", Field<ComboBox>(design, "cbTagType").SelectedItem);
            Assert.Equal("Read Only", Field<ComboBox>(design, "cbClientAccess").SelectedItem);

            Field<TextBox>(design, "txtTagAddress").Text = "M3";
            Field<ComboBox>(design, "cbTagType").SelectedItem = "Bool";
            Field<ComboBox>(design, "cbClientAccess").SelectedItem = "Read/Write";
            // The name box was not edited, so the name must stay as set.
            Assert.Equal("Speed", driver.TagNameDesignMode);
            Assert.Equal("M3", driver.TagAddressDesignMode);
            Assert.Equal("Bool", driver.TagTypeDesignMode);
            Assert.Equal("Read/Write", driver.TagClientAccessDesignMode);
        }
    }
}
