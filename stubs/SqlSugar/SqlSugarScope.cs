// Stand-in for SqlSugar (SqlSugarCore), which the package registry does not serve. It holds only the
// members that RenroLin calls, and runs them as real SQL on SQLite through Microsoft.Data.Sqlite:
// table = class name, column = property name, Guid and DateTime kept as text.
using Microsoft.Data.Sqlite;

namespace SqlSugar
{
    /// <summary>
    /// Only Sqlite exists here; SqlSugar's DbType also lists MySql, SqlServer, Oracle, PostgreSQL
    /// and others.
    /// </summary>
    public enum DbType
    {
        Sqlite
    }

    public enum OrderByType
    {
        Asc,
        Desc
    }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }

        public DbType DbType { get; set; }
    }

    /// <summary>
    /// Only IsPrimaryKey and IsIgnore exist here, whereas SqlSugar's attribute also has ColumnName,
    /// IsIdentity and more, so column names always equal property names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }

        public bool IsIgnore { get; set; }
    }

    public class AdoProvider
    {
        private readonly SqlSugarScope scope;

        internal AdoProvider(SqlSugarScope scope)
        {
            this.scope = scope;
        }

        /// <summary>
        /// Takes SQL text only, unlike SqlSugar's ExecuteCommand, which also accepts parameters.
        /// </summary>
        public int ExecuteCommand(string sql)
        {
            return scope.Execute(sql, new List<object>());
        }
    }

    public class SqlSugarScope
    {
        private readonly SqliteConnection connection;

        public SqlSugarScope(ConnectionConfig config)
        {
            connection = new SqliteConnection(config.ConnectionString);
            connection.Open();
            Ado = new AdoProvider(this);
        }

        public AdoProvider Ado { get; }

        public SugarQueryable<T> Queryable<T>() where T : class, new()
        {
            return new SugarQueryable<T>(this);
        }

        public SugarInsertable<T> Insertable<T>(T row) where T : class, new()
        {
            return new SugarInsertable<T>(this, new List<T> { row });
        }

        public SugarInsertable<T> Insertable<T>(List<T> rows) where T : class, new()
        {
            return new SugarInsertable<T>(this, rows);
        }

        public SugarUpdateable<T> Updateable<T>() where T : class, new()
        {
            return new SugarUpdateable<T>(this, null);
        }

        public SugarUpdateable<T> Updateable<T>(T row) where T : class, new()
        {
            return new SugarUpdateable<T>(this, new List<T> { row });
        }

        public SugarUpdateable<T> Updateable<T>(List<T> rows) where T : class, new()
        {
            return new SugarUpdateable<T>(this, rows);
        }

        public SugarDeleteable<T> Deleteable<T>() where T : class, new()
        {
            return new SugarDeleteable<T>(this, null);
        }

        public SugarDeleteable<T> Deleteable<T>(List<T> rows) where T : class, new()
        {
            return new SugarDeleteable<T>(this, rows);
        }

        public SugarStorageable<T> Storageable<T>(List<T> rows) where T : class, new()
        {
            return new SugarStorageable<T>(this, rows);
        }

        internal int Execute(string sql, List<object> values)
        {
            lock (connection)
            {
                using SqliteCommand command = Command(sql, values);
                return command.ExecuteNonQuery();
            }
        }

        internal List<T> Query<T>(string sql, List<object> values) where T : class, new()
        {
            var rows = new List<T>();
            lock (connection)
            {
                using SqliteCommand command = Command(sql, values);
                using SqliteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var row = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var column = SugarTable<T>.Columns.FirstOrDefault(c => c.Name == reader.GetName(i));
                        column?.SetValue(row, SugarTable<T>.FromDb(reader.GetValue(i), column.PropertyType));
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        private SqliteCommand Command(string sql, List<object> values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Count; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }
    }
}
