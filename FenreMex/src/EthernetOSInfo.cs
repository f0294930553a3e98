/*
 * Holds one network interface's device ID and descriptive name, and bases equality and hashing on
 * the text "deviceID // name", so two entries are equal only when both fields match. After
 * disposal the getters and ToString return empty strings, the setters and copyTo do nothing, and
 * Equals returns false.
 */
using System;

namespace FenreMex
{
    /// <summary>
    /// Information about an OS Network Interface
    /// </summary>
    public class EthernetOSInfo : IDisposable
    {
        private bool locDisposed;
        private String locDeviceID;
        private String locName;

        public EthernetOSInfo()
        {
            locDisposed = false;
            locDeviceID = "";
            locName = "";
        }

        ~EthernetOSInfo()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Holds nothing unmanaged, so disposing only clears the fields and sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (locDisposed) return;

            locDeviceID = null;
            locName = null;

            locDisposed = true;
        }

        public override string ToString()
        {
            if (locDisposed) return "";

            return locDeviceID + " // " + locName;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (locDisposed) return false;

            if (obj == null) return false;
            if (obj.GetType() != GetType()) return false;
            EthernetOSInfo theObj = (EthernetOSInfo)obj;
            return ToString().Equals(theObj.ToString());
        }

        public String deviceID
        {
            get
            {
                if (locDisposed) return "";
                return locDeviceID;
            }
            internal set
            {
                if (locDisposed) return;
                // Null is stored as an empty string, so deviceID.Equals in EthernetOSList can be
                // called on it.
                if (value == null) value = "";
                locDeviceID = value;
            }
        }

        public String name
        {
            get
            {
                if (locDisposed) return "";
                return locName;
            }
            internal set
            {
                if (locDisposed) return;
                if (value == null) value = "";
                locName = value;
            }
        }

        /// <summary>
        /// Writes straight into the target's fields, bypassing its setters, so the target's
        /// disposed flag is not checked.
        /// </summary>
        public void copyTo(EthernetOSInfo obj)
        {
            if (locDisposed) return;
            obj.locDeviceID = locDeviceID;
            obj.locName = locName;
        }

    }


}
