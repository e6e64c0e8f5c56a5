using System;
using System.Collections.Generic;
using System.Windows;

namespace WeatherInfo
{
    public static class NavigationManager
    {
        /// <summary>
        /// The window class opened for a key. IsMainWindow marks the program's main window, which
        /// the application creates itself (StartupUri) and which announces itself through
        /// NavigationManager&lt;T&gt;.MainWindow.
        /// </summary>
        public class WindowDescr
        {
            public WindowDescr(Type windowType, bool isMainWindow)
            {
                WindowType = windowType;
                IsMainWindow = isMainWindow;
            }

            public Type WindowType { get; }
            public bool IsMainWindow { get; }
        }

        /// <summary>
        /// How a dialog ended: IsSuccess is its DialogResult, Result its public Result property (null
        /// when it has none).
        /// </summary>
        public class OpenResult
        {
            public bool? IsSuccess { get; set; }
            public object Result { get; set; }
        }
    }

    /// <summary>
    /// Opens the program's windows by key, as modal dialogs owned by the main window.
    /// </summary>
    public class NavigationManager<T>
    {
        private static NavigationManager<T> instance;
        private readonly Dictionary<T, NavigationManager.WindowDescr> windows;

        private NavigationManager(Dictionary<T, NavigationManager.WindowDescr> windows)
        {
            this.windows = windows;
        }

        /// <summary>
        /// One instance per key type: the windows given on the first call are kept.
        /// </summary>
        public static NavigationManager<T> GetInstance(Dictionary<T, NavigationManager.WindowDescr> windows) =>
            instance ?? (instance = new NavigationManager<T>(windows));

        public Window MainWindow { get; set; }

        /// <summary>
        /// Creates the window registered for key with args as its constructor arguments and shows
        /// it as a dialog.
        /// </summary>
        public NavigationManager.OpenResult Open(T key, params object[] args)
        {
            var descr = windows[key];
            var window = (Window)Activator.CreateInstance(descr.WindowType, args);
            window.Owner = MainWindow;
            var ok = window.ShowDialog();
            return new NavigationManager.OpenResult
            {
                IsSuccess = ok,
                Result = descr.WindowType.GetProperty("Result")?.GetValue(window),
            };
        }
    }
}
