/*
 * Outcome of a call, as the distinct bit values 1, 2 and 4.
 */
namespace BoardPrg4.Biz.Comm {
	public enum ResultCondition {
		Ok = 0x01,
		Error = 0x02,
		ServerClosed = 0x04
	}
}
