// Stand-in for System.Management (WMI) (see README.md, Stand-ins): answers ProcessListDialog's
// Win32_Process query from this machine's processes (/proc, System.Diagnostics.Process).
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly string[] s_properties = { "Name", "ProcessId", "ExecutablePath", "CommandLine", "WorkingSetSize" };
        private readonly string m_query;

        public ManagementObjectSearcher(string queryString)
        {
            m_query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Only SELECT queries on Win32_Process are answered, and anything else throws
            // NotSupportedException. System.Management passes any WQL query, for any class, on to
            // the WMI service.
            var m = Regex.Match(m_query ?? "", @"^\s*SELECT\s+(.+?)\s+FROM\s+Win32_Process\s*(?:WHERE\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success)
                throw new NotSupportedException("Only SELECT ... FROM Win32_Process is supported: " + m_query);
            var selected = m.Groups[1].Value.Split(',').Select(p => p.Trim()).ToList();
            if (selected.Count == 1 && selected[0] == "*")
                selected = s_properties.ToList();
            // Only these five properties can be selected. The real Win32_Process class has many
            // more.
            var unknown = selected.FirstOrDefault(p => !s_properties.Contains(p, StringComparer.OrdinalIgnoreCase));
            if (unknown != null)
                throw new NotSupportedException("Unsupported property: " + unknown);

            // Only "Name = '...' [OR Name = '...']" conditions; WQL string comparison ignores case.
            HashSet<string> names = null;
            if (m.Groups[2].Success)
            {
                var where = m.Groups[2].Value.Trim();
                const string cond = @"Name\s*=\s*'((?:[^']|'')*)'";
                if (!Regex.IsMatch(where, $@"^{cond}(\s+OR\s+{cond})*$", RegexOptions.IgnoreCase))
                    throw new NotSupportedException("Unsupported WHERE clause: " + where);
                names = new HashSet<string>(Regex.Matches(where, cond, RegexOptions.IgnoreCase).Cast<Match>()
                    .Select(c => c.Groups[1].Value.Replace("''", "'")), StringComparer.OrdinalIgnoreCase);
            }

            var result = new List<ManagementObject>();
            foreach (var process in Process.GetProcesses())
            {
                using (process)
                {
                    var values = ReadProcess(process);
                    if (values == null || (names != null && !names.Contains((string)values["Name"])))
                        continue;
                    var obj = new ManagementObject(values["Owner"] as string);
                    foreach (var p in selected)
                        obj.Properties[s_properties.First(s => s.Equals(p, StringComparison.OrdinalIgnoreCase))] = values[p];
                    result.Add(obj);
                }
            }
            return new ManagementObjectCollection(result);
        }

        // Name is the file name of the program, as Windows reports it: for a program run by the Mono
        // runtime that is the managed .exe it runs (e.g. "App.exe"), not "mono-sgen". Returns null
        // when the process has ended meanwhile.
        private static Dictionary<string, object> ReadProcess(Process process)
        {
            try
            {
                var dir = "/proc/" + process.Id;
                var args = File.ReadAllText(dir + "/cmdline").Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                var status = File.ReadAllLines(dir + "/status");
                var exe = ReadLink(dir + "/exe");
                if (exe == null && args.Length > 0 && args[0].StartsWith("/"))
                    exe = args[0];
                if (exe != null && Path.GetFileName(exe).StartsWith("mono", StringComparison.Ordinal))
                {
                    var assembly = args.Skip(1).FirstOrDefault(a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
                    var cwd = ReadLink(dir + "/cwd");
                    if (assembly != null)
                        exe = Path.IsPathRooted(assembly) || cwd == null ? assembly : Path.GetFullPath(Path.Combine(cwd, assembly));
                }
                var name = exe != null ? Path.GetFileName(exe) : args.Length > 0 ? Path.GetFileName(args[0]) : File.ReadAllText(dir + "/comm").Trim();
                var uid = status.First(l => l.StartsWith("Uid:")).Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)[2];
                return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    ["Name"] = name,
                    ["ProcessId"] = (uint)process.Id,
                    ["ExecutablePath"] = exe,
                    ["CommandLine"] = args.Length > 0 ? string.Join(" ", args.Select(a => a.Contains(' ') ? "\"" + a + "\"" : a)) : null,
                    ["WorkingSetSize"] = (ulong)process.WorkingSet64,
                    ["Owner"] = UserName(uid)
                };
            }
            catch (IOException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        [Runtime.InteropServices.DllImport("libc", EntryPoint = "readlink")]
        private static extern int readlink(string path, byte[] buffer, int size);

        // Target of a /proc link; null when it can't be read (another user's process, kernel thread).
        private static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            var length = readlink(path, buffer, buffer.Length);
            return length > 0 ? Text.Encoding.UTF8.GetString(buffer, 0, length) : null;
        }

        private static string UserName(string uid)
        {
            foreach (var line in File.ReadLines("/etc/passwd"))
            {
                var fields = line.Split(':');
                if (fields.Length > 2 && fields[2] == uid)
                    return fields[0];
            }
            return uid;
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> m_objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            m_objects = objects;
        }

        public int Count => m_objects.Count;

        public IEnumerator GetEnumerator() => m_objects.GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get
            {
                // A missing property throws ArgumentException here, whereas System.Management
                // throws ManagementException.
                if (!Properties.TryGetValue(propertyName, out var value))
                    throw new ArgumentException("Not found: " + propertyName);
                return value;
            }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly string m_owner;

        internal ManagementObject(string owner)
        {
            m_owner = owner;
        }

        // Only Win32_Process.GetOwner: the owner is the process's user; its domain is this machine.
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            // Only GetOwner is answered, with Domain set to the machine name. The result has no
            // ReturnValue, which the WMI method also returns, so reading it here throws.
            if (methodName != "GetOwner")
                throw new NotSupportedException("Unsupported method: " + methodName);
            var result = new ManagementBaseObject();
            result.Properties["User"] = m_owner;
            result.Properties["Domain"] = Environment.MachineName;
            return result;
        }
    }
}
