using System.Windows;
using CyvaRia;

namespace WeatherInfo
{
    /// <summary>
    /// CyvaRia's alerts shown as WPF message boxes (see Alerts.MsgBox).
    /// </summary>
    public static class AlertMsgBox
    {
        /// <summary>
        /// A question has Yes and No and returns true for Yes; any other alert returns true.
        /// </summary>
        public static bool Show(string text, string title, AlertTypes aType)
        {
            var icon = aType == AlertTypes.ERROR ? MessageBoxImage.Error
                : aType == AlertTypes.WARNING ? MessageBoxImage.Warning
                : aType == AlertTypes.QUESTION ? MessageBoxImage.Question
                : MessageBoxImage.Information;
            if (aType == AlertTypes.QUESTION)
                return MessageBox.Show(text, title, MessageBoxButton.YesNo, icon) == MessageBoxResult.Yes;

            MessageBox.Show(text, title, MessageBoxButton.OK, icon);
            return true;
        }
    }
}
