// Part of the stand-in phone (AdbPhone): the phone's shell for "shell:COMMAND". The line is split as
// sh does (quotes, backslashes, a '*' in a name matches files); the commands are getprop [NAME],
// df PATH..., mkdir [-p], ls, rm [-r] [-f], rmdir, mv, cp [-r], pm install [-r] [-d] [-s|-f] [-g] APK, pm uninstall [-k],
// pm list packages [-f] [-s] (an app under /system is a system app), dumpsys package NAME and reboot [MODE].
// Output lines end in CR LF, as through the phone's terminal.
// An APK is a zip holding AndroidManifest.xml as text: <manifest package="..." android:versionCode="3"
// android:versionName="1.2">; "pm install" copies it under /data/app (with -s, under
// /sdcard/.android_secure) and records the package in phone.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Phone
{
    internal static class AdbShell
    {
        public static string Run(AdbPhone phone, string line, out string reboot)
        {
            reboot = null;
            StringBuilder output = new StringBuilder();
            List<string> args = Split(phone, line);
            if (args.Count > 0)
            {
                switch (args[0])
                {
                    case "getprop":
                        GetProp(phone, args, output);
                        break;
                    case "df":
                        for (int i = 1; i < args.Count; i++)
                            Df(phone, args[i], output, i == 1);
                        break;
                    case "mkdir":
                        Mkdir(phone, args, output);
                        break;
                    case "ls":
                        Ls(phone, args, output);
                        break;
                    case "rm":
                        Rm(phone, args, output);
                        break;
                    case "rmdir":
                        Rmdir(phone, args, output);
                        break;
                    case "mv":
                    case "cp":
                        Move(phone, args, output);
                        break;
                    case "pm":
                        if (args.Count > 2 && args[1] == "list" && args[2] == "packages")
                            ListPackages(phone, args, output);
                        else
                            output.AppendLine(args.Count > 1 && args[1] == "install" ? Install(phone, args) : args.Count > 2 && args[1] == "uninstall" ? Uninstall(phone, args) : "Error: unknown command");
                        break;
                    case "dumpsys":
                        if (args.Count > 2 && args[1] == "package")
                            DumpPackage(phone, args[2], output);
                        break;
                    case "reboot":
                        reboot = args.Count > 1 ? args[1] : string.Empty;
                        break;
                    default:
                        output.AppendFormat("/system/bin/sh: {0}: not found\n", args[0]);
                        break;
                }
            }
            return output.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        /// <summary>
        /// The words of the line; an unquoted '*' in one makes it a pattern of the files it matches.
        /// </summary>
        private static List<string> Split(AdbPhone phone, string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool pattern = false;
            char quote = '\0';
            for (int i = 0; i <= line.Length; i++)
            {
                char c = i < line.Length ? line[i] : ' ';
                if (quote == '\0' && char.IsWhiteSpace(c))
                {
                    if (word != null)
                        words.AddRange(pattern ? Glob(phone, word.ToString()) : new[] { word.ToString() });
                    word = null;
                    pattern = false;
                    continue;
                }
                word = word ?? new StringBuilder();
                if (c == quote)
                    quote = '\0';
                else if (quote == '\0' && (c == '"' || c == '\''))
                    quote = c;
                else if (c == '\\' && quote != '\'' && i + 1 < line.Length)
                    word.Append(line[++i]);
                else
                {
                    pattern |= c == '*' && quote == '\0';
                    word.Append(c == '*' && quote == '\0' ? '\u0001' : c);
                }
            }
            return words;
        }

        private static IEnumerable<string> Glob(AdbPhone phone, string pattern)
        {
            int slash = pattern.LastIndexOf('/');
            string dir = slash < 0 ? "/" : pattern.Substring(0, slash + 1);
            Regex name = new Regex("^" + string.Join(".*", pattern.Substring(slash + 1).Split('\u0001').Select(Regex.Escape)) + "$");
            string local = phone.Local(dir);
            List<string> found = Directory.Exists(local) ? Directory.EnumerateFileSystemEntries(local).Select(Path.GetFileName).Where(n => name.IsMatch(n)).OrderBy(n => n, StringComparer.Ordinal).Select(n => (slash < 0 ? string.Empty : dir) + n).ToList() : new List<string>();
            return found.Count > 0 ? found : new List<string> { pattern.Replace('\u0001', '*') };
        }

        private static void GetProp(AdbPhone phone, List<string> args, StringBuilder output)
        {
            if (args.Count > 1)
            {
                output.AppendLine(phone.Property(args[1]));
                return;
            }
            phone.State(s =>
            {
                foreach (KeyValuePair<string, JsonNode> p in s["properties"].AsObject().OrderBy(p => p.Key, StringComparer.Ordinal))
                    output.AppendFormat("[{0}]: [{1}]\n", p.Key, (string)p.Value);
                return 0;
            });
        }

        /// <summary>
        /// One mount in toybox's form: 1K-blocks, used and available.
        /// </summary>
        private static void Df(AdbPhone phone, string path, StringBuilder output, bool header)
        {
            if (!Directory.Exists(phone.Local(path)) && !File.Exists(phone.Local(path)))
            {
                output.AppendFormat("df: {0}: No such file or directory\n", path);
                return;
            }
            string mount;
            long size, used, free;
            Space(phone, path, out mount, out size, out used, out free);
            if (header)
                output.Append("Filesystem            1K-blocks      Used Available Use% Mounted on\n");
            output.AppendFormat("/dev/block/{0,-12} {1,12} {2,9} {3,9} {4,3}% {5}\n", mount == "/" ? "root" : mount.Trim('/').Replace('/', '_'),
                size / 1024, used / 1024, free / 1024, size > 0 ? used * 100 / size : 0, mount);
        }

        /// <summary>
        /// The mount of phone.json's "storage" that holds path (else "/", the host disk) and its bytes.
        /// </summary>
        internal static void Space(AdbPhone phone, string path, out string mount, out long size, out long used, out long free)
        {
            string full = "/" + path.Trim('/');
            KeyValuePair<string, long> found = phone.State(s => s["storage"].AsObject()
                .Where(m => full == m.Key.TrimEnd('/') || full.StartsWith(m.Key.TrimEnd('/') + "/"))
                .Select(m => new KeyValuePair<string, long>(m.Key, (long)m.Value)).OrderByDescending(m => m.Key.Length).FirstOrDefault());
            if (found.Key == null)
            {
                DriveInfo drive = new DriveInfo(phone.Root);
                mount = "/";
                size = drive.TotalSize;
                free = drive.AvailableFreeSpace;
                used = size - free;
                return;
            }
            mount = found.Key;
            size = found.Value;
            string local = phone.Local(mount);
            used = Directory.Exists(local) ? new DirectoryInfo(local).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
            free = Math.Max(0, size - used);
        }

        private static void Mkdir(AdbPhone phone, List<string> args, StringBuilder output)
        {
            bool parents = args.Contains("-p");
            foreach (string path in args.Skip(1).Where(a => a != "-p"))
            {
                string local = phone.Local(path);
                if (!parents && (Directory.Exists(local) || File.Exists(local)))
                    output.AppendFormat("mkdir: '{0}': File exists\n", path);
                else if (!parents && !Directory.Exists(Path.GetDirectoryName(local)))
                    output.AppendFormat("mkdir: '{0}': No such file or directory\n", path);
                else
                    Directory.CreateDirectory(local);
            }
        }

        private static void Ls(AdbPhone phone, List<string> args, StringBuilder output)
        {
            List<string> paths = args.Skip(1).Where(a => !a.StartsWith("-")).ToList();
            foreach (string path in paths.Count > 0 ? paths : new List<string> { "/" })
            {
                string local = phone.Local(path);
                if (File.Exists(local))
                    output.AppendLine(path);
                else if (Directory.Exists(local))
                {
                    foreach (string name in Directory.EnumerateFileSystemEntries(local).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal))
                        output.AppendLine(name);
                }
                else
                    output.AppendFormat("ls: {0}: No such file or directory\n", path);
            }
        }

        private static void Rm(AdbPhone phone, List<string> args, StringBuilder output)
        {
            string flags = string.Concat(args.Skip(1).Where(a => a.StartsWith("-")));
            foreach (string path in args.Skip(1).Where(a => !a.StartsWith("-")))
            {
                string local = phone.Local(path);
                if (File.Exists(local))
                    File.Delete(local);
                else if (Directory.Exists(local) && flags.Contains("r"))
                    Directory.Delete(local, true);
                else if (Directory.Exists(local))
                    output.AppendFormat("rm: {0}: is a directory\n", path);
                else if (!flags.Contains("f"))
                    output.AppendFormat("rm: {0}: No such file or directory\n", path);
            }
        }

        private static void Rmdir(AdbPhone phone, List<string> args, StringBuilder output)
        {
            foreach (string path in args.Skip(1))
            {
                string local = phone.Local(path);
                if (!Directory.Exists(local))
                    output.AppendFormat("rmdir: '{0}': No such file or directory\n", path);
                else if (Directory.EnumerateFileSystemEntries(local).Any())
                    output.AppendFormat("rmdir: '{0}': Directory not empty\n", path);
                else
                    Directory.Delete(local);
            }
        }

        /// <summary>
        /// mv SOURCE DEST, or cp [-r] SOURCE DEST: into DEST when it is a folder.
        /// </summary>
        private static void Move(AdbPhone phone, List<string> args, StringBuilder output)
        {
            List<string> paths = args.Skip(1).Where(a => !a.StartsWith("-")).ToList();
            if (paths.Count != 2)
            {
                output.AppendFormat("usage: {0} SOURCE DEST\n", args[0]);
                return;
            }
            string source = phone.Local(paths[0]), dest = phone.Local(paths[1]);
            if (Directory.Exists(dest))
                dest = Path.Combine(dest, Path.GetFileName(source));
            if (!File.Exists(source) && !Directory.Exists(source))
                output.AppendFormat("{0}: {1}: No such file or directory\n", args[0], paths[0]);
            else if (!Directory.Exists(Path.GetDirectoryName(dest)))
                output.AppendFormat("{0}: {1}: No such file or directory\n", args[0], paths[1]);
            else if (args[0] == "mv" && File.Exists(source))
                File.Move(source, dest, true);
            else if (args[0] == "mv")
                Directory.Move(source, dest);
            else if (File.Exists(source))
                File.Copy(source, dest, true);
            else if (args.Contains("-r"))
                Copy(source, dest);
            else
                output.AppendFormat("cp: {0}: is a directory\n", paths[0]);
        }

        private static void Copy(string source, string dest)
        {
            Directory.CreateDirectory(dest);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(dest, Path.GetFileName(file)), true);
            foreach (string folder in Directory.GetDirectories(source))
                Copy(folder, Path.Combine(dest, Path.GetFileName(folder)));
        }

        private static string Install(AdbPhone phone, List<string> args)
        {
            string apk = args.Last();
            string local = phone.Local(apk);
            if (args.Count < 3 || !File.Exists(local))
                return "Failure [INSTALL_FAILED_INVALID_URI]";
            string manifest = null;
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(local))
                {
                    ZipArchiveEntry entry = zip.GetEntry("AndroidManifest.xml");
                    if (entry != null)
                    {
                        using (StreamReader reader = new StreamReader(entry.Open()))
                            manifest = reader.ReadToEnd();
                    }
                }
            }
            catch (InvalidDataException)
            {
            }
            Match package = Regex.Match(manifest ?? string.Empty, "package=\"([^\"]+)\"");
            if (!package.Success)
                return "Failure [INSTALL_FAILED_INVALID_APK]";
            string name = package.Groups[1].Value;
            int code = int.Parse(Attribute(manifest, "versionCode", "0"));
            bool sd = args.Contains("-s");
            string target = sd ? "/sdcard/.android_secure/" + name + ".asec" : "/data/app/" + name + "/base.apk";
            string mount;
            long size, used, free;
            Space(phone, target, out mount, out size, out used, out free);
            return phone.State(s =>
            {
                JsonNode old = s["packages"][name];
                if (old != null && !args.Contains("-r"))
                    return "Failure [INSTALL_FAILED_ALREADY_EXISTS]";
                if (old != null && code < (int)old["versionCode"] && !args.Contains("-d"))
                    return "Failure [INSTALL_FAILED_VERSION_DOWNGRADE]";
                if (new FileInfo(local).Length > free)
                    return "Failure [INSTALL_FAILED_INSUFFICIENT_STORAGE]";
                if (old != null)
                    File.Delete(phone.Local((string)old["path"]));
                Directory.CreateDirectory(Path.GetDirectoryName(phone.Local(target)));
                File.Copy(local, phone.Local(target), true);
                s["packages"][name] = new JsonObject { ["versionCode"] = code, ["versionName"] = Attribute(manifest, "versionName", string.Empty), ["path"] = target };
                return "Success";
            }, true);
        }

        private static string Attribute(string manifest, string name, string otherwise)
        {
            Match m = Regex.Match(manifest, name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : otherwise;
        }

        private static string Uninstall(AdbPhone phone, List<string> args)
        {
            string name = args.Last();
            return phone.State(s =>
            {
                JsonNode old = s["packages"][name];
                if (old == null)
                    return "Failure [DELETE_FAILED_INTERNAL_ERROR]";
                File.Delete(phone.Local((string)old["path"]));
                if (!args.Contains("-k") && Directory.Exists(phone.Local("/data/data/" + name)))
                    Directory.Delete(phone.Local("/data/data/" + name), true);
                s["packages"].AsObject().Remove(name);
                return "Success";
            }, true);
        }

        /// <summary>
        /// "package:NAME" for each package, with -f "package:APK=NAME"; with -s only the system apps,
        /// those under /system.
        /// </summary>
        private static void ListPackages(AdbPhone phone, List<string> args, StringBuilder output)
        {
            phone.State(s =>
            {
                foreach (KeyValuePair<string, JsonNode> p in s["packages"].AsObject().Where(p => p.Value != null).OrderBy(p => p.Key, StringComparer.Ordinal))
                {
                    string path = (string)p.Value["path"];
                    if (!args.Contains("-s") || path.StartsWith("/system/"))
                        output.AppendFormat("package:{0}{1}\n", args.Contains("-f") ? path + "=" : string.Empty, p.Key);
                }
                return 0;
            });
        }

        private static void DumpPackage(AdbPhone phone, string name, StringBuilder output)
        {
            phone.State(s =>
            {
                JsonNode p = s["packages"][name];
                if (p != null)
                {
                    output.AppendFormat("Packages:\n  Package [{0}]:\n    codePath={1}\n", name, Path.GetDirectoryName((string)p["path"]));
                    output.AppendFormat("    versionCode={0}\n    versionName={1}\n", (int)p["versionCode"], (string)p["versionName"]);
                }
                return 0;
            });
        }
    }
}
