/*
 * Stand-in for WMI (System.Management), which Mono does not implement: Get() and WqlEventQuery
 * throw NotImplementedException there. It answers the two ManagementObjectSearcher queries of the
 * server's SerialPortsOSList from this machine's serial ports (SerialPort.GetPortNames, with the
 * USB vendor and product ids read from sysfs), and ManagementEventWatcher reports a device change
 * whenever that list of ports changes. Only the members the server calls are here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            // An unknown property name gives null in this stub, whereas System.Management throws a
            // ManagementException for a property the object does not have.
            get { return properties.TryGetValue(propertyName, out object value) ? value : null; }
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        internal ManagementObjectCollection(IEnumerable<ManagementObject> found) : base(found) { }

        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Wql = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s+LIKE\s+'([^']*)')?\s*$", RegexOptions.IgnoreCase);
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match match = Wql.Match(query);
            if (!match.Success)
                throw new ManagementException("Invalid query: " + query);
            string className = match.Groups[1].Value;
            // Both classes answer with the same serial-port list, with only DeviceID, Name and
            // PNPDeviceID, unlike WMI, where Win32_PnPEntity lists every Plug and Play device and
            // each class has many more properties.
            if (!className.Equals("Win32_SerialPort", StringComparison.OrdinalIgnoreCase)
                && !className.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
                throw new ManagementException("Invalid class: " + className);

            IEnumerable<ManagementObject> found = SerialPorts();
            if (match.Groups[2].Success)
            {
                Regex like = new Regex("^" + Regex.Escape(match.Groups[3].Value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase);
                string property = match.Groups[2].Value;
                found = found.Where(mo => like.IsMatch(Convert.ToString(mo[property])));
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose() { }

        internal static string[] PortNames()
        {
            string[] names = SerialPort.GetPortNames();
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        private static IEnumerable<ManagementObject> SerialPorts()
        {
            foreach (string port in PortNames())
            {
                yield return new ManagementObject(new Dictionary<string, object>
                {
                    { "DeviceID", port },
                    { "Name", "Communications Port (" + port + ")" },
                    { "PNPDeviceID", PnpDeviceId(port) },
                });
            }
        }

        // USB\VID_xxxx&PID_xxxx\<port> for a USB serial device, ROOT\PORTS\<port> for the others.
        private static string PnpDeviceId(string port)
        {
            string device = "/sys/class/tty/" + Path.GetFileName(port) + "/device/..";
            try
            {
                string vendor = File.ReadAllText(device + "/idVendor").Trim().ToUpperInvariant();
                string product = File.ReadAllText(device + "/idProduct").Trim().ToUpperInvariant();
                return "USB\\VID_" + vendor + "&PID_" + product + "\\" + Path.GetFileName(port);
            }
            catch (Exception)
            {
                return "ROOT\\PORTS\\" + Path.GetFileName(port);
            }
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string queryOrEventClassName)
        {
            QueryString = queryOrEventClassName;
        }

        public string QueryString { get; private set; }
    }

    public class EventArrivedEventArgs : EventArgs { }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>
    /// Reports Win32_DeviceChangeEvent: checks the serial ports once a second while started.
    /// </summary>
    public class ManagementEventWatcher : IDisposable
    {
        private Timer timer;
        private string lastPorts;

        /// <summary>
        /// The query is ignored: whatever it names, the watcher polls the serial port list once a
        /// second, unlike WMI, which subscribes to the event the query describes.
        /// </summary>
        public ManagementEventWatcher(WqlEventQuery query) { }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            lastPorts = string.Join("\n", ManagementObjectSearcher.PortNames());
            timer = new Timer(Check, null, 1000, 1000);
        }

        private void Check(object state)
        {
            string ports = string.Join("\n", ManagementObjectSearcher.PortNames());
            if (ports == lastPorts)
                return;
            lastPorts = ports;
            EventArrived?.Invoke(this, new EventArrivedEventArgs());
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
