using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace CyvaRia
{
    /// <summary>
    /// http://stackoverflow.com/questions/7046993/observablecollection-datagridcombobox-bound-to-generic-list-of-strings
    /// Observable wrapper for a string.
    /// </summary>
    public class ObservableString : INotifyPropertyChanged
    {
        /// <summary>
        /// Property changed event for the main string.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Main string.
        /// </summary>
        private string s;

        /// <summary>
        /// Property for the string.
        /// </summary>
        public string S
        {
            // Returns the wrapped string, which may be null.
            get
            {
                return s;
            }
            // Raises PropertyChanged on every assignment, even when the new value equals the old
            // one.
            set
            {
                s = value;
                OnPropertyChanged("S");
            }
        }

        /// <summary>
        /// Call when string property is changed.
        /// </summary>
        /// <param name="str"></param>
        protected void OnPropertyChanged([CallerMemberName] string str = "")
        {
            // Nothing is raised while there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(str));
        }

        /// <summary>
        /// Normal constructor of the object.
        /// </summary>
        /// <param name="str">The string that we wrap.</param>
        public ObservableString(string str)
        {
            // Sets the field directly, so construction never raises PropertyChanged.
            s = str;
        }

        /// <summary>
        /// Implicit conversion from string to ObservableString.
        /// </summary>
        /// <param name="str">The string from to convert from.</param>
        /// <returns>ObservableString equivalent of the string.</returns>
        public static implicit operator ObservableString(string str)
        {
            // A null string gives a wrapper holding null, not a null reference.
            return new ObservableString(str);
        }

        /// <summary>
        /// Override the ToString method accordingly to the wrapped string.
        /// </summary>
        /// <returns>The Wrapped string.</returns>
        public override string ToString()
        {
            // Can return null when the wrapped string is null.
            return s;
        }
    }
    /// <summary>
    /// http://stackoverflow.com/questions/7046993/observablecollection-datagridcombobox-bound-to-generic-list-of-strings
    /// </summary>
    public class ObservableStringCollection : ObservableCollection<ObservableString>
    {
        /// <summary>
        /// Implicit convert from StringCollection to ObservableStringCollection.
        /// </summary>
        /// <param name="sc">StringCollection that needs conversion.</param>
        /// <returns>Equivalent ObservableStringCollection.</returns>
        public static implicit operator ObservableStringCollection(StringCollection sc)
        {
            // A null StringCollection gives an empty collection, never null. The result holds new
            // wrappers, so later edits do not reach the source.
            var o = new ObservableStringCollection();
            if (sc != null)
            {
                foreach (var item in sc)
                {
                    // Source order is kept, and null entries become wrappers holding null.
                    o.Add(new ObservableString(item));
                }
            }
            return o;
        }
        /// <summary>
        ///  Implicit convert from List of strings to ObservableStringCollection.
        /// </summary>
        /// <param name="l">List of strings that needs conversion.</param>
        /// <returns>Equivalent ObservableStringCollection.</returns>
        public static implicit operator ObservableStringCollection(List<string> l)
        {
            // A null list gives an empty collection.
            return Convert(l);
        }
        /// <summary>
        /// Implicit convert from Array of strings to ObservableStringCollection.
        /// </summary>
        /// <param name="l">List of strings that needs conversion.</param>
        /// <returns>Equivalent ObservableStringCollection.</returns>
        public static implicit operator ObservableStringCollection(string[] l)
        {
            return Convert(l);
        }

        /// <summary>
        /// Common conversion for lists of strings.
        /// </summary>
        /// <param name="l">Generic IEnnumerator of strings.</param>
        /// <returns>ObservbleStringCollection result.</returns>
        private static ObservableStringCollection Convert(IEnumerable<string> l)
        {
            // All IEnumerable<string> conversions share this code: null input gives an empty
            // collection, and order is preserved.
            var o = new ObservableStringCollection();
            if (l != null)
            {
                foreach (var item in l)
                {
                    o.Add(new ObservableString(item));
                }
            }
            return o;
        }

        /// <summary>
        ///  Implicit convert from ObservableStringCollection to StringCollection.
        /// </summary>
        /// <param name="os"> ObservableStringCollection that needs conversion.</param>
        /// <returns>Equivalent StringCollection.</returns>
        public static implicit operator StringCollection(ObservableStringCollection os)
        {
            // Copies the current S of each wrapper into a new collection. A null collection gives
            // an empty one. Items must not be null references.
            var sc = new StringCollection();
            if (os != null)
            {
                foreach (var item in os)
                {
                    sc.Add(item.S);
                }
            }
            return sc;
        }
    }
}
