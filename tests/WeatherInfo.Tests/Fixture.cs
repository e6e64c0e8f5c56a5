using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using CyvaRia;
using Xunit;

namespace WeatherInfo.Tests
{
    /// <summary>
    /// Joins the program's pieces as Program.Main does: Misc reads the program's assembly, the
    /// database is the built Locations.db, and every http:// request goes through the
    /// web-service stand-in (stubs/webservices.py) started on a free port.
    /// </summary>
    public sealed class Program_ : IDisposable
    {
        public static readonly string OutDir = Path.GetDirectoryName(typeof(Program_).Assembly.Location);
        private readonly Process stub;
        public int Port { get; }

        public Program_()
        {
            typeof(Misc).GetField("asm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, typeof(Program).Assembly);
            AppDomain.CurrentDomain.SetData("DataDirectory", OutDir);
            Directory.CreateDirectory(Misc.UserDirectory);
            var root = OutDir;
            while (!File.Exists(Path.Combine(root, "stubs", "webservices.py")))
                root = Path.GetDirectoryName(root);
            stub = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(root, "stubs", "webservices.py")}\" --port 0")
                { UseShellExecute = false, RedirectStandardOutput = true });
            Port = int.Parse(stub.StandardOutput.ReadLine());
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Port);
        }

        public void Dispose()
        {
            stub.Kill();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<Program_> { }

    /// <summary>
    /// A test that opens the location database: the native SQLite library is served for x86-64
    /// only.
    /// </summary>
    public sealed class DbFactAttribute : FactAttribute
    {
        public DbFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
                Skip = "The native SQLite library is served for x86-64 Linux only";
        }
    }
}
