/*
 * Provides a base for running SQL through any IDbConnection and shaping results into strings,
 * typed values, lists and dictionaries. A subclass supplies Connect, builds provider commands in
 * CreateCommandSpecific and may override GetLastId. Every query helper goes through CreateCommand,
 * which logs the text and parameters and attaches the open transaction, then runs ExecuteScalar,
 * ExecuteReader or ExecuteNonQuery and disposes the command and reader. Begin, Commit and Rollback
 * share currentTransaction, so commands created between Begin and Commit or Rollback join that
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace CyvaRia {
    public abstract class ServerDbOperations {
        /// <summary>
        /// Set by the IDbConnection constructor; the connection-string constructor leaves it null,
        /// and Disconnect and ConnectionState both tolerate null.
        /// </summary>
        protected IDbConnection connection;
        /// <summary>
        /// Non-null only between Begin and Commit or Rollback; CreateCommand attaches it to each
        /// new command.
        /// </summary>
        protected IDbTransaction currentTransaction;
        protected readonly string connectionString;

        /// <summary>
        /// Optional sink that receives each query text before it runs, with parameters appended on
        /// a new line when there are any.
        /// </summary>
        public Action<string> Log { get; set; }

        public abstract void Connect();
        protected abstract IDbCommand CreateCommandSpecific(string query, Dictionary<string, object> parameters = null);

        public IDbConnection Connection => connection;
        /// <summary>
        /// Reports Closed when no connection object exists yet, instead of throwing.
        /// </summary>
        public ConnectionState ConnectionState => connection?.State ?? ConnectionState.Closed;
        /// <summary>
        /// When false, Convert only accepts values already of the requested type and throws
        /// InvalidCastException for anything else.
        /// </summary>
        public bool TryTypeConversion { get; set; } = true;

        /// <summary>
        /// Only stores the string; connection stays null here.
        /// </summary>
        protected ServerDbOperations(string connectionString) {
            this.connectionString = connectionString;
        }

        protected ServerDbOperations(IDbConnection conn) {
            connection = conn;
        }

        public void Disconnect() {
            connection?.Close();
        }

        public IDbCommand CreateCommand(string query, Dictionary<string, object> parameters = null) {
            // Null and empty text are both rejected before anything is logged or built.
            if(string.IsNullOrEmpty(query)) {
                throw new ArgumentException("Query string can not be empty");
            }

            // The log line is written before the command exists, so it appears even if
            // CreateCommandSpecific then throws.
            Log?.Invoke($"{query}{(parameters?.Count > 0 ? Environment.NewLine + ObjectDumper.Dump(parameters) : string.Empty)}");
            var cmd = CreateCommandSpecific(query, parameters);
            // Attaching here is what lets every helper below take part in a transaction opened
            // with Begin.
            if(currentTransaction != null) {
                cmd.Transaction = currentTransaction;
            }

            return cmd;
        }

        /// <summary>
        /// Resolves a raw database value: null or DBNull gives defaultVal, a value already of type
        /// T is cast, and anything else goes through Convert.ChangeType when TryTypeConversion is
        /// on. For example a boxed long 42 requested as int becomes 42, while 3000000000 does not
        /// fit and ChangeType throws OverflowException.
        /// </summary>
        protected T Convert<T>(object value, T defaultVal) {
            if(value == null || value is DBNull) {
                return defaultVal;
            }

            if(value is T) {
                return (T) value;
            }

            if(TryTypeConversion) {
                return (T) System.Convert.ChangeType(value, typeof(T));
            }

            throw new InvalidCastException($"Invalid conversion from {value.GetType()} to {typeof(T).Name}");
        }

        /// <summary>
        /// Null gives an empty string, and DBNull also comes out empty through Convert.ToString;
        /// other values are formatted with the current culture, so 1.5 may read as 1,5.
        /// </summary>
        protected static string ConvertToString(object value) {
            if(value == null) {
                return "";
            }

            return value as string ?? System.Convert.ToString(value);
        }

        // Get a single element
        public string GetElement(string query, Dictionary<string, object> parameters = null) {
            using(var cmd = CreateCommand(query, parameters)) {
                // ExecuteScalar reads the first column of the first row and yields null when there
                // are no rows, which becomes an empty string.
                return ConvertToString(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// The class constraint lets null serve as the default, so no row and DBNull both return
        /// null.
        /// </summary>
        public T GetElement<T>(string query, Dictionary<string, object> parameters = null) where T : class {
            using(var cmd = CreateCommand(query, parameters)) {
                return Convert<T>(cmd.ExecuteScalar(), null);
            }
        }

        /// <summary>
        /// Works for value types too: asking for max(id) with 0L as default returns 0 on an empty
        /// table, where the scalar is DBNull.
        /// </summary>
        public T GetElement<T>(string query, T defaultForNull, Dictionary<string, object> parameters = null) {
            using(var cmd = CreateCommand(query, parameters)) {
                return Convert(cmd.ExecuteScalar(), defaultForNull);
            }
        }

        // Get a single column of data
        public List<string> GetColumn(string query, Dictionary<string, object> parameters = null) {
            var ret = new List<string>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                while(rd.Read()) {
                    // Only the first column is read; further columns in the select are ignored.
                    var o = rd.GetValue(0);
                    ret.Add(ConvertToString(o));
                }
            }

            return ret;
        }

        public List<T> GetColumn<T>(string query, Dictionary<string, object> parameters = null) where T : class {
            var ret = new List<T>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                while(rd.Read()) {
                    var o = rd.GetValue(0);
                    // Null and DBNull cells become null entries, so the list keeps one element per
                    // row.
                    ret.Add(Convert<T>(o, null));
                }
            }

            return ret;
        }

        public List<T> GetColumn<T>(string query, T defaultForNull, Dictionary<string, object> parameters = null) {
            var ret = new List<T>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                while(rd.Read()) {
                    var o = rd.GetValue(0);
                    ret.Add(Convert(o, defaultForNull));
                }
            }

            return ret;
        }

        // Get a dictionary with the fields of the single row returned by the query. All values are handled as strings
        public Dictionary<string, string> GetRow(string query, Dictionary<string, object> parameters = null) {
            var ret = new Dictionary<string, string>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                // Only the first row is read; no row gives an empty dictionary and any extra rows
                // are ignored.
                if(rd.Read()) {
                    for(int i = 0; i < rd.FieldCount; i++) {
                        var o = rd.GetValue(i);
                        // Column names are keys, so a select with two columns of the same name
                        // makes Add throw ArgumentException.
                        ret.Add(rd.GetName(i), ConvertToString(o));
                    }
                }
            }

            return ret;
        }

        // Get a dictionary with the fields of the single row returned by the query. This supports nulls.
        public Dictionary<string, object> GetObjectRow(string query, Dictionary<string, object> parameters = null) {
            var ret = new Dictionary<string, object>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                if(rd.Read()) {
                    for(int i = 0; i < rd.FieldCount; i++) {
                        var o = rd.GetValue(i);
                        // DBNull is swapped for plain null so callers can test values with
                        // ordinary null checks.
                        if(o is DBNull) {
                            o = null;
                        }

                        ret.Add(rd.GetName(i), o); // Nullable
                    }
                }
            }

            return ret;
        }

        public Dictionary<string, T> GetRow<T>(string query, T defaultForNull, Dictionary<string, object> parameters = null) {
            var ret = new Dictionary<string, T>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                if(rd.Read()) {
                    for(int i = 0; i < rd.FieldCount; i++) {
                        var o = rd.GetValue(i);
                        // Each column goes through Convert with the one shared default, so every
                        // column must be convertible to T.
                        ret.Add(rd.GetName(i), Convert(o, defaultForNull));
                    }
                }
            }

            return ret;
        }

        // Get a dictionary with ALL rows of the query: keys are the first field and values the second
        public Dictionary<string, string> GetKeyVal(string query, Dictionary<string, object> parameters = null) {
            var ret = new Dictionary<string, string>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                while(rd.Read()) {
                    // Checked per row, so a query with the wrong column count that returns no rows
                    // yields an empty dictionary without throwing.
                    if(rd.FieldCount != 2) {
                        throw new ArgumentException($"The select query {query} must have 2 columns");
                    }

                    var key = rd.GetValue(0);
                    // Rows whose key is null or DBNull are skipped entirely; a repeated key makes
                    // Add throw ArgumentException.
                    if(key != null && !(key is DBNull)) {
                        var val = rd.GetValue(1);
                        ret.Add(ConvertToString(key), ConvertToString(val));
                    }
                }
            }

            return ret;
        }

        public Dictionary<string, T> GetKeyVal<T>(string query, T defaultForNull, Dictionary<string, object> parameters = null) {
            var ret = new Dictionary<string, T>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                while(rd.Read()) {
                    if(rd.FieldCount != 2) {
                        throw new ArgumentException($"The select query {query} must have 2 columns");
                    }

                    var key = rd.GetValue(0);
                    if(key != null && !(key is DBNull)) {
                        var val = rd.GetValue(1);
                        // Keys are always strings through ConvertToString; only the value is
                        // converted to T.
                        ret.Add(ConvertToString(key), Convert(val, defaultForNull));
                    }
                }
            }

            return ret;
        }

        public List<Dictionary<string, string>> GetMatrix(string query, Dictionary<string, object> parameters = null) {
            var ret = new List<Dictionary<string, string>>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                while(rd.Read()) {
                    var row = new Dictionary<string, string>();

                    // Each db row is converted to a list entry
                    for(int i = 0; i < rd.FieldCount; i++) {
                        var o = rd.GetValue(i);
                        row.Add(rd.GetName(i), ConvertToString(o));
                    }

                    ret.Add(row);
                }
            }

            return ret;
        }

        public List<Dictionary<string, object>> GetObjectMatrix(string query, Dictionary<string, object> parameters = null) {
            var ret = new List<Dictionary<string, object>>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                while(rd.Read()) {
                    // Each db row is converted to a list entry
                    var row = new Dictionary<string, object>();

                    for(int i = 0; i < rd.FieldCount; i++) {
                        var o = rd.GetValue(i);
                        if(o is DBNull) {
                            o = null;
                        }

                        row.Add(rd.GetName(i), o); // Nullable
                    }

                    ret.Add(row);
                }
            }

            return ret;
        }

        public List<Dictionary<string, T>> GetMatrix<T>(string query, T defaultForNull, Dictionary<string, object> parameters = null) {
            var ret = new List<Dictionary<string, T>>();
            using(var cmd = CreateCommand(query, parameters))
            using(var rd = cmd.ExecuteReader()) {
                while(rd.Read()) {
                    var row = new Dictionary<string, T>();

                    // Each db row is converted to a list entry
                    for(int i = 0; i < rd.FieldCount; i++) {
                        var o = rd.GetValue(i);
                        row.Add(rd.GetName(i), Convert(o, defaultForNull));
                    }

                    ret.Add(row);
                }
            }

            return ret;
        }

        // Iterate query results
        public IEnumerable<Dictionary<string, string>> Query(string query, Dictionary<string, object> parameters = null) {
            // This is an iterator: nothing runs, not even the empty-query check in CreateCommand,
            // until enumeration starts, and the command and reader stay open between rows until
            // the loop ends or the enumerator is disposed.
            using(var cmd = CreateCommand(query, parameters))
            using(var reader = cmd.ExecuteReader()) {
                while(reader.Read()) {
                    var row = new Dictionary<string, string>();

                    // Each db row is converted to a list entry
                    for(int i = 0; i < reader.FieldCount; i++) {
                        var o = reader.GetValue(i);
                        row.Add(reader.GetName(i), ConvertToString(o));
                    }

                    // Each row is handed out as soon as it is read; breaking out of a foreach
                    // still disposes reader and command through the using blocks.
                    yield return row;
                }
            }
        }

        /// <summary>
        /// Performs database operation that modifies existing data
        /// Using: use a sentence like this or a stored procedure:
        ///		execute("UPDATE table SET field='new value' WHERE field2>10");
        /// </summary>
        /// <param name="query">UPDATE, INSERT, etc. query</param>
        /// <param name="parameters">optional Substitution parameters</param>
        /// <returns>the number of affected records</returns>
        public int Execute(string query, Dictionary<string, object> parameters = null) {
            using(var cmd = CreateCommand(query, parameters)) {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The base version throws, so InsertGetId only returns an ID on a subclass that overrides
        /// this.
        /// </summary>
        protected virtual long? GetLastId() {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method will return a 64bits integer with the last inserted ID
        /// but IT ONLLY WORKS FOR INSERT STATEMENTS
        /// </summary>
        /// <param name="query">INSERT query</param>
        /// <param name="parameters">optional query subsitutions</param>
        /// <returns>the ID created by the DBMS engine or NULL if not exactly one record was inserted</returns>
        public long? InsertGetId(string query, Dictionary<string, object> parameters = null) {
            // The prefix test does not trim, so leading whitespace or a comment before INSERT is
            // rejected with ArgumentException.
            if(!query.StartsWith("insert ", StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("Works for 'insert' only!", query);
            }

            if(Execute(query, parameters) != 1) {
                return null;
            }

            return GetLastId();
        }

        public void Begin() {
            // Requires an open connection; each command created afterwards is attached to this
            // transaction until Commit or Rollback.
            currentTransaction = connection.BeginTransaction();
        }

        public void Commit() {
            if(currentTransaction == null) {
                throw new InvalidOperationException("Must Begin a transaction first");
            }

            // Disposing and clearing the field means later commands run outside any transaction
            // and a second Commit throws InvalidOperationException.
            currentTransaction.Commit();
            currentTransaction.Dispose();
            currentTransaction = null;
        }

        public void Rollback() {
            if(currentTransaction == null) {
                throw new InvalidOperationException("Must Begin a transaction first");
            }

            // Same cleanup as Commit, so the object is ready for a new Begin.
            currentTransaction.Rollback();
            currentTransaction.Dispose();
            currentTransaction = null;
        }
    }
}
