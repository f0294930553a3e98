using System.Collections.Generic;
using Telephony;

namespace FenreMex
{
    /// <summary>
    /// Owns the telephony layer for the modem resources: it lists the lines, places the calls and,
    /// at each turn of the main loop (Manage), hands the call state changes that the layer queued
    /// to the modem resource that placed the call.
    /// </summary>
    internal class TapiManager
    {
        private readonly TapiLine[] lines;
        private readonly Dictionary<TapiCall, ModemResource> calls = new Dictionary<TapiCall, ModemResource>();

        public TapiManager()
        {
            lines = Tapi.Initialize();
        }

        public string[] LineNames()
        {
            return System.Array.ConvertAll(lines, line => line.Name);
        }

        public TapiCall Dial(ModemResource resource, string number)
        {
            TapiLine line = System.Array.Find(lines, l => l.Name == resource.Name);
            if (line == null)
                return null;
            TapiCall call = line.MakeCall(number);
            lock (calls)
                calls[call] = resource;
            return call;
        }

        public void Manage()
        {
            TapiCall call;
            while (Tapi.GetMessage(out call))
            {
                ModemResource resource;
                lock (calls)
                {
                    if (!calls.TryGetValue(call, out resource))
                        continue;
                    if (call.State == CallState.Disconnected)
                        calls.Remove(call);
                }
                resource.CallStateChanged(call);
            }
        }

        public void Shutdown()
        {
            Tapi.Shutdown();
        }
    }
}
