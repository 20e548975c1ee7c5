using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using Xunit.Abstractions;

namespace Belveza.Forms.Tests
{
    public class ServerTests
    {
        readonly ITestOutputHelper o;
        public ServerTests(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void ProbeT4()
        {
            o.WriteLine("cmd=" + File.ReadAllText("/proc/self/cmdline").Replace('\0', ' '));
            o.WriteLine("cwd=" + Environment.CurrentDirectory + " pid=" + Process.GetCurrentProcess().Id + " " + Process.GetCurrentProcess().MainModule.FileName);
            o.WriteLine("entry=" + System.Reflection.Assembly.GetEntryAssembly()?.Location);
            o.WriteLine("base=" + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
