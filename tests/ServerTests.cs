using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BoardStandIn;
using FenreMex;
using Xunit;

namespace Tests
{
    [Collection("server")]
    public class ServerTests : IClassFixture<ServerProcess>, IDisposable
    {
        /// <summary>
        /// Request opcodes sent by the client.
        /// </summary>
        const byte WriteId = 0, GetResList = 10, Connect = 20, Disconnect = 21, OpenLink = 22, CloseLink = 23;
        const byte AddMessage = 30, RemoveMessage = 31, Suspend = 32, Restore = 33;
        /// <summary>
        /// Reply opcodes; MessageAdded and MessageAnswer reuse the numbers 30 and 31 of the
        /// requests, but they are only received.
        /// </summary>
        const byte Ack = 1, Nack = 2, ResStatus = 12, MessageAdded = 30, MessageAnswer = 31;
        /// <summary>
        /// Framing byte of a Modbus message: 0 for RTU, 1 for TCP.
        /// </summary>
        const byte Rtu = 0, Tcp = 1;

        private readonly ModbusBoard board;
        private readonly ServerConnection client = new ServerConnection();

        public ServerTests(ServerProcess server)
        {
            board = server.Board;
        }

        public void Dispose()
        {
            client.Dispose();
            Thread.Sleep(500); // the server releases the resources of the client
        }

        // CONNECT to the board stand-in on ETHERNET, then OPEN_LINK: the hardware and software link ids
        private uint[] ConnectedLink()
        {
            client.Request(WriteId, "Tests.exe", (byte)1);
            Reply connected = client.Request(Connect, (byte)ResourceType.Ethernet, "ETHERNET", "", "TCP#" + board.Port + "#127.0.0.1", (ushort)5);
            // The reply to Connect may already show the resource connected; otherwise the status
            // push saying so is awaited.
            if (!IsConnected(connected))
                connected = client.WaitFor(r => r.Id == ServerConnection.StatusPushId && IsConnected(r));
            // The fifth value is the hardware id. The OpenLink reply keeps opcode 22 and gives the
            // software link id as its second value.
            uint hardwareId = (uint)connected.Number(4);
            Reply link = client.Request(OpenLink, hardwareId);
            Assert.Equal(22, link.Opcode);
            return new[] { hardwareId, (uint)link.Number(1) };
        }

        private static bool IsConnected(Reply status)
        {
            // Both Connected and DataExchanged count as connected.
            return status.Values.Count > 2 && (status.Number(2) == (ulong)ResourceStatus.Connected || status.Number(2) == (ulong)ResourceStatus.DataExchanged);
        }

        private ushort Modbus(uint[] link, bool background, ushort rateMs, byte framing, byte slave, ModbusOpcode opcode, params ushort[] parameters)
        {
            return client.Send(AddMessage, ModbusItems(link, background, rateMs, framing, slave, opcode, parameters));
        }

        // the items of ADD_MESSAGE for a Modbus request
        private static object[] ModbusItems(uint[] link, bool background, ushort rateMs, byte framing, byte slave, ModbusOpcode opcode, params ushort[] parameters)
        {
            // The fixed items are the two link ids, the background flag, the rate in ms, the
            // ushorts 1 and 1000, the protocol, the framing, the byte 1, the slave address and the
            // function; the register parameters follow.
            List<object> items = new List<object> { link[0], link[1], (byte)(background ? 1 : 0), rateMs, (ushort)1, (ushort)1000, (byte)Protocols.Modbus, framing, (byte)1, slave, (byte)opcode };
            items.AddRange(parameters.Cast<object>());
            return items.ToArray();
        }

        private Reply Answer(ushort id)
        {
            // An answer has the request's id and opcode MessageAnswer, so a MessageAdded frame
            // with the same id is skipped.
            return client.WaitFor(r => r.Id == id && r.Opcode == MessageAnswer);
        }

        private static int FreePort()
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void GivesTheClientIdAndTheResourceList()
        {
            Reply id = client.Request(WriteId, "Tests.exe", (byte)1);
            Assert.Equal(3, id.Opcode);
            Assert.Equal(2, id.Values.Count);
            Assert.Equal(1UL, id.Number(1));

            Reply resources = client.Request(GetResList, (byte)7);
            List<object> values = resources.Values;
            // The resource list comes in groups of four values with the type first, so the value
            // before ETHERNET is its type and the one after it is TCP/IP.
            int ethernet = values.IndexOf("ETHERNET");
            Assert.Equal((ulong)ResourceType.Ethernet, values[ethernet - 1]);
            Assert.Equal("TCP/IP", values[ethernet + 1]);
            Assert.Contains((ulong)ResourceType.Modem, values.Where((value, index) => index % 4 == 0));
        }

        [Fact]
        public void ReadsAndWritesTheBoardRegisters()
        {
            // Register address 100 is index 99, so reading two registers from 100 gives 1234 and
            // 5678, and writing at 200 fills indices 199 and 200.
            board.HoldingRegisters[99] = 1234;
            board.HoldingRegisters[100] = 5678;
            uint[] link = ConnectedLink();

            Reply read = Answer(Modbus(link, false, 0, Tcp, 1, ModbusOpcode.ReadHoldingRegisters, 100, 2));
            // From the fifth value on: slave 1, function 3, byte count 4 for two registers, start
            // 100, count 2, then the two register values.
            Assert.Equal(new ulong[] { 1, 3, 4, 100, 2, 1234, 5678 }, read.Values.Skip(4).Cast<ulong>());

            // The write uses RTU framing on the same TCP link; the answer's sixth value is 16, the
            // Modbus function code of preset multiple registers.
            Reply write = Answer(Modbus(link, false, 0, Rtu, 1, ModbusOpcode.PresetMultipleRegisters, 200, 2, 77, 88));
            Assert.Equal(16UL, write.Number(5));
            Assert.Equal(new ushort[] { 77, 88 }, board.HoldingRegisters.Skip(199).Take(2));
        }

        [Fact]
        public void ReadsCoilsAsBytes()
        {
            board.Coils[1] = true;
            uint[] link = ConnectedLink();

            // Coil address 1 is Coils[0], so of the three coils read only the second, Coils[1], is
            // set; each coil arrives as its own value.
            Reply coils = Answer(Modbus(link, false, 0, Tcp, 1, ModbusOpcode.ReadCoilStatus, 1, 3));
            Assert.Equal(new ulong[] { 0, 1, 3, 0, 1, 0 }, coils.Values.Skip(6).Cast<ulong>());
        }

        [Fact]
        public void ReportsTheFirmwareCode()
        {
            uint[] link = ConnectedLink();
            Reply id = Answer(Modbus(link, false, 0, Rtu, 1, ModbusOpcode.ReportSlaveId));
            // The firmware code is the last value of the Report Slave ID answer.
            Assert.Equal("EB0123456", id.Values.Last());
        }

        [Fact]
        public void RepeatsBackgroundMessagesUntilSuspendedOrRemoved()
        {
            board.InputRegisters[0] = 42;
            uint[] link = ConnectedLink();
            // A background message repeated every 200 ms.
            ushort id = Modbus(link, true, 200, Tcp, 1, ModbusOpcode.ReadInputRegisters, 1, 1);
            Reply added = client.WaitFor(r => r.Id == id);
            Assert.Equal(MessageAdded, added.Opcode);
            // The MessageAdded reply gives the message id as its third value, which RemoveMessage
            // needs later.
            uint messageId = (uint)added.Number(2);
            Assert.Equal(42UL, Answer(id).Values.Last());
            board.InputRegisters[0] = 43;
            // Each repeat answers with the request's id, so the changed register shows up in a
            // later answer.
            client.WaitFor(r => r.Id == id && r.Values.Last().Equals(43UL));

            Assert.Equal(Ack, client.Request(Suspend, link[0], link[1]).Opcode);
            // The first 300 ms let a request already under way finish. For the next 600 ms, three
            // repeat periods, the board must answer nothing.
            Thread.Sleep(300);
            int answered = board.Answered;
            Thread.Sleep(600);
            Assert.Equal(answered, board.Answered);

            Assert.Equal(Ack, client.Request(Restore, link[0], link[1]).Opcode);
            Answer(id);
            Assert.Equal(Ack, client.Request(RemoveMessage, link[0], link[1], messageId).Opcode);
            // Removing an id that was never added is refused with Nack.
            Assert.Equal(Nack, client.Request(RemoveMessage, link[0], link[1], messageId + 1000).Opcode);
        }

        [Fact]
        public void ClosesTheLinkAndDisconnects()
        {
            uint[] link = ConnectedLink();
            Assert.Equal(Ack, client.Request(CloseLink, link[0], link[1]).Opcode);
            // After CloseLink the software link id is gone, so even a well-formed AddMessage on it
            // is refused.
            Assert.Equal(Nack, client.Request(AddMessage, link[0], link[1], (byte)0, (ushort)0, (ushort)1, (ushort)300, (byte)0, Rtu, (byte)1, (byte)1, (byte)3, (ushort)1, (ushort)1).Opcode);

            Reply status = client.Request(Disconnect, (byte)ResourceType.Ethernet, "ETHERNET", link[0]);
            Assert.Equal(ResStatus, status.Opcode);
            // Disconnect answers with ResStatus and no values, and afterwards the hardware id no
            // longer accepts OpenLink.
            Assert.Empty(status.Values);
            Assert.Equal(Nack, client.Request(OpenLink, link[0]).Opcode);
        }

        [Fact]
        public void CallsTheBoardThroughAModemLine()
        {
            board.HoldingRegisters[9] = 321;
            client.Request(WriteId, "Tests.exe", (byte)1);
            Reply status = client.Request(Connect, (byte)ResourceType.Modem, "TAPI stand-in modem", "9600,8,N,1", "0123456789", (ushort)5);
            uint hardwareId = (uint)status.Number(4);
            client.WaitFor(r => r.Id == ServerConnection.StatusPushId && IsConnected(r));
            uint[] link = { hardwareId, (uint)client.Request(OpenLink, hardwareId).Number(1) };

            // Holding register index 9 is address 10.
            Assert.Equal(321UL, Answer(Modbus(link, false, 0, Rtu, 1, ModbusOpcode.ReadHoldingRegisters, 10, 1)).Values.Last());

            Assert.Empty(client.Request(Disconnect, (byte)ResourceType.Modem, "TAPI stand-in modem", hardwareId).Values);
        }

        [Fact]
        public void FramesRtuAndTcpRequestsAndAnswers()
        {
            object[] rtu = { 0 /* rtu */, true, (ushort)0, (ushort)0, 0, 0 };
            // RTU query for slave 1, function 3, address 1 and 10 registers: address 1 goes on the
            // wire as 0, and the two CRC bytes follow.
            byte[] query = FenreMex.Modbus.CreateMessage(rtu, new object[] { (byte)1, (byte)3, (ushort)1, (ushort)10 });
            Assert.Equal(new byte[] { 1, 3, 0, 0, 0, 10, 0xC5, 0xCD }, query);
            byte[] answer = { 1, 3, 2, 0x12, 0x34, 0xB5, 0x33 };
            // 0 means a complete, valid answer; a truncated answer, or one with a flipped data
            // bit, gives -1.
            Assert.Equal(0, FenreMex.Modbus.CheckForCompleteAnswer(rtu, query, answer));
            Assert.Equal(-1, FenreMex.Modbus.CheckForCompleteAnswer(rtu, query, answer.Take(6).ToArray()));
            answer[4] ^= 1;
            Assert.Equal(-1, FenreMex.Modbus.CheckForCompleteAnswer(rtu, query, answer));

            object[] tcp = { 1 /* tcp */, true, (ushort)7, (ushort)0, 0, 0 };
            query = FenreMex.Modbus.CreateMessage(tcp, new object[] { (byte)1, (byte)3, (ushort)1, (ushort)1 });
            // TCP query: transaction id 7, protocol 0, length 6 for the six bytes that follow,
            // then slave, function, address 0 and count 1, with no CRC.
            Assert.Equal(new byte[] { 0, 7, 0, 0, 0, 6, 1, 3, 0, 0, 0, 1 }, query);
            Assert.Equal(0, FenreMex.Modbus.CheckForCompleteAnswer(tcp, query, new byte[] { 0, 7, 0, 0, 0, 5, 1, 3, 2, 0, 9 }));
            // An answer with transaction id 8 instead of 7 gives -2.
            Assert.Equal(-2, FenreMex.Modbus.CheckForCompleteAnswer(tcp, query, new byte[] { 0, 8, 0, 0, 0, 5, 1, 3, 2, 0, 9 }));
        }

        [Fact]
        public void GivesTheTimeoutCodeWhenTheBoardDoesNotAnswer()
        {
            uint[] link = ConnectedLink();
            // Slave 9 gets no answer from the board. The answer carries 0x83, which is function 3
            // with its high bit set, and the code 0xFE.
            Reply timeout = Answer(Modbus(link, false, 0, Rtu, 9, ModbusOpcode.ReadHoldingRegisters, 1, 1));
            Assert.Equal(new ulong[] { 0x83, 0xFE }, timeout.Values.Skip(5).Cast<ulong>());
        }

        [Fact]
        public void RefusesALinkOnAResourceNotConnectedYet()
        {
            client.Request(WriteId, "Tests.exe", (byte)1);
            // Nothing listens on the FreePort port. The Connect reply still reports no error, but
            // the resource is not connected yet, so OpenLink is refused.
            Reply status = client.Request(Connect, (byte)ResourceType.Ethernet, "ETHERNET", "", "TCP#" + FreePort() + "#127.0.0.1", (ushort)5);
            Assert.Equal((ulong)ResourceError.None, status.Number(3));
            Assert.Equal(Nack, client.Request(OpenLink, (uint)status.Number(4)).Opcode);
        }

        [Fact]
        public void ReportsACallThatCannotConnect()
        {
            client.Request(WriteId, "Tests.exe", (byte)1);
            client.Request(Connect, (byte)ResourceType.Ethernet, "ETHERNET", "", "TCP#" + FreePort() + "#127.0.0.1", (ushort)5);
            // The failed connection shows up as a RemoteDisconnected status push.
            client.WaitFor(r => r.Id == ServerConnection.StatusPushId && r.Values.Count > 2 && r.Number(2) == (ulong)ResourceStatus.RemoteDisconnected);
        }

        [Fact]
        public void SkipsAFrameWithAWrongChecksum()
        {
            byte[] frame = ClientServerProtocol.CreateClientServerMessage(7, WriteId, new ClientServerData("Tests.exe").getDataBuffer());
            // Flipping the last byte spoils the frame's checksum; the server must drop the frame
            // and still answer the next WriteId with opcode 3.
            frame[frame.Length - 1] ^= 0xFF;
            client.SendRaw(frame);
            Thread.Sleep(200);
            Assert.Equal(3, client.Request(WriteId, "Tests.exe").Opcode);
            // a length field shorter than the header
            client.SendRaw(new byte[] { 1, 0 });
            Thread.Sleep(200);
            Assert.Equal(3, client.Request(WriteId, "Tests.exe").Opcode);
        }

        [Fact]
        public void AnswersTheMessagesThatFollowOneWaitingForTheBoardInTheSameChunk()
        {
            uint[] link = ConnectedLink();
            byte[] items = ModbusItems(link, false, 0, Tcp, 1, ModbusOpcode.ReadHoldingRegisters, 100, 1).SelectMany(item => ServerConnection.Item(item).getDataBuffer()).ToArray();
            // Both frames go out in one write, so the server gets them in one chunk while the
            // first waits for the board.
            client.SendRaw(ClientServerProtocol.CreateClientServerMessage(500, AddMessage, items).Concat(ClientServerProtocol.CreateClientServerMessage(501, AddMessage, items)).ToArray());
            ushort[] answered = { client.WaitFor(r => r.Opcode == MessageAnswer).Id, client.WaitFor(r => r.Opcode == MessageAnswer).Id };
            // The answers may come in either order, so the ids are sorted before the comparison.
            Assert.Equal(new ushort[] { 500, 501 }, answered.OrderBy(id => id));
        }

        [Fact]
        public void SkipsAFrameWithAnItemOfUnknownType()
        {
            // An item whose type byte is 7 is unknown to the server; the frame must be skipped and
            // the connection kept.
            client.SendRaw(ClientServerProtocol.CreateClientServerMessage(7, WriteId, new byte[] { 7, 0 }));
            Thread.Sleep(200);
            Assert.Equal(3, client.Request(WriteId, "Tests.exe").Opcode);
        }
    }
}
