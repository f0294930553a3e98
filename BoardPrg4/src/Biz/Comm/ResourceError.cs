/*
 * Reasons a resource operation can fail, with None as zero; values count up implicitly, so
 * inserting a member renumbers every one after it.
 */
namespace BoardPrg4.Biz.Comm {
	public enum ResourceError {
		None = 0,
		Unavailable,
		NotAssignedToClient,
		OwnedByOther,
		ListenNotSupported,
		AlreadyOpenForListening,
		AlreadyOpenForCalling,
		AlreadyOpenWithDifferentConfig,
		NotConnected,
		WrongHardwareID,
		WrongSoftwareID,
		WrongMessageID,
		ProtocolNotSupported,
		WrongCallerParameters,

		/// <summary>
		/// The Simone_ errors continue the count from 14, so the digits in their names differ from
		/// their values: Simone_1_AccessDenied is 16.
		/// </summary>
		Simone_NoAnswer,
		Simone_WrongAnswer,
		Simone_1_AccessDenied,
		Simone_2_UnitNotFound,
		Simone_3_UnitCannotReceive,
		Simone_4_UnitWithoutDevice,
		Simone_5_UnitDeviceNotFound,
		Simone_7_DBError,
		Simone_9_SearchError,
		Simone_Unit_0_NotConnected,
		Simone_Unit_0_UnknownStatus
	}
}
