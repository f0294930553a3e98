/*
 * Tests each flash job by driving BoardPrg4's main form from its own start against a simulated
 * Modbus board reached through the server, then checks the bytes the board holds in its flash
 * channels. Each UI test hands a static script to CommJobs.Run, which returns the log of notes and
 * dialogs; the script registers answers for the dialogs before clicking the control that opens
 * them. The fixture's jobs object owns the connection and the board, and every test reads the
 * board's memory through Memory. The last tests check the image rules directly: S-record parsing,
 * the PLC checksum, the file table's CRC and chunked flash writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using BoardPrg4.UI;
using BoardStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The flash jobs, each from BoardPrg4's start, connected through the server to the board stand-in set up from the
    /// demo board's definition (CommJobs of CommJobsTests.cs): the language upload, the PLC program, the flash
    /// configuration; what was written is checked in the stand-in's flash channels and in what a Read brings back.
    /// </summary>
    [Collection("server")]
    public class FlashJobsTests : IClassFixture<ServerProcess>, IDisposable
    {
        /// <summary>
        /// Indices into board.Channels used by Memory: language uploads and files land in channel
        /// 0, the configuration in 1, the PLC program in 2.
        /// </summary>
        private const int AnyFlash = 0, Configuration = 1, Plc = 2;
        /// <summary>
        /// The test assembly's own folder, taken from its CodeBase URI; the expected .mot images
        /// are read from its BoardPrg3 subfolder.
        /// </summary>
        private static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(FlashJobsTests).Assembly.CodeBase).LocalPath);
        private readonly CommJobs jobs;

        public FlashJobsTests(ServerProcess server)
        {
            jobs = new CommJobs(server);
            jobs.Settings("ConfirmWriteLanguageToDevice", "-1");
        }

        public void Dispose()
        {
            // One test lowers the timeout to 300 ms, so it is put back to 2000 before the next
            // test class uses the server.
            jobs.Settings("Timeout", "2000");
            jobs.Dispose();
        }

        private ModbusBoard board { get { return jobs.Board; } }

        /// <summary>
        /// Returns the live byte list the board keeps for that channel and data type, so tests can
        /// both read it and seed it, as the trailer test does with AddRange.
        /// </summary>
        private List<byte> Memory(int channel, int dataType)
        {
            return board.FlashMemory(board.Channels[channel], dataType);
        }

        private static List<byte> Mot(string path)
        {
            // Parses a reference S-record file into the flat byte image that the board's flash is
            // expected to hold.
            return MotFileUtility.fromFile(Path.Combine(Bin, "BoardPrg3", path));
        }

        // ---- Commands > Upload language ----

        private static void UploadLanguage(MainForm form)
        {
            // Both answers are registered before the menu click that opens these dialogs.
            CommJobs.Answer("UploadLanguageForm", dialog =>
            {
                ListView files = CommJobs.Find<ListView>(dialog, "listViewFiles");
                // Notes each listed file as its name plus its second column, which is the text the
                // upload test matches.
                CommJobs.Note("files " + string.Join(", ", files.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text)));
                CommJobs.Press(dialog, "buttonOk");
            });
            CommJobs.Answer("ConfirmForm", dialog => CommJobs.Press(dialog, "buttonYes"));
            CommJobs.Click(form, "toolStripMenuCommandsUploadLanguge");
        }

        [Fact]
        public void UploadLanguageFlashesTheChosenLanguageFile()
        {
            string[] log = CommJobs.Run(UploadLanguage, jobs.Connected());

            Assert.Contains("files IT - Italiano DemoBoard#1#IT.mot", log);
            Assert.Equal(new[] { "dialog UploadLanguageForm: Upload a language", "dialog ConfirmForm: Upload the language Italiano into the device?" },
                log.Where(l => l.StartsWith("dialog ")));
            Assert.Equal(Mot("Languages/DemoBoard#1#IT.mot"), Memory(AnyFlash, 1));
        }

        private static void AbortUpload(MainForm form)
        {
            ToolStripProgressBar bar = CommJobs.Get<ToolStripProgressBar>(form, "toolStripStatusProgressValue");
            // A forms timer ticks on the UI thread every 20 ms while the upload runs, so it can
            // read the progress bar and press Abort there.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (sender, e) =>
            {
                // Waits until the upload's bar, with a maximum of 2048, has passed 64, so at least
                // one chunk is already on the board when Abort is pressed.
                if (!bar.Visible || bar.Maximum != 2048 || bar.Value < 64)
                    return;
                timer.Stop();
                CommJobs.Note("abort");
                CommJobs.Get<ToolStripItem>(form, "toolStripStatusProgressAbort").PerformClick();
            };
            timer.Start();
            UploadLanguage(form);
        }

        [Fact]
        public void AbortStopsTheUploadAfterTheChunkUnderWay()
        {
            string[] log = CommJobs.Run(AbortUpload, jobs.Connected());

            Assert.Contains("abort", log);
            Assert.Contains("dialog MessageBox: The command was not carried out.", log);
            List<byte> image = Mot("Languages/DemoBoard#1#IT.mot");
            // Abort stops after the chunk under way, so the board keeps at least 64 bytes and at
            // least 64 short of the full image.
            Assert.InRange(Memory(AnyFlash, 1).Count, 64, image.Count - 64);
            // Whatever was written must be an exact prefix of the language image.
            Assert.Equal(image.Take(Memory(AnyFlash, 1).Count), Memory(AnyFlash, 1));
        }

        private static void UploadToABoardThatStopsAnswering(MainForm form)
        {
            UploadLanguage(form);
            CommJobs.Command("board-answers");
        }

        [Fact]
        public void ABoardThatStopsAnsweringInTheMiddleEndsTheUploadWithAnError()
        {
            jobs.Settings("Timeout", "300");
            // Once 256 bytes have landed, the board's Modbus address is changed to 9, so requests
            // the program sends to the board's first address go unanswered mid-upload.
            Thread silence = new Thread(() =>
            {
                while (Memory(AnyFlash, 1).Count < 256)
                    Thread.Sleep(5);
                board.Address = 9;
            }) { IsBackground = true };
            silence.Start();

            DateTime start = DateTime.Now;
            string[] log = CommJobs.Run(UploadToABoardThatStopsAnswering, jobs.Connected());

            Assert.Contains("dialog MessageBox: The command was not carried out.", log);
            // Up to one more 64-byte chunk may land after the 256-byte mark before the silence
            // takes hold.
            Assert.InRange(Memory(AnyFlash, 1).Count, 256, 256 + 64);
            // With the 300 ms timeout, the failure must surface within 30 seconds rather than
            // hang.
            Assert.InRange(DateTime.Now - start, TimeSpan.Zero, TimeSpan.FromSeconds(30));
        }

        // ---- Write and Read of the flash configuration (logics, curves, logs) ----

        private static void WriteEventLog(MainForm form)
        {
            DeviceConfiguration device = CommJobs.Configuration(form);
            Log events = device.logs[0];
            // Loads the first log's items from the text 3,1,3,2; after the write, the test finds
            // these values as little-endian 16-bit words in the image.
            events.fromParFile("3,1,3,2", device, null, null);
            CommJobs.Answer("DifferencesForm", dialog => CommJobs.Press(dialog, "buttonYes"));
            CommJobs.Click(form, "toolStripButtonCommWrite");
            CommJobs.Note("events on the device " + string.Join(",", events.onDevice.Cast<LogItem>().Select(i => i.internalIndex)));
        }

        [Fact]
        public void WriteFlashesTheConfigurationAndReadBringsItBack()
        {
            // The board reports PRIVENO in holding register 1009 from the start of the run.
            board.HoldingRegisters[1009] = (ushort)ProtectionLevel.PRIVENO;

            string[] log = CommJobs.Run(WriteEventLog, jobs.Connected());

            List<byte> image = Memory(Configuration, 0);
            // The first 32-bit word of the configuration image holds its total length.
            Assert.Equal(image.Count, BitConverter.ToInt32(image.ToArray(), 0));
            // The word at offset 124 holds the 0xFFFF complement of the byte sum of the 124-byte
            // header.
            Assert.Equal((image.Take(124).Sum(b => b) ^ 0xFFFF), BitConverter.ToInt32(image.ToArray(), 124));
            Assert.Equal(new byte[] { 0x00, 0xFF, 0xAA, 0x55 }, image.Skip(image.Count - 4));
            // The word at offset 20 gives where the event log's entries start in the image.
            int events = BitConverter.ToInt32(image.ToArray(), 20);
            Assert.Equal(new byte[] { 3, 0, 1, 0, 3, 0, 2, 0 }, image.Skip(events).Take(8));
            Assert.Contains("events on the device 3,2", log);
        }

        private static void Read(MainForm form)
        {
            CommJobs.Click(form, "toolStripMenuCommRead");
        }

        [Fact]
        public void AConfigurationImageWithAWrongTrailerIsAReadError()
        {
            // a header with its size and checksum, then 00 00 00 00 for 00 FF AA 55
            byte[] image = new byte[132];
            // Size 132 fits in byte 0, and the other bytes stay zero, so the header's byte sum is
            // 132 and its checksum is 132 ^ 0xFFFF = 0xFF7B at offset 124.
            image[0] = 132;
            BitConverter.GetBytes(132 ^ 0xFFFF).CopyTo(image, 124);
            Memory(Configuration, 0).AddRange(image);

            string[] log = CommJobs.Run(Read, jobs.Connected());

            Assert.Contains("dialog MessageBox: The command was not carried out.", log);
        }

        // ---- Write and Read of the PLC program ----

        private static void LoadAndWritePlc(MainForm form)
        {
            DeviceConfiguration device = CommJobs.Configuration(form);
            CommJobs.Answer("DialogForm", dialog =>
            {
                FileDialog files = (FileDialog)CommJobs.Get<CommonDialog>(dialog, "owner");
                // Answers the open-file dialog by typing the PLC image's full path and pressing
                // its Open button.
                CommJobs.Get<ComboBox>(files, "fileNameComboBox").Text = Path.Combine(Bin, "BoardPrg3", "plc", "DemoPlc.mot");
                CommJobs.Get<Button>(files, "openSaveButton").PerformClick();
            });
            TabControl tabs = CommJobs.Get<TabControl>(form, "tabControlCategories");
            tabs.SelectedTab = CommJobs.Get<TabPage>(form, "tabPagePlc");
            ToolStripButton load = CommJobs.Get<ToolStripButton>(CommJobs.Get<object>(form, "plcManager"), "toolStripButtonLoadPlc");
            // Polls for up to 50 × 100 ms = 5 s until the load button is enabled.
            for (int i = 0; i < 50 && !load.Enabled; i++)
                CommJobs.Wait(100); // the PLC page's buttons follow the connection and access level once it has been redrawn
            CommJobs.Note("load enabled " + load.Enabled);
            load.PerformClick();
            foreach (Parameter setpoint in device.parameters.Cast<Parameter>().Where(p => p.codeName == "P.0070" || p.codeName == "P.0071"))
            {
                CommJobs.Note(setpoint.codeName + " " + setpoint.localizedDescription + " default " + setpoint.defaultValue);
                setpoint.setEditValue(setpoint.defaultValue, device.charSets);
            }
            CommJobs.Answer("DifferencesForm", dialog => CommJobs.Press(dialog, "buttonYes"));
            CommJobs.Click(form, "toolStripButtonCommWrite");
            CommJobs.Note("PLC on the device " + device.plcCode.onDevice + ", " + device.plcCode.onDevice.flashSize + " bytes");
            CommJobs.NoteParameters(form, "P.0070", "P.0071");
        }

        [Fact]
        public void WriteFlashesThePlcProgramWithItsSetPointsAndReadBringsThemBack()
        {
            board.HoldingRegisters[1009] = (ushort)ProtectionLevel.PRIVENO;

            string[] log = CommJobs.Run(LoadAndWritePlc, jobs.Connected());

            Assert.Contains("load enabled True", log);
            Assert.Equal(Mot("plc/DemoPlc.mot"), Memory(Plc, 0));
            Assert.Contains("P.0070 Temperature default 45", log);
            Assert.Contains("P.0071 Delay default 10", log);
            Assert.Equal(new ushort[] { 45, 10 }, board.HoldingRegisters.Skip(80).Take(2));
            Assert.Contains("P.0070 device 45 PC 45", log);
            Assert.Contains("P.0071 device 10 PC 10", log);
            Assert.Contains(log, l => l.StartsWith("PLC on the device Demo PLC") && l.EndsWith(", 234 bytes"));
        }

        // ---- Write and Read of the external files ----

        private static void ChooseAndWriteFile(MainForm form)
        {
            DeviceConfiguration device = CommJobs.Configuration(form);
            // Single throws unless the configuration has exactly one file parameter.
            Parameter file = device.filesInfo.fileParameters.Cast<Parameter>().Single();
            file.setEditValue("DEMOECU (1)", device.charSets);
            CommJobs.Answer("DifferencesForm", dialog => CommJobs.Press(dialog, "buttonYes"));
            CommJobs.Click(form, "toolStripButtonCommWrite");
            CommJobs.Note(file.codeName + " device " + file.deviceValue);
        }

        [Fact]
        public void WriteFlashesTheChosenFileWithItsTableAndReadBringsItBack()
        {
            board.HoldingRegisters[1009] = (ushort)ProtectionLevel.PRIVENO;

            string[] log = CommJobs.Run(ChooseAndWriteFile, jobs.Connected());

            List<byte> file = Mot("Files/01#0100#DEMOECU#0001.mot");
            // The expected 12-byte table in front of the file: bytes 2–3 start as zero and receive
            // the CRC, and it ends with the 00 FF AA 55 trailer.
            List<byte> table = new List<byte> { 12, 0, 0, 0, 1, 0, 12, 0, 0x00, 0xFF, 0xAA, 0x55 };
            // CRC-16 over the eight bytes from offset 4, stored little-endian in bytes 2 and 3.
            ushort crc = BinaryUtil.calcCrc16(table, 4, 8);
            table[2] = (byte)crc;
            table[3] = (byte)(crc >> 8);
            // The board's channel must hold the table immediately followed by the file's bytes.
            Assert.Equal(table.Concat(file), Memory(AnyFlash, 2));
            Assert.Contains("FILE_1 device DEMOECU (1)", log);
        }

        // ---- the image rules ----

        [Fact]
        public void MotFilesGiveTheBytesOfTheirDataRecordsInOrder()
        {
            string[] lines = { "S00600004844521B", "S1060000010203F3", "S207000003040506E6", "S309000000060708090ACE", "S5030003F9", "S9030000FC" };

            // The expected result holds only the data bytes, in record order; the header, count
            // and end records add nothing.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, MotFileUtility.fromStringArray(lines, null));
            // A blank line and records other than the data record are skipped, leaving 1, 2, 3.
            Assert.Equal(new byte[] { 1, 2, 3 }, MotFileUtility.fromStringArray(new[] { "S1060000010203F3", "", "S604000001FA", "S9030000FC" }, null));
            List<byte> image = Enumerable.Range(0, 40).Select(i => (byte)i).ToList();
            // Writing 40 bytes out as S-records and parsing them back gives the same bytes.
            Assert.Equal(image, MotFileUtility.fromStringArray(MotFileUtility.toStringArray(image, "x"), null));
        }

        [Fact]
        public void APlcImageIsTakenOnlyWithItsChecksumAndFilesUseTheModbusCrc()
        {
            List<byte> image = Mot("plc/DemoPlc.mot");
            PlcCodeImage plc = new PlcCodeImage(false);
            plc.setImage(image, null);
            // The PLC checksum is the 16-bit byte sum from offset 2 on, complemented with 0xFFFF.
            Assert.Equal(((image.Skip(2).Sum(b => b) & 0xFFFF) ^ 0xFFFF), PlcCodeImage.getCheckSum(image, false));
            Assert.Equal(234, plc.flashSize);
            Assert.Equal(new[] { "Temperature (C) 45 [0; 90]", "Delay (s) 10 [1; 600]" },
                plc.plcSetpoints.Cast<ExtDevSetpoint>().Select(p => p.description + " " + p.defaultValue + " [" + p.minimumValue + "; " + p.maximumValue + "]"));

            // 0x4B37 is the standard Modbus CRC-16 check value for the ASCII string 123456789.
            Assert.Equal(0x4B37, BinaryUtil.calcCrc16("123456789".Select(c => (byte)c).ToList(), 0, 9));

            // Flipping one bit near the end breaks the checksum, so setImage rejects the image and
            // flashSize drops to 0.
            image[image.Count - 2] ^= 1;
            plc.setImage(image, null);
            Assert.Equal(0, plc.flashSize);
        }

        [Fact]
        public void FlashWriteSendsChunksOfTheDataRegistersSize()
        {
            using (SpecificSettings settings = new SpecificSettings("BoardPrg4Tests"))
            {
                CommWrapper wrapper = new CommWrapper();
                CommWrapperTests.SetUp(wrapper, settings, board);
                Thread.Sleep(1000); // the server releases the resource the test before used
                Assert.Equal(0, wrapper.connect());
                List<byte> data = Enumerable.Range(0, 101).Select(i => (byte)i).ToList();
                List<int> progress = new List<int>();
                bool aborted = false;

                // The progress callback records each value it is given and returns false.
                ModbusExceptionCode result = wrapper.flashWrite(ref aborted, (action, key, min, max, value) => { progress.Add(value); return false; }, null, data,
                    0, 1, 2005, 2001, 2, 0, 63, 2003, 2004, 1, 3);
                wrapper.terminate();
                Thread.Sleep(1000); // the server releases the resource of the client

                Assert.Equal(ModbusExceptionCode.ModbusOk, result);
                // Progress is reported at 0, after a first chunk of 62 bytes, and at the end with
                // all 101 bytes.
                Assert.Equal(new[] { 0, 62, 101 }, progress);
                // The odd 101st byte leaves half a 16-bit register, which is filled with 0xFF, so
                // the board holds 102 bytes.
                Assert.Equal(data.Concat(new byte[] { 0xFF }), Memory(AnyFlash, 1));
                Assert.Equal(2, board.HoldingRegisters[2002]);
            }
        }
    }
}
