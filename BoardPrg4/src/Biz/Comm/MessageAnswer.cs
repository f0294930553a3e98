namespace BoardPrg4.Biz.Comm {
	/// <summary>
	/// Metaclass implementing a generic answer received from a remote device
	/// </summary>
	public class MessageAnswer {
		/// <summary>
		/// Address of remote device
		/// </summary>
		public uint HardwareID;

		/// <summary>
		/// ID of software application the message is exchanged with
		/// </summary>
		public uint SwID;

		/// <summary>
		/// ID of the request that this is the answer of
		/// </summary>
		public uint MessageID;

		/// <summary>
		/// Protocol being used
		/// </summary>
		public ProtocolTypes ProtocolType;

		/// <summary>
		/// This flag signals that the answer is correctly formed and can be used
		/// </summary>
		public bool Correct;
	}
}
