/*
 * Holds one serial port's description: its port id, display name, Plug and Play device id and a
 * flag marking the directly connected USB controller. The setters are internal and turn null into
 * empty strings, so the owning list fills instances while other code only reads them. Once
 * disposed, every getter returns empty or false, the setters and copyTo do nothing, and Equals
 * reports false. Two instances count as equal when their ToString texts, which join all four
 * fields, match exactly.
 */
using System;

namespace FenreMex
{
    public class SerialPortOSInfo : IDisposable
    {
        /// <summary>
        /// Every string starts empty rather than null, so ToString and the comparisons made by the
        /// list never dereference a null field.
        /// </summary>
        public SerialPortOSInfo() : base()
        {
            locDisposed = false;
            locDeviceID = "";
            locName = "";
            locPnpDeviceID = "";
            locIsUsbDirect = false;
        }// constructor()

        ~SerialPortOSInfo()
        {
            Dispose(false);
        }// destructor()


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }// Dispose()

        /// <summary>
        /// This only drops field values, with nothing unmanaged to release, so it acts the same
        /// from Dispose and from the finalizer; the flag makes any later call return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (locDisposed)
                return;

            locDeviceID = null;
            locName = null;
            locPnpDeviceID = null;
            locIsUsbDirect = false;

            locDisposed = true;
        }// Dispose()


        //******************************************************************//
        //* Overrided methods                                              *//
        //******************************************************************//
        public override string ToString()
        {
            if (locDisposed)
                return "";

            // For example, port COM3 named "Port (COM3)" with PnP id X and no direct flag gives
            // "COM3 // Port (COM3) // X // 0". The list prints and compares its entries through
            // this text.
            return locDeviceID + " // " + locName + " // " + locPnpDeviceID + " // " + (locIsUsbDirect ? "1" : "0");
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            if (locDisposed)
                return false;

            if (obj == null)
                return false;

            if (obj.GetType() != this.GetType())
                return false;

            SerialPortOSInfo toAdd = (SerialPortOSInfo)obj;
            // Equality rests on the ToString text, so all four fields take part and no
            // field is compared on its own.
            if (!string.Equals(this.ToString(), toAdd.ToString(), StringComparison.Ordinal))
                return false;

            return true;
        }


        //******************************************************************//
        //* Members                                                        *//
        //******************************************************************//
        private bool locDisposed;

        private string locDeviceID;
        public string deviceID
        {
            get
            {
                if (locDisposed)
                    return "";
                return locDeviceID;
            }

            internal set
            {
                if (locDisposed)
                    return;
                // A null read from WMI or the registry is stored as empty, so the later Equals and
                // Contains calls on these fields stay valid.
                if (value == null)
                    value = "";
                locDeviceID = value;
            }
        }

        private string locName;
        public string name
        {
            get
            {
                if (locDisposed)
                    return "";
                return locName;
            }

            internal set
            {
                if (locDisposed)
                    return;
                if (value == null)
                    value = "";
                locName = value;
            }
        }

        private string locPnpDeviceID;
        public string pnpDeviceID
        {
            get
            {
                if (locDisposed)
                    return "";
                return locPnpDeviceID;
            }

            internal set
            {
                if (locDisposed)
                    return;
                if (value == null)
                    value = "";
                locPnpDeviceID = value;
            }
        }

        private bool locIsUsbDirect;
        public bool isUsbDirect
        {
            get
            {
                if (locDisposed)
                    return false;
                return locIsUsbDirect;
            }

            internal set
            {
                if (locDisposed)
                    return;
                locIsUsbDirect = value;
            }
        }

        /// <summary>
        /// This writes the target's private fields directly, skipping its setters and their null
        /// handling and disposed check. The list uses it to overwrite an existing entry in place.
        /// </summary>
        public void copyTo(SerialPortOSInfo obj)
        {
            if (locDisposed)
                return;

            obj.locDeviceID = locDeviceID;
            obj.locName = locName;
            obj.locPnpDeviceID = locPnpDeviceID;
            obj.locIsUsbDirect = locIsUsbDirect;

        }
    }
}
