// Stand-in for the controller: a plain MC protocol server on loopback that answers binary 1E and 3E
// frames from memory it holds. It is not a PLC; it serves the M, X, Y and D devices and answers any
// other device or command with an error end code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PlcSimulator
{
    public class Simulator
    {
        private const int Size = 0x10000;
        private const byte ErrorComplete1E = 0x5B;
        private const byte AbnormalCode1E = 0x50;
        private const ushort ErrorEnd3E = 0xC059;

        /// <summary>
        /// Device name and 3E device code of each bit device it serves.
        /// </summary>
        private static readonly Dictionary<string, byte> BitDevices = new Dictionary<string, byte> { { "M", 0x90 }, { "X", 0x9C }, { "Y", 0x9D } };
        private static readonly Dictionary<string, byte> WordDevices = new Dictionary<string, byte> { { "D", 0xA8 } };

        private readonly TcpListener listener;
        private readonly object memoryLock = new object();
        private int connections;

        /// <summary>
        /// Bit devices by point, word devices by word.
        /// </summary>
        public Dictionary<string, bool[]> Bits { get; } = new Dictionary<string, bool[]>();
        public Dictionary<string, ushort[]> Words { get; } = new Dictionary<string, ushort[]>();
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public int Connections => connections;

        public static void Main(string[] args)
        {
            var simulator = new Simulator(args.Length > 0 ? int.Parse(args[0]) : 5020);
            Console.WriteLine("MC protocol controller stand-in listening on 127.0.0.1:{0}", simulator.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening on 127.0.0.1; port 0 picks a free one.
        /// </summary>
        public Simulator(int port)
        {
            foreach (string name in BitDevices.Keys) Bits[name] = new bool[Size];
            foreach (string name in WordDevices.Keys) Words[name] = new ushort[Size];
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    Interlocked.Increment(ref connections);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    var reader = new BinaryReader(stream);
                    while (true)
                    {
                        byte[] first = ReadExactly(reader, 2);
                        byte[] response = first[0] == 0x50 && first[1] == 0x00 ? Answer3E(reader) : Answer1E(reader, first);
                        stream.Write(response, 0, response.Length);
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                Interlocked.Decrement(ref connections);
            }
        }

        /// <summary>
        /// Subheader 00/01/02/03 (read bits, read words, write bits, write words), PC number,
        /// monitoring timer, 4-byte head, 2-byte ASCII device code, 1-byte point count (0 = 256), 00.
        /// </summary>
        private byte[] Answer1E(BinaryReader reader, byte[] first)
        {
            byte[] rest = ReadExactly(reader, 10);
            byte subheader = first[0];
            int head = BitConverter.ToInt32(rest, 2);
            string name = ((char)rest[7]).ToString() + (rest[6] == ' ' ? "" : ((char)rest[6]).ToString());
            int points = rest[8] == 0 ? 256 : rest[8];
            bool bitUnits = subheader == 0 || subheader == 2;
            bool write = subheader == 2 || subheader == 3;
            byte[] data = write ? ReadExactly(reader, bitUnits ? (points + 1) / 2 : points * 2) : new byte[0];
            byte[] result = subheader <= 3 ? Access(name, bitUnits, write, head, points, data) : null;
            var response = new List<byte> { (byte)(subheader | 0x80) };
            if (result == null)
                response.AddRange(new byte[] { ErrorComplete1E, AbnormalCode1E });
            else
            {
                response.Add(0x00);
                response.AddRange(result);
            }
            return response.ToArray();
        }

        /// <summary>
        /// 50 00, network, PC, I/O, station, request data length, then monitoring timer, command
        /// 0401 or 1401, subcommand 0000 or 0001, 3-byte head, device code, 2-byte points, data.
        /// </summary>
        private byte[] Answer3E(BinaryReader reader)
        {
            byte[] routing = ReadExactly(reader, 7);
            byte[] body = ReadExactly(reader, routing[5] | (routing[6] << 8));
            int command = body[2] | (body[3] << 8);
            int subcommand = body[4] | (body[5] << 8);
            int head = body[6] | (body[7] << 8) | (body[8] << 16);
            string name = null;
            foreach (var device in BitDevices) if (device.Value == body[9]) name = device.Key;
            foreach (var device in WordDevices) if (device.Value == body[9]) name = device.Key;
            int points = body[10] | (body[11] << 8);
            byte[] data = new byte[body.Length - 12];
            Array.Copy(body, 12, data, 0, data.Length);
            byte[] result = null;
            if ((command == 0x0401 || command == 0x1401) && subcommand <= 1 && name != null)
                result = Access(name, subcommand == 1, command == 0x1401, head, points, data);
            ushort endCode = result == null ? ErrorEnd3E : (ushort)0;
            int length = 2 + (result == null ? 0 : result.Length);
            var response = new List<byte> { 0xD0, 0x00, routing[0], routing[1], routing[2], routing[3], routing[4], (byte)length, (byte)(length >> 8), (byte)endCode, (byte)(endCode >> 8) };
            if (result != null) response.AddRange(result);
            return response.ToArray();
        }

        /// <summary>
        /// Reads or writes memory and returns the response data, or null for a device or an access
        /// it doesn't serve. Bit units pack two points a byte, the first in the high nibble; a word
        /// unit of a bit device covers 16 points from the head, low byte first.
        /// </summary>
        private byte[] Access(string name, bool bitUnits, bool write, int head, int points, byte[] data)
        {
            lock (memoryLock)
            {
                if (Bits.TryGetValue(name, out bool[] bits))
                {
                    int count = bitUnits ? points : points * 16;
                    if (head < 0 || head + count > Size) return null;
                    if (bitUnits)
                    {
                        byte[] packed = new byte[(points + 1) / 2];
                        for (int i = 0; i < points; i++)
                        {
                            int mask = i % 2 == 0 ? 0x10 : 0x01;
                            if (write) bits[head + i] = (data[i / 2] & mask) != 0;
                            else if (bits[head + i]) packed[i / 2] |= (byte)mask;
                        }
                        return write ? new byte[0] : packed;
                    }
                    byte[] words = new byte[points * 2];
                    for (int i = 0; i < count; i++)
                    {
                        if (write) bits[head + i] = (data[i / 8] & (1 << (i % 8))) != 0;
                        else if (bits[head + i]) words[i / 8] |= (byte)(1 << (i % 8));
                    }
                    return write ? new byte[0] : words;
                }
                if (Words.TryGetValue(name, out ushort[] memory) && !bitUnits)
                {
                    if (head < 0 || head + points > Size) return null;
                    byte[] words = new byte[points * 2];
                    for (int i = 0; i < points; i++)
                    {
                        if (write) memory[head + i] = (ushort)(data[i * 2] | (data[i * 2 + 1] << 8));
                        else
                        {
                            words[i * 2] = (byte)memory[head + i];
                            words[i * 2 + 1] = (byte)(memory[head + i] >> 8);
                        }
                    }
                    return write ? new byte[0] : words;
                }
                return null;
            }
        }

        private static byte[] ReadExactly(BinaryReader reader, int length)
        {
            byte[] buffer = reader.ReadBytes(length);
            if (buffer.Length < length) throw new IOException("The connection was closed.");
            return buffer;
        }
    }
}
