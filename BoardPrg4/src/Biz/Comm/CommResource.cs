/*
 * Describes one communication resource by its name, type, status and last error. It also holds
 * separate hardware ID, configuration and parameter settings for the caller side and the listener
 * side. The default constructor starts a resource as a free serial port with empty strings and
 * zero IDs.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using BoardPrg4.GenericBiz;

namespace BoardPrg4.Biz.Comm
{
    public class CommResource
    {
        public string       Name;
        public string       Description;
        public byte         Options;               // Parity, DataBits, StopBits or Polling Time

        public ResourceStatus Status;
        public ResourceType TypeOfRes;
        public ResourceError LastError;

        public UInt32       CallerHardwareID;
        public string       CallerConfig;
        public string       CallerParameters;

        public UInt32       ListenerHardwareID;
        public string       ListenerConfig;
        public string       ListenerParameters;

        public string       RemoteCaller;



        // Default constructor
        public CommResource()
        {
            // Base setup
            Name             = "";
            Description      = "";
            Options          = 0;
            TypeOfRes        = ResourceType.SerialPort;
            Status           = ResourceStatus.Free;
            LastError        = ResourceError.None;

            // Caller setup
            CallerHardwareID = 0;
            CallerConfig     = "";
            CallerParameters = "";

            // Listener setup
            ListenerHardwareID = 0;
            ListenerConfig     = "";
            ListenerParameters = "";

            // Help field
            RemoteCaller       = "";
        }

        /// <summary>
        /// Joins the type name and the resource name, so equal names of different types stay
        /// distinct. For example, type SerialPort with name "COM1" gives "SerialPortCOM1".
        /// </summary>
        public string GetUniqueName()
        {
            return TypeOfRes.ToString() + Name;
        }

        /// <summary>
        /// Returns only the name, so type and status are not part of the text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
