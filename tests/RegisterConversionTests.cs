/*
 * Checks how single parameters of the demo board convert between text values and Modbus registers,
 * in both directions. The constructor loads the language texts and the DemoBoard DB100 definition
 * for each test, and fails if loading reported any error. Read and Write then pick one parameter
 * by code and run its fromDevice or toDevice conversion with an offset starting at zero. Each fact
 * compares exact register words, so any change in scaling, sign handling, word order or byte order
 * shows up as a mismatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The conversions between the demo board's parameters and its registers, which Read and Write rest on
    /// (IConvertReadWrite, as Parameters.readFromDevice and writeToDevice call it).
    /// </summary>
    [Collection("server")]
    public class RegisterConversionTests
    {
        private readonly DeviceConfiguration device;
        private readonly Languages languages;

        public RegisterConversionTests()
        {
            // The folder of the test assembly, where the language file and the BoardPrg3 data tree
            // lie beside the binaries.
            string bin = Path.GetDirectoryName(new Uri(typeof(RegisterConversionTests).Assembly.CodeBase).LocalPath);
            string texts = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVENO", "BoardPrg4");
            Directory.CreateDirectory(texts);
            // The language file is copied into the common application data folder, overwriting any
            // older copy, before Languages is created and language 0 is selected.
            File.Copy(Path.Combine(bin, "BoardPrg4.lang.xml"), Path.Combine(texts, "BoardPrg4.lang.xml"), true);
            languages = new Languages("BoardPrg4");
            languages.selectLanguage(0);

            string data = Path.Combine(bin, "BoardPrg3");
            ErrorUtil errors = new ErrorUtil();
            CommonLanguages common = CommonLanguages.fromFolder(Path.Combine(data, "CommonLanguageFiles"), errors, languages);
            Devices devices = Devices.fromBrdFile(Path.Combine(data, "Brdu"), errors, languages);
            // Passed by ref, so fromBrdFile may change it; 100 is only the starting release.
            int release = 100;
            device = DeviceConfiguration.fromBrdFile(devices.createSpecificDevice("DemoBoard", "DB100"), ref release, data, common, errors, languages);
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        private Parameter Parameter(string code)
        {
            // Counters are searched after parameters. First throws InvalidOperationException if no
            // code matches, which fails the test.
            return device.parameters.Cast<Parameter>().Concat(device.counters.Cast<Parameter>()).First(p => p.codeName == code);
        }

        /// <summary>the device value of the parameter read from the registers, which it must take up entirely</summary>
        private string Read(string code, bool mostSignificantWordFirst, params ushort[] registers)
        {
            Parameter parameter = Parameter(code);
            int offset = 0;
            ((IConvertReadWrite)parameter).fromDevice(registers.ToList(), ref offset, mostSignificantWordFirst, device.charSets, device.configurableUnits, new ErrorUtil(), languages);
            // The offset must end at the number of registers given, so a parameter that uses fewer
            // or more registers than the test supplies fails here.
            Assert.Equal(registers.Length, offset);
            return parameter.deviceValue;
        }

        /// <summary>the registers the parameter's edit value is written to</summary>
        private ushort[] Write(string code, string value, bool mostSignificantWordFirst)
        {
            Parameter parameter = Parameter(code);
            parameter.setEditValue(value, device.charSets);
            List<ushort> registers = new List<ushort>();
            int offset = 0;
            ((IConvertReadWrite)parameter).toDevice(registers, ref offset, mostSignificantWordFirst, device.charSets, new ErrorUtil(), languages);
            // The offset must match the registers appended, so toDevice must advance it by exactly
            // what it writes.
            Assert.Equal(registers.Count, offset);
            return registers.ToArray();
        }

        [Fact]
        public void A16BitValueTakesOneRegister()
        {
            Assert.Equal("42", Read("P.0001", false, 42));
            Assert.Equal(new ushort[] { 75 }, Write("P.0001", "75", false));
        }

        [Fact]
        public void ASignedValueIsTwosComplementAndScaled()
        {
            // 0xFFCE is 65486, which as a signed 16-bit value is -50; the expected -5.0 means one
            // decimal place. Writing -12.5 gives -125, stored as 65536 - 125 = 65411 = 0xFF83.
            Assert.Equal("-5.0", Read("P.0009", false, 0xFFCE));
            Assert.Equal(new ushort[] { 0xFF83 }, Write("P.0009", "-12.5", false));
        }

        [Fact]
        public void A32BitValueTakesTwoRegistersInTheDefinitionsWordOrder()
        {
            Assert.False(device.modbusMSWF);
            // 100000 is 0x000186A0. With mostSignificantWordFirst false the low word 0x86A0 comes
            // first; with true the high word 0x0001 comes first. The definition's own setting is
            // false.
            Assert.Equal("100000", Read("C.0001", false, 0x86A0, 0x0001));
            Assert.Equal(new ushort[] { 0x86A0, 0x0001 }, Write("C.0001", "100000", false));
            Assert.Equal("100000", Read("C.0001", true, 0x0001, 0x86A0));
            Assert.Equal(new ushort[] { 0x0001, 0x86A0 }, Write("C.0001", "100000", true));
        }

        [Fact]
        public void TextTakesTwoCharactersARegisterLowByteFirstAndEndsWithNul()
        {
            // Each register holds two characters, low byte first: 0x6F42 gives 0x42 then 0x6F,
            // that is "Bo", and 0x3320 gives a space then "3". The eight registers hold 16 bytes,
            // so zeros fill the rest. In the second pair, byte 0xE0 maps to U+00E0 through the
            // device's character sets.
            Assert.Equal("Boiler 3", Read("P.0004", false, 0x6F42, 0x6C69, 0x7265, 0x3320, 0, 0, 0, 0));
            Assert.Equal(new ushort[] { 0x6F42, 0x6C69, 0x7265, 0x3320, 0, 0, 0, 0 }, Write("P.0004", "Boiler 3", false));
            Assert.Equal("Boiler \u00E0", Read("P.0004", false, 0x6F42, 0x6C69, 0x7265, 0xE020, 0, 0, 0, 0));
            Assert.Equal(new ushort[] { 0x6F42, 0x6C69, 0x7265, 0xE020, 0, 0, 0, 0 }, Write("P.0004", "Boiler \u00E0", false));
        }

        [Fact]
        public void AnIpAddressIsA32BitValueFirstByteHighest()
        {
            Assert.Equal("10.0.10.7", Read("P.0007", false, 0x0A07, 0x0A00));
            Assert.Equal(new ushort[] { 0x000A, 0xC0A8 }, Write("P.0007", "192.168.0.10", false));
        }

        [Fact]
        public void ATimeIsHoursTimesAHundredPlusMinutes()
        {
            // 17:45 is stored as 17 * 100 + 45 = 1745, and 08:30 as 8 * 100 + 30 = 830.
            Assert.Equal("17:45", Read("P.0006", false, 1745));
            Assert.Equal(new ushort[] { 830 }, Write("P.0006", "08:30", false));
        }
    }
}
