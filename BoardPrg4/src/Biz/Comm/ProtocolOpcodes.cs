/*
 * Holds two opcode sets in one enum, prefixed OP_C_ and OP_S_, whose byte values are given
 * explicitly and partly overlap.
 */
namespace BoardPrg4.Biz.Comm {
	public enum ProtocolOpcodes { OP_C_WRITE_ID = 0x00,
									OP_C_GET_RES_LIST = 0x0A,
									OP_C_SHOW_RES_CONFIG = 0x0B,
									OP_C_GET_MY_RES_STATUS = 0x0C,
									OP_C_CONNECT = 0x14,
									OP_C_DISCONNECT = 0x15,
									OP_C_OPEN_LINK = 0x16,
									OP_C_CLOSE_LINK = 0x17,
									OP_C_OPEN_LISTEN = 0x18,
									OP_C_CLOSE_LISTEN = 0x19,
									OP_C_ADD_MESSAGE = 0x1E,
									OP_C_REMOVE_MESSAGE = 0x1F,
									OP_C_SUSPEND_BACKGROUND_MESSAGES = 0x20,
									OP_C_RESTORE_BACKGROUND_MESSAGES = 0x21,

									/// <summary>
									/// OP_S_ values reuse OP_C_ numbers 0x00, 0x0A, 0x0B, 0x0C,
									/// 0x16, 0x1E and 0x1F, so a raw byte maps to two names and
									/// Enum.ToString may print either one.
									/// </summary>
									OP_S_CLOSED = 0x00,
									OP_S_ACK = 0x01,
									OP_S_NACK = 0x02,
									OP_S_CLIENT_ID = 0x03,
									OP_S_RES_LIST = 0x0A,
									OP_S_RES_CONFIG = 0x0B,
									OP_S_MY_RES_STATUS = 0x0C,
									OP_S_LINK_OPENED = 0x16,
									OP_S_MESSAGE_ADDED = 0x1E,
									OP_S_MESSAGE = 0x1F

	}
}
