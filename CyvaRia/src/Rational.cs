using System;
using System.Text.RegularExpressions;

namespace CyvaRia
{
    /// <summary>
    /// Implements a class where we can store and serialize rational variables.
    /// </summary>
    public class Rational
    {
        private readonly int n ;
        private readonly int d ;

        /// <summary>
        /// Gettoer for the first (the nominator).
        /// </summary>
        public int N { get { return n; } }
        /// <summary>
        /// Getter for the second variable (the denominator).
        /// </summary>
        public int D { get { return d; } }

        private static readonly Regex rationalRegex = new Regex(@"^\s*(-?\d+)\s*\/\s*(\d+)\s*$");
        private static readonly Regex doubleRegex = new Regex(@"^\s*(-?[\d\.]+)\s*$");

        /// <summary>
        /// Constructs a Rational based on 2 numbers.
        /// </summary>
        /// <param name="n">Nominator.</param>
        /// <param name="d">Denominator.</param>
        public Rational(int n, int d)
        {
            this.n = n;
            this.d = d;

            Simplify(ref this.n, ref this.d);
        }

        /// <summary>
        /// Constructs a Rational based on 2 numbers.
        /// </summary>
        /// <param name="n">Nominator.</param>
        /// <param name="d">Denominator.</param>
        public Rational(uint n, uint d)
        {
            this.n = Convert.ToInt32(n) ;
            this.d = Convert.ToInt32(d) ;

            Simplify(ref this.n, ref this.d);
        }

        /// <summary>
        /// Default constructor for an empty object.
        /// </summary>
        public Rational()
        {
            n = 0;
            d = 1;
        }

        /// <summary>
        /// Constructor for double number. Will do an automatic reduction of the decimals.
        /// It's very useful for obtaining a very simple representation of a rational number that is very difficult to represent in decimals.
        /// </summary>
        /// <param name="dbl">The double value that we want to reduce to a rational.</param>
        /// <param name="dec">How many deciamls we want to take into account at the division.</param>
        public Rational(double dbl, int dec = 6)
        {
            // Fewer decimals are taken where the scaled value would not fit in an int.
            while (dec > 0 && Math.Abs(dbl) * Math.Pow(10, dec) > int.MaxValue)
                dec--;
            d = (int)Math.Pow(10, dec);
            n = (int)Math.Round(dbl * d, 0);

            Simplify(ref n, ref d);
        }

        /// <summary>
        /// Constructs a rational from a string. Coordinates are separated with a slash (/) in a free format.
        /// </summary>
        /// <param name="s">The string from wich we want to construct the rational.</param>
        /// <returns>The constructed rational.</returns>
        public static Rational FromString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return new Rational(0, 1);
            }

            Match m = rationalRegex.Match(s);

            if (m.Success &&  int.TryParse(m.Groups[1].Value, out int n) && int.TryParse(m.Groups[2].Value, out int d))
            {
                return new Rational(n, d);
            }
            else
            {
                m = doubleRegex.Match(s);
                if (m.Success && double.TryParse(m.Groups[1].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double dbl))
                {
                    return new Rational(dbl);
                }
            }

            return new Rational(0, 1);
        }

        /// <summary>
        /// Transforms the innner representation of the rational to string. (with
        /// a slash us separator.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToString("/");
        }

        /// <summary>
        /// Transforms the innner representation of the rational to string. (with
        /// a separator of our choice.
        /// </summary>
        /// <param name="sp">The separator to be used to build the intern setence.</param>
        /// <returns></returns>
        public string ToString(string sp)
        {
            return $"{n}{sp}{d}";
        }


        /// <summary>
        /// Decimal representation of the rational number, rounded to the given digits.
        /// </summary>
        /// <param name="dec">How many digits after comma we want to use.</param>
        /// <returns></returns>
        public double ToDouble(int dec = 2)
        {
            if (d == 0)
            {
                return 0.0;
            }
            return Math.Round((Convert.ToDouble(n) / Convert.ToDouble(d)), dec);
        }

        /// <summary>
        /// Does the reduction of the two given variables.
        /// </summary>
        /// <param name="a">First variable.</param>
        /// <param name="b">Seconf variable.</param>
        private static void Simplify(ref int a, ref int b)
        {
            if (0 == a || 0 == b)
                return;

            int g = GCD(a, b);

            a = a / g;
            b = b / g;
        }

        /// <summary>
        /// Used for the reduction itself.
        /// </summary>
        /// <param name="a">First variable.</param>
        /// <param name="b">Second variable.</param>
        /// <returns></returns>
        public static int GCD(int a, int b)
        {
            if (0 == b)
                return a;

            return GCD(b, a % b);
        }

        /// <summary>
        /// Formats values between -1 and 1 as a fraction of one, others with the given decimals.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="dec"></param>
        /// <returns></returns>
        public static string AdaptativeFormat(double d, int dec = 2)
        {
            if (d > 0 && d < 1)
            {
                return $"1 / {Math.Round(1 / d, 0)}";
            }
            else if (d > -1 && d < 0)
            {
                return $"-1 / {Math.Round(-1 / d, 0)}";
            }

            return d.ToString($"F{dec}");
        }

        /// <summary>
        /// Parses a rational or decimal string into a rounded double.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="dec"></param>
        /// <returns></returns>
        public static double AdaptativeParse(string s, int dec = 2)
        {
            return FromString(s).ToDouble(dec);
        }
    }
}
