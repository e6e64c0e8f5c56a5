/*
 * Renders an object graph as indented, brace-delimited text through reflection, for debug output.
 * Dump creates a fresh instance whose builder and depth counter are shared by three writers.
 * WriteObject prints scalars directly, hands collections to WriteEnumerable, and walks the public
 * fields and properties of other objects, recursing into nested values. WriteEnumerable brackets
 * list items and dictionary pairs and calls back into WriteObject for non-scalar entries, while
 * WriteValue formats the leaf values.
 */
using System;
using System.Collections;
using System.Text;
using System.Reflection;

namespace CyvaRia
{
    public class ObjectDumper
    {
        // Dump the contents of an object to a nicely formatted string
        public static string Dump(object element)
        {
            ObjectDumper dumper = new ObjectDumper();
            try
            {
                dumper.WriteObject(element);
            }
            catch (Exception e)
            {
                // An exception from a getter unwinds to here after each pending finally block in
                // WriteObject has closed its brace, so the partial text is still returned.
                Alerts.Debug(e);
            }
            return dumper.str.ToString();
        }

        private readonly StringBuilder str = new StringBuilder ();
        /// <summary>
        /// Starts at -1 so that the top-level object, raised to level 0, gets no indentation.
        /// </summary>
        private int level = -1;

        private ObjectDumper()
        {
        }

        private void WriteIndent()
        {
            // Four spaces per level: members of the top object (level 0) get none, and members of
            // an object nested once get four.
            str.Append(new string(' ', 4 * level)) ;
        }

        private void WriteObject(object element)
        {
            // Past 100 nested levels nothing is written, not even braces; this also ends recursion
            // on objects that reference themselves.
            if (level > 100)
            {
                return;
            }
            level++;
            str.AppendLine("{");

            try
            {
                // Every struct counts as a scalar, so a DateTime or user struct prints through
                // WriteValue instead of listing its members; strings are caught before the
                // IEnumerable test, which they would otherwise pass as character sequences.
                if (element == null || element is ValueType || element is string)
                {
                    WriteIndent();
                    WriteValue(element);
                    str.AppendLine ();
                }
                else
                {
                    IEnumerable enumerableElement = element as IEnumerable;
                    if (enumerableElement != null)
                    {
                        WriteEnumerable(enumerableElement);
                    }
                    else
                    {
                        // GetMembers also returns methods, constructors and events; the casts
                        // below keep only fields and properties.
                        MemberInfo[] members = element.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.GetProperty);
                        bool began = false;
                        foreach (MemberInfo memberInfo in members)
                        {
                            FieldInfo fieldInfo = memberInfo as FieldInfo;
                            PropertyInfo propertyInfo = memberInfo as PropertyInfo;

                            if (fieldInfo != null || propertyInfo != null)
                            {
                                // The newline goes before every member but the first, and the last
                                // member is followed by the newline written after the loop.
                                if (began)
                                {
                                    str.AppendLine();
                                }
                                else
                                {
                                    began = true;
                                }
                                WriteIndent();
                                str.Append(string.Format("{0} = ", memberInfo.Name));
                                Type t = fieldInfo != null ? fieldInfo.FieldType : propertyInfo.PropertyType;

                                object value = fieldInfo != null ? fieldInfo.GetValue(element) : propertyInfo.GetValue(element, null);

                                // The declared type picks the scalar case; a boxed number in an
                                // object-typed member still prints as a scalar because WriteObject
                                // tests the runtime value.
                                if (value == null || t.IsValueType || t == typeof(string))
                                {
                                    WriteValue(value);
                                }
                                else
                                {
                                    IEnumerable enumerableValue = value as IEnumerable;
                                    if (enumerableValue != null)
                                    {
                                        WriteEnumerable(enumerableValue);
                                    }
                                    else
                                    {
                                        // Nested objects
                                        WriteObject(value);
                                    }
                                }
                            }
                        }
                        if (began)
                        {
                            str.AppendLine();
                        }
                    }
                }
            }
            finally 
            {
                // Runs even when a member throws, keeping the braces balanced; the closing brace
                // gets the members' indentation and no newline. An object with int X = 1 writes {,
                // newline, X = 1, newline, }.
                WriteIndent();
                str.Append("}");
                level--;
            }
        }

        private void WriteEnumerable(IEnumerable enumerableElement)
        {
            // Items stay on one line without indentation: a List<int> holding 1 and 2 becomes [1 2
            // ] , and a dictionary mapping a to 1 becomes [[a = 1] , a newline, then ] .
            str.Append("[");
            IDictionary dictionaryElement = enumerableElement as IDictionary;
            if (dictionaryElement != null)
            {
                foreach (object key in dictionaryElement.Keys)
                {
                    // Shouldn't be any null keys in valid dictionaries, but just in case
                    if (key != null)
                    {
                        str.Append("[");

                        Type t = key.GetType();
                        if (t.IsValueType || t == typeof(string))
                        {
                            WriteValue(key);
                        }
                        else
                        {
                            WriteObject(key);
                        }
                        str.Append(" = ");

                        object o = dictionaryElement[key] ;
                        if (o == null)
                        {
                            WriteValue(null);
                        }
                        else
                        {
                            t = o.GetType();
                            if (t.IsValueType || t == typeof(string))
                            {
                                WriteValue(o);
                            }
                            else
                            {
                                WriteObject(o);
                            }
                        }

                        str.AppendLine("] ");
                    }
                }
            }
            else
            {
                foreach (object item in enumerableElement)
                {
                    if (item == null)
                    {
                        // A null item gets no trailing space, unlike the scalars below.
                        WriteValue(null);
                    }
                    else
                    {
                        Type t = item.GetType();
                        if (t.IsValueType || t == typeof(string))
                        {
                            WriteValue(item);
                            str.Append(" ");
                        }
                        else
                        {
                            WriteObject(item);
                        }
                    }
                }
            }
            str.Append("] ");
        }

        private void WriteValue(object o)
        {
            if (o != null)
            {
                if (o is string)
                {
                    // Strings are written without quotes, so an empty string leaves nothing
                    // between its neighbours.
                    str.Append((string)o);
                }
                else if (o is DateTime)
                {
                    // The sortable format gives year-month-day, T, then hours:minutes:seconds,
                    // with no fraction or time zone.
                    str.Append(((DateTime)o).ToString("s"));
                }
                else if (o is ValueType)
                {
                    str.Append(o);
                }
                else
                {
                    throw new NotImplementedException(string.Format("Can not handle {0} in {1}", o.GetType(), "WriteValue"));
                }
            }
            else
            {
                str.Append("null");
            }
        }
    }
}
