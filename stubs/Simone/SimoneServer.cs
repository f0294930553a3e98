/*
 * Stand-in for the SIMONE server, which this machine lacks: FenreMex's Ethernet resource, in IP
 * mode Simone, asks it for the address of a board and then connects to that address. It serves
 * on a TCP port of 127.0.0.1 and answers from the table of boards it is given, each with the
 * user and password that may reach it, its name (what the client gives as the board's address)
 * and its address and port.
 * Request, one line ending in CR: "DBQ" id(3 digits) size(3 digits) and the size characters
 * ",user padded to 30,MD5 of the password in lower-case hex,01,1,board;".
 * Answer, every field always there: "DBR" id size ",1,result,connected,address,port;". The result
 * is 0 found (connected 1, and the board's address and port), 1 access denied (unknown user or
 * wrong password), 2 unit not found (connected 0, no address).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace SimoneStandIn
{
    public class SimoneBoard
    {
        public string User, Password, Name, Address;
        public int Port;
    }

    public class SimoneServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly List<SimoneBoard> boards;

        public SimoneServer(int port, IEnumerable<SimoneBoard> boards)
        {
            this.boards = boards.ToList();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "Simone stand-in" }.Start();
        }

        public int Port { get; private set; }

        public void Dispose()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                StringBuilder line = new StringBuilder();
                int b;
                try
                {
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        if (b != '\r')
                        {
                            line.Append((char)b);
                            continue;
                        }
                        string answer = Answer(line.ToString());
                        line.Clear();
                        if (answer == null)
                            return;
                        byte[] bytes = Encoding.ASCII.GetBytes(answer);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        // the answer to one request, null for a line that is not one
        private string Answer(string request)
        {
            int size;
            if (request.Length < 9 || !request.StartsWith("DBQ") || !int.TryParse(request.Substring(6, 3), out size) || request.Length != 9 + size)
                return null;
            string[] fields = request.Substring(9).Split(',');
            if (fields.Length != 6 || !request.EndsWith(";"))
                return null;
            string user = fields[1].TrimEnd(' '), passwordMd5 = fields[2], name = fields[5].TrimEnd(';');

            List<SimoneBoard> allowed = boards.Where(board => board.User == user && Md5(board.Password) == passwordMd5).ToList();
            SimoneBoard found = allowed.FirstOrDefault(board => board.Name == name);
            int result = allowed.Count == 0 ? 1 : found == null ? 2 : 0;
            string body = ",1," + result + (found == null ? ",0,," : ",1," + found.Address + "," + found.Port) + ";";
            return "DBR" + request.Substring(3, 3) + body.Length.ToString("D3") + body;
        }

        private static string Md5(string password)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.ASCII.GetBytes(password)).Select(b => b.ToString("x2")));
        }
    }
}
