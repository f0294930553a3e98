/*
 * Stand-in for the TAPI telephony layer behind the server's ModemResource: this machine has no
 * modem. It offers one line; a call made on it, whatever number is dialled, reaches the TCP port
 * on 127.0.0.1 that the appSettings key "TapiStandIn.Port" of the host program gives (5021 when
 * unset), and the call's stream carries the bytes a modem link would. Call state changes are
 * queued, as TAPI's line messages are, and read back with GetMessage.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Sockets;

namespace Telephony
{
    public enum CallState { Dialing, Connected, Disconnected }

    public class TapiCall
    {
        private readonly TcpClient client = new TcpClient();

        internal TapiCall(TapiLine line, string number)
        {
            Line = line;
            Number = number;
            State = CallState.Dialing;
        }

        public TapiLine Line { get; private set; }
        public string Number { get; private set; }
        public CallState State { get; private set; }
        public Stream Stream { get; private set; }

        internal void Dial(int port)
        {
            try
            {
                client.BeginConnect("127.0.0.1", port, Connected, null);
            }
            catch (Exception)
            {
                SetState(CallState.Disconnected);
            }
        }

        private void Connected(IAsyncResult ar)
        {
            try
            {
                client.EndConnect(ar);
                Stream = client.GetStream();
                SetState(CallState.Connected);
            }
            catch (Exception)
            {
                SetState(CallState.Disconnected);
            }
        }

        /// <summary>Hangs up.</summary>
        public void Drop()
        {
            client.Close();
            SetState(CallState.Disconnected);
        }

        private void SetState(CallState state)
        {
            lock (Tapi.Messages)
            {
                if (State == state || State == CallState.Disconnected)
                    return;
                State = state;
                Tapi.Messages.Enqueue(this);
            }
        }
    }

    public class TapiLine
    {
        internal TapiLine(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public TapiCall MakeCall(string number)
        {
            TapiCall call = new TapiCall(this, number);
            string port = ConfigurationManager.AppSettings["TapiStandIn.Port"];
            call.Dial(string.IsNullOrEmpty(port) ? 5021 : int.Parse(port));
            return call;
        }
    }

    public static class Tapi
    {
        internal static readonly Queue<TapiCall> Messages = new Queue<TapiCall>();
        private static TapiLine[] lines;

        public static TapiLine[] Initialize()
        {
            lines = new[] { new TapiLine("TAPI stand-in modem") };
            return lines;
        }

        public static void Shutdown()
        {
            lines = null;
            lock (Messages)
                Messages.Clear();
        }

        /// <summary>The next call whose state changed, or false when there is none.</summary>
        public static bool GetMessage(out TapiCall call)
        {
            lock (Messages)
            {
                call = Messages.Count > 0 ? Messages.Dequeue() : null;
                return call != null;
            }
        }
    }
}
