using System;
using System.IO;
using ZALRELIN.Configuration;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Writes log entries to System.Diagnostics.Trace and to ZALRELIN.log beside the assembly. The
    /// levels written come from the "Level" key of the settings' [Log] section (default All).
    /// </summary>
    public static class Loger
    {
        static readonly object syncRoot = new object();
        static readonly LogLevel levels = (LogLevel)Enum.Parse(typeof(LogLevel),
            BaseConfig.Instance.GetSection("Log").ReadValue("Level", "All"), true);
        static StreamWriter writer;
        static bool opened;

        public static bool Contain(LogLevel level)
        {
            return (levels & level) != 0;
        }

        public static void Trace(string message)
        {
            WriteLine(message, LogLevel.Trace);
        }

        public static void Trace(string message, string detail)
        {
            WriteLine(message + detail, LogLevel.Trace);
        }

        public static void Info(string message)
        {
            WriteLine(message, LogLevel.Info);
        }

        public static void Warn(string message)
        {
            WriteLine(message, LogLevel.Warning);
        }

        public static void Error(string message)
        {
            WriteLine(message, LogLevel.Error);
        }

        public static void Error(string message, string detail)
        {
            WriteLine(message + detail, LogLevel.Error);
        }

        public static void Error(Exception ex)
        {
            WriteLine(ex.ToString(), LogLevel.Error);
        }

        public static void Error(string message, Exception ex)
        {
            WriteLine(message + ex, LogLevel.Error);
        }

        public static void WriteError(string message)
        {
            WriteLine(message, LogLevel.Error);
        }

        public static void Write(Exception ex)
        {
            Error(ex);
        }

        public static void Write(string message, Exception ex)
        {
            Error(message, ex);
        }

        public static void Write(string message, LogLevel level)
        {
            WriteLine(message, level);
        }

        public static void WriteFormat(LogLevel level, string format, params object[] args)
        {
            WriteLine(string.Format(format, args), level);
        }

        public static void WriteLine(string message)
        {
            WriteLine(message, LogLevel.Info);
        }

        public static void WriteLine(string message, Exception ex)
        {
            Error(message, ex);
        }

        public static void WriteLine(string message, LogLevel level)
        {
            if (!Contain(level))
                return;

            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
            System.Diagnostics.Trace.WriteLine(line);
            lock (syncRoot)
            {
                if (!opened)
                {
                    opened = true;
                    try
                    {
                        writer = new StreamWriter(new FileStream(Path.Combine(BaseConfig.AppPath, "ZALRELIN.log"),
                            FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                        writer.AutoFlush = true;
                    }
                    catch (Exception ex)
                    {
                        // Without a writable folder the entries still go to Trace.
                        System.Diagnostics.Trace.WriteLine("Log file not opened: " + ex.Message);
                    }
                }
                if (writer != null)
                    writer.WriteLine(line);
            }
        }

        public static void Flush()
        {
            lock (syncRoot)
            {
                if (writer != null)
                    writer.Flush();
            }
        }
    }
}
