using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

[assembly: AssemblyTitle("CyvaRia.Tests")]
[assembly: AssemblyCompany("Cyva Ria Test Co.")]
[assembly: AssemblyProduct("CyvaRia Tests")]
[assembly: AssemblyCopyright("(c) test")]
[assembly: AssemblyVersion("1.2.60.4")]
[assembly: Guid("0b8f2c3e-5d1a-4e6f-9a7b-1c2d3e4f5a6b")]
// Alerts.MsgBox, Misc and the registry are process-wide: run the tests one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
