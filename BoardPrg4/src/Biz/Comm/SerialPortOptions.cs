/*
 * Option bits for a serial port; the only one is IsUsbDirect, 0x01.
 */
namespace BoardPrg4.Biz.Comm {
	public enum SerialPortOptions {
			IsUsbDirect = 0x01
	}
}
