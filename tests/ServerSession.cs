using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using BoardStandIn;
using FenreMex;

namespace Tests
{
    /// <summary>
    /// Starts FenreMex.exe under mono, as BoardPrg4 does, and keeps one client connected so that
    /// it lives as long as the test class; it ends once that client has gone. The board stand-in
    /// runs beside it.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        private readonly Process process;
        private readonly ServerConnection keeper;
        public readonly ModbusBoard Board = new ModbusBoard(5021, "EB0123456"); // the port the TAPI stand-in calls

        public ServerProcess()
        {
            // the server of the class before may still be ending: a second one could not take the port
            for (int i = 0; i < 200 && System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == 1117); i++)
                Thread.Sleep(100);
            // The server executable's path comes from the assembly holding ClientServerData, and
            // it is quoted so that a path with spaces stays one argument.
            process = Process.Start(new ProcessStartInfo("mono", "\"" + new Uri(typeof(ClientServerData).Assembly.CodeBase).LocalPath + "\"") { UseShellExecute = false });
            // Connecting throws SocketException until the server listens. After more than 100
            // failed tries, about ten seconds, the exception is rethrown.
            for (int i = 0; keeper == null; i++)
            {
                try
                {
                    keeper = new ServerConnection();
                }
                catch (SocketException)
                {
                    if (i > 100) throw;
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            keeper.Dispose();
            Board.Dispose();
            // The server ends once its last client has gone; if it has not exited within 15
            // seconds it is killed.
            if (!process.WaitForExit(15000))
                process.Kill();
        }
    }

    /// <summary>A client of the server on 127.0.0.1:1117, framing with the server's own classes.</summary>
    public sealed class ServerConnection : IDisposable
    {
        /// <summary>
        /// The id the server uses for pushed status frames, which tells them apart from replies to
        /// requests.
        /// </summary>
        public const ushort StatusPushId = 65535;
        private readonly TcpClient tcp = new TcpClient();
        private readonly List<byte> received = new List<byte>();
        /// <summary>
        /// Ids start at 1 and grow by one with each Send.
        /// </summary>
        private ushort nextId = 1;

        public ServerConnection()
        {
            tcp.Connect("127.0.0.1", 1117);
            // A Read that gets nothing for 10 seconds throws, so Receive and WaitFor do not block
            // forever.
            tcp.ReceiveTimeout = 10000;
        }

        public void Dispose()
        {
            tcp.Close();
        }

        public static ClientServerData Item(object value)
        {
            if (value is string) return new ClientServerData((string)value);
            if (value is byte) return new ClientServerData((byte)value);
            if (value is ushort) return new ClientServerData((ushort)value);
            // Strings, bytes and ushorts map to their own item types. Any other value is unboxed
            // as uint, so callers pass uint for 32-bit numbers; an int would throw
            // InvalidCastException.
            return new ClientServerData((uint)value);
        }

        public ushort Send(byte opcode, params object[] items)
        {
            byte[] data = items.SelectMany(item => Item(item).getDataBuffer()).ToArray();
            ushort id = nextId++;
            // The id is returned so that Request can match the reply to it.
            byte[] frame = ClientServerProtocol.CreateClientServerMessage(id, opcode, data);
            tcp.GetStream().Write(frame, 0, frame.Length);
            return id;
        }

        public void SendRaw(byte[] frame)
        {
            tcp.GetStream().Write(frame, 0, frame.Length);
        }

        /// <summary>The next frame: its id, opcode and item values (numbers as ulong).</summary>
        public Reply Receive()
        {
            while (true)
            {
                // The first two bytes hold the frame length, low byte first. A frame is cut only
                // once that many bytes have arrived; leftover bytes stay for the next call.
                if (received.Count >= 2 && received.Count >= (received[0] | received[1] << 8))
                {
                    byte[] frame = received.Take(received[0] | received[1] << 8).ToArray();
                    received.RemoveRange(0, frame.Length);
                    List<object> values = new List<object>();
                    // Items start at index 5, after the length, the two-byte id and the opcode,
                    // and stop before the last two bytes.
                    for (ushort index = 5; index < frame.Length - 2;)
                    {
                        ClientServerData item = new ClientServerData(frame, index);
                        // Type byte 10 marks a string; every other item is read as an unsigned
                        // number, which Reply.Number then casts to ulong.
                        values.Add(frame[index] == 10 ? (object)item.getStringDataValue() : item.getUnsignedDataValue());
                        index += item.getDataSize();
                    }
                    return new Reply((ushort)(frame[2] | frame[3] << 8), frame[4], values);
                }
                byte[] buffer = new byte[4096];
                int count = tcp.GetStream().Read(buffer, 0, buffer.Length);
                // A read of zero bytes means the server closed the connection.
                if (count == 0) throw new InvalidOperationException("the server closed the connection");
                received.AddRange(buffer.Take(count));
            }
        }

        /// <summary>Reads frames until one fits; the ones before it are dropped.</summary>
        public Reply WaitFor(Func<Reply, bool> fits)
        {
            while (true)
            {
                Reply reply = Receive();
                if (fits(reply)) return reply;
            }
        }

        public Reply Request(byte opcode, params object[] items)
        {
            ushort id = Send(opcode, items);
            // Frames with other ids, status pushes included, are dropped while waiting.
            return WaitFor(reply => reply.Id == id);
        }
    }

    public sealed class Reply
    {
        public Reply(ushort id, byte opcode, List<object> values)
        {
            Id = id;
            Opcode = opcode;
            Values = values;
        }

        public ushort Id { get; private set; }
        public byte Opcode { get; private set; }
        public List<object> Values { get; private set; }

        public ulong Number(int index)
        {
            // Throws InvalidCastException if the value at index is a string.
            return (ulong)Values[index];
        }
    }
}
