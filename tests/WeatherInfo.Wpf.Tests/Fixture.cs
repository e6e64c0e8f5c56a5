using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using CyvaRia;
using WeatherInfo;
using Xunit;
using Settings = WeatherInfo.Properties.Settings;

// Alerts.MsgBox, Misc, the settings and the registry are process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Makes the test process look like the program to the model: Misc reads the WPF program's
/// assembly (not the runner's), |DataDirectory| is the test output folder where Locations.db is,
/// and the location history goes to a file of its own under Misc.UserDirectory.
/// </summary>
public sealed class ProgramFixture : IDisposable
{
    private readonly string historyFile = Settings.Default.LocationHistoryFile;

    public ProgramFixture()
    {
        // EF reads every type of the program's assembly (to find its entity classes), and under
        // mono, which has no WPF, the windows and App then fail to load. An empty in-memory
        // PresentationFramework with the classes of their base types and named fields lets them
        // load; no test uses them. A window field of another control type needs its name here.
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            if (new AssemblyName(e.Name).Name != "PresentationFramework") return null;
            var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(e.Name), AssemblyBuilderAccess.Run);
            var module = asm.DefineDynamicModule("PresentationFramework");
            foreach (var name in new[] { "Window", "Application", "Controls.ComboBox", "Controls.DataGrid", "Controls.TextBlock" })
                module.DefineType("System.Windows." + name, TypeAttributes.Public | TypeAttributes.Class).CreateType();
            return asm;
        };
        typeof(Misc).GetField("asm", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, typeof(ChangeLocationViewModel).Assembly);
        AppDomain.CurrentDomain.SetData("DataDirectory", AppDomain.CurrentDomain.BaseDirectory);
        Settings.Default.LocationHistoryFile = "LocationHistory.tests.xml";
    }

    public string HistoryPath => Path.Combine(Misc.UserDirectory, Settings.Default.LocationHistoryFile);

    /// <summary>Deletes the history file and records alerts, answering questions with answer.</summary>
    public List<string> Start(bool answer = true)
    {
        File.Delete(HistoryPath);
        var alerts = new List<string>();
        Alerts.MsgBox = (text, title, type) => { alerts.Add($"{type}: {text}"); return answer; };
        return alerts;
    }

    public void Dispose()
    {
        File.Delete(HistoryPath);
        Settings.Default.LocationHistoryFile = historyFile;
        Alerts.MsgBox = null;
    }
}
