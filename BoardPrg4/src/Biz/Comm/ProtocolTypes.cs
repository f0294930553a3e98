/*
 * Lists the supported protocol families; Modbus is the only member.
 */
namespace BoardPrg4.Biz.Comm {
	public enum ProtocolTypes {Modbus};
	
}
