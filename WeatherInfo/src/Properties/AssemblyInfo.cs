using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("WeatherInfo")]
[assembly: AssemblyDescription("Current weather and forecast in the notification area")]
[assembly: AssemblyCompany("CyvaRia")]
[assembly: AssemblyProduct("WeatherInfo")]
[assembly: AssemblyCopyright("Copyright © CyvaRia")]
[assembly: ComVisible(false)]
[assembly: Guid("6f1c2a8e-4b7d-4e0a-9c35-2d8f1b6e7a40")]
// Build and revision are the days and two-second steps that Misc.BuildDate turns into a date.
[assembly: AssemblyVersion("4.0.*")]
[assembly: AssemblyFileVersion("4.0.0.0")]
[assembly: InternalsVisibleTo("WeatherInfo.Tests")]
[assembly: InternalsVisibleTo("WeatherInfo.Wpf.Tests")]
