using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.GenericBiz;
using BoardStandIn;
using Xunit;

namespace Tests
{
    /// <summary>BoardPrg4's CommWrapper, through the running server, to the board stand-in on 127.0.0.1.</summary>
    [Collection("server")]
    public class CommWrapperTests : IClassFixture<ServerProcess>, IDisposable
    {
        private readonly ModbusBoard board;
        private readonly SpecificSettings settings = new SpecificSettings("BoardPrg4Tests");
        private readonly CommWrapper wrapper = new CommWrapper();

        /// <summary>
        /// xUnit builds a new instance for each Fact, so every test gets its own wrapper, already
        /// set up but not yet connected.
        /// </summary>
        public CommWrapperTests(ServerProcess server)
        {
            board = server.Board;
            SetUp(wrapper, settings, board);
        }

        /// <summary>the wrapper initialized and set to reach the board on the server's ETHERNET resource, at bus address 1</summary>
        public static void SetUp(CommWrapper wrapper, SpecificSettings settings, ModbusBoard board)
        {
            Assert.True(wrapper.initialize("Tests", null, settings, new Languages("BoardPrg4Tests"), () => false));
            wrapper.selectCommResource("ETHERNET");
            wrapper.configuredIpType = IpAddressType.Explicit;
            wrapper.configuredIpAddress = "127.0.0.1";
            wrapper.configuredTcpPort = (ushort)board.Port;
            wrapper.configuredBusAddress = 1;
        }

        public void Dispose()
        {
            wrapper.terminate();
            settings.Dispose();
            System.Threading.Thread.Sleep(1000); // the server releases the resource of the client
        }

        [Fact]
        public void ConnectsReadsTheControllerIdAndDisconnects()
        {
            Assert.Equal("ETHERNET", wrapper.currentResourceName);
            Assert.True(wrapper.isIdle);
            // connect reports success as 0.
            Assert.Equal(0, wrapper.connect());
            Assert.True(wrapper.isRealConnected);

            string productID;
            Assert.Equal(DeviceConfErrorCodes.none, wrapper.readControllerID(out productID));
            Assert.Equal("EB0123456", productID);

            // After disconnect the wrapper is idle again, as it was before connect.
            wrapper.disconnect();
            Assert.True(wrapper.isIdle);
            Assert.False(wrapper.isConnected);
        }

        [Fact]
        public void ReadsAndWritesHoldingRegisters()
        {
            board.HoldingRegisters[9] = 1234;
            board.HoldingRegisters[10] = 5678;
            Assert.Equal(0, wrapper.connect());

            List<ushort> values = new List<ushort>();
            Assert.Equal(ModbusExceptionCode.ModbusOk, wrapper.ReadHoldingRegisters(10, 2, values));
            Assert.Equal(new ushort[] { 1234, 5678 }, values);

            // Writing 7 and 8 from address 21 lands them at indexes 20 and 21.
            Assert.Equal(ModbusExceptionCode.ModbusOk, wrapper.presetHoldingRegistersWithLogin(null, null, 21, 2, new List<ushort> { 7, 8 }));
            Assert.Equal(new ushort[] { 7, 8 }, new[] { board.HoldingRegisters[20], board.HoldingRegisters[21] });

            List<ushort> read = new List<ushort>();
            // Writes 9 at address 30 (index 29), then reads one register at address 22 (index 21).
            // That register still holds the 8 written just above, so the order of the two writes
            // matters.
            Assert.Equal(ModbusExceptionCode.ModbusOk, wrapper.readAndWriteHoldingRegistersWithLogin(null, null, 30, 1, new List<ushort> { 9 }, 22, 1, read, 3));
            Assert.Equal(9, board.HoldingRegisters[29]);
            Assert.Equal(new ushort[] { 8 }, read);
        }

        [Fact]
        public void ReceivesBackgroundReads()
        {
            board.InputRegisters[4] = 77;
            Assert.Equal(0, wrapper.connect());
            List<ModbusAnswer> answers = new List<ModbusAnswer>();
            int[] counters = new int[2];
            // The handler copies the counts of correct and wrong messages into the array the
            // lambda captured, so the assertions read the latest values.
            wrapper.onMessageCountersChanged += (correct, wrong) => { counters[0] = correct; counters[1] = wrong; };

            Assert.Equal(ModbusExceptionCode.ModbusOk, wrapper.ReadInputRegisters(5, 1, 1, 200, answer => answers.Add(answer)));
            // Waits up to 10 seconds for two answers that carry values. Application.DoEvents keeps
            // this thread's message queue served during the wait.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (answers.Count(answer => answer.NumericItems != null) < 2 && DateTime.Now < end)
                Application.DoEvents();

            answers = answers.Where(answer => answer.NumericItems != null).ToList(); // a read may time out on a loaded machine
            Assert.True(answers.Count >= 2);
            // Input register address 5 is index 4, set to 77 above; FirstItem reports the address
            // that was asked for.
            Assert.Equal(77, answers[0].NumericItems[0]);
            Assert.Equal(5, answers[0].FirstItem);
            Assert.True(counters[0] >= 2);
            // clearCounters raises the event with zeros, as the assertion below expects.
            wrapper.clearCounters();
            Assert.Equal(new[] { 0, 0 }, counters);
        }

        [Fact]
        public void ReportsABoardThatDoesNotAnswer()
        {
            wrapper.configuredBusAddress = 9;
            Assert.Equal(0, wrapper.connect());
            string productID;
            Assert.Equal(DeviceConfErrorCodes.errorLoading, wrapper.readControllerID(out productID));
            Assert.Equal(ModbusExceptionCode.ModbusTimeout, wrapper.ReadHoldingRegisters(1, 1, new List<ushort>(), 1));
        }
    }
}
