using System;
using System.Collections.Generic;
using System.Threading;

namespace Phone
{
    /// <summary>
    /// The stand-in phone: Phone --folder DIR [--app-port N]. The folder holds the phone's data;
    /// each part of the phone starts when its option is given (the app of the packet protocol with
    /// --app-port, 0 for a free port). Lines on the console: "callin NUMBER [NAME]" pushes an
    /// incoming call, "quit" stops. Without a console it runs until it is killed.
    /// </summary>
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
                Console.Error.WriteLine("usage: Phone --folder DIR [--app-port N]");
                return 2;
            }
            List<IDisposable> parts = new List<IDisposable>();
            AppServer app = null;
            string value;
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
