namespace WeatherInfo
{
    public enum KnownWindows { MainWindow, SettingsWindow, ChangeLocationWindow }

    /// <summary>
    /// The program's exit codes; 3 is left to the fatal-error exit of App's unhandled-exception
    /// handler.
    /// </summary>
    public enum ExitCodes { NormalExit = 0, DatabaseCorrupt = 2 }
}
