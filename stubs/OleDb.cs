/*
 * Zastępczy dostawca System.Data.OleDb (stand-in) dla Mono, gdzie nie ma ani OleDb, ani silnika
 * MS Jet. Plik wskazany w "Data source=" to baza SQLite w miejscu pliku .mdb programu Taksator;
 * SQL programu trafia do SQLite przez Mono.Data.Sqlite, a tam, gdzie składnia Jet jest inna
 * (DELETE *, UPDATE z INNER JOIN, parametry wg pozycji, nazwa bez @ w VALUES), jest tłumaczony.
 * Tylko te typy i składowe, których program używa. Kompilowany tylko poza Windows (modele.csproj).
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Char,
        Double,
        Integer
    }

    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("77dc6751-7e20-499c-a8df-ba1f3a90046f");
    }

    public sealed class OleDbException : Exception
    {
        internal OleDbException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class OleDbConnection
    {
        internal SqliteConnection sqlite;

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get { return sqlite != null ? ConnectionState.Open : ConnectionState.Closed; }
        }

        public void Open()
        {
            string path = Regex.Match(ConnectionString, @"Data source=([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            // Jet nie tworzy brakującego pliku
            if (!File.Exists(path))
                throw new OleDbException("Could not find file '" + path + "'.", null);

            SqliteConnection connection = new SqliteConnection("Data Source=" + path);
            try
            {
                connection.Open();
                // pierwsze zapytanie czyta nagłówek pliku, więc tu wychodzi plik, który nie jest bazą;
                // zapis bez synchronizacji z dyskiem, by kroki modelu nie trwały minut
                using (SqliteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA synchronous = OFF; PRAGMA journal_mode = MEMORY; SELECT COUNT(*) FROM sqlite_master;";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                connection.Dispose();
                throw new OleDbException(e.Message, e);
            }
            sqlite = connection;
        }

        public void Close()
        {
            if (sqlite != null)
            {
                sqlite.Dispose();
                sqlite = null;
            }
        }

        /// <summary>
        /// Tylko OleDbSchemaGuid.Tables: jeden wiersz na tabelę o nazwie z ograniczenia nr 2.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            OleDbCommand cmd = new OleDbCommand("SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE", this);
            OleDbParameter namePar = new OleDbParameter("@name", OleDbType.Char);
            namePar.Value = restrictions[2];
            cmd.Parameters.Add(namePar);

            DataTable table = new DataTable();
            table.Columns.Add("TABLE_NAME", typeof(string));
            OleDbDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
                table.Rows.Add(reader.GetString(0));
            return table;
        }
    }

    public class OleDbParameter
    {
        public string ParameterName { get; set; }
        public OleDbType OleDbType { get; set; }
        public object Value { get; set; }

        public OleDbParameter(string name, OleDbType dataType)
        {
            ParameterName = name;
            OleDbType = dataType;
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> list = new List<OleDbParameter>();

        public OleDbParameter Add(OleDbParameter value)
        {
            list.Add(value);
            return value;
        }

        public OleDbParameter this[string parameterName]
        {
            get { return list.Find(p => p.ParameterName == parameterName); }
        }
    }

    public class OleDbCommand
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        public OleDbParameterCollection Parameters { get; private set; }

        public OleDbCommand()
        {
            Parameters = new OleDbParameterCollection();
        }

        public OleDbCommand(string cmdText, OleDbConnection connection) : this()
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = Prepare())
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Wszystkie wiersze są czytane od razu, więc inne polecenia mogą pisać w trakcie czytania,
        /// a niezamknięty czytnik nie blokuje tabeli (DROP TABLE w następnym przebiegu).
        /// </summary>
        public OleDbDataReader ExecuteReader()
        {
            using (SqliteCommand cmd = Prepare())
            using (SqliteDataReader reader = cmd.ExecuteReader())
                return new OleDbDataReader(reader);
        }

        public object ExecuteScalar()
        {
            OleDbDataReader reader = ExecuteReader();
            return reader.Read() ? reader.GetValue(0) : null;
        }

        private SqliteCommand Prepare()
        {
            if (Connection == null || Connection.sqlite == null)
                throw new InvalidOperationException("Połączenie z bazą danych nie jest otwarte.");

            string sql = CommandText;

            // DELETE * FROM t
            sql = Regex.Replace(sql, @"^\s*DELETE\s+\*\s+FROM\b", "DELETE FROM", RegexOptions.IgnoreCase);

            // INSERT ... VALUES (..., VT): nazwa bez @ na liście wartości Jet też bierze za parametr
            Match m = Regex.Match(sql, @"^(.*\bVALUES\s*\()(.*)(\)\s*;?\s*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (m.Success)
                sql = m.Groups[1].Value + Regex.Replace(m.Groups[2].Value, @"(?<=^|,)(\s*)([^\W\d]\w*)", "$1@$2") + m.Groups[3].Value;

            // UPDATE a INNER JOIN b ON x [INNER JOIN c ON y] SET ... [WHERE w]
            //   -> UPDATE a SET ... FROM b, c WHERE (x) AND (y) [AND (w)]
            m = Regex.Match(sql, @"^\s*UPDATE\s+(.+?)\s+SET\s+(.+?)(?:\s+WHERE\s+(.+?))?\s*;?\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (m.Success && Regex.IsMatch(m.Groups[1].Value, @"\sJOIN\s", RegexOptions.IgnoreCase))
            {
                string[] tables = Regex.Split(m.Groups[1].Value.Replace("(", " ").Replace(")", " "), @"\s+INNER\s+JOIN\s+", RegexOptions.IgnoreCase);
                List<string> from = new List<string>();
                List<string> where = new List<string>();
                for (int i = 1; i < tables.Length; i++)
                {
                    string[] on = Regex.Split(tables[i], @"\s+ON\s+", RegexOptions.IgnoreCase);
                    from.Add(on[0].Trim());
                    where.Add("(" + on[1].Trim() + ")");
                }
                if (m.Groups[3].Success)
                    where.Add("(" + m.Groups[3].Value + ")");
                sql = "UPDATE " + tables[0].Trim() + " SET " + m.Groups[2].Value + " FROM " + string.Join(", ", from) + " WHERE " + string.Join(" AND ", where);
            }

            // parametry wiązane wg pozycji, jak w OleDb, a nie wg nazwy
            int n = 0;
            sql = Regex.Replace(sql, @"@\w+", x => "@p" + n++);
            if (n > Parameters.list.Count)
                throw new OleDbException("No value given for one or more required parameters.", null);

            SqliteCommand cmd = Connection.sqlite.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < n; i++)
                cmd.Parameters.Add(new SqliteParameter("@p" + i, Parameters.list[i].Value ?? DBNull.Value));
            return cmd;
        }
    }

    public class OleDbDataReader
    {
        private readonly List<string> names = new List<string>();
        private readonly List<object[]> rows = new List<object[]>();
        private int row = -1;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            // SQLite nazywa kolumnę z zagnieżdżonego złączenia np. "gat:1"; Jet - "gat"
            for (int i = 0; i < reader.FieldCount; i++)
                names.Add(Regex.Replace(reader.GetName(i), @":\d+$", ""));

            while (reader.Read())
            {
                object[] values = new object[reader.FieldCount];
                for (int i = 0; i < values.Length; i++)
                {
                    // Long w Jet (INTEGER, COUNT) to Int32
                    object value = reader.GetValue(i);
                    values[i] = value is long ? (object)(int)(long)value : value;
                }
                rows.Add(values);
            }
        }

        public object this[string name]
        {
            get { return rows[row][names.FindIndex(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase))]; }
        }

        public bool Read()
        {
            row++;
            return row < rows.Count;
        }

        internal object GetValue(int ordinal)
        {
            return rows[row][ordinal];
        }

        public string GetString(int ordinal)
        {
            return (string)rows[row][ordinal];
        }

        public double GetDouble(int ordinal)
        {
            return (double)rows[row][ordinal];
        }

        public void Close()
        {
        }
    }
}
