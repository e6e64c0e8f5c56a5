using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace CyvaRia
{
    /// <summary>
    /// Messages for the user go through MsgBox (the Windows Forms message box when none is set);
    /// Debug and Log only write diagnostics.
    /// </summary>
    public static class Alerts
    {
        public static MsgBoxDelegate MsgBox { get; set; }

        public static void Error(string msg) => Show(msg, "Error", AlertTypes.ERROR);

        public static void Error(Exception x)
        {
            Log(x);
            Error(x.GetFullMessage());
        }

        public static void Warning(string msg) => Show(msg, "Warning", AlertTypes.WARNING);

        public static bool Ask(string question) => Show(question, "Question", AlertTypes.QUESTION);

        public static void Debug(object o) => Trace.WriteLine(o, AlertTypes.DEBUG.ToString());

        /// <summary>
        /// Writes to the trace and appends to the log file in the user directory.
        /// </summary>
        public static void Log(object o)
        {
            Debug(o);
            try
            {
                Directory.CreateDirectory(Misc.UserDirectory);
                File.AppendAllText(Misc.GetUserPath("log"), $"{DateTime.Now:s} {o}{Environment.NewLine}");
            }
            catch (Exception x)
            {
                Trace.WriteLine(x.Message, AlertTypes.DEBUG.ToString());
            }
        }

        private static bool Show(string text, string title, AlertTypes aType)
        {
            if (MsgBox != null)
                return MsgBox(text, title, aType);

            var icon = aType == AlertTypes.ERROR ? MessageBoxIcon.Error
                : aType == AlertTypes.WARNING ? MessageBoxIcon.Warning
                : aType == AlertTypes.QUESTION ? MessageBoxIcon.Question
                : MessageBoxIcon.Information;
            var buttons = aType == AlertTypes.QUESTION ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
            var r = MessageBox.Show(text, title, buttons, icon);
            return r == DialogResult.Yes || r == DialogResult.OK;
        }
    }
}
