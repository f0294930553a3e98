using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.GenericBiz;
using BoardStandIn;
using FenreMex;
using ResourceError = FenreMex.ResourceError;
using ResourceStatus = FenreMex.ResourceStatus;
using ResourceType = FenreMex.ResourceType;
using SimoneStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server's other resources, through the running server: the Ethernet resource in IP mode Simone (asking the
    /// Simone stand-in for the board's address), the listening Ethernet resource, and the resource configuration.
    /// </summary>
    [Collection("server")]
    public class ServerResourceTests : IClassFixture<ServerProcess>, IDisposable
    {
        /// <summary>
        /// Opcodes of the client-server protocol, passed as the first argument of Request.
        /// </summary>
        const byte WriteId = 0, Connect = 20, OpenListen = 24, CloseListen = 25;
        const string Unit = "Board-0042", User = "tester", Password = "s3cret";

        private readonly ModbusBoard board;
        private readonly SimoneServer simone;
        private readonly SpecificSettings settings = new SpecificSettings("ServerResourceTests");
        private readonly CommWrapper wrapper = new CommWrapper();
        private readonly ServerConnection client = new ServerConnection();

        public ServerResourceTests(ServerProcess server)
        {
            board = server.Board;
            simone = new SimoneServer(0, new[] { new SimoneBoard { User = User, Password = Password, Name = Unit, Address = "127.0.0.1", Port = board.Port } });
            // initialize must return true before the resource is selected and configured. Its last
            // argument is a callback that always returns false.
            Assert.True(wrapper.initialize("Tests", null, settings, new Languages("ServerResourceTests"), () => false));
            wrapper.selectCommResource("ETHERNET");
            wrapper.configuredIpType = IpAddressType.Simone;
            wrapper.configuredIpAddress = Unit;
            wrapper.configuredTcpPort = 502; // the board's port comes from the Simone server
            wrapper.configuredSimoneServer = "127.0.0.1";
            wrapper.configuredSimonePort = (ushort)simone.Port;
            wrapper.configuredSimoneUserName = User;
            wrapper.configuredSimonePassword = Password;
            wrapper.configuredBusAddress = 1;
        }

        public void Dispose()
        {
            wrapper.terminate();
            settings.Dispose();
            client.Dispose();
            simone.Dispose();
            Thread.Sleep(1000); // the server releases the resources of the clients
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port, which is read back and released
            // at once, so nothing listens on it afterwards.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool HasStatus(Reply status, ResourceStatus value)
        {
            // A status push carries id 65535 and its third value is the resource status; pushes
            // with fewer than three values never match.
            return status.Id == ServerConnection.StatusPushId && status.Values.Count > 2 && status.Number(2) == (ulong)value;
        }

        [Fact]
        public void ConnectsToTheBoardAtTheAddressTheSimoneServerGives()
        {
            // connect returns 0 on success; readControllerID then reaches the fixture's board,
            // whose firmware code is EB0123456.
            Assert.Equal(0, wrapper.connect());
            string productID;
            Assert.Equal(DeviceConfErrorCodes.none, wrapper.readControllerID(out productID));
            Assert.Equal("EB0123456", productID);
        }

        [Fact]
        public void ReportsAWrongSimonePassword()
        {
            wrapper.configuredSimonePassword = "wrong";
            Assert.Equal(-1, wrapper.connect());
        }

        [Fact]
        public void ReportsABoardTheSimoneServerDoesNotKnow()
        {
            client.Request(WriteId, "Tests.exe", (byte)1);
            client.Request(Connect, (byte)ResourceType.Ethernet, "ETHERNET", "", "TCP#" + board.Port + "#Board-0043#1#127.0.0.1#" + simone.Port + "#" + User + "#" + Password, (ushort)5);
            Reply released = client.WaitFor(r => HasStatus(r, ResourceStatus.RemoteDisconnected));
            // The fourth value of the RemoteDisconnected push names the error.
            Assert.Equal((ulong)ResourceError.Simone_2_UnitNotFound, released.Number(3));
        }

        [Fact]
        public void ReportsASimoneServerThatDoesNotAnswer()
        {
            client.Request(WriteId, "Tests.exe", (byte)1);
            // The Simone port comes from FreePort and has no listener, so the address request gets
            // no answer.
            client.Request(Connect, (byte)ResourceType.Ethernet, "ETHERNET", "", "TCP#" + board.Port + "#" + Unit + "#1#127.0.0.1#" + FreePort() + "#" + User + "#" + Password, (ushort)5);
            Reply released = client.WaitFor(r => HasStatus(r, ResourceStatus.RemoteDisconnected));
            Assert.Equal((ulong)ResourceError.Simone_NoAnswer, released.Number(3));
        }

        [Fact]
        public void PushesABoardAnnouncementToTheListeningClientUntilCloseListen()
        {
            int port = FreePort();
            client.Request(WriteId, "Tests.exe", (byte)1);
            Reply opened = client.Request(OpenListen, (byte)ResourceType.Ethernet, "ETHERNET", "", "UDP#" + port);
            // The seventh value of the OpenListen reply is the listener id that CloseListen later
            // needs.
            uint listenerId = (uint)opened.Number(6);
            Assert.NotEqual(0U, listenerId);
            client.WaitFor(r => HasStatus(r, ResourceStatus.Listening));

            using (UdpClient boardSide = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The board side sends its 22-character announcement from an ephemeral loopback
                // port.
                byte[] announcement = Encoding.ASCII.GetBytes("PRIVENO-MUDP-EB0123456");
                boardSide.Send(announcement, announcement.Length, new IPEndPoint(IPAddress.Loopback, port));
                Reply call = client.WaitFor(r => HasStatus(r, ResourceStatus.RemoteConnected));
                string boardPort = ((IPEndPoint)boardSide.Client.LocalEndPoint).Port.ToString();
                Assert.Equal("#09127.0.0.1#" + boardPort.Length.ToString("00") + boardPort + "#22PRIVENO-MUDP-EB0123456", call.Values[8]);
            }

            // Before CloseListen the port must still be open. Afterwards it is probed until it is
            // closed, and the test fails if it is still open at the eleventh probe.
            Assert.True(IsUdpPortOpen(port));
            Assert.Empty(client.Request(CloseListen, (byte)ResourceType.Ethernet, "ETHERNET", listenerId).Values);
            for (int i = 0; IsUdpPortOpen(port); i++)
                Assert.True(i < 10);
        }

        // a datagram to a closed port of 127.0.0.1 is refused (ICMP port unreachable); one to an open port gets no answer
        private static bool IsUdpPortOpen(int port)
        {
            using (UdpClient probe = new UdpClient())
            {
                probe.Connect(IPAddress.Loopback, port);
                probe.Client.ReceiveTimeout = 200;
                probe.Send(new byte[] { 0 }, 1);
                try
                {
                    IPEndPoint from = null;
                    probe.Receive(ref from);
                    return true;
                }
                catch (SocketException e)
                {
                    // A receive timeout also throws SocketException, with TimedOut, and counts as
                    // open; only a refused or reset connection counts as closed.
                    return e.SocketErrorCode != SocketError.ConnectionRefused && e.SocketErrorCode != SocketError.ConnectionReset;
                }
            }
        }

        [Fact]
        public void GivesBackTheSerialPortConfigurationThatMonoCannotShowADialogFor()
        {
            string configuration = "19200,8,E,1";
            // ConfigureTheResource takes the configuration by ref and must return Ok with
            // 19200,8,E,1 unchanged.
            Assert.Equal(ResultCondition.Ok, wrapper.commClient.ConfigureTheResource(0, BoardPrg4.Biz.Comm.ResourceType.SerialPort, "/dev/ttyS0", ref configuration));
            Assert.Equal("19200,8,E,1", configuration);
        }
    }
}
