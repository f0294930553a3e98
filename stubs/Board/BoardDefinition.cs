/*
 * The board stand-in's behaviour beyond plain registers, set up from a device definition (.brd,
 * [CONFIG]) the way a board running that firmware would answer:
 * - login: while a password is set, writes to holding registers outside the login registers are
 *   refused (exception 1) until the login registers hold the password (two characters a register,
 *   low byte first, NUL-terminated);
 * - access level: a code written to the access-code register sets the access-level register from
 *   the table of codes (0 for an unknown code);
 * - flash channels (AnyFlash*, Flash*, Plc*): a command written to the command register erases,
 *   writes or ends; each completed command is counted in the sequence-answer register and leaves
 *   FlashStatusOk in the sequence-status and status registers. Write takes the data registers last
 *   written and stores them (two bytes a register, low byte first) at the address (two registers,
 *   low word first) in the memory of the channel (and of the data type, for AnyFlash); reading
 *   the data registers gives that memory from the address, 0xFF where nothing was written.
 *   The information registers (AnyFlashRegForInfo, 20 registers) describe the file the data-type
 *   register names in the file table of the AnyFlashTypeFiles memory (by its type in a table of
 *   version 100, by its row from version 101): type, driver level, file level, size, then the
 *   file's name (its first message, 16 registers, two characters a register, low byte first).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BoardStandIn
{
    public partial class ModbusBoard
    {
        public class FlashChannel
        {
            public int Command, Status, SequenceAnswer, SequenceStatus, TypeOfData = -1, Address, Data, DataRegisters;
            public int Erase, Write, Exit, StatusOk;
            public readonly Dictionary<int, List<byte>> Memory = new Dictionary<int, List<byte>>();
            public int WrittenDataRegisters;
            public int Info = -1, FilesType;
        }

        /// <summary>where each external file type keeps the offset of its message table</summary>
        private static readonly Dictionary<int, int> MessageTables = new Dictionary<int, int> { { 1, 12 }, { 2, 12 }, { 3, 8 }, { 4, 18 } };

        public string Password;
        public int LoginFirst = -1, LoginCount;
        public int AccessLevelRegister = -1, AccessCodeRegister = -1;
        public readonly Dictionary<ushort, ushort> AccessCodes = new Dictionary<ushort, ushort>();
        public readonly List<FlashChannel> Channels = new List<FlashChannel>();
        private bool loggedIn;

        /// <summary>the memory a channel keeps for a data type (0 where the channel has no data type register)</summary>
        public List<byte> FlashMemory(FlashChannel channel, int dataType)
        {
            List<byte> memory;
            if (!channel.Memory.TryGetValue(dataType, out memory))
                channel.Memory[dataType] = memory = new List<byte>();
            return memory;
        }

        private int DataType(FlashChannel channel)
        {
            return channel.TypeOfData < 0 ? 0 : HoldingRegisters[channel.TypeOfData];
        }

        private int AddressOf(FlashChannel channel)
        {
            return HoldingRegisters[channel.Address] | HoldingRegisters[channel.Address + 1] << 16;
        }

        private static bool Overlaps(int first, int count, int start, int length)
        {
            return start >= 0 && first < start + length && start < first + count;
        }

        private bool WriteAllowed(int first, int count)
        {
            return Password == null || loggedIn || (first >= LoginFirst && first + count <= LoginFirst + LoginCount);
        }

        private void AfterWrite(int first, int count)
        {
            if (Password != null && Overlaps(first, count, LoginFirst, LoginCount))
            {
                List<byte> text = new List<byte>();
                for (int i = 0; i < LoginCount; i++)
                {
                    text.Add((byte)HoldingRegisters[LoginFirst + i]);
                    text.Add((byte)(HoldingRegisters[LoginFirst + i] >> 8));
                }
                loggedIn = new string(text.TakeWhile(b => b != 0).Select(b => (char)b).ToArray()) == Password;
            }
            if (Overlaps(first, count, AccessCodeRegister, 1))
            {
                ushort level;
                HoldingRegisters[AccessLevelRegister] = AccessCodes.TryGetValue(HoldingRegisters[AccessCodeRegister], out level) ? level : (ushort)0;
            }
            foreach (FlashChannel channel in Channels)
            {
                if (Overlaps(first, count, channel.Data, channel.DataRegisters))
                    channel.WrittenDataRegisters = Math.Min(first + count, channel.Data + channel.DataRegisters) - channel.Data;
                if (Overlaps(first, count, channel.Command, 1))
                    RunCommand(channel, HoldingRegisters[channel.Command]);
            }
        }

        private void RunCommand(FlashChannel channel, int command)
        {
            List<byte> memory = FlashMemory(channel, DataType(channel));
            if (command == channel.Erase)
            {
                memory.Clear();
            }
            else if (command == channel.Write)
            {
                int address = AddressOf(channel);
                while (memory.Count < address + 2 * channel.WrittenDataRegisters)
                    memory.Add(0xFF);
                for (int i = 0; i < channel.WrittenDataRegisters; i++)
                {
                    memory[address + 2 * i] = (byte)HoldingRegisters[channel.Data + i];
                    memory[address + 2 * i + 1] = (byte)(HoldingRegisters[channel.Data + i] >> 8);
                }
            }
            else if (command != channel.Exit)
            {
                return;
            }
            HoldingRegisters[channel.Status] = (ushort)channel.StatusOk;
            HoldingRegisters[channel.SequenceStatus] = (ushort)channel.StatusOk;
            HoldingRegisters[channel.SequenceAnswer]++;
        }

        private static int Word(List<byte> memory, int at)
        {
            return at + 1 < memory.Count ? memory[at] | memory[at + 1] << 8 : 0;
        }

        /// <summary>the information registers of the file the data-type register names</summary>
        private ushort[] FileInfo(FlashChannel channel)
        {
            ushort[] info = new ushort[20];
            List<byte> memory = FlashMemory(channel, channel.FilesType);
            int index = HoldingRegisters[channel.TypeOfData], size = Word(memory, 0), type = -1, offset = 0;
            bool version101 = Word(memory, 4) == 0xFF00 && Word(memory, 6) == 0x55AA;
            int rowSize = version101 ? 6 : 4;
            for (int row = version101 ? 10 : 4, at = 0; row + rowSize <= size - 4 && type < 0; row += rowSize, at++)
                if (version101 ? at == index : Word(memory, row) == index)
                {
                    type = Word(memory, row);
                    offset = version101 ? Word(memory, row + 2) | Word(memory, row + 4) << 16 : Word(memory, row + 2);
                }
            if (!MessageTables.ContainsKey(type))
                return info;
            ushort[] values = { (ushort)type, (ushort)Word(memory, offset + 4), (ushort)Word(memory, offset + 6), (ushort)Word(memory, offset) };
            values.CopyTo(info, 0);
            int text = offset + Word(memory, offset + MessageTables[type]);
            for (int i = 0; i < 32 && text + 2 + i < memory.Count && i < memory[text + 1]; i++)
                info[4 + i / 2] |= (ushort)(memory[text + 2 + i] << 8 * (i % 2));
            return info;
        }

        private void BeforeRead(int first, int count)
        {
            foreach (FlashChannel channel in Channels)
            {
                if (Overlaps(first, count, channel.Info, 20))
                    FileInfo(channel).CopyTo(HoldingRegisters, channel.Info);
                if (!Overlaps(first, count, channel.Data, channel.DataRegisters))
                    continue;
                List<byte> memory = FlashMemory(channel, DataType(channel));
                int address = AddressOf(channel);
                for (int i = 0; i < channel.DataRegisters; i++)
                {
                    int at = address + 2 * i;
                    byte low = at < memory.Count ? memory[at] : (byte)0xFF;
                    byte high = at + 1 < memory.Count ? memory[at + 1] : (byte)0xFF;
                    HoldingRegisters[channel.Data + i] = (ushort)(low | high << 8);
                }
            }
        }

        /// <summary>the [CONFIG] keys of a device definition</summary>
        private static Dictionary<string, string> ReadConfig(string brdFile)
        {
            Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string section = "";
            foreach (string raw in File.ReadAllLines(brdFile))
            {
                string line = raw.Split(';')[0].Trim();
                if (line.StartsWith("["))
                    section = line.Trim('[', ']');
                else if (section.Equals("CONFIG", StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                    config[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return config;
        }

        /// <summary>a register of the definition: 4xxxx/4xxxxx and 3xxxx/3xxxxx are holding and input registers, others plain holding register numbers; the index of the array, or -1</summary>
        private static int RegisterIndex(Dictionary<string, string> config, string key)
        {
            string value;
            if (!config.TryGetValue(key, out value))
                return -1;
            int register = int.Parse(value);
            return (register >= 100000 ? register % 100000 : register >= 30000 ? register % 10000 : register) - 1;
        }

        /// <summary>the firmware code of the definition's first software code and the release, "EB012" and "1.00" giving "EB0120100"</summary>
        public static string FirmwareCode(string brdFile, string release)
        {
            string[] version = release.Split('.');
            return ReadConfig(brdFile)["SWCode_1"].Split(',')[0].Trim() + int.Parse(version[0]).ToString("00") + version[1].PadRight(2, '0').Substring(0, 2);
        }

        /// <summary>sets the login, access and flash registers of the definition up</summary>
        public void SetUp(string brdFile)
        {
            Dictionary<string, string> config = ReadConfig(brdFile);
            LoginFirst = RegisterIndex(config, "LoginFirstReg");
            string count;
            LoginCount = config.TryGetValue("LoginNumRegs", out count) ? int.Parse(count) : 0;
            AccessLevelRegister = RegisterIndex(config, "AccessLevel");
            AccessCodeRegister = RegisterIndex(config, "AccessCode");
            foreach (string prefix in new[] { "AnyFlash", "Flash", "Plc" })
            {
                if (!config.ContainsKey(prefix + "RegForCmd"))
                    continue;
                string maxRegs = prefix == "AnyFlash" ? "AnyFlashMaxRegsForData" : prefix + "MaxRegsForData";
                Channels.Add(new FlashChannel
                {
                    Command = RegisterIndex(config, prefix + "RegForCmd"),
                    Status = RegisterIndex(config, prefix + "RegForStatus"),
                    SequenceAnswer = RegisterIndex(config, prefix + "RegForSeqAnswer"),
                    SequenceStatus = RegisterIndex(config, prefix + "RegForSeqStatus"),
                    TypeOfData = RegisterIndex(config, prefix + "RegForTypeOfData"),
                    Address = RegisterIndex(config, prefix + "RegForAddress"),
                    Data = RegisterIndex(config, prefix + "RegForData"),
                    DataRegisters = int.Parse(config[maxRegs]) / 2,
                    Erase = int.Parse(config["FlashCmdErase"]),
                    Write = int.Parse(config["FlashCmdWrite"]),
                    Exit = int.Parse(config["FlashCmdExit"]),
                    StatusOk = int.Parse(config["FlashStatusOk"]),
                    Info = RegisterIndex(config, prefix + "RegForInfo"),
                    FilesType = config.ContainsKey(prefix + "TypeFiles") ? int.Parse(config[prefix + "TypeFiles"]) : -1,
                });
            }
        }
    }
}
