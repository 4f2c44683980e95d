/*
 * Runs the driver end to end against an in-process MC protocol simulator. Each test starts a
 * simulator on a free port, builds an ATDriver whose device ID points at it, and checks tag reads
 * and writes against the simulator's memory arrays. A device ID is host|port|timeout|block
 * delay|blocks, with blocks such as D-0-0-20 joined by slashes, the last two fields being the
 * start and the point count. Reads inside a block come from a cache polled every block delay, and
 * reads outside a block go to the controller directly. The tests probe both sides of block edges
 * and track connections through the simulator's count.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ATDriver_Server;
using MitsubishiFX3UEthernet;
using PlcSimulator;
using Xunit;

// The tests share the console and time their polls, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MitsubishiFX3UEthernet.Tests
{
    /// <summary>
    /// The driver's jobs, run as the host runs them: through ATDriver against the controller
    /// stand-in.
    /// </summary>
    public class DriverTests
    {
        /// <summary>
        /// Word, Short, DWord, Long, Float and Double from D(head) on: 65534, -2, 4000000000, -2,
        /// 1.5 and 2.5, each word low byte first.
        /// </summary>
        private static readonly ushort[] Values = { 0xFFFE, 0xFFFE, 0x2800, 0xEE6B, 0xFFFE, 0xFFFF, 0x0000, 0x3FC0, 0, 0, 0, 0x4004 };

        internal static ATDriver NewDriver(string channelAddress, string deviceId)
        {
            return new ATDriver { ChannelName = "Channel1", ChannelAddress = channelAddress, DeviceName = "Device1", DeviceID = deviceId };
        }

        internal static string Read(ATDriver driver, string tagAddress, string tagType)
        {
            // Tag address and type are driver properties, so each call overwrites what the
            // previous read on the same driver left there.
            driver.TagAddress = tagAddress;
            driver.TagType = tagType;
            SendPack sp = driver.Read();
            // The driver returns a null SendPack for bad settings, an unknown type or an
            // unreachable controller, and that becomes a null string here.
            return sp == null ? null : sp.Value;
        }

        private static string Write(ATDriver driver, string tagAddress, string tagType, string value)
        {
            return driver.Write(new SendPack { TagAddress = tagAddress, TagType = tagType, Value = value });
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Polls at most 200 times, 10 ms apart, which gives about two seconds. The final
            // assert evaluates the condition once more, so a change after the last sleep still
            // passes.
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(10);
            Assert.True(condition());
        }

        /// <summary>
        /// X and Y numbers are octal for the first PLC type and hexadecimal for the second, so 23
        /// is point 19 and 2A is point 42, and X10 is point 8 or 16. X-0-20-32 starts at point 16
        /// or 32 and covers 32 points, so the first point past it is 48, written 60 octal, or 64,
        /// written 40 hexadecimal.
        /// </summary>
        [Theory]
        [InlineData("FX3U", "23", 19, 8, "60")]
        [InlineData("QnA Series", "2A", 42, 16, "40")]
        public void ReadGivesEachTypeInsideAndOutsideTheBlocks(string channelAddress, string xyNumber, int point, int pointOfX10, string pastTheBlock)
        {
            var simulator = new Simulator(0);
            Values.CopyTo(simulator.Words["D"], 0);
            Values.CopyTo(simulator.Words["D"], 100);
            simulator.Bits["M"][3] = simulator.Bits["M"][103] = simulator.Bits["M"][16] = true;
            simulator.Bits["X"][point] = simulator.Bits["Y"][point] = simulator.Bits["X"][pointOfX10] = true;
            // D-0-0-20 covers D0 to D19, so the values at head 0 come from the cache and those at
            // head 100 are read directly. M-0-0-16 likewise covers M3 but not M103.
            var driver = NewDriver(channelAddress, String.Format("127.0.0.1|{0}|1000|10|D-0-0-20/M-0-0-16/X-0-20-32", simulator.Port));

            foreach (int head in new[] { 0, 100 })
            {
                Assert.Equal("65534", Read(driver, "D" + head, "Word"));
                Assert.Equal("-2", Read(driver, "D" + (head + 1), "Short"));
                Assert.Equal("4000000000", Read(driver, "D" + (head + 2), "DWord"));
                Assert.Equal("-2", Read(driver, "D" + (head + 4), "Long"));
                Assert.Equal("1.5", Read(driver, "D" + (head + 6), "Float"));
                Assert.Equal("2.5", Read(driver, "D" + (head + 8), "Double"));
                Assert.Equal("1", Read(driver, "M" + (head + 3), "Bool"));
                Assert.Equal("0", Read(driver, "M" + (head + 4), "Bool"));
            }
            // The point just past a block is read directly.
            Assert.Equal("1", Read(driver, "M16", "Bool"));
            Assert.Equal("0", Read(driver, "X" + pastTheBlock, "Bool"));
            // X lies in a cached block from X20, Y is read directly, and so is X10 below the block.
            Assert.Equal("1", Read(driver, "X" + xyNumber, "Bool"));
            Assert.Equal("1", Read(driver, "Y" + xyNumber, "Bool"));
            Assert.Equal("1", Read(driver, "X10", "Bool"));
            Assert.Equal("0", Read(driver, "Y10", "Bool"));
            driver.Dispose();
        }

        [Fact]
        public void ReadGivesNullForBadSettingsUnknownTypeOrNoController()
        {
            var simulator = new Simulator(0);
            // Each case fails a different check: a port that is not a number, a negative timeout,
            // an unknown tag type inside the D block, the same type outside it, and finally a port
            // nobody listens on after Stop.
            Assert.Null(Read(NewDriver("FX3U", "127.0.0.1|x|1000|10|D-0-0-10"), "D1", "Word"));
            Assert.Null(Read(NewDriver("FX3U", String.Format("127.0.0.1|{0}|-1|10|D-0-0-10", simulator.Port)), "D1", "Word"));
            Assert.Null(Read(NewDriver("FX3U", String.Format("127.0.0.1|{0}|1000|10|D-0-0-10", simulator.Port)), "D1", "Text"));
            Assert.Null(Read(NewDriver("FX3U", String.Format("127.0.0.1|{0}|1000|10|D-0-0-10", simulator.Port)), "D100", "Text"));
            simulator.Stop();
            Assert.Null(Read(NewDriver("FX3U", String.Format("127.0.0.1|{0}|1000|10|D-0-0-10", simulator.Port)), "D1", "Word"));
        }

        [Theory]
        [InlineData("FX3U", "23", 19)]
        [InlineData("QnA Series", "1A", 26)]
        public void WriteReachesTheControllerMemory(string channelAddress, string xyNumber, int point)
        {
            var simulator = new Simulator(0);
            var driver = NewDriver(channelAddress, String.Format("127.0.0.1|{0}|1000|10|D-0-0-20", simulator.Port));
            // Write opens no connection: before any Read it fails.
            Assert.Equal("Bad", Write(driver, "D0", "Word", "1"));
            // The result is ignored; this read only opens the connection that the writes then use.
            Read(driver, "D0", "Word");

            Assert.Equal("Good", Write(driver, "D0", "Word", "65534"));
            Assert.Equal("Good", Write(driver, "D1", "Short", "-2"));
            Assert.Equal("Good", Write(driver, "D2", "DWord", "4000000000"));
            Assert.Equal("Good", Write(driver, "D4", "Long", "-2"));
            Assert.Equal("Good", Write(driver, "D6", "Float", "1.5"));
            Assert.Equal("Good", Write(driver, "D8", "Double", "2.5"));
            Assert.Equal("Good", Write(driver, "M5", "Bool", "1"));
            Assert.Equal("Good", Write(driver, "Y" + xyNumber, "Bool", "1"));
            // A value that does not parse gives Bad and leaves D20 at zero, as checked below.
            Assert.Equal("Bad", Write(driver, "D20", "Word", "abc"));

            // Writing the typed values that Values holds must produce exactly its words, which
            // checks each type's encoding and word order against the read test's data.
            Assert.Equal(Values, simulator.Words["D"].Take(Values.Length));
            Assert.Equal(0, simulator.Words["D"][20]);
            Assert.True(simulator.Bits["M"][5]);
            // Exactly one Y point among the first 64 may be set: 23 octal maps to 19 and 1A
            // hexadecimal maps to 26.
            Assert.Equal(new[] { point }, Enumerable.Range(0, 64).Where(i => simulator.Bits["Y"][i]));
            driver.Dispose();
        }

        [Fact]
        public void ChangedDeviceSettingsReinitialiseOrReplaceTheReader()
        {
            var first = new Simulator(0);
            var second = new Simulator(0);
            // A long block delay keeps cached blocks from being polled again by themselves.
            string deviceId = String.Format("127.0.0.1|{0}|1000|60000|D-0-0-10", first.Port);
            var driver = NewDriver("QnA Series", deviceId);
            first.Words["D"][5] = 1;
            Assert.Equal("1", Read(driver, "D5", "Word"));
            first.Words["D"][5] = 2;
            // Still 1 although memory now holds 2, because the cached block is not polled again
            // within the 60000 ms delay.
            Assert.Equal("1", Read(driver, "D5", "Word"));

            // A new block setting reinitialises the reader, which polls its new blocks at once.
            driver.DeviceID = String.Format("127.0.0.1|{0}|1000|60000|D-0-0-20", first.Port);
            Assert.Equal("2", Read(driver, "D5", "Word"));
            first.Words["D"][5] = 3;
            // Going back to the first block setting is also a change, so the reader reinitialises
            // again and picks up the new value 3.
            driver.DeviceID = deviceId;
            Assert.Equal("3", Read(driver, "D5", "Word"));

            // A new port replaces the reader and closes the old connection.
            second.Words["D"][5] = 7;
            driver.DeviceID = String.Format("127.0.0.1|{0}|1000|60000|D-0-0-10", second.Port);
            Assert.Equal("7", Read(driver, "D5", "Word"));
            // The simulator drops its count on its own serving thread when the socket closes, so
            // the count is polled instead of checked once.
            WaitUntil(() => first.Connections == 0);
            Assert.Equal(1, second.Connections);
            driver.Dispose();
        }

        [Fact]
        public void DisconnectClosesEveryClientAndReadReconnects()
        {
            var simulator = new Simulator(0);
            simulator.Words["D"][1] = 5;
            var driver = NewDriver("FX3U", String.Format("127.0.0.1|{0}|200|10|D-0-0-10", simulator.Port));
            Assert.Equal("5", Read(driver, "D1", "Word"));
            Assert.Equal(1, simulator.Connections);

            driver.Disconnect();
            WaitUntil(() => simulator.Connections == 0);
            // Reconnects are throttled by the timeout.
            Thread.Sleep(250);
            // The pause outlasts the 200 ms timeout, so this read may reconnect. A count of one
            // shows that Disconnect left no earlier connection open.
            Assert.Equal("5", Read(driver, "D1", "Word"));
            Assert.Equal(1, simulator.Connections);
            driver.Dispose();
        }

        [Fact]
        public void ExampleHostReadsWritesAndReadsBack()
        {
            var simulator = new Simulator(0);
            simulator.Bits["M"][3] = true;
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Arguments are the channel address, the device ID, then tag operations written as
                // address:type, with =value for a write. D50 lies outside the D0 to D9 block, so
                // it is read directly.
                Example.Program.Main(new[] { "FX3U", String.Format("127.0.0.1|{0}|1000|100|D-0-0-10/M-0-0-16", simulator.Port), "D50:Word=1234", "D50:Word", "M3:Bool" });
            }
            finally
            {
                Console.SetOut(console);
            }
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // The output must hold a read of 0, the Good write and a read of 1234, showing the
            // host wrote the value and read it back.
            Assert.Contains("D50 (Word) = 0", lines);
            Assert.Contains("D50 (Word) <- 1234: Good", lines);
            Assert.Contains("D50 (Word) = 1234", lines);
            Assert.Contains("M3 (Bool) = 1", lines);
        }
    }
}
