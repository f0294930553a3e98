/*
 * Starts the board stand-in (see ModbusBoard.cs):
 *   BoardStandIn.exe [--port 5020] [--firmware EB0123456] [--address 1] [--holding N=V ...] [--input N=V ...]
 *                    [--brd Board.brd [--release 1.00]] [--password TEXT] [--access-code CODE=LEVEL ...]
 * Register numbers are the 1-based ones the programs use. With --brd the firmware code is the
 * definition's with the release, and its login, access and flash registers are set up (see
 * BoardDefinition.cs). It serves until it is stopped (Ctrl+C).
 */
using System;
using System.Linq;

namespace BoardStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5020;
            string firmware = "EB0123456";
            byte address = 1;
            string brd = null, release = "1.00";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--firmware": firmware = args[i + 1]; break;
                    case "--address": address = byte.Parse(args[i + 1]); break;
                    case "--brd": brd = args[i + 1]; break;
                    case "--release": release = args[i + 1]; break;
                    case "--holding": case "--input": case "--password": case "--access-code": break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            if (brd != null && !args.Contains("--firmware"))
                firmware = ModbusBoard.FirmwareCode(brd, release);
            using (ModbusBoard board = new ModbusBoard(port, firmware, address))
            {
                if (brd != null)
                    board.SetUp(brd);
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    string[] pair = args[i + 1].Split('=');
                    if (args[i] == "--password")
                        board.Password = args[i + 1];
                    if (args[i] == "--access-code")
                        board.AccessCodes[ushort.Parse(pair[0])] = ushort.Parse(pair[1]);
                    if (args[i] != "--holding" && args[i] != "--input")
                        continue;
                    (args[i] == "--holding" ? board.HoldingRegisters : board.InputRegisters)[int.Parse(pair[0]) - 1] = ushort.Parse(pair[1]);
                }
                Console.WriteLine("Board stand-in: address " + address + ", firmware " + firmware + ", Modbus TCP and RTU on 127.0.0.1:" + board.Port);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
