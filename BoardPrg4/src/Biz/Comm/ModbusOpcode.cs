/*
 * Gives the Modbus function codes by name; each value matches the code the Modbus standard assigns
 * to that function.
 */
namespace BoardPrg4.Biz.Comm {
    public enum ModbusOpcode {
        ReadCoilStatus             = 1,
        ReadInputStatus            = 2,
        ReadHoldingRegisters       = 3,
        ReadInputRegisters         = 4,
        ForceSingleCoil            = 5,
        PresetSingleRegister       = 6,
        ForceMultipleCoils         = 15,
        PresetMultipleRegisters    = 16,
        ReportSlaveID              = 17,
        MaskWriteHoldingRegisters  = 22,
        ReadWriteHoldingRegisters  = 23,
        /// <summary>
        /// Function 43 is the encapsulated-interface function used to read device identification.
        /// </summary>
        ReadDeviceId               = 43
    }
}
