/*
 * Resource kinds as single-bit values; AnyRes sums them: 1+2+4 = 7.
 */
namespace BoardPrg4.Biz.Comm {
	public enum ResourceType {
		SerialPort = 0x01,
		Modem      = 0x02,
		Ethernet   = 0x04,

		AnyRes	   = (SerialPort + Modem + Ethernet)
	}
}
