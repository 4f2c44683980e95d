// Stand-in for the host's types. The host is an HMI server that loads driver DLLs; it is not part of
// this project and is not rebuilt here. These types hold only what the driver and the example host use.
using System.Windows.Forms;

namespace ATDriver_Server
{
    /// <summary>
    /// The members of a driver that the example host calls.
    /// </summary>
    public interface IATDriver
    {
        string ChannelName { get; set; }
        string ChannelAddress { get; set; }
        string DeviceName { get; set; }
        string DeviceID { get; set; }
        string TagName { get; set; }
        string TagAddress { get; set; }
        string TagType { get; set; }

        string DeviceNameDesignMode { get; set; }
        string DeviceIDDesignMode { get; set; }
        string TagNameDesignMode { get; set; }
        string TagAddressDesignMode { get; set; }
        string TagTypeDesignMode { get; set; }
        string TagClientAccessDesignMode { get; set; }

        UserControl ctlChannelAddress { get; }
        UserControl ctlDeviceDesign { get; }
        UserControl ctlTagDesign { get; }

        bool Connect();
        bool Disconnect();
        void Dispose();
        SendPack Read();
        string Write(SendPack sp);
    }

    /// <summary>
    /// One tag value passed between the host and a driver.
    /// </summary>
    public class SendPack
    {
        public string ChannelAddress { get; set; }
        public string DeviceID { get; set; }
        public string TagAddress { get; set; }
        public string TagType { get; set; }
        public string Value { get; set; }
    }

    public enum ErrorCodes
    {
    }

    public enum ATDriverTypes
    {
        DLL
    }
}
