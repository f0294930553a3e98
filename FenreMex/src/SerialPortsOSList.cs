/*
 * Keeps a list of the machine's serial ports in step with Windows. updateFromOS builds a fresh
 * snapshot from two WMI queries and the registry, and marks entries whose Plug and Play id matches
 * the direct USB controller. It then merges the snapshot into this list by port id: new ports are
 * added, differing ones are overwritten in place, and vanished ones are removed and disposed. It
 * returns whether any of that happened. Equality and hashing of the whole list go through its
 * joined text, so entry order and every field of every entry count.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;                    //TO USE WMI (following directive needs "System.Management.dll" file)
using Microsoft.Win32;                              //Acesso ao Registro do Windows


namespace FenreMex
{
    public class SerialPortsOSList : List<SerialPortOSInfo>, IDisposable
    {
        private bool locDisposed;

        public SerialPortsOSList() : base()
        {
            locDisposed = false;
        }// constructor()

        ~SerialPortsOSList()
        {
            Dispose(false);
        }// destructor()


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }// Dispose()

        /// <summary>
        /// This empties the list without disposing the entries it held.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (locDisposed)
                return;

            Clear();

            locDisposed = true;
        }// Dispose()

        
        //******************************************************************//
        //* Overrided methods                                              *//
        //******************************************************************//
        public override string ToString()
        {
            if (locDisposed)
                return "";

            string ret = "";
            // Entries are joined with CRLF, and an empty list yields an empty string.
            foreach(SerialPortOSInfo t in this)
            {
                if (ret.Length > 0)
                    ret += "\r\n";

                ret += t.ToString();
            }
            return ret;
        }// ToString()

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }// GetHashCode()

        public override bool Equals(Object obj)
        {
            if (locDisposed)
                return false;

            if (obj == null)
                return false;

            if (obj.GetType() != this.GetType())
                return false;

            SerialPortsOSList toAdd = (SerialPortsOSList)obj;
            if (!this.ToString().Equals(toAdd.ToString()))
                return false;

            return true;
        }// Equals()


        //******************************************************************//
        //*                          EXTEND LIST                           *//
        //******************************************************************//
        private new void Clear()
        {
            base.Clear();
        }// Clear()

        /// <summary>
        /// Removal also disposes the entry, so any other reference to it then reads empty values.
        /// </summary>
        private new void Remove(SerialPortOSInfo item)
        {
            if (item != null)
            {
                base.Remove(item);
                item.Dispose();
            }
        }// Remove()

        private new void RemoveAll(Predicate<SerialPortOSInfo> match)
        {
            base.RemoveAll(match);
        }// RemoveAll()

        private new void RemoveAt(int index)
        {
            base.RemoveAt(index);
        }// RemoveAt()

        private new void Add(SerialPortOSInfo item)
        {
            base.Add(item);
        }// Add()

        private new void AddRange(IEnumerable<SerialPortOSInfo> collection)
        {
            base.AddRange(collection);
        }// AddRange()


        public bool updateFromOS()
        {
            //Get list of COM available (from OS)
            List<SerialPortOSInfo> serialPortsOS = new List<SerialPortOSInfo>();

            ManagementObjectSearcher search;
            // Ports that the OS lists as serial ports come first, with their fields taken straight
            // from WMI.
            using (search = new ManagementObjectSearcher("SELECT * FROM Win32_SerialPort"))
            using (ManagementObjectCollection results = search.Get())
            foreach (ManagementObject MO in results)
            {
                SerialPortOSInfo toAdd = new SerialPortOSInfo();
                toAdd.deviceID = (string)MO["DeviceID"];
                toAdd.name = (string)MO["Name"];
                toAdd.pnpDeviceID = (string)MO["PNPDeviceID"];
                serialPortsOS.Add(toAdd);
            }

            //Again to get the COMs of Free USB-to-Serial (Priveno Controller Direct)
            using (search = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'"))
            // The second query catches devices whose name contains "(COM" but which the first
            // query did not report. Any device whose PnP id is already in the snapshot is skipped.
            using (ManagementObjectCollection results = search.Get())
            foreach (ManagementObject MO in results)
            {
                string pnpDeviceID = (string)MO["PNPDeviceID"];

                bool noAdd = false;
                foreach (SerialPortOSInfo t in serialPortsOS)
                {
                    if (t.pnpDeviceID.Equals(pnpDeviceID))
                    {
                        noAdd = true;
                        break;
                    }
                }
                if (noAdd)
                    continue;

                //Read info from registry
                RegistryKey keyDeviceParameters = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\" + pnpDeviceID + "\\Device Parameters");
                if (keyDeviceParameters == null)
                    continue;
                // These devices carry their COM name only in the registry, under the device's
                // Device Parameters key in the Enum tree. The PortName value found there becomes
                // the port id.
                string portname = (string)keyDeviceParameters.GetValue("PortName");
                keyDeviceParameters.Close();
                keyDeviceParameters.Dispose();

                //add
                SerialPortOSInfo toAdd = new SerialPortOSInfo();
                toAdd.deviceID = portname;
                toAdd.name = (string)MO["Name"];
                toAdd.pnpDeviceID = pnpDeviceID;
                serialPortsOS.Add(toAdd);
            }


            //Check for USB-to-Serial direct connected to Priveno controller
            foreach (SerialPortOSInfo t in serialPortsOS)
            {
                // The match is a substring test on the PnP id, so any instance suffix after this
                // vendor and product id still matches. The name is then replaced by a fixed label
                // that carries the port id.
                if (t.pnpDeviceID.Contains("USB\\VID_29B9&PID_0001"))    //Priveno VID&PID
                {
                    t.isUsbDirect = true;
                    t.name = "Priveno controller (" + t.deviceID + ")";
                }
            }


            //update with state change
            bool changed = false;
            // Merging is keyed on deviceID. A port not yet in this list first gets a blank entry,
            // which then differs from the snapshot and takes its values through copyTo. For
            // example, a newly seen COM5 sets changed and ends as a full entry.
            foreach (SerialPortOSInfo t in serialPortsOS)
            {
                SerialPortOSInfo old = null;
                foreach (SerialPortOSInfo j in this)
                {
                    if (j.deviceID.Equals(t.deviceID))
                    {
                        old = j;
                        break;
                    }
                }
                if (old == null)
                {
                    changed = true;
                    old = new SerialPortOSInfo();
                    Add(old);
                }


                // Existing entries are updated in place rather than replaced, so each keeps the
                // same instance and its position in the list.
                if ((!old.Equals(t)))
                {
                    changed = true;
                    t.copyTo(old);
                }
            }


            //check for port removed
            bool recheck = true;
            // Removing an item while a foreach walks the list would break the enumerator. So each
            // removal breaks out, and the scan restarts until a full pass finds nothing to remove.
            while (recheck)
            {
                recheck = false;
                foreach (SerialPortOSInfo t in this)
                {
                    bool noexists = true;
                    foreach (SerialPortOSInfo j in serialPortsOS)
                    {
                        if (t.deviceID.Equals(j.deviceID))
                        {
                            noexists = false;
                            break;
                        }
                    }

                    if (noexists)
                    {
                        changed = true;
                        Remove(t);
                        recheck = true;
                        break;
                    }
                }
            }

            // The snapshot entries are discarded here, and only this list's instances persist
            // between calls.
            return changed;
        }// updateFromOS()
    }
}
