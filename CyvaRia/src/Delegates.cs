/*
 * Declares alert kinds plus callback signatures for message boxes and history changes.
 */
namespace CyvaRia {
    public enum AlertTypes { INFO, WARNING, ERROR, DEBUG, QUESTION }

    public delegate bool MsgBoxDelegate(string text, string title, AlertTypes aType);

    public delegate void HistoryChanged();
}
