using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using CyvaRia;

namespace CyvaRia.Tests
{
    /// <summary>Points Misc at this assembly (the runner has no entry assembly), gives each test a temp folder
    /// and catches every alert, so no message box can open.</summary>
    public abstract class TestBase : IDisposable
    {
        static TestBase() => SetEntry(typeof(TestBase).Assembly);

        protected static void SetEntry(Assembly a) =>
            typeof(Misc).GetField("asm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, a);

        protected readonly string Dir = Misc.CreateTempDir();
        protected readonly List<(string text, string title, AlertTypes type)> Shown = new List<(string, string, AlertTypes)>();
        protected bool Answer;

        protected TestBase()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Alerts.MsgBox = (text, title, type) => { Shown.Add((text, title, type)); return Answer; };
        }

        protected string Write(string name, string content)
        {
            var path = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public virtual void Dispose()
        {
            Alerts.MsgBox = null;
            Directory.Delete(Dir, true);
        }
    }
}
