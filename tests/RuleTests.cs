/*
 * Checks the protocol client and helpers in isolation. The frame test puts a bare TcpListener
 * where the controller would be: it reads exactly as many bytes as the expected request, sends a
 * fixed answer and returns what it received. That checks both the bytes the client sends and how
 * the client reads the answer. The other tests call the static parsing and byte-order helpers
 * directly.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace MitsubishiFX3UEthernet.Tests
{
    /// <summary>
    /// The rules the jobs rest on: frames, tag and block parsing, byte orders and BCD dates.
    /// </summary>
    public class RuleTests
    {
        private static byte[] Hex(string hex)
        {
            // Spaces only group bytes for reading; halving the length would drop an odd trailing
            // digit.
            hex = hex.Replace(" ", "");
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        /// <summary>
        /// Each row gives the frame type, whether to write M3 to M5 or read two words from D100,
        /// the exact request expected, the answer to send and the result the client must return.
        /// The 3E length field counts the bytes after it, so 0C00 is 12 for the read request. The
        /// 3E error answer's 0B00 covers the 2-byte end code plus the 9 bytes that follow it.
        /// </summary>
        [Theory]
        // Read 2 words from D100, answered 1234h, 5678h.
        [InlineData(MCFrame.MC1E, false, "01 FF 0400 64000000 2044 02 00", "81 00 3412 7856", true)]
        [InlineData(MCFrame.MC3E, false, "5000 00 FF FF03 00 0C00 0400 0104 0000 640000 A8 0200", "D000 00 FF FF03 00 0600 0000 3412 7856", true)]
        // Write M3, M4, M5 = 1, 0, 1: two points a byte, the first in the high nibble.
        [InlineData(MCFrame.MC1E, true, "02 FF 0400 03000000 204D 03 00 1010", "82 00", true)]
        [InlineData(MCFrame.MC3E, true, "5000 00 FF FF03 00 0E00 0400 0114 0100 030000 90 0300 1010", "D000 00 FF FF03 00 0200 0000", true)]
        // Error end codes.
        [InlineData(MCFrame.MC1E, true, "02 FF 0400 03000000 204D 03 00 1010", "82 5B 50", false)]
        [InlineData(MCFrame.MC3E, false, "5000 00 FF FF03 00 0C00 0400 0104 0000 640000 A8 0200", "D000 00 FF FF03 00 0B00 59C0 00 FF FF03 00 0104 0000", false)]
        public async Task FramesFollowTheProtocol(MCFrame frame, bool writeBits, string request, string response, bool result)
        {
            byte[] expected = Hex(request);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task<byte[]> served = Task.Run(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    var sent = new byte[expected.Length];
                    // Loops because one Read may return fewer bytes than asked for.
                    for (int n = 0; n < sent.Length;) n += peer.GetStream().Read(sent, n, sent.Length - n);
                    byte[] answer = Hex(response);
                    peer.GetStream().Write(answer, 0, answer.Length);
                    return sent;
                }
            });
            var client = new McProtocolTcp("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, frame, 1000);
            client.Open();
            // Holds the two words read; on success the client leaves them in the answer's byte
            // order, low byte first.
            var words = new byte[4];
            Assert.Equal(result, writeBits ? client.WriteBitDevice(PlcDeviceType.M, 3, 3, new[] { true, false, true })
                : client.ReadBlockDevice(PlcDeviceType.D, 100, 2, words));
            // Awaiting after the call ensures the listener has received the whole request and sent
            // its answer.
            Assert.Equal(expected, await served);
            if (result && !writeBits) Assert.Equal(Hex("34127856"), words);
            client.Dispose();
            listener.Stop();
        }

        [Fact]
        public void TagAddressesAreHexadecimalForXYBW()
        {
            // Hexadecimal 1A gives 26 for both the index and the bit index.
            McProtocolTcp.GetDeviceType("X1A", out PlcDeviceType type, out int index, out int indexBits);
            Assert.Equal(PlcDeviceType.X, type);
            Assert.Equal(26, index);
            Assert.Equal(26, indexBits);
            McProtocolTcp.GetDeviceType("ZR100", out type, out index, out indexBits);
            Assert.Equal(PlcDeviceType.ZR, type);
            Assert.Equal(100, index);
            // D takes decimal numbers, so the A makes it throw, and Q is not a known device.
            Assert.ThrowsAny<Exception>(() => McProtocolTcp.GetDeviceType("D1A", out type, out index, out indexBits));
            Assert.ThrowsAny<Exception>(() => McProtocolTcp.GetDeviceType("Q10", out type, out index, out indexBits));
        }

        [Fact]
        public void BlockSettingsParseIntoReadRanges()
        {
            // With the second channel address the X start 1A is hexadecimal, which is 26.
            var qnaX = new ReadRange("X-0-1A-20", "QnA Series");
            Assert.True(qnaX.IsValid);
            Assert.Equal(26, qnaX.From);
            // 20 bits take 2 whole words.
            Assert.Equal(2, qnaX.Count);
            Assert.Equal(4, qnaX.ByteBuffer.Length);
            // FX3U halves hexadecimal block starts.
            Assert.Equal(16, new ReadRange("X-0-20-32", "FX3U").From);
            var d = new ReadRange("D-0-100-10", "FX3U");
            Assert.Equal(100, d.From);
            Assert.Equal(20, d.ByteBuffer.Length);
            Assert.Equal(16, new ReadRange("M-0-0-16", "FX3U").BoolBuffer.Length);
            // These are rejected: a zero count, a missing field, an unknown device and a start
            // that is not a number.
            foreach (string bad in new[] { "D-0-0-0", "D-0-0", "Q-0-0-10", "D-0-X-10" })
                Assert.False(new ReadRange(bad, "FX3U").IsValid);
        }

        [Fact]
        public void ByteOrdersPutTheMostOrLeastSignificantByteFirst()
        {
            var buffer = new byte[8];
            // ABCD puts the most significant byte first. DCAB reverses the bytes, so 0x1234
            // becomes 34 12.
            McHelper.SetIntAt(buffer, 0, 0x1234, ByteOrder.ABCD);
            Assert.Equal(Hex("1234"), buffer.Take(2));
            McHelper.SetIntAt(buffer, 0, 0x1234, ByteOrder.DCAB);
            Assert.Equal(Hex("3412"), buffer.Take(2));
            McHelper.SetDIntAt(buffer, 0, -2, ByteOrder.ABCD);
            Assert.Equal(Hex("FFFFFFFE"), buffer.Take(4));
            Assert.Equal(-2, McHelper.GetDIntAt(buffer, 0, ByteOrder.ABCD));
            // The same four bytes read in reverse are FE FF FF FF, which is -16777217.
            Assert.Equal(-16777217, McHelper.GetDIntAt(buffer, 0, ByteOrder.DCAB));
            McHelper.SetRealAt(buffer, 0, 1.0f, ByteOrder.ABCD);
            Assert.Equal(Hex("3F800000"), buffer.Take(4));
            McHelper.SetRealAt(buffer, 0, 1.0f, ByteOrder.DCAB);
            Assert.Equal(Hex("0000803F"), buffer.Take(4));
            Assert.Equal(1.0f, McHelper.GetRealAt(buffer, 0, ByteOrder.DCAB));
            McHelper.SetLRealAt(buffer, 0, 2.5, ByteOrder.ABCD);
            Assert.Equal(Hex("4004000000000000"), buffer);
            Assert.Equal(2.5, McHelper.GetLRealAt(buffer, 0, ByteOrder.ABCD));
            Assert.Equal(0x4004000000000000UL, McHelper.GetLWordAt(buffer, 0, ByteOrder.ABCD));
        }

        [Fact]
        public void DatesAreEightBcdBytes()
        {
            var date = new DateTime(2024, 12, 18, 23, 59, 58, 345);
            var buffer = new byte[8];
            // Each byte holds two BCD digits: two-digit year, month, day, hour, minute, second,
            // then the three millisecond digits with the weekday in the last nibble.
            McHelper.SetDateTimeAt(buffer, 0, date);
            // Wednesday is weekday 4, beside the last millisecond digit.
            Assert.Equal(Hex("2412182359583454"), buffer);
            Assert.Equal(date, McHelper.GetDateTimeAt(buffer, 0));
            // A two-digit year of 95 reads back in the 1900s, while the year written above reads
            // back in the 2000s.
            Assert.Equal(1995, McHelper.GetDateTimeAt(Hex("9501010000000000"), 0).Year);
            // Month 00 is not a valid month, and the reader returns DateTime(0) instead of
            // throwing.
            Assert.Equal(new DateTime(0), McHelper.GetDateTimeAt(Hex("2400010000000000"), 0));
        }
    }
}
