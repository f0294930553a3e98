/*
 * States of a resource, numbered implicitly upward from NotAvailable as zero.
 */
namespace BoardPrg4.Biz.Comm {
	public enum ResourceStatus {
		NotAvailable = 0,
		Free,
		Owning,
		Owned,
		Listening,
		Connecting,
		Connected,
		DataExchanged,
		Disconnecting,
		Disconnected,
		Releasing,
		NotOwned,
		RemoteDisconnected,
		RemoteConnected
	}
}
