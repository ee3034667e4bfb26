// Part of the SqlSugar stand-in: the query, insert, update, delete and storage builders that
// RenroLin chains, each ending in real SQL on the scope's SQLite connection.
using System.Linq.Expressions;

namespace SqlSugar
{
    public abstract class SugarCondition<T> where T : class, new()
    {
        protected readonly SqlSugarScope scope;

        protected readonly List<object> values = new List<object>();

        private readonly List<string> conditions = new List<string>();

        protected SugarCondition(SqlSugarScope scope)
        {
            this.scope = scope;
        }

        protected string WhereSql => conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);

        protected void AddWhere(Expression<Func<T, bool>> expression)
        {
            conditions.Add(SugarTable<T>.Condition(expression.Body, values));
        }
    }

    public class SugarQueryable<T> : SugarCondition<T> where T : class, new()
    {
        private string orderBy = "";

        public SugarQueryable(SqlSugarScope scope) : base(scope)
        {
        }

        public SugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            AddWhere(expression);
            return this;
        }

        public SugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc)
        {
            IEnumerable<Expression> members = expression.Body is NewExpression newExpression ? newExpression.Arguments : new[] { expression.Body };
            orderBy = " ORDER BY " + string.Join(", ", members.Select(m => SugarTable<T>.ColumnName(m) + (type == OrderByType.Desc ? " DESC" : "")));
            return this;
        }

        public List<T> ToList()
        {
            return scope.Query<T>($"SELECT * FROM {SugarTable<T>.Name}{WhereSql}{orderBy}", values);
        }

        public T First()
        {
            return scope.Query<T>($"SELECT * FROM {SugarTable<T>.Name}{WhereSql}{orderBy} LIMIT 1", values).FirstOrDefault();
        }

        public T First(Expression<Func<T, bool>> expression)
        {
            return Where(expression).First();
        }

        public bool Any(Expression<Func<T, bool>> expression)
        {
            return First(expression) != null;
        }
    }

    public class SugarInsertable<T> where T : class, new()
    {
        private readonly SqlSugarScope scope;

        private readonly List<T> rows;

        public SugarInsertable(SqlSugarScope scope, List<T> rows)
        {
            this.scope = scope;
            this.rows = rows;
        }

        public int ExecuteCommand()
        {
            return rows.Sum(row => scope.Execute(SugarTable<T>.InsertSql, SugarTable<T>.RowValues(row)));
        }

        /// <summary>
        /// Runs the command synchronously and wraps the count in an already completed task, unlike
        /// SqlSugar, which executes asynchronously; the update and delete builders below do the
        /// same.
        /// </summary>
        public Task<int> ExecuteCommandAsync()
        {
            return Task.FromResult(ExecuteCommand());
        }
    }

    public class SugarUpdateable<T> : SugarCondition<T> where T : class, new()
    {
        private readonly List<T> rows;

        private readonly List<string> sets = new List<string>();

        public SugarUpdateable(SqlSugarScope scope, List<T> rows) : base(scope)
        {
            this.rows = rows;
        }

        public SugarUpdateable<T> SetColumns(Expression<Func<T, bool>> expression)
        {
            sets.Add(SugarTable<T>.Condition(expression.Body, values));
            return this;
        }

        public SugarUpdateable<T> SetColumnsIF(bool condition, Expression<Func<T, bool>> expression)
        {
            return condition ? SetColumns(expression) : this;
        }

        public SugarUpdateable<T> Where(Expression<Func<T, bool>> expression)
        {
            AddWhere(expression);
            return this;
        }

        public int ExecuteCommand()
        {
            if (rows == null)
            {
                return scope.Execute($"UPDATE {SugarTable<T>.Name} SET {string.Join(", ", sets)}{WhereSql}", values);
            }
            return rows.Sum(row => scope.Execute(SugarTable<T>.UpdateSql, SugarTable<T>.RowValues(row)));
        }

        public Task<int> ExecuteCommandAsync()
        {
            return Task.FromResult(ExecuteCommand());
        }
    }

    public class SugarDeleteable<T> : SugarCondition<T> where T : class, new()
    {
        private readonly List<T> rows;

        public SugarDeleteable(SqlSugarScope scope, List<T> rows) : base(scope)
        {
            this.rows = rows;
        }

        public SugarDeleteable<T> Where(Expression<Func<T, bool>> expression)
        {
            AddWhere(expression);
            return this;
        }

        public int ExecuteCommand()
        {
            if (rows == null)
            {
                return scope.Execute($"DELETE FROM {SugarTable<T>.Name}{WhereSql}", values);
            }
            return rows.Sum(row => scope.Execute(SugarTable<T>.DeleteSql, SugarTable<T>.RowValues(row)));
        }

        public Task<int> ExecuteCommandAsync()
        {
            return Task.FromResult(ExecuteCommand());
        }
    }

    public class SugarStorageable<T> where T : class, new()
    {
        private readonly SqlSugarScope scope;

        private readonly List<T> rows;

        public SugarStorageable(SqlSugarScope scope, List<T> rows)
        {
            this.scope = scope;
            this.rows = rows;
        }

        public SugarInsertable<T> AsInsertable { get; private set; }

        public SugarUpdateable<T> AsUpdateable { get; private set; }

        /// <summary>
        /// rows whose primary key is not stored yet are inserted, the others updated
        /// </summary>
        public SugarStorageable<T> ToStorage()
        {
            var stored = rows.ToLookup(row => scope.Query<T>(SugarTable<T>.SelectSql, SugarTable<T>.RowValues(row)).Count > 0);
            AsInsertable = new SugarInsertable<T>(scope, stored[false].ToList());
            AsUpdateable = new SugarUpdateable<T>(scope, stored[true].ToList());
            return this;
        }
    }
}
