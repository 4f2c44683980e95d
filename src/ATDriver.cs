/*
 * Reads and writes single tags on PLCs over Ethernet, keeping one BlockReader per distinct device
 * configuration string and a shared list of protocol clients. Read and Write both split DeviceID
 * into endpoint and timing settings. Each makes sure a BlockReader with that exact DeviceID
 * exists, then hands the tag access to it. Read first reconciles the reader list: a reader for the
 * same channel and device whose endpoint changed is disposed and dropped, and one whose settings
 * changed is reinitialised in place. The tag context properties (ChannelName, DeviceName,
 * DeviceID, TagAddress, TagType) must be set before each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MitsubishiFX3UEthernet
{
    public class ATDriver : ATDriver_Server.IATDriver, IDisposable
    {
        public List<string> PLCTypeSource
        {
            get;
            private set;
        }
        public ATDriver_Server.ErrorCodes Error
        {
            get; set;
        }
        public ATDriver_Server.ATDriverTypes ATDriverType
        {
            get => ATDriver_Server.ATDriverTypes.DLL;
        }

        public string ChannelName { get; set; }
        public string ChannelAddress { get; set; }
        public string DeviceName { get; set; }
        public string DeviceID { get; set; }
        public string TagName { get; set; }
        public string TagAddress { get; set; }
        public string TagType { get; set; }
        public string TagClientAccess { get; set; }
        public string TagDescription { get; set; }

        public string DeviceNameDesignMode { get; set; }
        public string DeviceIDDesignMode { get; set; }
        public string TagNameDesignMode { get; set; }
        public string TagAddressDesignMode { get; set; }
        public string TagTypeDesignMode { get; set; }
        public string TagClientAccessDesignMode { get; set; }

        
        /// <summary>
        /// Each get builds a new control bound to this driver, so two reads of the property give
        /// two different controls.
        /// </summary>
        public UserControl ctlChannelAddress => new ctlChannelAddress(this);
        public UserControl ctlDeviceDesign => new ctlDeviceDesign(this);
        public UserControl ctlTagDesign => new ctlTagDesign(this);

        /// <summary>
        /// Holds one reader per distinct DeviceID string; Read and Write add, replace and
        /// reinitialise entries under EditLock.
        /// </summary>
        private List<BlockReader> blockReaders = new List<BlockReader>();
        /// <summary>
        /// Passed to every BlockReader created here; Disconnect closes each entry, and Read removes
        /// the client of any reader it disposes.
        /// </summary>
        private List<McProtocolTcp> clients = new List<McProtocolTcp>();

        public object EditLock { get; set; } = new object();
        System.Timers.Timer checkTimer;

        /// <summary>
        /// Set for the duration of Read; a Read that starts while it is set returns null at once
        /// instead of waiting.
        /// </summary>
        bool isBusy = false;
        public ATDriver()
        {
            PLCTypeSource = new List<string>()
            {
                "QnA Series",
                "FX3U"
            };
        }
        public bool Connect()
        {

            return true;
        }

        /// <summary>
        /// Swallows each exception so that one failing close does not stop the rest, and returns
        /// true in every case.
        /// </summary>
        public bool Disconnect()
        {
            foreach (var it in clients)
            {
                try
                {
                    it.Close();

                }
                catch { };
            }            
            return true;
        }

        /// <summary>
        /// Stops and releases the timer if one is set, then closes the clients; any exception is
        /// swallowed, so disposal does not throw.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (checkTimer != null)
                {
                    checkTimer.Enabled = false;
                    checkTimer.Dispose();
                    checkTimer = null;
                }
                Disconnect();
            }
            catch { };
        }

        /// <summary>
        /// Returns a SendPack that echoes the request with Value filled in, or null when a read is
        /// already running, DeviceID does not parse, the tag cannot be taken from the block, or any
        /// exception occurs.
        /// </summary>
        public ATDriver_Server.SendPack Read()
        {
            LicenseManagement.Instance.Start();
            if (isBusy) return null;
            isBusy = true;
            try
            {
                ATDriver_Server.SendPack sp = new ATDriver_Server.SendPack();
                sp.ChannelAddress = this.ChannelAddress;
                sp.DeviceID = this.DeviceID;
                sp.TagAddress = this.TagAddress;
                sp.TagType = this.TagType;

                // DeviceID holds five '|'-separated fields: IP address, port, send/receive
                // timeout, block delay and block setting. With fewer than five fields the indexing
                // throws, the catch handles it, and Read returns null.
                string[] deviceId = this.DeviceID.Split('|');
                string ipAddress = deviceId[0];
                UInt16 port;
                if (!UInt16.TryParse(deviceId[1], out port))
                    return null;
                UInt32 SendReceiveTimeout;
                if (!UInt32.TryParse(deviceId[2], out SendReceiveTimeout))
                    return null;
                UInt32 BlockDelayTime;
                // A missing or non-numeric delay leaves 0, and any value below 10 becomes 100;
                // with a port field of 5000, timeout 3000 and delay 5, the reader gets port 5000,
                // timeout 3000 and delay 100.
                UInt32.TryParse(deviceId[3], out BlockDelayTime);
                BlockDelayTime = BlockDelayTime < 10 ? 100 : BlockDelayTime;

                string blockSetting = deviceId[4];

                // Finds a reader for this channel and device whose IP, port or channel address no
                // longer match. It cannot be reused, so it is taken out of the list under the
                // lock, disposed, and its client is dropped from the shared list.
                var iChannel = blockReaders.FindIndex(x => x.ChannelName == this.ChannelName && x.DeviceName == this.DeviceName && (x.IpAddress != ipAddress || x.Port != port || x.ChannelAddress != this.ChannelAddress));
                if (iChannel != -1)
                {
                    var tempBlockReader = blockReaders[iChannel];
                    lock (EditLock)
                    {
                        blockReaders.RemoveAt(iChannel);
                    }
                    tempBlockReader.Dispose();
                    clients.Remove(tempBlockReader.Client);
                }
                
                // If only the block setting, timeout or block delay changed, the existing reader is
                // reinitialised in place. DeviceId is updated first so that the DeviceID lookups
                // below find it.
                iChannel = blockReaders.FindIndex(x => x.ChannelName == this.ChannelName
                && x.DeviceName == this.DeviceName
                && x.DeviceId != this.DeviceID);
                if (iChannel != -1)
                {
                    lock (EditLock)
                    {
                        blockReaders[iChannel].DeviceId = this.DeviceID;
                        blockReaders[iChannel].Initialize(this.DeviceID);
                    }
                }

                // Creates the reader on the first use of this exact DeviceID string, passing the
                // shared clients list and the parsed settings.
                if (blockReaders.FirstOrDefault(x => x.DeviceId == this.DeviceID) == null)
                {
                    lock (EditLock)
                    {
                        blockReaders.Add(new BlockReader(this.DeviceID, this.ChannelName, this.ChannelAddress, clients, ipAddress, port, (int)SendReceiveTimeout, (int)BlockDelayTime, blockSetting) { DeviceName = this.DeviceName });
                    }
                }

                BlockReader blockReader = blockReaders.FirstOrDefault(x => x.DeviceId == this.DeviceID);
                blockReader.ReadBlock();
                string Value;
                if (blockReader.Get(sp.TagAddress, sp.TagType, out Value))
                    sp.Value = Value;
                else
                    return null;
                    

                return sp;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return null;
            }
            finally
            {
                // Cleared on every exit path, including early returns and exceptions, so a failed
                // read does not block later ones.
                isBusy = false;
            }
        }

        /// <summary>
        /// Returns "Good" or "Bad" according to the reader's Write result, null when the port or
        /// timeout fails to parse, and "Write error." on any exception, including a DeviceID with
        /// fewer than five fields.
        /// </summary>
        public string Write(ATDriver_Server.SendPack sp)
        {
            try
            {
                string[] deviceId = this.DeviceID.Split('|');
                string ipAddress = deviceId[0];
                UInt16 port;
                if (!UInt16.TryParse(deviceId[1], out port))
                    return null;
                UInt32 SendReceiveTimeout;
                if (!UInt32.TryParse(deviceId[2], out SendReceiveTimeout))
                    return null;
                UInt32 BlockDelayTime;
                UInt32.TryParse(deviceId[3], out BlockDelayTime);
                BlockDelayTime = BlockDelayTime < 10 ? 100 : BlockDelayTime;
                string blockSetting = deviceId[4];

                // Unlike Read, this only creates a reader when none matches DeviceID; existing
                // readers for the device are used as they stand.
                if (blockReaders.FirstOrDefault(x => x.DeviceId == this.DeviceID) == null)
                {
                    lock (EditLock)
                    {
                        blockReaders.Add(new BlockReader(this.DeviceID, this.ChannelName, this.ChannelAddress, clients, ipAddress, port, (int)SendReceiveTimeout, (int)BlockDelayTime, blockSetting) { DeviceName = this.DeviceName });
                    }
                }

                BlockReader blockReader = blockReaders.FirstOrDefault(x => x.DeviceId == this.DeviceID);
                if (!blockReader.Write(sp.TagAddress, sp.TagType, sp.Value))
                    return "Bad";


                return "Good";
            }
            catch
            {
                return "Write error.";
            }          
        }

        
    }
}
