using System;
using System.Data.SQLite;

namespace WeatherInfo
{
    /// <summary>
    /// Replaces SQLite's ASCII-only NOCASE collation, so that the name columns compare without
    /// regard to case for every letter ("österreich" equals "Österreich").
    /// </summary>
    [SQLiteFunction(Name = "NOCASE", FuncType = FunctionType.Collation)]
    public class SQLiteCaseInsensitiveCollation : SQLiteFunction
    {
        public override int Compare(string param1, string param2)
        {
            return string.Compare(param1, param2, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
