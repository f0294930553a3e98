/*
 * Starts the SIMONE stand-in (see SimoneServer.cs):
 *   SimoneStandIn.exe [--port 53052] --boards FILE
 * FILE has one board a line: user password name address port (separated by blanks). It serves
 * until it is stopped (Ctrl+C).
 */
using System;
using System.IO;
using System.Linq;

namespace SimoneStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 53052;
            string file = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--boards": file = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            if (file == null)
            {
                Console.Error.WriteLine("--boards FILE is needed");
                return 2;
            }
            SimoneBoard[] boards = File.ReadAllLines(file)
                .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length == 5)
                .Select(fields => new SimoneBoard { User = fields[0], Password = fields[1], Name = fields[2], Address = fields[3], Port = int.Parse(fields[4]) })
                .ToArray();
            using (SimoneServer server = new SimoneServer(port, boards))
            {
                Console.WriteLine("Simone stand-in: " + boards.Length + " boards, on 127.0.0.1:" + server.Port);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
