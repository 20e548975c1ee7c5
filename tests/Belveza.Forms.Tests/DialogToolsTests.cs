using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;
using Xunit.Abstractions;

namespace Belveza.Forms.Tests
{
    public class DialogToolsTests
    {
        [DllImport("libwin32stub.so")]
        static extern IntPtr GetForegroundWindow();
        readonly ITestOutputHelper o;
        public DialogToolsTests(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Probe()
        {
            Environment.SetEnvironmentVariable("WIN32_VERTRES", "1080");
            Environment.SetEnvironmentVariable("WIN32_DESKTOPVERTRES", "1350");
            try { o.WriteLine("scale=" + DialogTools.GetScalingFactor()); } catch (Exception e) { o.WriteLine(e.ToString()); }
            foreach (var l in File.ReadAllLines("/proc/self/maps").Where(l => l.Contains("win32stub")).Distinct()) o.WriteLine(l);
            try { o.WriteLine("fg=" + GetForegroundWindow()); } catch (Exception e) { o.WriteLine(e.ToString()); }
            foreach (var l in File.ReadAllLines("/proc/self/maps").Where(l => l.Contains("win32stub")).Distinct()) o.WriteLine(l);
            var p = Path.Combine(Path.GetDirectoryName(typeof(DialogTools).Assembly.Location), "..\\Assemblies\\assemblies.xml");
            o.WriteLine("p=" + p + " dir=" + Path.GetDirectoryName(p) + " alt=" + (int)Path.AltDirectorySeparatorChar);
            o.WriteLine("tests=" + GetType().Assembly.Location + " " + string.Join(",", Directory.GetFiles(Path.GetDirectoryName(typeof(DialogTools).Assembly.Location))));
            o.WriteLine("wa=" + System.Windows.Forms.Screen.PrimaryScreen.WorkingArea + " os=" + Environment.OSVersion);
        }
    }
}
