/*
 * Lists Modbus result codes: zero for success, the standard exception codes 0x01 to 0x08, and
 * three high values for outcomes detected locally.
 */
namespace BoardPrg4.Biz.Comm {
    public enum ModbusExceptionCode {
        ModbusOk                 = 0x00,
        ModbusIllegalFunction    = 0x01,
        ModbusIllegalDataAddress = 0x02,
        ModbusIllegalDataValue   = 0x03,
        ModbusSlaveDeviceFailure = 0x04,
        ModbusAcknowledge        = 0x05,
        ModbusSlaveDeviceBusy    = 0x06,
        ModbusNegativeAcknowledge= 0x07,
        ModbusMemoryParityError  = 0x08,

        /// <summary>
        /// Error, timeout and server-closed sit at 0xFD to 0xFF, well clear of the standard
        /// exception range.
        /// </summary>
        ModbusError              = 0xFD,
        ModbusTimeout            = 0xFE,
        ModbusServerClosed       = 0xFF
    }
}
