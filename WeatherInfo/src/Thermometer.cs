/*
 * Draws a thermometer control: a gray tube and bulb, with a red column rising from the bulb to the
 * current reading on a Min..Max scale. Y maps a temperature to a pixel row from the shared min and
 * max fields, and OnPaint uses it for the column and for every tick. Each property setter
 * repaints. SetUnit converts min, max and crt together through the same linear formula, so the
 * column keeps the same height when the unit changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WeatherInfo {
    /// <summary>
    /// A vertical thermometer: a scale from Min to Max in the degrees of Unit, filled up to Crt.
    /// </summary>
    public class Thermometer : UserControl {
        /// <summary>
        /// Bulb diameter in pixels; the tube is centred above the bulb at x = 4 + Bulb/2.
        /// </summary>
        private const int Bulb = 14;
        private float min = -50F, max = 60F, crt;

        public Thermometer() {
            SetStyle(ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer|ControlStyles.ResizeRedraw|ControlStyles.UserPaint, true);
        }

        public float Min { get => min; set { min = value; Invalidate(); } }
        public float Max { get => max; set { max = value; Invalidate(); } }
        public float Crt { get => crt; set { crt = value; Invalidate(); } }
        public Units Unit { get; set; } = Units.Metric;

        /// <summary>
        /// Converts the scale and the current value into the degrees of the other unit.
        /// </summary>
        public void SetUnit(Units u) {
            // Without this check a repeated call would convert again, so 20 °C would become 68 and
            // then be treated as Celsius once more.
            if (u==Unit) return;
            // The direction is chosen from the target unit, so the same lambda converts all three
            // values below.
            Func<float, float> conv = u==Units.Imperial
                ? (Func<float, float>)(c => (float)WeatherProviderBase.C2F(c))
                : f => (float)WeatherProviderBase.F2C(f);
            min = conv(min);
            max = conv(max);
            crt = conv(crt);
            Unit = u;
            Invalidate();
        }

        private float Y(float v, float top, float bottom) {
            // Fraction of the scale, clamped to 0..1 so a reading outside Min..Max pins the column
            // to the bulb or to the top. Example: min -50, max 60, v 5 gives 55/110 = 0.5, the row
            // halfway between bottom and top.
            var r = Math.Max(0F, Math.Min(1F, (v-min)/(max-min)));
            return bottom-r*(bottom-top);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            var g = e.Graphics;
            var cx = 4+Bulb/2F;
            // The top leaves one font height for the unit label, and the bottom leaves room for
            // the bulb and a 4 px margin.
            float top = Font.Height, bottom = ClientSize.Height-Bulb-4;
            // An empty or inverted scale would divide by zero or flip Y, and a control too short
            // for the tube has nothing to draw.
            if (max<=min||bottom<=top) return;
            var level = Y(crt, top, bottom);
            g.DrawRectangle(Pens.Gray, cx-3, top-3, 6, bottom-top+3);
            g.FillRectangle(Brushes.Red, cx-2, level, 5, bottom-level+2);
            g.FillEllipse(Brushes.Red, 4, bottom, Bulb, Bulb);
            g.DrawEllipse(Pens.Gray, 4, bottom, Bulb, Bulb);
            // A tick every 10 degrees, labelled every 20.
            using (var f = new Font(Font.FontFamily, 6.5F)) {
                // Starts at the first multiple of 10 at or above min. With min -45, ceil(-4.5)*10
                // = -40, so ticks run -40, -30 … up to max.
                for (var t = (float)Math.Ceiling(min/10)*10; t<=max; t += 10) {
                    var y = Y(t, top, bottom);
                    // Multiples of 20 get a longer tick. For negative t the float remainder is -10
                    // or -0, and -0 equals 0, so -40 also counts as a multiple of 20.
                    g.DrawLine(Pens.Black, cx+4, y, cx+(t%20==0? 9: 7), y);
                    if (t%20==0) g.DrawString(t.ToString("0"), f, Brushes.Black, cx+9, y-f.Height/2F);
                }
                // The unit symbol is drawn at the very top, in the band reserved by top =
                // Font.Height.
                g.DrawString(Unit==Units.Metric? "°C": "°F", f, Brushes.Black, cx+8, 0);
            }
        }
    }
}
