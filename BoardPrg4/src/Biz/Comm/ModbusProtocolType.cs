/*
 * Picks the Modbus framing: serial RTU, or carried over TCP or UDP.
 */
namespace BoardPrg4.Biz.Comm {
    public enum ModbusProtocolType {Rtu, Tcp, Udp};
}
