/*
 * Tags protocol data types with fixed, non-contiguous codes: 0x00, 0x02, 0x04, 0x0A.
 */
namespace BoardPrg4.Biz.Comm {
	public enum ProtocolDataType {
		UnsignedByte     = 0x00,
		UnsignedShort    = 0x02,
		UnsignedLong     = 0x04,
		UnicodeString    = 0x0A
	}

}
