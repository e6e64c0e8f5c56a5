/*
 * Turns starting the program with the user's session on or off through a value named after the
 * project under the current user's Run key.
 */
using Microsoft.Win32;

namespace CyvaRia
{
    /// <summary>
    /// Starts the entry program with the user's session through the current user's Run key.
    /// </summary>
    public static class AutoStart
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public static bool Enabled
        {
            get
            {
                // A missing key gives null, which reads as disabled.
                using (var key = Registry.CurrentUser.OpenSubKey(RunKey))
                    return key?.GetValue(Misc.ProjectName) != null;
            }
            set
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    // The quotes keep a path with spaces whole, and deleting with false ignores an
                    // absent value.
                    if (value)
                        key.SetValue(Misc.ProjectName, $"\"{Misc.ExePath}\"");
                    else
                        key.DeleteValue(Misc.ProjectName, false);
                }
            }
        }
    }
}
