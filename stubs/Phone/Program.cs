// Stand-in for an Android phone: run as "Phone FOLDER ADBPORT"; it plays the phone's adb side
// (AdbPhone) on 127.0.0.1:ADBPORT, for "adb connect 127.0.0.1:ADBPORT", until it is stopped.
using System;
using System.IO;
using System.Threading;

namespace Phone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Phone FOLDER ADBPORT");
                Environment.Exit(2);
            }
            using (AdbPhone phone = new AdbPhone(args[0], int.Parse(args[1])))
            {
                Console.WriteLine("Phone {0}: adb on {1}", phone.Root, phone.Serial);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
