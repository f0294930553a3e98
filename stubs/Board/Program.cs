/*
 * Starts the board stand-in (see ModbusBoard.cs):
 *   BoardStandIn.exe [--port 5020] [--firmware EB0123456] [--address 1] [--holding N=V ...] [--input N=V ...]
 * Register numbers are the 1-based ones the programs use. It serves until it is stopped (Ctrl+C).
 */
using System;

namespace BoardStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5020;
            string firmware = "EB0123456";
            byte address = 1;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--firmware": firmware = args[i + 1]; break;
                    case "--address": address = byte.Parse(args[i + 1]); break;
                    case "--holding": case "--input": break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            using (ModbusBoard board = new ModbusBoard(port, firmware, address))
            {
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    if (args[i] != "--holding" && args[i] != "--input")
                        continue;
                    string[] pair = args[i + 1].Split('=');
                    (args[i] == "--holding" ? board.HoldingRegisters : board.InputRegisters)[int.Parse(pair[0]) - 1] = ushort.Parse(pair[1]);
                }
                Console.WriteLine("Board stand-in: address " + address + ", firmware " + firmware + ", Modbus TCP and RTU on 127.0.0.1:" + board.Port);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
