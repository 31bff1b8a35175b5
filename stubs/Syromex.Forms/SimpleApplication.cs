// Stand-in for the application class of the Syromex.Forms library: the running program's name and
// version, read off its entry assembly.
using System.Reflection;

namespace Syromex.Forms
{
    public static class SimpleApplication
    {
        public static string ProductTitle
        {
            get { return EntryName().Name; }
        }

        public static string ProductVersion
        {
            get { return EntryName().Version.ToString(); }
        }

        static AssemblyName EntryName()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(SimpleApplication).Assembly).GetName();
        }
    }
}
