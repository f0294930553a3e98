/*
 * Keeps one pending request's ID, its software link and the handler that manages it, until close
 * releases them. After close, each getter logs an error and returns 0 or null instead of the
 * stored value. A second close only logs and changes nothing.
 */
namespace BoardPrg4.Biz.Comm {
	/*
	 * Classes needed to maintain updated the list of pending requests made to the commWrapper
	 */
	public class MessageReference : ICloseable {
		private const string ERR_OBJECT_CLOSED = "'MessageReference' object already closed";

		/// <summary>
		/// This is set once by close and never cleared, so a closed reference stays closed.
		/// </summary>
		private bool locClosing;

		public MessageReference(uint ID, SoftwareLinkReference softwareLink, CommWrapper.BackgroundReceivedEventHandler manager) {
			locClosing = false;
			locID = ID;
			locSoftwareLink = softwareLink;
			locManager = manager;
		}

		private uint locID;
		private SoftwareLinkReference locSoftwareLink;
		private CommWrapper.BackgroundReceivedEventHandler locManager;

		public void close() {
			if (locClosing) {
				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
				return;
			}

			locClosing = true;
			// Only the handler and link references are dropped; locID keeps its value, but the ID
			// getter no longer returns it.
			locManager = null;
			locSoftwareLink = null;
		}
		/// <summary>
		/// A closed reference yields 0 here, which callers cannot tell apart from a request whose
		/// ID is really 0.
		/// </summary>
		public uint ID 											{ get {
																			if (locClosing) {
																				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
																				return 0;
																			}
																			return locID;
																		} }

		public SoftwareLinkReference softwareLink				{ get {
																			if (locClosing) {
																				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
																				return null;
																			}
																			return locSoftwareLink;
																		} }

		public CommWrapper.BackgroundReceivedEventHandler manager		{ get {
																			if (locClosing) {
																				BoardPrg4.GenericBiz.Logger.LogError(ERR_OBJECT_CLOSED);
																				return null;
																			}
																			return locManager;
																		} }
	}
}
