// Stand-in for the maker's web services: run as "Servers PORT FOLDER"; it answers on 127.0.0.1:PORT
// from FOLDER (see StandInServer) until it is stopped.
using System;
using System.IO;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Servers PORT [FOLDER]");
                Environment.Exit(2);
            }
            string folder = Path.GetFullPath(args.Length > 1 ? args[1] : ".");
            using (new StandInServer(folder, int.Parse(args[0])))
            {
                Console.WriteLine("Serving {0} on http://127.0.0.1:{1}/", folder, args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
