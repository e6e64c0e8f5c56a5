using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;

namespace CyvaRia
{
    /// <summary>
    /// Class for easy extraction of patterns from strings.
    /// It is an enumerable class, so forech loops can be used directly on the object.
    /// The groups of the pattern are captured; a pattern without groups captures each entire match.
    /// </summary>
    public class RegexCaptures : IEnumerable<string>
    {
        private readonly Regex r;

        public const RegexOptions IgnoreCase = RegexOptions.IgnoreCase;

        /// <summary>
        /// What patterns were able to match the text.
        /// </summary>
        public List<string> Captures { get { return captures ; } }

        /// <summary>
        /// How many strings were captured.
        /// </summary>
        public int NrOfCaptures
        {
            get
            {
                if (null == captures)
                {
                    throw new CyvaRiaException("Match not called or failed");
                }

                return captures.Count;
            }
        }

        /// <summary>
        /// Object creator for string extraction from text.
        /// </summary>
        /// <param name="pattern">Text pattern to look for.</param>
        /// <param name="opt">Normal regex options for the primary functionality.</param>
        public RegexCaptures(string pattern, RegexOptions opt = RegexOptions.None)
            : this (pattern, null, opt)
        {

        }

        /// <summary>
        /// Full object creator, with the text also in the parameters.
        /// </summary>
        /// <param name="pattern">Text pattern to look for.</param>
        /// <param name="text">Te text itself</param>
        /// <param name="opt">Normal regex options for the primary functionality.</param>
        public RegexCaptures(string pattern, string text, RegexOptions opt = RegexOptions.None)
        {
            r = new Regex(pattern, opt);
            if (text != null)
            {
                Match(text);
            }
        }

        /// <summary>
        /// Was the text matched with the pattern?
        /// </summary>
        public bool IsMatched { get { return isMatched; } }

        /// <summary>
        /// Matches the pattern with the assigned string.
        /// </summary>
        /// <param name="text">Text that we want to match against.</param>
        /// <returns>The pattern(s) List if mathced.</returns>
        public List<string> Match(string text)
        {
            Match m = r.Match(text);

            if (m.Success)
            {
                isMatched = true;
                captures = new List<string>();

                // code semi portable to Java ... :-D
                while (m.Success)
                {
                    for (int i = m.Groups.Count > 1 ? 1 : 0; i < m.Groups.Count; i++)
                    {
                        foreach (Capture capt in m.Groups[i].Captures)
                        {
                            captures.Add(capt.Value);
                        }
                    }
                    m = m.NextMatch();
                }
            }
            else
            {
                isMatched = false;
                captures = null;
            }

            return captures;
        }

        /// <summary>
        /// A retreive of the index-th captured string.
        /// </summary>
        /// <param name="index">Witch captured pattern to be returned.</param>
        /// <returns>The captured value on the specified index.</returns>
        public string this[int index]
        {
            get
            {
                if (null == captures)
                {
                    throw new CyvaRiaException("Match not called or failed");
                }

                if (index < 0 || index >= captures.Count)
                {
                    throw new IndexOutOfRangeException("No captured string for this index");
                }

                return captures[index];
            }
        }

        /// <summary>
        /// Initializes and returns an enumerator to iterate through the strings captured.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<string> GetEnumerator()
        {
            return (captures ?? new List<string>()).GetEnumerator();
        }

        /// <summary>
        /// Initializes and returns an enumerator to iterate through the strings captured.
        /// </summary>
        /// <returns>The enumerator.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return (captures ?? new List<string>()).GetEnumerator();
        }

        private List<string> captures;
        private bool isMatched;

        /// <summary>
        /// Do the whole job, but only to return the captured pattern(s).
        /// </summary>
        /// <param name="pattern">The pattern we want to catch.</param>
        /// <param name="text">The text that we search on.</param>
        /// <param name="opt">Additional regex options.</param>
        /// <returns>A list of string patterns that match the search criteria.</returns>
        public static List<string> Extract(string pattern, string text, RegexOptions opt = RegexOptions.None)
        {
            RegexCaptures rc = new RegexCaptures(pattern, text, opt);

            if (null == rc.captures)
            {
                return new List<string>(); // and empty defalut; to leave the
                                           // behavior to the caller
            }

            return rc.captures;
        }

        /// <summary>
        /// Extracts a sinle string, the first one. This is a common request,
        /// so I sepparatteted this kind of static method.
        /// </summary>
        /// <param name="pattern">The pattern we want to catch.</param>
        /// <param name="text">The text that we search on.</param>
        /// <param name="opt">Additional regex options.</param>
        /// <returns>The first matched string. Empty if no match.</returns>
        public static string ExtractOne(string pattern, string text, RegexOptions opt = RegexOptions.None)
        {
            RegexCaptures rc = new RegexCaptures(pattern, text, opt);

            if (null == rc.captures || rc.captures.Count == 0)
            {
                return ""; // and empty defalut; to leave the
                           // behavior to the caller
            }

            return rc.captures[0];
        }
    }
}
