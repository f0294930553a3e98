/*
 * Declares three internal Modbus enums for information kinds, device-information items and rtu,
 * tcp or udp transport; the information values skip 2.
 */
namespace FenreMex
{
    internal enum ModbusInformation
    {
        coil = 0,
        input = 1,
        inputRegister = 3,
        holdingRegister = 4,
        deviceInfo = 5
    }

    internal enum deviceInfo
    {
        vendor = 0x01,
        product = 0x02,
        code = 0x03
    }

    internal enum ModbusProtocolVersions
    {
        rtu,
        tcp,
        udp,
    }  
    
}
