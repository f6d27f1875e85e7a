// 桩：代替 SqlSugar ORM 及其数据库（本机的 NuGet 取不到该包）。
// 行存于内存：每个实体类型一张表，以 [SugarColumn(IsPrimaryKey = true)] 属性为键，各仓储共用，线程安全；程序退出即失。
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    /// <summary>排序方式</summary>
    public enum OrderByType
    {
        Asc,
        Desc
    }

    /// <summary>导航类型</summary>
    public enum NavigateType
    {
        OneToOne
    }

    /// <summary>表</summary>
    public class SugarTable : Attribute
    {
        /// <summary>
        /// This stub ignores the table name, while SqlSugar keeps it as the entity's TableName for
        /// mapping.
        /// </summary>
        public SugarTable(string? tableName)
        {
        }
        public string? TableDescription { get; set; }
    }

    /// <summary>索引</summary>
    public class SugarIndex : Attribute
    {
        public SugarIndex(string indexName, string fieldName, OrderByType sortType)
        {
        }
    }

    /// <summary>导航属性</summary>
    public class Navigate : Attribute
    {
        public Navigate(NavigateType navigateType, string name)
        {
        }
    }

    /// <summary>列</summary>
    public class SugarColumn : Attribute
    {
        public string? ColumnName { get; set; }
        public string? ColumnDescription { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsIdentity { get; set; }
        public string? DefaultValue { get; set; }
        public int Length { get; set; }
        public bool IsOnlyIgnoreUpdate { get; set; }
    }

    /// <summary>查询中可用的函数</summary>
    public static class SqlFunc
    {
        /// <summary>拼接字符串</summary>
        public static string MergeString(params string?[] values) => string.Concat(values);
    }

    /// <summary>数据库（内存）</summary>
    public class SqlSugarScope
    {
        private readonly ConcurrentDictionary<Type, object> _tables = new();

        /// <summary>实体表：主键到行</summary>
        public ConcurrentDictionary<object, T> Table<T>()
        {
            return (ConcurrentDictionary<object, T>)_tables.GetOrAdd(typeof(T), _ => new ConcurrentDictionary<object, T>());
        }
        /// <summary>行的主键值</summary>
        public object PrimaryKey<T>(T entity)
        {
            return typeof(T).GetProperties().First(p => p.GetCustomAttribute<SugarColumn>()?.IsPrimaryKey == true).GetValue(entity)!;
        }
        /// <summary>查询</summary>
        public SugarQueryable<T> Queryable<T>() => new(Table<T>().Values);
    }

    /// <summary>查询（对表的快照求值）</summary>
    public class SugarQueryable<T>
    {
        private readonly IEnumerable<T> _rows;
        public SugarQueryable(IEnumerable<T> rows)
        {
            _rows = rows;
        }
        /// <summary>条件</summary>
        public SugarQueryable<T> Where(Expression<Func<T, bool>> expression) => new(_rows.Where(expression.Compile()));
        /// <summary>满足 isWhere 时才加的条件</summary>
        public SugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;
        /// <summary>排序</summary>
        public SugarQueryable<T> OrderBy<TKey>(Expression<Func<T, TKey>> expression, OrderByType type = OrderByType.Asc)
        {
            var key = expression.Compile();
            return new(type == OrderByType.Asc ? _rows.OrderBy(key) : _rows.OrderByDescending(key));
        }
        /// <summary>投影</summary>
        public SugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression) => new(_rows.Select(expression.Compile()));
        /// <summary>行数</summary>
        public Task<int> CountAsync(CancellationToken cancellationToken = default) => Task.FromResult(_rows.Count());
        /// <summary>第一行，没有时为 null</summary>
        public Task<T?> FirstAsync(CancellationToken cancellationToken = default) => Task.FromResult(_rows.FirstOrDefault());
        /// <summary>全部行</summary>
        public Task<List<T>> ToListAsync(CancellationToken cancellationToken = default) => Task.FromResult(_rows.ToList());
        /// <summary>一页（页码从 1 起）</summary>
        public Task<List<T>> ToPageListAsync(int pageNumber, int pageSize, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(_rows.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList());
        }
    }
}
