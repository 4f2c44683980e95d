using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace MitsubishiFX3UEthernet
{
    /// <summary>
    /// MC protocol client over TCP with binary frames: 1E (FX3U, A Series) or 3E (QnA Series).
    /// Every binary field is little-endian. A request that times out or loses the connection closes
    /// it, so IsConnected turns false and the caller reconnects.
    /// </summary>
    public class McProtocolTcp : IDisposable
    {
        /// <summary>
        /// In units of 250 ms, as both frames count it.
        /// </summary>
        private const ushort MonitoringTimer = 4;

        private readonly MCFrame frame;
        private readonly int timeout;
        private readonly object exchangeLock = new object();
        private TcpClient tcpClient;
        private NetworkStream stream;

        public string IpAddress { get; private set; }
        public int PortNumber { get; private set; }
        public bool IsConnected { get => tcpClient != null && tcpClient.Connected; }

        public McProtocolTcp(string ipAddress, int port, MCFrame frame, int timeout)
        {
            this.IpAddress = ipAddress;
            this.PortNumber = port;
            this.frame = frame;
            this.timeout = timeout;
        }

        /// <summary>
        /// Connects within the timeout. When the controller can't be reached it returns without
        /// throwing and IsConnected stays false.
        /// </summary>
        public void Open()
        {
            Close();
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult connect = client.BeginConnect(IpAddress, PortNumber, null, null);
                if (connect.AsyncWaitHandle.WaitOne(timeout))
                {
                    client.EndConnect(connect);
                    client.SendTimeout = timeout;
                    client.ReceiveTimeout = timeout;
                    stream = client.GetStream();
                    tcpClient = client;
                    return;
                }
            }
            catch (SocketException)
            {
            }
            client.Close();
        }

        public void Close()
        {
            lock (exchangeLock)
            {
                if (tcpClient != null) tcpClient.Close();
                tcpClient = null;
                stream = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        public bool ReadBitDevice(PlcDeviceType type, int head, int points, bool[] buffer)
        {
            byte[] data = Exchange(true, false, type, head, points, new byte[0]);
            if (data == null || data.Length * 2 < points) return false;
            for (int i = 0; i < points && i < buffer.Length; i++)
                buffer[i] = (data[i / 2] & (i % 2 == 0 ? 0x10 : 0x01)) != 0;
            return true;
        }

        /// <summary>
        /// Each word fills 2 bytes of buffer, low byte first.
        /// </summary>
        public bool ReadBlockDevice(PlcDeviceType type, int head, int words, byte[] buffer)
        {
            byte[] data = Exchange(false, false, type, head, words, new byte[0]);
            if (data == null || data.Length < words * 2) return false;
            Array.Copy(data, buffer, Math.Min(words * 2, buffer.Length));
            return true;
        }

        /// <summary>
        /// Two points go in a byte, the first in the high nibble.
        /// </summary>
        public bool WriteBitDevice(PlcDeviceType type, int head, int points, bool[] values)
        {
            byte[] data = new byte[(points + 1) / 2];
            for (int i = 0; i < points; i++)
                if (values[i]) data[i / 2] |= (byte)(i % 2 == 0 ? 0x10 : 0x01);
            return Exchange(true, true, type, head, points, data) != null;
        }

        public bool WriteBlockDevice(PlcDeviceType type, int head, int words, byte[] data)
        {
            return Exchange(false, true, type, head, words, data) != null;
        }

        /// <summary>
        /// The leading letters name the device and the rest is its number: hexadecimal for the
        /// devices ReadRange.IsHexDevice names, decimal for the others. Both outs carry the number.
        /// A tag that doesn't parse throws.
        /// </summary>
        public static void GetDeviceType(string tagAddress, out PlcDeviceType type, out int startIndex, out int startIndexBits)
        {
            int letters = 0;
            while (letters < tagAddress.Length && Char.IsLetter(tagAddress[letters])) letters++;
            type = (PlcDeviceType)Enum.Parse(typeof(PlcDeviceType), tagAddress.Substring(0, letters));
            startIndex = Convert.ToInt32(tagAddress.Substring(letters), ReadRange.IsHexDevice(type) ? 16 : 10);
            startIndexBits = startIndex;
        }

        /// <summary>
        /// Sends one request and returns the response data after the end code, or null on an error
        /// end code, a timeout or a lost connection.
        /// </summary>
        private byte[] Exchange(bool bitUnits, bool write, PlcDeviceType type, int head, int points, byte[] data)
        {
            lock (exchangeLock)
            {
                if (!IsConnected) return null;
                try
                {
                    if (frame == MCFrame.MC3E)
                        return Exchange3E(bitUnits, write, type, head, points, data);
                    return Exchange1E(bitUnits, write, type, head, points, data);
                }
                catch (IOException)
                {
                }
                catch (SocketException)
                {
                }
                Close();
                return null;
            }
        }

        private byte[] Exchange1E(bool bitUnits, bool write, PlcDeviceType type, int head, int points, byte[] data)
        {
            byte subheader = (byte)((bitUnits ? 0 : 1) + (write ? 2 : 0));
            string name = type.ToString();
            int deviceCode = (name[0] << 8) | (name.Length > 1 ? name[1] : ' ');
            var request = new List<byte> { subheader, 0xFF, (byte)MonitoringTimer, MonitoringTimer >> 8 };
            request.AddRange(BitConverter.GetBytes(head));
            request.AddRange(new byte[] { (byte)deviceCode, (byte)(deviceCode >> 8), (byte)points, 0x00 });
            request.AddRange(data);
            stream.Write(request.ToArray(), 0, request.Count);

            byte[] response = ReadExactly(2);
            if (response[0] != (subheader | 0x80)) throw new IOException("Unexpected 1E response.");
            if (response[1] != 0)
            {
                // An abnormal code follows the error complete code 5B.
                if (response[1] == 0x5B) ReadExactly(1);
                return null;
            }
            // A point count of 0 asks for 256 points.
            int count = (byte)points == 0 ? 256 : (byte)points;
            return ReadExactly(write ? 0 : bitUnits ? (count + 1) / 2 : count * 2);
        }

        private byte[] Exchange3E(bool bitUnits, bool write, PlcDeviceType type, int head, int points, byte[] data)
        {
            var body = new List<byte> { (byte)MonitoringTimer, MonitoringTimer >> 8, 0x01, (byte)(write ? 0x14 : 0x04), (byte)(bitUnits ? 1 : 0), 0x00,
                (byte)head, (byte)(head >> 8), (byte)(head >> 16), (byte)type, (byte)points, (byte)(points >> 8) };
            body.AddRange(data);
            var request = new List<byte> { 0x50, 0x00, 0x00, 0xFF, 0xFF, 0x03, 0x00, (byte)body.Count, (byte)(body.Count >> 8) };
            request.AddRange(body);
            stream.Write(request.ToArray(), 0, request.Count);

            byte[] header = ReadExactly(9);
            if (header[0] != 0xD0 || header[1] != 0x00) throw new IOException("Unexpected 3E response.");
            byte[] response = ReadExactly(header[7] | (header[8] << 8));
            if (response.Length < 2 || response[0] != 0 || response[1] != 0) return null;
            byte[] result = new byte[response.Length - 2];
            Array.Copy(response, 2, result, 0, result.Length);
            return result;
        }

        private byte[] ReadExactly(int length)
        {
            byte[] buffer = new byte[length];
            int offset = 0;
            while (offset < length)
            {
                int read = stream.Read(buffer, offset, length - offset);
                if (read == 0) throw new IOException("The connection was closed.");
                offset += read;
            }
            return buffer;
        }
    }
}
