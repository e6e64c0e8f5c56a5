/*
 * Loads named SQL templates from a text file, splits each into statements and fills their named
 * placeholders. SqlBuilder maps a name to a QuerySet, a QuerySet holds one Query per statement,
 * and each Query turns {name} markers into numbered format items, later formatting them with
 * quoted values plus an optional WHERE filter. The whole builder can be saved to and reloaded from
 * a binary file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

//This class loads sql sentences from a text file
//this sql sentences can be serialized into an binary format
//and can include replacement variables like {0}, {1} etc.

namespace CyvaRia {
	[Serializable]
	public class Query {
		/// <summary>
		/// Placeholder names in order of appearance, one entry per occurrence, so a repeated name
		/// appears more than once.
		/// </summary>
		private readonly List<string> map;
		private readonly string query;

		public Query(string query) {
			map=new List<string>();
			// Names may contain word characters and hyphens, so a numeric marker like {0} is also
			// treated as a name and needs a substitution key of "0".
			var r=new System.Text.RegularExpressions.Regex("{([\\w\\-]+)}", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

			for(var m=r.Match(query);m.Success;m=m.NextMatch()) {
				var co=m.Groups[1].Captures;
				for(var i=0;i<co.Count;i++) map.Add(co[i].Value);
			}
			// For example "select * from t where a={id} and b={id}" keeps map [id, id], and after
			// the replacement below both markers become {0}.
			this.query=query;
			// All placeholders are renumbered in one pass, so no name matches inside another placeholder or an index given before.
			this.query=System.Text.RegularExpressions.Regex.Replace(this.query, "(?<={)[\\w\\-]+(?=})", m => map.IndexOf(m.Value).ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Each map name is looked up in subst and has every single quote replaced by
		/// SqlBuilder.Quote; with subst {id: O'Neil} and the default quote, {0} becomes O''Neil. A
		/// missing name throws ArgumentException.
		/// </summary>
		public string ToString(Dictionary<string, string> subst, string filter="") {
			var arr=new List<object>();
			if(map.Count>0&&subst==null) throw new CyvaRiaException("The querys needs substitution params");
			foreach(var el in map) {
				if(!subst.ContainsKey(el)) throw new ArgumentException("Missing required parameter "+el);
				arr.Add(subst[el].Replace("'", SqlBuilder.Quote));
			}
			var ret=new System.Text.StringBuilder();
			ret.AppendFormat(query, arr.ToArray());

			// Do not add the filter to insert queries
			if(!string.IsNullOrEmpty(filter)&&!query.TrimStart().StartsWith("insert ", StringComparison.OrdinalIgnoreCase)) {
				// The filter joins with and when the built text already contains " where " past
				// its first character, otherwise it opens a where clause.
				if(ret.ToString().IndexOf(" where ", StringComparison.InvariantCultureIgnoreCase)>0) ret.Append(" and "); else ret.Append(" where ");
				ret.Append(filter);
			}
			return ret.ToString();
		}

		public string ToString(Dictionary<string, string> subst, Dictionary<string, string> filter) {
			var arr=new List<object>();
			if(map.Count>0&&subst==null) throw new CyvaRiaException("The querys needs substitution params");
			foreach(var el in map) {
				if(!subst.ContainsKey(el)) throw new ArgumentException("Missing required parameter "+el);
				arr.Add(subst[el].Replace("'", SqlBuilder.Quote));
			}
			var ret=new System.Text.StringBuilder();
			ret.AppendFormat(query, arr.ToArray());

			// Do not add the filter to insert queries
			if(filter!=null&&filter.Count>0&&!query.TrimStart().StartsWith("insert ", StringComparison.OrdinalIgnoreCase)) {
				if(ret.ToString().IndexOf(" where ", StringComparison.InvariantCultureIgnoreCase)>0) ret.Append(" and "); else ret.Append(" where ");
				// Filter values are quoted like substitutions while keys are written as given;
				// {status: open} ends up as status='open' followed by one space.
				foreach(var kv in filter) ret.AppendFormat("{0}='{1}' and ", kv.Key, kv.Value.Replace("'", SqlBuilder.Quote));
				ret.Remove(ret.Length-4, 4); // Remove trailing 'and'
			}
			return ret.ToString();
		}
	}

	[Serializable]
	public class QuerySet {
		private readonly Query[] queries;

		public QuerySet(string queryList) {
			// Every semicolon splits, so "q1;q2" gives two queries and a trailing semicolon adds
			// an empty final one.
			var la=queryList.Split(';');
			queries=new Query[la.Length];
			for(var i=0;i<la.Length;i++) queries[i]=new Query(la[i]);
		}

		public string[] GetQueries(Dictionary<string, string> substitutions=null, Dictionary<string, string> filters=null) {
			var ret=new string[queries.Length];
			for(var i=0;i<queries.Length;i++) ret[i]=queries[i].ToString(substitutions, filters);
			return ret;
		}
	}

	[Serializable]
	public class SqlBuilder {
		/// <summary>
		/// Static, so one replacement text applies to all builders at once and is not stored in the
		/// file written by SaveBinary.
		/// </summary>
		private static string quote="''";
		private readonly Dictionary<string, QuerySet> querySet;

		public static string Quote {
			get {
				return quote;
			}
			set {
				quote=value;
			}
		}

		public SqlBuilder() {
			querySet=new Dictionary<string, QuerySet>();
		}

		public bool LoadText(string path) {
			using(var sr=new StreamReader(path)) {
				var sLine=sr.ReadLine();
				while(sLine!=null) {
					// An indented comment line is not recognised as a comment and must then
					// contain an equals sign.
					if(sLine.Length>0&&!sLine.StartsWith("#")&&!sLine.StartsWith("--")&&!sLine.StartsWith("//")) { // Length>0 && not comment
						var pos=sLine.IndexOf("=", StringComparison.InvariantCultureIgnoreCase);
						if(pos<0) throw new FormatException("Format for each non-comment line must be: name = querys");
						// Splits at the first equals sign so the query may contain more; a
						// repeated name replaces the earlier entry.
						querySet[sLine.Substring(0, pos).Trim()]=new QuerySet(sLine.Substring(pos+1).Trim());
					}
					sLine=sr.ReadLine();
				}
			} return true;
		}

		public static SqlBuilder LoadBinary(string path) {
			SqlBuilder ret;
			IFormatter formatter=new BinaryFormatter();
			using(Stream stream=new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)) ret=(SqlBuilder) formatter.Deserialize(stream);
			return ret;
		}

		public bool SaveBinary(string path) {
			IFormatter formatter=new BinaryFormatter();
			using(Stream stream=new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None)) formatter.Serialize(stream, this);
			return true;
		}

		private static string DefaultPath(bool binary) {
			var s=Misc.ExePath;
			if(binary) return System.Text.RegularExpressions.Regex.Replace(s, "\\.exe$", ".bsql", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			return System.Text.RegularExpressions.Regex.Replace(s, "\\.exe$", ".sql", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// The literal 0 binds to the int overload, so this returns the first statement with no
		/// substitutions.
		/// </summary>
		public string this[string index] => this[index, 0];
		/// <summary>
		/// Pairs go through BuildHashtable, so sb["user", "id", "5"] fills {id} with 5 in the first
		/// statement.
		/// </summary>
		public string this[string index, params string[] keyVal] => GetQuery(index, BuildHashtable(keyVal));
		public string this[string index, int qIndex] => GetQueries(index)[qIndex];

		public string[] GetQueries(string index, Dictionary<string, string> substitutions=null, Dictionary<string, string> filters=null) => querySet[index].GetQueries(substitutions, filters);
		public string GetQuery(string index, int qIndex) => GetQuery(index, null, null, qIndex);
		public string GetQuery(string index, Dictionary<string, string> substitutions, int qIndex) => GetQuery(index, substitutions, null, qIndex);
		public string GetQuery(string index, Dictionary<string, string> substitutions=null, Dictionary<string, string> filters=null, int qIndex=0) {
			var ar=querySet[index].GetQueries(substitutions, filters);
			// An unknown name throws KeyNotFoundException from the dictionary, while an
			// out-of-range statement index returns an empty string.
			return qIndex>=0&&qIndex<ar.Length ? ar[qIndex] : "";
		}

		public bool LoadText() => LoadText(DefaultPath(false));
		public static SqlBuilder LoadBinary() => LoadBinary(DefaultPath(true));
		public bool SaveBinary() => SaveBinary(DefaultPath(true));
		// Build a string-string hashtable
		public static Dictionary<string, string> BuildHashtable(params string[] keyVal) {
			var h=new Dictionary<string, string>(keyVal.Length/2);
			// Reads keyVal as alternating key and value; an odd last element is dropped and a
			// repeated key keeps its later value.
			for(var i=0;i<keyVal.Length-1;i+=2) h[keyVal[i]]=keyVal[i+1];
			return h;
		}
	}
}
