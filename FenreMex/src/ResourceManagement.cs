/*
 * Defines public enums for protocol choice, error results, resource status and resource type.
 * ResourceType alone starts at 1, so its default value 0 matches none of its members.
 */
using System.IO.Ports;
using System.Net.Sockets;

namespace FenreMex
{
    public enum Protocols
    {
        Modbus = 0
    }

    /// <summary>
    /// Only None is given a value; the rest count up from 1 by position, so the digit in a name is
    /// not its value: Simone_1_AccessDenied is 16. Inserting a member shifts every later value.
    /// </summary>
    public enum ResourceError
    {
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

    /// <summary>
    /// Resource status
    /// </summary>
    public enum ResourceStatus
    {
        NotAvailable = 0,
        Free = 1,
        Owning = 2,
        Owned = 3,
        Listening = 4,
        Connecting = 5,
        Connected = 6,
        DataExchanged = 7,
        Disconnecting = 8,
        Disconnected = 9,
        Releasing = 10,
        NotOwned = 11,
        RemoteDisconnected = 12,
        RemoteConnected = 13
    }

    /// <summary>
    /// Resource type
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// Values 1, 2 and 4 are distinct powers of two.
        /// </summary>
        SerialPort = 1,
        Modem = 2,
        Ethernet = 4,
    }
}
