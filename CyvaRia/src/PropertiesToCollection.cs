/*
 * Turns an object's public properties into a name-to-value dictionary read by reflection. A
 * property opts out with the ignore attribute or is rendered as a string through the composite
 * format carried by the format attribute, and by default null and blank-string values are left
 * out.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CyvaRia
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertiesToCollectionIgnoreAttribute : Attribute
    {

    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PropertiesToCollectionFormatAttribute : Attribute
    {
        public string Format { get; }

        public PropertiesToCollectionFormatAttribute(string format)
        {
            Format = format;
        }
    }

    public static class PropertiesToCollection
    {
        public static Dictionary<string, object> Convert(object o, bool ignoreEmptyValues = true)
        {
            var d = new Dictionary<string, object>();
            // if no input the empty dictionary is returned 
            if (null == o)
                return d;

            PropertyInfo[] properties = o.GetType().GetProperties();
            foreach (var info in properties)
            {
                // Passing true also finds the attributes on base-class declarations of an
                // overridden property.
                if (info.GetCustomAttributes(typeof(PropertiesToCollectionIgnoreAttribute), true).Length > 0)
                    continue;
                string format = null;
                object[] attributes = info.GetCustomAttributes(typeof(PropertiesToCollectionFormatAttribute), true);
                if (attributes.Length > 0)
                    format = ((PropertiesToCollectionFormatAttribute)attributes[0]).Format;

                object value = info.GetValue(o, null);
                // Only null and whitespace-only strings count as empty; zero, false and empty
                // collections are kept.
                if (ignoreEmptyValues && (null == value || (value is string stValue) && string.IsNullOrWhiteSpace(stValue)))
                    continue;

                // A format such as {0:N2} turns 3.5 into 3.50 under the current culture; an empty
                // format keeps the raw value.
                d.Add(info.Name, string.IsNullOrEmpty(format) ? value : string.Format(format, value));
            }

            return d;
        }
    }
}
