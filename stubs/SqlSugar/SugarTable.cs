// Part of the SqlSugar stand-in: maps an entity class to its table and turns the lambdas that
// RenroLin writes (column op value, joined by &&) into SQL with parameters.
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    internal static class SugarTable<T>
    {
        /// <summary>
        /// The table name is always the class name; SqlSugar's SugarTable attribute for naming
        /// another table has no counterpart here.
        /// </summary>
        public static readonly string Name = typeof(T).Name;

        public static readonly PropertyInfo[] Columns = typeof(T).GetProperties()
            .Where(p => p.CanWrite && p.GetCustomAttribute<SugarColumn>()?.IsIgnore != true).ToArray();

        private static readonly string KeyCondition = string.Join(" AND ", Columns
            .Where(p => p.GetCustomAttribute<SugarColumn>()?.IsPrimaryKey == true)
            .Select(p => $"{p.Name} = @p{Array.IndexOf(Columns, p)}"));

        public static readonly string InsertSql = $"INSERT INTO {Name} ({string.Join(", ", Columns.Select(c => c.Name))}) VALUES ({string.Join(", ", Columns.Select((c, i) => "@p" + i))})";

        public static readonly string UpdateSql = $"UPDATE {Name} SET {string.Join(", ", Columns.Select((c, i) => $"{c.Name} = @p{i}"))} WHERE {KeyCondition}";

        public static readonly string DeleteSql = $"DELETE FROM {Name} WHERE {KeyCondition}";

        public static readonly string SelectSql = $"SELECT * FROM {Name} WHERE {KeyCondition}";

        private static readonly Dictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
        {
            { ExpressionType.Equal, "=" },
            { ExpressionType.NotEqual, "<>" },
            { ExpressionType.LessThan, "<" },
            { ExpressionType.LessThanOrEqual, "<=" },
            { ExpressionType.GreaterThan, ">" },
            { ExpressionType.GreaterThanOrEqual, ">=" },
        };

        public static List<object> RowValues(T row)
        {
            return Columns.Select(c => ToDb(c.GetValue(row))).ToList();
        }

        public static object ToDb(object value)
        {
            return value switch
            {
                null => DBNull.Value,
                Guid guid => guid.ToString(),
                DateTime time => time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                bool flag => flag ? 1 : 0,
                _ => value
            };
        }

        public static object FromDb(object value, Type type)
        {
            if (value is DBNull)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(Guid))
            {
                return Guid.Parse((string)value);
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool))
            {
                return Convert.ToInt64(value) != 0;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static string ColumnName(Expression expression)
        {
            while (expression is UnaryExpression unary)
            {
                expression = unary.Operand;
            }
            return ((MemberExpression)expression).Member.Name;
        }

        /// <summary>
        /// column op value, or two of them joined by &amp;&amp;; the value is evaluated and added to values
        /// </summary>
        public static string Condition(Expression expression, List<object> values)
        {
            // Understands only a column compared with ==, !=, <, <=, > or >= to a value, joined by
            // &&; SqlSugar also translates ||, negation and method calls such as Contains, which
            // throw here.
            var binary = (BinaryExpression)expression;
            if (binary.NodeType == ExpressionType.AndAlso)
            {
                return $"({Condition(binary.Left, values)} AND {Condition(binary.Right, values)})";
            }
            values.Add(ToDb(Expression.Lambda(binary.Right).Compile().DynamicInvoke()));
            return $"{ColumnName(binary.Left)} {Operators[binary.NodeType]} @p{values.Count - 1}";
        }
    }
}
