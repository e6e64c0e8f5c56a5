using System;
using System.Collections;
using System.Text;

namespace CyvaRia
{
    /// <summary>
    /// Generates SQL queries based on the string passed in the constructor and the Hashtable with the field data sent.
    /// </summary>
    public class QueryGenerator
    {
        /// <summary>
        /// Determines what data should be wrapped in single quotes.
        /// </summary>
        public enum QuotaUsageType
        {
            NONE,			///< use no quotes
            AUTO,		    ///< automatically use quotes for non-numeric values
            ALL_BUT_NULL,	///< use quotes around everything except the word "null"
            ALL			    ///< use quotes around everything
        }

        /// <summary>
        /// Keeps record on how data is formatted in the SQL string.
        /// </summary>
        public QuotaUsageType QuotaUsage
        {
            get
            {
                return quotaUsage;
            }
            set
            {
                quotaUsage = value;
            }
        }
        private QuotaUsageType quotaUsage = QuotaUsageType.ALL_BUT_NULL; // default behavior

        private readonly string [] fields ; //< list of fields to be selected
        private readonly string [] filters ; //< list of filters
        private readonly string table ; //< name of the tabel in the database
        private Hashtable data ;

        /// <summary>
        /// Constructor for operation that do not need a where clauses.
        /// </summary>
        /// <param name="table">Name of the database table from which we need to extract data.</param>
        /// <param name="fieldList">Lits of fields to be added to the select section.</param>
        public QueryGenerator(string table, string fieldList)
        {
            this.table = table;
            fields = fieldList.Split(new Char[] { ',', ';' });
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = fields[i].Trim();
            }
        }

        /// <summary>
        /// Constructor for possible where clauses.
        /// </summary>
        /// <param name="table">Name of the database table from which we need to extract data.</param>
        /// <param name="fieldList">Lits of fields to be added to the select section.</param>
        /// <param name="filterList">Lits of fields to be added to the where section of the query.</param>
        public QueryGenerator(string table, string fieldList, string filterList)
        {
            this.table = table;
            fields = fieldList.Split(new Char[] { ',', ';' });
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = fields[i].Trim();
            }
            filters = filterList.Split(new Char[] { ',', ';' });
            for (int i = 0; i < filters.Length; i++)
            {
                filters[i] = filters[i].Trim();
            }
        }

        /// <summary>
        /// Chk is the parameter has to have quotes or not.
        /// </summary>
        /// <param name="key">The key that we need to check for quotas.</param>
        /// <returns></returns>
        private string NeedQuota(string key)
        {
            switch (quotaUsage)
            {
                case QuotaUsageType.ALL_BUT_NULL:
                    if (data[key] as string == "null") {
                        return "";
                    }
                    return "'";
                case QuotaUsageType.NONE:
                    return "";
                case QuotaUsageType.ALL:
                    return "'";
                case QuotaUsageType.AUTO:
                    if (!data.ContainsKey(key)) {
                        return "";
                    }

                    if (data[key] as string == "null") {
                        return "";
                    }

                    if (data[key] is double || data[key] is int || data[key] is decimal) {
                        return "";
                    }

                    return "'";
                default:
                    return "";

            }
        }

        /// <summary>
        /// Returns the value for the key, with single quotes doubled when it is written between quotes.
        /// </summary>
        /// <param name="key">The key of the value.</param>
        /// <returns></returns>
        private object EscapedValue(string key)
        {
            object value = data[key];
            if (value != null && NeedQuota(key) == "'")
            {
                return value.ToString().Replace("'", "''");
            }
            return value;
        }

        /// <summary>
        /// Generates a query that selects all the fields given to the constructor.
        /// Version for no filters.
        /// </summary>
        /// <returns></returns>
        public string Select()
        {
            return Select(new Hashtable());
        }

        /// <summary>
        /// Generates a query that selects all the fields given to the constructor.
        /// Version with filters cararacteristic and allows usage of single quotes.
        /// </summary>
        /// <param name="hdata">Filter values we want to be applied on.</param>
        /// <returns></returns>
        public string Select(Hashtable hdata)
        {
            data = hdata;
            StringBuilder query = new StringBuilder("select ");

            if (fields != null && fields.Length != 0)
            {
                foreach (string s in fields)
                {
                    query.AppendFormat("{0}, ", s);
                }
                query.Remove(query.Length - 2, 2);
            }
            else
            {
                query.Append(" * ");
            }

            query.AppendFormat(" from {0}", table);

            if (filters != null && filters.Length != 0)
            {
                query.Append(" where ");

                foreach (string s in filters)
                {
                    if (data.ContainsKey(s))
                    {
                        query.AppendFormat("{0}={1}{2}{1}  and  ", s, NeedQuota(s), EscapedValue(s));
                    }
                    else
                    {
                        query.AppendFormat("{0} is null  and  ", s);
                    }
                }
                query.Remove(query.Length - 7, 7);
            }

            return query.ToString() ;
        }

        /// <summary>
        /// Generates a query that inserts all the fields given to the constructor.
        /// </summary>
        /// <param name="hdata">Filter values we want to be applied on.</param>
        /// <returns></returns>
        public string Insert(Hashtable hdata)
        {
            data = hdata;
            StringBuilder query = new StringBuilder();
            query.AppendFormat("insert into {0} (", table);

            if (fields == null) {
                throw new CyvaRiaException("Required parameters missing");
            }

            foreach (string s in fields)
            {
                if (data.ContainsKey(s))
                {
                    query.AppendFormat("{0}, ", s);
                }
            }

            if (query[query.Length - 1] == '(')
            {
                throw new ArgumentException("Required parameters missing");
            }

            query.Remove(query.Length - 2, 2);
            query.Append(") values (");

            foreach (string s in fields)
            {
                if (data.ContainsKey(s))
                {
                    query.AppendFormat("{0}{1}{0}, ", NeedQuota(s), EscapedValue(s));
                }
            }

            query.Remove(query.Length -2, 2);
            query.Append(")");

            return query.ToString();
        }

        /// <summary>
        /// Generates a query that updates all the fields given to the constructor.
        /// </summary>
        /// <param name="hdata">Filter values we want to be applied on.</param>
        /// <returns></returns>
        public string Update(Hashtable hdata)
        {
            data = hdata;
            StringBuilder query = new StringBuilder();

            query.AppendFormat("update {0} set ", table);

            if (fields == null) {
                throw new CyvaRiaException("Required parameters missing");
            }

            foreach (string s in fields)
            {
                if (data.ContainsKey(s))
                {
                    query.AppendFormat("{0}={1}{2}{1}, ", s, NeedQuota(s), EscapedValue(s));
                }
            }

            if (query.ToString().EndsWith(" set "))
            {
                throw new ArgumentException("Required parameters missing");
            }

            query.Remove(query.Length - 2, 2);

            if (filters != null && filters.Length != 0)
            {
                query.Append(" where ");

                foreach (string s in filters)
                {
                    if (data.ContainsKey(s))
                    {
                        query.AppendFormat("{0}={1}{2}{1}  and  ", s, NeedQuota(s), EscapedValue(s));
                    }
                    else
                    {
                        query.AppendFormat("{0} is null  and  ", s);
                    }
                }
                query.Remove(query.Length - 7, 7);
            }

            return query.ToString() ;
        }

        /// <summary>
        /// Generates a query that deletes all the data that matches the filter and thecharacteristic given to the constructor.
        /// </summary>
        /// <param name="hdata">Filter values we want to be applied on.</param>
        /// <returns></returns>
        public string Delete(Hashtable hdata)
        {
            data = hdata;
            StringBuilder query = new StringBuilder();

            query.AppendFormat("delete from {0}", table);

            if (filters != null && filters.Length != 0)
            {
                query.Append(" where ");

                foreach (string s in filters)
                {
                    if (data.ContainsKey(s))
                    {
                        query.AppendFormat("{0}={1}{2}{1}  and  ", s, NeedQuota(s), EscapedValue(s));
                    }
                    else
                    {
                        query.AppendFormat("{0} is null  and  ", s);
                    }
                }
                query.Remove(query.Length - 7, 7);
            }

            return query.ToString() ;
        }
    }
}
