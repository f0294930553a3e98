//*
//*      MODULE CommResource
//*
//* This module defines the communication resources.
//*      t000. resource type constants
//*      t001. resource error constants
//*      t002. resource status constants
//*      t050. resource definition structure (client side)
//*

using System;

namespace FenreMex
{
	//*
	//* ts000. resource type constants
	//*
	public partial class CommResource
	{
		/// <summary>
		/// The values are distinct bits (1, 2, 4) and AnyRes is their union (7), so a mask of
		/// accepted types can be formed, although the enum has no Flags attribute.
		/// </summary>
		public enum ResourceType
		{
			SerialPort = 1,
			Modem = 2,
			Ethernet = 4,

			AnyRes = 7
		};


		//*
		//* ts001. resource error constants
		//*
		public enum ResourceError
		{
			None = 0,					// no error
			Unavailable,				// resource not found
			NotAssignedToClient,		// resource not assigned anymore
			OwnedByOther,				// resource open for other use
			ListenNotSupported,			// listening not supported
			AlreadyOpenForListening,	// open for listen; not for call
			AlreadyOpenForCalling,		// open for call; not for listen
			AlreadyOpenWithDifferentConfig,
			NotConnected,
			WrongHardwareID,
			WrongSoftwareID,
			WrongMessageID,
			ProtocolNotSupported,
			WrongCallerParameters,

			/// <summary>
			/// WrongCallerParameters takes 13 by implicit counting, so this explicit 14 continues
			/// the sequence without a gap.
			/// </summary>
			Simone_NoAnswer = 14,
			Simone_WrongAnswer,
			Simone_1_AccessDenied,
			Simone_2_UnitNotFound,
			Simone_3_UnitCannotReceive,
			Simone_4_UnitWithoutDevice,
			Simone_5_UnitDeviceNotFound,
			/// <summary>
			/// The previous member counts to 19, so this explicit value leaves 20 unused; the
			/// members after it take 22, 23 and 24.
			/// </summary>
			Simone_7_DBError = 21,
			Simone_9_SearchError,
			Simone_Unit_0_NotConnected,
			Simone_Unit_0_UnknownStatus
		};


		//*
		//* ts002. resource status constants
		//*
		public enum ResourceStatus
		{
			/// <summary>
			/// Every status is numbered explicitly from 0 to 13, so inserting a member never shifts
			/// the numbers of the others.
			/// </summary>
			NotAvailable = 0,			// resource is not available in the system
			Free = 1,					// resource is available to all applications in the system
			Owning = 2,
			Owned = 3,					// resource is owned and using by this application
			Listening = 4,				// call listened in service port
			Connecting = 5,				// handshake in progress
			Connected = 6,				// connection established
			DataExchanged = 7,			// data have been exchanged between the two applications
			Disconnecting = 8,			// connection release requested
			Disconnected = 9,			// connection released
			Releasing = 10,				// release of resource requested
			NotOwned = 11,
			RemoteDisconnected = 12,
			RemoteConnected = 13
		};
	};


	//*
	//* ts050. resource definition structure (client side)
	//*
	public partial class CommResource
	{
		/// <summary>
		/// All fields are public and writable, and nothing here checks them against each other, for
		/// example Status against LastError.
		/// </summary>
		public string Name;						// resource name
		public ResourceType TypeOfRes;			// type of resource
		public ResourceStatus Status;			// status of resource
		public ResourceError LastError;			// last occurred error on resource
		public UInt32 CallerHardwareID;			// caller hardware identification
		public string CallerConfig;				// caller configuration function string
		public string CallerParameters;			// caller call parameter(s) function string
		public UInt32 ListenerHardwareID;		// listener hardware identification
		public string ListenerConfig;			// listener configuration function string
		public string ListenerParameters;		// listener call parameter(s) function string
		public string RemoteCaller;				// remote caller

		/// <summary>
		/// Every string starts out empty rather than null, so callers can concatenate or compare
		/// the fields without null checks. A new resource is a free serial port with no error and
		/// hardware IDs of zero.
		/// </summary>
		public CommResource()
		{
			Name = "";
			TypeOfRes = ResourceType.SerialPort;
			Status = ResourceStatus.Free;
			LastError = ResourceError.None;
			CallerHardwareID = 0;
			CallerConfig = "";
			CallerParameters = "";
			ListenerHardwareID = 0;
			ListenerConfig = "";
			ListenerParameters = "";
			RemoteCaller = "";
		} //* CommResource/CommResource()


		/// <summary>
		/// The enum member name is prepended to Name without a separator, so TypeOfRes Modem with
		/// Name "COM3" gives "ModemCOM3". The same Name under two types therefore gives two
		/// different keys. An undefined combined value such as 3 prints as its number.
		/// </summary>
		public string GetUniqueName()
		{
			string uniqueName;
			uniqueName = TypeOfRes.ToString() + Name;
			return uniqueName;
		} //* GetUniqueName


		/// <summary>
		/// Only Name is returned, so lists that display this object show resources of different
		/// types with the same name identically; GetUniqueName tells them apart.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
