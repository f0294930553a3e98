/*
 * Keeps a list of the machine's network interfaces in step with the OS. updateFromOS takes a
 * snapshot that leaves out loopback and tunnel interfaces. It adds entries for new device IDs,
 * overwrites entries whose text changed and removes entries whose IDs are gone, then reports
 * whether anything changed. The add and remove methods are redeclared private, so code using the
 * EthernetOSList type changes the content only through updateFromOS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;

namespace FenreMex
{
    /// <summary>
    /// A list of OS Network Interfaces
    /// </summary>
    public class EthernetOSList : List<EthernetOSInfo>, IDisposable
    {
        private bool locDisposed;

        public EthernetOSList()
        {
            locDisposed = false;
        }

        ~EthernetOSList()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clear empties the list without disposing the entries, unlike the private Remove.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (locDisposed) return;

            Clear();

            locDisposed = true;
        }

        public override string ToString()
        {
            if (locDisposed) return "";
            String theRes = "";

            // Entries are joined with CRLF in list order, so two lists holding the same interfaces
            // in a different order compare unequal.
            foreach (EthernetOSInfo theC in this)
            {
                if (theRes.Length > 0) theRes += "\r\n";
                theRes += theC.ToString();
            }
            return theRes;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (locDisposed) return false;

            if (obj == null) return false;
            if (obj.GetType() != this.GetType()) return false;
            EthernetOSList theObj = (EthernetOSList)obj;
            return ToString().Equals(theObj.ToString());
        }

        private new void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Disposes the removed entry, after which its getters return empty strings.
        /// </summary>
        private new void Remove(EthernetOSInfo item)
        {
            if (item != null)
            {
                base.Remove(item);
                item.Dispose();
            }
        }

        private new void RemoveAll(Predicate<EthernetOSInfo> match)
        {
            base.RemoveAll(match);
        }

        private new void RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        private new void Add(EthernetOSInfo item)
        {
            base.Add(item);
        }

        private new void AddRange(IEnumerable<EthernetOSInfo> collection)
        {
            base.AddRange(collection);
        }

        public bool updateFromOS()
        {
            List<EthernetOSInfo> theCollection = new List<EthernetOSInfo>();
            //fill it with the current Interfaces on this machine !

            NetworkInterface[] theInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            for (ushort i = 0; i < theInterfaces.Length; i++)
            {
                NetworkInterface theN = theInterfaces[i];
                switch (theN.NetworkInterfaceType)
                {
                    //ignore loopback and tunnel (gre...)
                    case NetworkInterfaceType.Loopback:
                    case NetworkInterfaceType.Tunnel:
                        continue;
                }

                // The snapshot uses the interface Name as deviceID and its Description as name.
                EthernetOSInfo theC = new EthernetOSInfo();
                theC.deviceID = theN.Name;
                theC.name = theN.Description;
                theCollection.Add(theC);
            }


            //check lists !
            bool changed = false;
            // Matches snapshot entries to stored ones by deviceID: an unknown ID gets a new empty
            // entry, which then fails Equals and receives the copy.
            foreach (EthernetOSInfo theC in theCollection)
            {
                EthernetOSInfo toRemove = null;
                foreach (EthernetOSInfo theRM in this)
                    if (theRM.deviceID.Equals(theC.deviceID))
                    {
                        toRemove = theRM;
                        break;
                    }
                if (toRemove == null)
                {
                    changed = true;
                    toRemove = new EthernetOSInfo();
                    Add(toRemove);
                }
                // For example, the same deviceID with a changed Description makes ToString differ,
                // so the new name is copied over.
                if (!toRemove.Equals(theC))
                {
                    changed = true;
                    theC.copyTo(toRemove);
                }
            }
            // Removes stored entries whose deviceID is missing from the snapshot, one per scan,
            // and restarts after each removal, because Remove inside foreach would break the
            // enumeration.
            bool cont = true;
            while (cont)
            {
                cont = false;
                foreach (EthernetOSInfo theC in this)
                {
                    bool found = false;
                    foreach (EthernetOSInfo theRM in theCollection)
                    {
                        if (theC.deviceID.Equals(theRM.deviceID))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        changed = true;
                        Remove(theC);
                        //restart the process
                        cont = true;
                        break;
                    }
                }
            }
            // True when any entry was added, updated or removed; false means the list already
            // matched the OS.
            return changed;
        }
    }
}
