/*
 * Renders short text, such as a temperature, into a 16×16 icon that is built lazily and rebuilt
 * after a change. Each setter compares the new value with the current one, and only on a real
 * change calls DisposeIco, which frees the cached icon and its native handle. The next read of Ico
 * then calls Create with the current text, font, colors and transparency. Text is normalized when
 * it is set, so the degree symbol follows the UseDegreeSymbol value at that moment.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WeatherInfo
{
    public class IconImage
    {
        public const string DegreeSymbol = "°";
        public const string NotAvailable = "NA";

        private Icon _ico;
        /// <summary>
        /// After any change, reading Ico returns a new Icon object, and an icon read earlier has
        /// already been disposed.
        /// </summary>
        public Icon Ico
        {
            get
            {
                if (_ico == null)
                    Create();
                return _ico;
            }
        }
        
        public bool UseDegreeSymbol
        {
            get => _useDegreeSymbol;
            set
            {
                if (_useDegreeSymbol == value)
                    return;
                _useDegreeSymbol = value;
                DisposeIco();
            }
        }
        private bool _useDegreeSymbol = true;

        public bool IsTransparent
        {
            get => _isTransparent;
            set
            {
                if (_isTransparent == value)
                    return;
                _isTransparent = value;
                DisposeIco();
            }
        }
        private bool _isTransparent = true;

        public Color BckColor
        {
            get => _bckColor;
            set
            {
                if (_bckColor == value)
                    return;
                _bckColor = value;
                DisposeIco();
            }
        }
        private Color _bckColor = Color.Black;

        public Color FgColor
        {
            get => _fgColor;
            set
            {
                if (_fgColor == value)
                    return;
                _fgColor = value;
                DisposeIco();
            }
        }
        private Color _fgColor = Color.White;

        public Font Font
        {
            get => _font;
            set
            {
                // Fonts are compared by their ToString text, so an equal font passed as a new
                // object does not cause a rebuild.
                if (string.Equals(_font?.ToString(), value.ToString()))
                    return;
                _font = value;
                DisposeIco();
            }
        }
        private Font _font = new Font("Calibri", 9f);

        public string Text
        {
            get => _text;
            set
            {
                var text = value;
                if (string.IsNullOrEmpty(text))
                    text = NotAvailable;
                // Example: with UseDegreeSymbol on, "21" becomes "21°" and null becomes "NA°".
                // With it off, "21°" becomes "21", and Replace removes every degree symbol in the
                // text, not only the last one.
                if (UseDegreeSymbol)
                {
                    if (!text.EndsWith(DegreeSymbol))
                        text += DegreeSymbol;
                }
                else if (text.EndsWith(DegreeSymbol))
                    text = text.Replace(DegreeSymbol, "");
                // The comparison runs after normalizing, so setting "21" when the text is already
                // "21°" keeps the current icon.
                if (_text == text)
                    return;
                _text = text;
                DisposeIco();
            }
        }

        private string _text = NotAvailable;

        private void Create()
        {
            using (var bmp = new Bitmap(16, 16))
            {
                using (var ig = Graphics.FromImage(bmp))
                {
                    if (!IsTransparent)
                        using (var bckBrush = new SolidBrush(BckColor))
                            ig.FillRectangle(bckBrush, 0, 0, 16, 16);
                    // The text is centered on the point (8, 9). A string measured 14 wide and 12
                    // high starts at x = 1, y = 3, and wider text is cut off at the icon edges.
                    var sf = ig.MeasureString(Text, Font);
                    using (var textBrush = new SolidBrush(FgColor))
                        ig.DrawString(Text, Font, textBrush, 8f - sf.Width / 2f, 9f - sf.Height / 2f);
                }

                // The bitmap is disposed when the using block ends, but the icon lives on through
                // the HICON handle, which DisposeIco later destroys.
                var ptr = bmp.GetHicon();
                _ico = Icon.FromHandle(ptr);
            }
        }

        /// <summary>
        /// Destroys a handle from GetHicon, which the icon made from it does not own. Only Windows
        /// has user32; mono keeps such icons itself.
        /// </summary>
        internal static void DestroyHandle(IntPtr handle)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DestroyIcon(handle);
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        private void DisposeIco()
        {
            // Any failure here is ignored, and the finally clears the field in every case, so the
            // next Ico read rebuilds the icon.
            try
            {
                if (_ico != null)
                    DestroyHandle(_ico.Handle);
                _ico?.Dispose();
            }
            catch
            {
                // ignored
            }
            finally
            {
                _ico = null;
            }
        }
    }
}
