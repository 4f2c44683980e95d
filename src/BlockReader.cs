/*
 * Caches blocks of PLC device memory and answers tag reads and writes through a McProtocolTcp
 * client, which it looks up by IP address and port in a list the caller passes in. Initialize
 * turns the '/'-separated BlockSetting into ReadRange blocks and adds a client to that list when
 * none matches. ReadBlock is called repeatedly. It reconnects no more often than Timeout allows,
 * refills each valid block's buffer no more often than ReadBlockRate allows, and flags whether
 * each block succeeded. Get answers a tag from a block that covers it and otherwise reads the PLC
 * directly. Write always goes straight to the PLC. All device reads and writes in this class run
 * under rwlocker.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MitsubishiFX3UEthernet
{
    public class BlockReader : IDisposable
    {
        /// <summary>
        /// The caller's list of clients. This class only searches it and adds to it, in Initialize,
        /// so readers given the same list with the same address and port end up using one client.
        /// </summary>
        private List<McProtocolTcp> clients;
        public string DeviceId { get; set; }
        public string ChannelName { get; set; }
        /// <summary>
        /// 등록된 driver 에서 설정된 값
        /// </summary>
        public string ChannelAddress { get; set; }
        /// <summary>
        /// Device instance Name
        /// </summary>
        public string DeviceName { get; set; }
        public string IpAddress { get; set; }
        public int Port { get; set; }
        /// <summary>
        /// Milliseconds. It is passed to a new client and is also the minimum gap between
        /// connection attempts in ReadBlock and Get.
        /// </summary>
        public int Timeout { get; set; }
        /// <summary>
        /// The minimum number of milliseconds between two block polls in ReadBlock. At 0, every
        /// call polls.
        /// </summary>
        public int ReadBlockRate { get; set; }
        /// <summary>
        /// Blocks are separated by '/', and each block is split on '-' into the four fields that
        /// ReadRange parses.
        /// </summary>
        public string BlockSetting { get; set; }
        /// <summary>
        /// MinValue makes the first ReadBlock poll at once, whatever ReadBlockRate is.
        /// </summary>
        public DateTime LastReadTime { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// Searches the list on every access, so it is null until a client with this exact
        /// IpAddress and Port exists, and changing either property retargets it.
        /// </summary>
        public McProtocolTcp Client { get => clients.FirstOrDefault(x => x.IpAddress == this.IpAddress && x.PortNumber == this.Port); }
        public List<ReadRange> ReadRanges { get; set; }
        public bool IsReadBlockSuccess { get; set; }
        /// <summary>
        /// Starts at DateTime's default, MinValue, so the first connection attempt is never
        /// throttled.
        /// </summary>
        public DateTime LastConnectTime { get; set; }
        /// <summary>
        /// Sets the number of connection passes in ReadBlock, the read attempts per block, and the
        /// direct-read attempts in Get. It is also the failure threshold that tryNext is compared
        /// against.
        /// </summary>
        public int MaxReadBlockTryCount { get; set; } = 1;
        /// <summary>
        /// Serialises this reader's device reads and writes between ReadBlock, Get and Write.
        /// Client.Open runs outside it.
        /// </summary>
        public object rwlocker = new object();
        /// <summary>
        /// Every field is assigned before Initialize runs, because Initialize reads BlockSetting,
        /// ChannelAddress, IpAddress, Port and Timeout. DeviceName is left unset.
        /// </summary>
        public BlockReader(string deviceId, string channelName, string channelAddress, List<McProtocolTcp> clients, string ipAddress, int port, int timeout, int readBlockRate, string blockSetting)
        {
            this.DeviceId = deviceId;
            this.ChannelName = channelName;
            this.ChannelAddress = channelAddress;
            this.clients = clients;
            this.IpAddress = ipAddress;
            this.Port = port;
            this.Timeout = timeout;
            this.ReadBlockRate = readBlockRate;
            this.BlockSetting = blockSetting;
            this.LastReadTime = DateTime.MinValue;
            this.Initialize();
        }

        /// <summary>
        /// Rebuilds the blocks and makes sure a client exists, so it can be called again to apply
        /// new settings. A non-blank deviceId must hold at least five '|'-separated fields: IP,
        /// port, timeout, rate and block setting. Without a deviceId, the current properties are
        /// used unchanged.
        /// </summary>
        public void Initialize(string deviceId = null)
        {
            if (!string.IsNullOrWhiteSpace(deviceId))
            {
                this.DeviceId = deviceId;
                string[] properties = this.DeviceId.Split('|');
                string ipAddress = properties[0];
                // int.TryParse leaves 0 on text it cannot parse. A bad port field therefore gives
                // port 0, and a bad timeout or rate field gives 0, so reconnecting or polling is
                // attempted on every call.
                int.TryParse(properties[1], out int port);
                int.TryParse(properties[2], out int timeout);
                int.TryParse(properties[3], out int readBlockRate);
                string blockSetting = properties[4];

                this.IpAddress = ipAddress;
                this.Port = port;
                this.Timeout = timeout;
                this.ReadBlockRate = readBlockRate;
                this.BlockSetting = blockSetting;
            } 
            // The new blocks start with IsReadSuccess false, so Get returns false for any tag they
            // cover until ReadBlock succeeds.
            this.ReadRanges = new List<ReadRange>();
            // The new blocks hold nothing yet, so the next ReadBlock polls them at once.
            this.LastReadTime = DateTime.MinValue;
            // BlockSetting must not be null here. An empty piece, such as the one after a trailing
            // '/', becomes a block with the wrong number of fields and stays invalid.
            string[] blockSettings = this.BlockSetting.Split('/');
            foreach (string blocksetting in blockSettings)
                this.ReadRanges.Add(new ReadRange(blocksetting, this.ChannelAddress));

            // A client is added only when none matches. An existing client keeps its frame and
            // timeout even when this reader's ChannelAddress or Timeout differ.
            if(this.Client == null)
            {
                // The comparison is exact and case-sensitive. Only "QnA Series" gets the 3E frame,
                // and FX3U, A Series and any other text get the 1E frame.
                switch (this.ChannelAddress)
                {
                    case "FX3U":
                        clients.Add(new McProtocolTcp(IpAddress, Port, MCFrame.MC1E, Timeout));
                        break;
                    case "QnA Series":
                        clients.Add(new McProtocolTcp(IpAddress, Port, MCFrame.MC3E, Timeout));
                        break;
                    case "A Series":
                        clients.Add(new McProtocolTcp(IpAddress, Port, MCFrame.MC1E, Timeout));
                        break;
                    default:
                        clients.Add(new McProtocolTcp(IpAddress, Port, MCFrame.MC1E, Timeout));
                        break;
                }
            }
        }


        /// <summary>
        /// Disposes whichever client Client finds at the moment. The entry remains in the caller's
        /// list, and any exception is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this.Client != null)
                {
                    Client.Dispose();
                    GC.SuppressFinalize(this);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Does nothing when BlockSetting is blank. Otherwise it connects if needed and, once
        /// ReadBlockRate has passed, reads every valid block into its buffer and records per-block
        /// success in IsReadSuccess for Get to check.
        /// </summary>
        public void ReadBlock()
        {
            if (!string.IsNullOrWhiteSpace(BlockSetting))
            {
                bool IsConnected = false;
                if(Client != null)
                {
                    try
                    {
                        // These passes exist only to get connected. Open is retried only after
                        // Timeout ms since the last attempt, so later passes in the same call
                        // usually skip it.
                        for (int i = 0; i < MaxReadBlockTryCount; i++)
                        {
                            if (!Client.IsConnected)
                            {
                                // Throttles reconnects. For example, with Timeout 3000 and the
                                // last attempt one second ago, Open is skipped, the client stays
                                // disconnected, and every block is marked failed below.
                                if ((DateTime.Now - LastConnectTime).TotalMilliseconds > this.Timeout)
                                {
                                    Client.Open();
                                    LastConnectTime = DateTime.Now;
                                }
                            }
                            IsConnected = Client.IsConnected; 
                            if (Client.IsConnected)
                            {
                                IsConnected = true;
                                // When the rate has not yet elapsed, nothing is read and each
                                // block keeps the flag from its last poll.
                                if ((DateTime.Now - LastReadTime).TotalMilliseconds > this.ReadBlockRate)
                                {
                                    foreach (ReadRange readRange in this.ReadRanges)
                                    {
                                        if (!readRange.IsValid) continue;
                                        if (readRange.Count < 1) continue;
                                        // Ends at 0 on success and at MaxReadBlockTryCount or more
                                        // on failure. With a count of 3, two failures then a
                                        // success give 0, which counts as success; three failures
                                        // give 4, and 4 >= 3 counts as failure. With the default
                                        // count of 1, one failure gives 2.
                                        int tryNext = 1;

                                        for (int n = 0; n < MaxReadBlockTryCount; n++)
                                        {
                                            // M and S blocks fill BoolBuffer with Count points.
                                            // All other blocks fill ByteBuffer with Count words,
                                            // and for X and Y that Count has already been
                                            // converted to words by ReadRange.
                                            if (readRange.IsBitDevice)
                                            {
                                                if (readRange.BoolBuffer != null)
                                                {
                                                    lock (rwlocker)
                                                    {
                                                        if (Client.ReadBitDevice(readRange.PlcDeviceType, readRange.From, readRange.Count, readRange.BoolBuffer))
                                                        {
                                                            tryNext = 0;
                                                            break;
                                                        }
                                                        tryNext++;
                                                    }
                                                }
                                                else
                                                {
                                                    // A block with no buffer counts as failed
                                                    // immediately, without a read.
                                                    tryNext = this.MaxReadBlockTryCount;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                lock (rwlocker)
                                                {
                                                    if (readRange.ByteBuffer != null)
                                                    {
                                                        Console.WriteLine(String.Format("Readblock: {0} - {1} - {2} - {3}", readRange.PlcDeviceType, readRange.From, readRange.Count, readRange.ByteBuffer.Length));
                                                        if (Client.ReadBlockDevice(readRange.PlcDeviceType, readRange.From, readRange.Count, readRange.ByteBuffer))
                                                        {
                                                            tryNext = 0;
                                                            break;
                                                        }
                                                        tryNext++;
                                                    }
                                                    else
                                                    {
                                                        tryNext = this.MaxReadBlockTryCount;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // Invalid and empty blocks were skipped above, so their
                                        // flag is not changed here.
                                        if (tryNext >= MaxReadBlockTryCount) readRange.IsReadSuccess = false;
                                        else readRange.IsReadSuccess = true;
                                    }
                                    // Set once after all blocks, whatever the outcome, so a failed
                                    // block is retried only after another full ReadBlockRate.
                                    this.LastReadTime = DateTime.Now;
                                }
                                // A single connected pass is enough, and the remaining passes are
                                // skipped.
                                break;
                            }
                        }
                    }
                    catch
                    {
                        IsConnected = false;
                    }
                }
                // Marks every block stale when connecting fails or a read throws, so Get falls
                // through to returning false instead of serving old values.
                if (!IsConnected)
                {
                    foreach (var readRange in ReadRanges)
                        readRange.IsReadSuccess = false;
                }
            }
        }

        /// <summary>
        /// Returns true with the tag's value as text. Reading may open the connection, under the
        /// same Timeout throttle as ReadBlock.
        /// </summary>
        public bool Get(string tagAddress, string dataType, out string value)
        {
            value = "";
            if(Client != null)
            {
                if (!Client.IsConnected)
                {
                    if ((DateTime.Now - LastConnectTime).TotalMilliseconds > this.Timeout)
                    {
                        Client.Open();
                        LastConnectTime = DateTime.Now;
                    }
                }
                if (Client.IsConnected)
                {
                    try
                    {
                        // Splits the tag into device type and the two start indexes that the block
                        // checks and direct reads below use.
                        McProtocolTcp.GetDeviceType(tagAddress, out PlcDeviceType plcDeviceType, out int startIndex, out int startIndexBits);
                        // Bool gives a length of 0; it takes one point when checking whether the
                        // tag is in range, so the point just past a block is read directly.
                        uint dtWordLen = GetWordLen(dataType);
                        foreach (ReadRange readRange in this.ReadRanges)
                        {
                            if (!readRange.IsValid) continue;
                            if (readRange.IsInRange(tagAddress, Math.Max(dtWordLen, 1)))
                            {
                                // A covering block whose last poll failed answers false at once,
                                // without falling back to a direct read.
                                if (!readRange.IsReadSuccess)
                                    return false;

                                if (readRange.IsBitDevice)
                                {
                                    // The offset from the block start selects the point. For
                                    // example, a block from 100 and a tag index of 105 read
                                    // BoolBuffer[5].
                                    int index = startIndexBits - readRange.From;
                                    if (index > -1 && index < readRange.BoolBuffer.Length)
                                    {
                                        value = readRange.BoolBuffer[index] ? "1" : "0";
                                    }
                                    else
                                        return false;
                                }
                                else
                                {
                                    int index = startIndex - readRange.From;
                                    if (dataType == "Bool")
                                    {
                                        int startBits;
                                        // FX3U numbers X/Y in octal, 8 points to each hex group
                                        // of 16 as in Write, and the block starts at point From.
                                        // For example, startIndex 35 (X23) is point 19, so a
                                        // block from point 16 gives byte 0, bit 3.
                                        if(ChannelAddress == "FX3U")
                                        {
                                            startBits = startIndex / 16 * 8 + startIndex % 16 - readRange.From;
                                        }
                                        else
                                        {
                                            // Other channels number X/Y in true hexadecimal, so
                                            // the point's offset in the block is the tag's offset.
                                            startBits = startIndex - readRange.From;
                                        }
                                        // The point's offset in the block gives byte and bit.
                                        int startBytes = startBits / 8, bit_index = startBits % 8;
                                        // Traces the buffer length and the chosen byte and bit to
                                        // the console.
                                        Console.WriteLine(String.Format("GetBit: {0} - {1} - {2}", readRange.ByteBuffer.Length, startBytes, bit_index));
                                        value = McHelper.GetBitAt(readRange.ByteBuffer, startBytes, bit_index) ? "1" : "0";
                                        return true;
                                    }
                                    // Word offset into the block. The bound requires every word of
                                    // the value to lie in the buffer: for index 2 and a DWord,
                                    // (2+2)*2 = 8 bytes are needed, so a 6-byte buffer answers
                                    // false.
                                    index = startIndexBits - readRange.From;
                                    if (index > -1 && (index + dtWordLen) * 2 <= readRange.ByteBuffer.Length)
                                    {
                                        switch (dataType)
                                        {
                                            case "Word":
                                                // Each value starts at byte index*2 because every
                                                // word is two bytes. All types are decoded with DCAB
                                                // order, and ToString formats with the current
                                                // culture.
                                                value = McHelper.GetWordAt(readRange.ByteBuffer, index * 2, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "Short":
                                                value = McHelper.GetIntAt(readRange.ByteBuffer, index * 2, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "DWord":
                                                value = McHelper.GetDWordAt(readRange.ByteBuffer, index * 2, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "Float":
                                                value = McHelper.GetRealAt(readRange.ByteBuffer, index * 2, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "Long":
                                                value = McHelper.GetDIntAt(readRange.ByteBuffer, index * 2, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "Double":
                                                value = McHelper.GetLRealAt(readRange.ByteBuffer, index * 2, ByteOrder.DCAB).ToString();
                                                return true;
                                            // An unknown data type passes the bound check because
                                            // its length is 0, and then ends here as false.
                                            default:
                                                return false;
                                        }
                                    }
                                    else
                                        return false;
                                }

                            }
                        }
                        // Reached when no covering block returned. It reads just this tag from the
                        // PLC, up to MaxReadBlockTryCount times, and the method returns false
                        // after the last failure.
                        for (int i = 0; i < MaxReadBlockTryCount; i++)
                        {
                            // Only M and S are read as single points, at startIndexBits.
                            if (IsBitDevice(plcDeviceType))
                            {
                                bool[] _buffer = new bool[1];
                                lock (rwlocker)
                                {
                                    if (Client.ReadBitDevice(plcDeviceType, startIndexBits, 1, _buffer))
                                    {
                                        value = _buffer[0] ? "1" : "0";
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // The buffer holds the value's words. An unknown data type gets a
                                // zero-length buffer, asks for 0 words, and then falls to the
                                // default false below.
                                byte[] _buffer = new byte[dtWordLen * 2];
                                lock (rwlocker)
                                {
                                    bool success = false;
                                    if (dataType == "Bool")
                                    {
                                        _buffer = new byte[2];
                                        // On FX3U, aligns to an even 16-bit word pair. For
                                        // example, startIndex 50 gives word 3, which is lowered
                                        // to 2, giving address 16. Other channels read the word
                                        // that holds the point: 50 gives address 48.
                                        int readFrom = startIndex / 16;
                                        if (readFrom % 2 == 1 && ChannelAddress == "FX3U") readFrom--;
                                        readFrom *= 16;
                                        if (ChannelAddress == "FX3U") readFrom /= 2;
                                        success = Client.ReadBlockDevice(plcDeviceType, readFrom, 1, _buffer);
                                    }
                                    else
                                        success = Client.ReadBlockDevice(plcDeviceType, startIndexBits, (int)dtWordLen, _buffer);

                                    if (success)
                                    {
                                        switch (dataType)
                                        {
                                            case "Bool":
                                                // Chooses the byte within the word that was read:
                                                // on FX3U odd word indexes use the second byte, so
                                                // 50 gives byte 1; elsewhere points 8-15 of the word
                                                // do, so 50 gives byte 0. The bit is then taken
                                                // modulo 8: bit 2.
                                                int byte_index = ChannelAddress == "FX3U" ? startIndex / 16 : startIndex % 16 / 8;
                                                if (byte_index % 2 == 1)
                                                    byte_index = 1;
                                                else
                                                    byte_index = 0;

                                                // The point's position in its 16-point group is
                                                // reduced to a bit within the chosen byte.
                                                int bit_index = startIndex % 16;
                                                bit_index %= 8;
                                                value = McHelper.GetBitAt(_buffer, byte_index, bit_index) ? "1" : "0";
                                                return true;
                                            case "Word":
                                                // A direct read fills the buffer from its start, so
                                                // every value is decoded at byte 0 with DCAB order.
                                                value = McHelper.GetWordAt(_buffer, 0, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "Short":
                                                value = McHelper.GetIntAt(_buffer, 0, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "DWord":
                                                value = McHelper.GetDWordAt(_buffer, 0, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "Float":
                                                value = McHelper.GetRealAt(_buffer, 0, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "Long":
                                                value = McHelper.GetDIntAt(_buffer, 0, ByteOrder.DCAB).ToString();
                                                return true;
                                            case "Double":
                                                value = McHelper.GetLRealAt(_buffer, 0, ByteOrder.DCAB).ToString();
                                                return true;
                                            default:
                                                return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, including one from GetDeviceType, is printed to the
                        // console and reported as false.
                        Console.WriteLine(ex.ToString());
                        return false;
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// Only M and S count as bit devices, so X, Y, B and the rest go through word reads.
        /// ReadRange.IsBitDevice applies the same rule, and the two must stay in step.
        /// </summary>
        public bool IsBitDevice(PlcDeviceType plcDeviceType)
        {
            return plcDeviceType == PlcDeviceType.M || plcDeviceType == PlcDeviceType.S;
        }
        /// <summary>
        /// Writes a single tag straight to the PLC under rwlocker. It never reconnects, so a
        /// disconnected client gives false, and a missing client throws inside the try and gives
        /// false. The block buffers are not updated, so Get on a cached tag shows the old value
        /// until the next poll.
        /// </summary>
        public bool Write(string tagAddress, string dataType, string value)
        {
            try
            {
                lock (rwlocker)
                {
                    if (Client.IsConnected)
                    {   
                        McProtocolTcp.GetDeviceType(tagAddress, out PlcDeviceType plcDeviceType, out int startIndex, out int startIndexBits);
                        bool write = false;
                        // X and Y accept only "1" or "0".
                        if (plcDeviceType == PlcDeviceType.X || plcDeviceType == PlcDeviceType.Y)
                        {
                            bool[] values = new bool[1];
                            if (value == "1")
                            {
                                values[0] = true;
                                write = true;
                            }
                            else if (value == "0")
                            {
                                write = true;
                                values[0] = false;
                            }
                            if (ChannelAddress == "FX3U")
                            {
                                // Maps the FX3U octal-style tag index to a point number, as Get
                                // does. For example, startIndex 35 gives 35/16*16/2 = 16, plus
                                // 35%16 = 3, so point 19 is written.
                                int index = startIndex / 16  * 16 / 2;
                                index = index + startIndex % 16;
                                if (write)
                                {
                                    return Client.WriteBitDevice(plcDeviceType, index, 1, values);
                                }
                            }
                            else
                            {
                                if (write)
                                {
                                    // Other channels write X and Y at the tag's own index.
                                    return Client.WriteBitDevice(plcDeviceType, startIndex, 1, values);
                                }
                            }
                        }
                        // M and S also accept only "1" or "0" and are written at startIndexBits.
                        if (IsBitDevice(plcDeviceType))
                        {
                            bool[] values = new bool[1];
                            if (value == "1")
                            {
                                values[0] = true;
                                write = true;
                            }
                            else if (value == "0")
                            {
                                write = true;
                                values[0] = false;
                            }
                            if (write)
                            {
                                return Client.WriteBitDevice(plcDeviceType, startIndexBits, 1, values);
                            }
                        }
                        else
                        {
                            // Text that fails to parse, such as "70000" for Word, breaks out and
                            // returns false. Float and Double parse with the current culture. The
                            // last argument is the word count: 1, 2 or 4.
                            switch (dataType)
                            {
                                case "Word":
                                    if (UInt16.TryParse(value, out UInt16 w_value))
                                    {
                                        byte[] buffer = new byte[2];
                                        McHelper.SetWordAt(buffer, 0, w_value, ByteOrder.DCAB);
                                        return Client.WriteBlockDevice(plcDeviceType, startIndexBits, 1, buffer);
                                    }
                                    break;
                                case "Short":
                                    if (Int16.TryParse(value, out Int16 s_value))
                                    {
                                        byte[] buffer = new byte[2];
                                        McHelper.SetIntAt(buffer, 0, s_value, ByteOrder.DCAB);
                                        return Client.WriteBlockDevice(plcDeviceType, startIndexBits, 1, buffer);
                                    }
                                    break;
                                case "DWord":
                                    if (UInt32.TryParse(value, out UInt32 ui_value))
                                    {
                                        byte[] buffer = new byte[4];
                                        McHelper.SetDWordAt(buffer, 0, ui_value, ByteOrder.DCAB);
                                        return Client.WriteBlockDevice(plcDeviceType, startIndexBits, 2, buffer);
                                    }
                                    break;
                                case "Long":
                                    if (Int32.TryParse(value, out Int32 i_value))
                                    {
                                        byte[] buffer = new byte[4];
                                        McHelper.SetDIntAt(buffer, 0, i_value, ByteOrder.DCAB);
                                        return Client.WriteBlockDevice(plcDeviceType, startIndexBits, 2, buffer);
                                    }
                                    break;
                                case "Float":
                                    if (Single.TryParse(value, out Single f_value))
                                    {
                                        byte[] buffer = new byte[4];
                                        McHelper.SetRealAt(buffer, 0, f_value, ByteOrder.DCAB);
                                        return Client.WriteBlockDevice(plcDeviceType, startIndexBits, 2, buffer);
                                    }
                                    break;
                                case "Double":
                                    if (Double.TryParse(value, out Double d_value))
                                    {
                                        byte[] buffer = new byte[8];
                                        McHelper.SetLRealAt(buffer, 0, d_value, ByteOrder.DCAB);
                                        return Client.WriteBlockDevice(plcDeviceType, startIndexBits, 4, buffer);
                                    }
                                    break;
                                // Bit writes to word devices are not handled and return false.
                                case "Bool":
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Gives the number of 16-bit words each data type occupies. Bool returns 0 because it
        /// occupies no whole word, which is why Get passes at least 1 to range checks. Unknown
        /// types also return 0.
        /// </summary>
        public uint GetWordLen(string dataType)
        {
            switch (dataType)
            {
                case "Bool":
                    return 0;
                case "Word":
                case "Short":
                    return 1;
                case "DWord":
                case "Float":
                case "Long":
                    return 2;
                case "Double":
                    return 4;
                default:
                    return 0;
            }
        }



    }

    /// <summary>
    /// A single polled block: its device type, start, size and buffer, parsed from one setting,
    /// plus the flag for whether its last read succeeded.
    /// </summary>
    public class ReadRange
    {
        public int RequireByteLength;
        /// <summary>
        /// Raw bytes of a word device block, Count words long, filled by ReadBlock.
        /// </summary>
        public byte[] ByteBuffer;
        /// <summary>
        /// One entry per M or S point.
        /// </summary>
        public bool[] BoolBuffer;
        /// <summary>
        /// Start index. It is parsed as hexadecimal for X, Y, B and W, and halved on FX3U for those
        /// types.
        /// </summary>
        public int From { get; set; }
        public string FromString { get; set; }
        /// <summary>
        /// Points or words from the setting. For X and Y it is replaced by the number of words to
        /// read.
        /// </summary>
        public int Count { get; set; }
        public PlcDeviceType PlcDeviceType { get; set; }
        /// <summary>
        /// Turns true only after the device type parses, and returns to false on a non-positive
        /// count or any parse exception.
        /// </summary>
        public bool IsValid { get; private set; }
        public bool IsBitDevice { get => this.PlcDeviceType == PlcDeviceType.M || this.PlcDeviceType == PlcDeviceType.S; }
        /// <summary>
        /// Set by ReadBlock. It stays false until the first successful read.
        /// </summary>
        public bool IsReadSuccess { get; set; }
        public string ChannelAddress { get; set; }

        /// <summary>
        /// For example, D-0-100-10 gives a D block starting at 100 with 10 words and a 20-byte
        /// buffer.
        /// </summary>
        public ReadRange(string blocksetting,string channelAddress)
        {
            ChannelAddress = channelAddress;
            string[] datas = blocksetting.Split('-');
            // A setting without exactly four '-'-separated fields leaves the block invalid, with
            // no buffers.
            if(datas.Length == 4)
            {
                try
                {
                    // Enum.Parse is case-sensitive by default, so "d" or an unknown name throws
                    // and the catch marks the block invalid.
                    this.PlcDeviceType = (PlcDeviceType)Enum.Parse(typeof(PlcDeviceType), datas[0]);
                    IsValid = true;
                    FromString = datas[2];
                    // A count that cannot be parsed becomes 0 and makes the block invalid below.
                    int.TryParse(datas[3], out int count);
                    Count = count;
                    if (IsHexDevice(this.PlcDeviceType))
                    {
                        // For example, "20" gives 32 and then 16 on FX3U. Text that is not valid
                        // hexadecimal throws and invalidates the block.
                        From = Convert.ToInt32(datas[2],16);
                        if (channelAddress == "FX3U") From = From/2;
                    }
                    else
                        From = Convert.ToInt32(datas[2]);
                    
                    if(Count > 0)
                    {
                        if(IsBitDevice)
                            BoolBuffer = new bool[Count];
                        else
                        {
                            if (this.PlcDeviceType == PlcDeviceType.X || this.PlcDeviceType == PlcDeviceType.Y)
                            {
                                // Rounds the point count up to whole 16-point words. Count 20
                                // gives 1*2 = 2 bytes, then 3 for the remaining 4 points, then 4
                                // to make the count even, so Count becomes 2 words. Count 8 gives
                                // 0, then 1, then 2 bytes, so 1 word.
                                int ByteCount = Count / 16;
                                ByteCount *= 2;
                                if (Count % 16 > 0) ByteCount++;
                                if (ByteCount % 2 == 1) ByteCount++;
                                Console.WriteLine(string.Format("ByteCount= {0}", ByteCount));
                                ByteBuffer = new byte[ByteCount];
                                Count = ByteCount / 2;
                            }
                            else
                            {
                                Console.WriteLine(string.Format("ByteCount= {0}", Count * 2));
                                // Any other word device reads one word per count.
                                ByteBuffer = new byte[Count * 2];
                            }
                        }
                    }
                    else
                    {
                        IsValid = false;
                    }
                }
                catch
                {
                    IsValid = false;
                }
            }
        }

        /// <summary>
        /// A tag is covered only when its device type matches and every word of its value falls
        /// inside the block.
        /// </summary>
        public bool IsInRange(string tagAddress, uint dtWordLen)
        {
            if (IsValid)
            {
                McProtocolTcp.GetDeviceType(tagAddress, out PlcDeviceType _plcDeviceType, out int startIndex, out int startIndexBits);

                if (this.PlcDeviceType != _plcDeviceType) return false;

                if (IsHexDevice(_plcDeviceType))
                {
                    if (ChannelAddress == "FX3U")
                    {
                        // Compares a halved tag index against the halved From and the block span
                        // in bits, since Count is now in words after the X/Y conversion.
                        return startIndex / 2 + dtWordLen <= this.From + this.Count * 16
                        && startIndex / 2 >= this.From;
                    }
                    else
                    {
                        // Traces the end and start values being compared to the console.
                        Console.WriteLine(string.Format("{0} - {1} - {2} - {3}", startIndex + dtWordLen, this.From + this.Count, startIndex, this.From));
                        int Count = this.Count == 0 ? 1 : this.Count;
                        // Treats the block as Count*16 points from From. For example, From 32 with
                        // Count 2 covers tag indexes up to 63: a one-word tag at 40 gives 41 <= 64
                        // and 40 >= 32, so it is covered.
                        return startIndex + dtWordLen <= this.From + Count * 16
                        && startIndex >= this.From;
                    }
                }
                else
                {
                    // Decimal devices compare plain indexes. A block from 100 with Count 10 covers
                    // a DWord at 108, since 108+2 = 110 <= 110, but not one at 109.
                    return startIndexBits + dtWordLen <= this.From + this.Count
                    && startIndexBits >= this.From;
                }
            }
            return false;
        }

        /// <summary>
        /// These four types have their setting start parsed as hexadecimal, and they take the
        /// hexadecimal range checks in IsInRange.
        /// </summary>
        public static bool IsHexDevice(PlcDeviceType deviceType)
        {
            if (deviceType == PlcDeviceType.X || deviceType == PlcDeviceType.Y || deviceType == PlcDeviceType.B || deviceType == PlcDeviceType.W)
                return true;
            return false;
        }
    }
}
