/*
 * Stand-in for the controller board, a device this machine lacks. It keeps holding registers,
 * input registers, coils and discrete inputs, and answers Modbus requests on a TCP port of
 * 127.0.0.1, each frame either Modbus TCP (MBAP header) or RTU (with CRC), as a board behind an
 * Ethernet gateway or a serial line would. It answers only its own bus address. Function 17
 * (report slave id) answers with the firmware code it is set up with: "EB0" and then two decimal
 * digits a byte, the form the server reads; function 43/14 gives it as the product code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BoardStandIn
{
    public partial class ModbusBoard : IDisposable
    {
        public readonly ushort[] HoldingRegisters = new ushort[65536];
        public readonly ushort[] InputRegisters = new ushort[65536];
        public readonly bool[] Coils = new bool[65536];
        public readonly bool[] DiscreteInputs = new bool[65536];

        private readonly TcpListener listener;
        private readonly List<TcpClient> links = new List<TcpClient>();
        private readonly byte[] firmwareCode;
        private readonly string productCode;

        public ModbusBoard(int port, string firmware, byte address = 1)
        {
            if (!firmware.StartsWith("EB0") || (firmware.Length - 3) % 2 != 0)
                throw new ArgumentException("the firmware code is EB0 and then pairs of digits", "firmware");
            productCode = firmware;
            firmwareCode = Enumerable.Range(0, (firmware.Length - 3) / 2).Select(i => byte.Parse(firmware.Substring(3 + 2 * i, 2))).ToArray();
            Address = address;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "board stand-in" }.Start();
        }

        public int Port { get; private set; }
        public byte Address { get; set; }
        /// <summary>Frames answered so far.</summary>
        public int Answered;

        /// <summary>The board switched off: it takes no new links and closes those open now.</summary>
        public void Dispose()
        {
            listener.Stop();
            CloseLinks();
        }

        /// <summary>Closes the links open now, as a board switched off and on again does; new ones are answered.</summary>
        public void CloseLinks()
        {
            lock (links)
                foreach (TcpClient link in links)
                    link.Client.Shutdown(SocketShutdown.Both);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (links)
                        links.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                List<byte> received = new List<byte>();
                byte[] buffer = new byte[1024];
                int count;
                try
                {
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received.AddRange(buffer.Take(count));
                        byte[] answer;
                        while (TakeFrame(received, out answer))
                        {
                            if (answer != null)
                            {
                                stream.Write(answer, 0, answer.Length);
                                Interlocked.Increment(ref Answered);
                            }
                        }
                    }
                }
                catch (IOException) { }
            }
            lock (links)
                links.Remove(client);
        }

        // Takes one whole frame off the front of the buffer; the answer is null when none is due.
        private bool TakeFrame(List<byte> buffer, out byte[] answer)
        {
            answer = null;
            byte[] data = buffer.ToArray();
            int rtuLength = RtuRequestLength(data);
            if (rtuLength > 0 && data.Length >= rtuLength && Crc16(data, rtuLength - 2) == (data[rtuLength - 2] | data[rtuLength - 1] << 8))
            {
                buffer.RemoveRange(0, rtuLength);
                byte[] pdu = Process(data[0], data.Skip(1).Take(rtuLength - 3).ToArray());
                if (pdu != null)
                {
                    byte[] frame = new[] { data[0] }.Concat(pdu).ToArray();
                    ushort crc = Crc16(frame, frame.Length);
                    answer = frame.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
                }
                return true;
            }
            if (data.Length >= 7 && data[2] == 0 && data[3] == 0)
            {
                int length = data[4] << 8 | data[5];
                if (data.Length < 6 + length)
                    return false;
                buffer.RemoveRange(0, 6 + length);
                byte[] pdu = Process(data[6], data.Skip(7).Take(length - 1).ToArray());
                if (pdu != null)
                {
                    answer = new byte[] { data[0], data[1], 0, 0, (byte)((pdu.Length + 1) >> 8), (byte)(pdu.Length + 1), data[6] }.Concat(pdu).ToArray();
                }
                return true;
            }
            return false;
        }

        private static int RtuRequestLength(byte[] data)
        {
            if (data.Length < 2)
                return 0;
            switch (data[1])
            {
                case 1: case 2: case 3: case 4: case 5: case 6: return 8;
                case 15: case 16: return data.Length > 6 ? 9 + data[6] : 0;
                case 17: return 4;
                case 22: return 10;
                case 23: return data.Length > 10 ? 13 + data[10] : 0;
                case 43: return 7;
                default: return 0;
            }
        }

        public static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        private static ushort Word(byte[] pdu, int index)
        {
            return (ushort)(pdu[index] << 8 | pdu[index + 1]);
        }

        private static byte[] Exception(byte function, byte code)
        {
            return new[] { (byte)(function | 0x80), code };
        }

        /// <summary>The answer PDU to a request PDU, or null when the request is not for this board.</summary>
        private byte[] Process(byte address, byte[] pdu)
        {
            if (address != Address || pdu.Length == 0)
                return null;
            byte function = pdu[0];
            try
            {
                lock (HoldingRegisters)
                    return Execute(function, pdu);
            }
            catch (IndexOutOfRangeException)
            {
                return Exception(function, 2);
            }
        }

        private byte[] Execute(byte function, byte[] pdu)
        {
            MemoryStream answer = new MemoryStream();
            answer.WriteByte(function);
            int written = function == 16 ? Word(pdu, 3) : function == 6 || function == 22 ? 1 : function == 23 ? Word(pdu, 7) : 0;
            int firstWritten = function == 23 ? Word(pdu, 5) : written > 0 ? Word(pdu, 1) : 0;
            if (written > 0 && !WriteAllowed(firstWritten, written))
                return Exception(function, 1);
            byte[] result = Run(function, pdu, answer);
            if (written > 0 && function != 23 && result[0] == function)
                AfterWrite(firstWritten, written);
            return result;
        }

        private byte[] Run(byte function, byte[] pdu, MemoryStream answer)
        {
            switch (function)
            {
                case 1:
                case 2:
                    {
                        bool[] bits = function == 1 ? Coils : DiscreteInputs;
                        int first = Word(pdu, 1), quantity = Word(pdu, 3);
                        if (quantity < 1 || quantity > 2000)
                            return Exception(function, 3);
                        byte[] packed = new byte[(quantity + 7) / 8];
                        for (int i = 0; i < quantity; i++)
                            if (bits[first + i])
                                packed[i / 8] |= (byte)(1 << (i % 8));
                        answer.WriteByte((byte)packed.Length);
                        answer.Write(packed, 0, packed.Length);
                        break;
                    }
                case 3:
                case 4:
                    {
                        ushort[] registers = function == 3 ? HoldingRegisters : InputRegisters;
                        int first = Word(pdu, 1), quantity = Word(pdu, 3);
                        if (quantity < 1 || quantity > 125)
                            return Exception(function, 3);
                        if (function == 3)
                            BeforeRead(first, quantity);
                        WriteRegisters(answer, registers, first, quantity);
                        break;
                    }
                case 5:
                    // Any value other than 0xFF00 clears the coil in this stub. A device following
                    // Modbus instead answers exception 3 to a value that is neither 0xFF00 nor
                    // 0x0000, and leaves the coil unchanged.
                    Coils[Word(pdu, 1)] = Word(pdu, 3) == 0xFF00;
                    answer.Write(pdu, 1, 4);
                    break;
                case 6:
                    HoldingRegisters[Word(pdu, 1)] = Word(pdu, 3);
                    answer.Write(pdu, 1, 4);
                    break;
                case 15:
                    {
                        int first = Word(pdu, 1), quantity = Word(pdu, 3);
                        // This stub checks neither the quantity nor the byte count. A device
                        // following Modbus answers exception 3 when the quantity is outside 1 to
                        // 1968 or the byte count does not match it.
                        for (int i = 0; i < quantity; i++)
                            Coils[first + i] = (pdu[6 + i / 8] & (1 << (i % 8))) != 0;
                        answer.Write(pdu, 1, 4);
                        break;
                    }
                case 16:
                    {
                        int first = Word(pdu, 1), quantity = Word(pdu, 3);
                        if (quantity < 1 || quantity > 123 || pdu[5] != quantity * 2)
                            return Exception(function, 3);
                        for (int i = 0; i < quantity; i++)
                            HoldingRegisters[first + i] = Word(pdu, 6 + 2 * i);
                        answer.Write(pdu, 1, 4);
                        break;
                    }
                case 17:
                    answer.WriteByte((byte)(firmwareCode.Length + 1));
                    answer.WriteByte(Address);
                    answer.Write(firmwareCode, 0, firmwareCode.Length);
                    break;
                case 22:
                    {
                        int register = Word(pdu, 1);
                        ushort and = Word(pdu, 3), or = Word(pdu, 5);
                        HoldingRegisters[register] = (ushort)((HoldingRegisters[register] & and) | (or & ~and));
                        answer.Write(pdu, 1, 6);
                        break;
                    }
                case 23:
                    {
                        int readFirst = Word(pdu, 1), readQuantity = Word(pdu, 3);
                        int writeFirst = Word(pdu, 5), writeQuantity = Word(pdu, 7);
                        if (readQuantity < 1 || readQuantity > 125 || writeQuantity < 1 || writeQuantity > 121)
                            return Exception(function, 3);
                        for (int i = 0; i < writeQuantity; i++)
                            HoldingRegisters[writeFirst + i] = Word(pdu, 10 + 2 * i);
                        AfterWrite(writeFirst, writeQuantity);
                        BeforeRead(readFirst, readQuantity);
                        WriteRegisters(answer, HoldingRegisters, readFirst, readQuantity);
                        break;
                    }
                case 43:
                    {
                        if (pdu[1] != 14)
                            return Exception(function, 1);
                        string[] objects = { "Modbus board stand-in", productCode, productCode.Substring(productCode.Length - 4) };
                        // For any read device id code other than 4, this stub always starts at
                        // object 0 and gives objects 0 to 2, whatever object id the request names.
                        // Under Modbus, a stream access starts at the requested object id.
                        int objectId = pdu[2] == 4 ? pdu[3] : 0, last = pdu[2] == 4 ? pdu[3] : objects.Length - 1;
                        if (objectId >= objects.Length)
                            return Exception(function, 2);
                        answer.Write(new byte[] { 14, pdu[2], 1, 0, 0, (byte)(last - objectId + 1) }, 0, 6);
                        for (int id = objectId; id <= last; id++)
                        {
                            byte[] text = Encoding.ASCII.GetBytes(objects[id]);
                            answer.WriteByte((byte)id);
                            answer.WriteByte((byte)text.Length);
                            answer.Write(text, 0, text.Length);
                        }
                        break;
                    }
                default:
                    return Exception(function, 1);
            }
            return answer.ToArray();
        }

        private static void WriteRegisters(MemoryStream answer, ushort[] registers, int first, int quantity)
        {
            answer.WriteByte((byte)(quantity * 2));
            for (int i = 0; i < quantity; i++)
            {
                answer.WriteByte((byte)(registers[first + i] >> 8));
                answer.WriteByte((byte)registers[first + i]);
            }
        }
    }
}
