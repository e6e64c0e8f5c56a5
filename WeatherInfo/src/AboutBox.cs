/*
 * Builds a fixed-size About dialog entirely in code: a label showing Misc.AppAboutTxt and a single
 * Close button.
 */
using System.Drawing;
using System.Windows.Forms;
using CyvaRia;

namespace WeatherInfo {
    /// <summary>
    /// The program's name, version, build date and copyright, and a close button.
    /// </summary>
    public class AboutBox : Form {
        public AboutBox() {
            Text = "About WeatherInfo";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(360, 110);
            // Clicking a button that has a DialogResult closes a modally shown form, so no click
            // handler is needed.
            var close = new Button {Text = "Close", DialogResult = DialogResult.OK, Location = new Point(273, 76)};
            Controls.Add(new Label {Name = "aboutText", Text = Misc.AppAboutTxt, Location = new Point(12, 12), Size = new Size(336, 56)});
            Controls.Add(close);
            // Close is both the accept and the cancel button, so Enter and Escape both end the
            // dialog with OK.
            AcceptButton = CancelButton = close;
        }
    }
}
