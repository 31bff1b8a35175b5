// Stand-in for an Android phone: "Phone --folder DIR [--adb-port N] [--app-port N]". The folder holds
// the phone's data; each part starts when its option is given (0 picks a free port): the phone's adb
// side (AdbPhone), for "adb connect 127.0.0.1:N", and the app of the packet protocol (AppServer).
// Lines on the console: "callin NUMBER [NAME]" pushes an incoming call, "quit" stops. Without a
// console it runs until it is killed.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i].TrimStart('-')] = args[i + 1];
            string folder;
            if (!options.TryGetValue("folder", out folder))
            {
                Console.Error.WriteLine("usage: Phone --folder DIR [--adb-port N] [--app-port N]");
                return 2;
            }
            List<IDisposable> parts = new List<IDisposable>();
            AppServer app = null;
            string value;
            if (options.TryGetValue("adb-port", out value))
            {
                AdbPhone phone = new AdbPhone(folder, int.Parse(value));
                parts.Add(phone);
                Console.WriteLine("adb on " + phone.Serial);
            }
            if (options.TryGetValue("app-port", out value))
            {
                app = new AppServer(folder, int.Parse(value));
                app.Start();
                parts.Add(app);
                Console.WriteLine("app listening on 127.0.0.1:" + app.Port);
            }

            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                string[] words = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 1 && words[0] == "callin" && app != null)
                    app.PushCallIn(words[1], words.Length > 2 ? words[2] : null);
            }
            if (line == null)
                Thread.Sleep(Timeout.Infinite);
            foreach (IDisposable part in parts)
                part.Dispose();
            return 0;
        }
    }
}
