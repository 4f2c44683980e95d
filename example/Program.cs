/*
 * Runs the driver from the command line through IATDriver alone, in one of two modes. With the
 * single argument design it hosts the driver's design controls and echoes the properties they set.
 * Otherwise it sets the channel and device from the first two arguments and connects. It then
 * handles each later argument as a tag, reusing the same driver, and finally disconnects and
 * disposes it.
 */
using System;
using System.Windows.Forms;
using ATDriver_Server;
using MitsubishiFX3UEthernet;

namespace Example
{
    /// <summary>
    /// Does the host's part: loads the driver, sets a channel and a device, reads the tags given and
    /// writes those given with a value.
    /// Usage: Example.exe PLCType "ip|port|timeout|blockDelay|blockSetting" Address:Type[=Value] ...
    ///        Example.exe design
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for the design window.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "design")
            {
                Design();
                return 0;
            }
            // Exit code 1 marks too few arguments; the design mode and a finished run both return
            // 0.
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Example.exe PLCType \"ip|port|timeout|blockDelay|blockSetting\" Address:Type[=Value] ...");
                Console.WriteLine("       Example.exe design");
                return 1;
            }

            IATDriver driver = new ATDriver();
            driver.ChannelName = "Channel1";
            driver.ChannelAddress = args[0];
            driver.DeviceName = "Device1";
            driver.DeviceID = args[1];
            driver.Connect();
            for (int i = 2; i < args.Length; i++)
            {
                // Only the first '=' splits, so a value may itself hold '='; D100:Short=5 gives
                // D100:Short and 5.
                string[] tagAndValue = args[i].Split(new[] { '=' }, 2);
                string[] tag = tagAndValue[0].Split(':');
                driver.TagName = tag[0];
                // The address doubles as the tag name, and with no :Type part the tag is read as
                // Word.
                driver.TagAddress = tag[0];
                driver.TagType = tag.Length > 1 ? tag[1] : "Word";

                // The read comes before any write, so the printed value is the one held before
                // this argument's write.
                SendPack read = driver.Read();
                Console.WriteLine(read == null ? String.Format("{0} ({1}): Read gave null", driver.TagAddress, driver.TagType)
                    : String.Format("{0} ({1}) = {2}", driver.TagAddress, driver.TagType, read.Value));
                if (tagAndValue.Length > 1)
                {
                    // The write pack copies the channel, device and tag that the driver holds at
                    // this point.
                    var write = new SendPack { ChannelAddress = driver.ChannelAddress, DeviceID = driver.DeviceID, TagAddress = driver.TagAddress, TagType = driver.TagType, Value = tagAndValue[1] };
                    Console.WriteLine(String.Format("{0} ({1}) <- {2}: {3}", driver.TagAddress, driver.TagType, write.Value, driver.Write(write) ?? "null"));
                }
            }
            driver.Disconnect();
            driver.Dispose();
            return 0;
        }

        /// <summary>
        /// Shows the driver's three design controls in one window, as the host's design dialogs
        /// would, and prints what they set when the window closes.
        /// </summary>
        private static void Design()
        {
            IATDriver driver = new ATDriver();
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.AddRange(new Control[] { driver.ctlChannelAddress, driver.ctlDeviceDesign, driver.ctlTagDesign });
            var form = new Form { Text = "Design", Width = 320, Height = 400 };
            form.Controls.Add(panel);
            // Run blocks until the window closes, and only then are the properties printed.
            Application.Run(form);

            Console.WriteLine("ChannelAddress = " + driver.ChannelAddress);
            Console.WriteLine("DeviceNameDesignMode = " + driver.DeviceNameDesignMode);
            Console.WriteLine("DeviceIDDesignMode = " + driver.DeviceIDDesignMode);
            Console.WriteLine("TagNameDesignMode = " + driver.TagNameDesignMode);
            Console.WriteLine("TagAddressDesignMode = " + driver.TagAddressDesignMode);
            Console.WriteLine("TagTypeDesignMode = " + driver.TagTypeDesignMode);
            Console.WriteLine("TagClientAccessDesignMode = " + driver.TagClientAccessDesignMode);
            driver.Dispose();
        }
    }
}
