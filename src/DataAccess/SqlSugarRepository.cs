/*
 * Generic repository over a shared SqlSugarScope. Filtered reads, counts and paging go through its
 * Queryable<T>, while get, insert and delete by key go straight to the keyed table from
 * Table<T>(), and those synchronous results are wrapped in completed tasks. UpdateAsync loads the
 * matching rows and copies each property assigned in a member-init expression onto every loaded
 * object. ToPagedListAsync counts a query, pages it and maps the page with Mapster.
 */
using System.Linq.Expressions;
using System.Reflection;
using Mapster;
using Rendanix.Model;
using Rendanix.Model.Request;
using SqlSugar;

namespace Rendanix.DataAccess.SqlSugar
{
    /// <summary>仓储</summary>
    public interface ISqlSugarRepository<T> where T : class, new()
    {
        /// <summary>查询</summary>
        SugarQueryable<T> AsQueryable();

        /// <summary>按主键获取</summary>
        Task<T?> GetByIdAsync(object id, CancellationToken cancellationToken = default);

        /// <summary>获取第一条满足条件的</summary>
        Task<T?> GetFirstAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default);

        /// <summary>是否有满足条件的</summary>
        Task<bool> IsAnyAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default);

        /// <summary>插入</summary>
        Task<bool> InsertAsync(T entity, CancellationToken cancellationToken = default);

        /// <summary>按主键删除</summary>
        Task<bool> DeleteByIdAsync(object id, CancellationToken cancellationToken = default);

        /// <summary>把 columns 中赋值的列更新到满足条件的行</summary>
        Task<bool> UpdateAsync(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression, bool ignoreNullColumns = true, CancellationToken cancellationToken = default);
    }

    /// <summary>仓储实现</summary>
    public class SqlSugarRepository<T> : ISqlSugarRepository<T> where T : class, new()
    {
        /// <summary>
        /// The scope is shared: Program registers it as a singleton while this repository is scoped
        /// per request.
        /// </summary>
        private readonly SqlSugarScope _db;

        /// <summary>构造函数</summary>
        public SqlSugarRepository(SqlSugarScope db)
        {
            _db = db;
        }

        /// <inheritdoc />
        public SugarQueryable<T> AsQueryable() => _db.Queryable<T>();

        /// <inheritdoc />
        public Task<T?> GetByIdAsync(object id, CancellationToken cancellationToken = default)
        {
            // Looks the entity up by key in the table from Table<T>() and hands back an already
            // completed task.
            return Task.FromResult(_db.Table<T>().GetValueOrDefault(id));
        }

        /// <inheritdoc />
        public Task<T?> GetFirstAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default)
        {
            return AsQueryable().Where(whereExpression).FirstAsync(cancellationToken);
        }

        /// <inheritdoc />
        public async Task<bool> IsAnyAsync(Expression<Func<T, bool>> whereExpression, CancellationToken cancellationToken = default)
        {
            // Counts every match instead of stopping at the first, so any count above zero gives
            // true and zero matches gives false.
            return await AsQueryable().Where(whereExpression).CountAsync(cancellationToken) > 0;
        }

        /// <inheritdoc />
        public Task<bool> InsertAsync(T entity, CancellationToken cancellationToken = default)
        {
            // The key is read from the entity through PrimaryKey, so the key property must be set
            // before calling, and TryAdd's result is returned as the insert result.
            return Task.FromResult(_db.Table<T>().TryAdd(_db.PrimaryKey(entity), entity));
        }

        /// <inheritdoc />
        public Task<bool> DeleteByIdAsync(object id, CancellationToken cancellationToken = default)
        {
            // The removed value is discarded, and only whether TryRemove succeeded is returned.
            return Task.FromResult(_db.Table<T>().TryRemove(id, out _));
        }

        /// <inheritdoc />
        public async Task<bool> UpdateAsync(Expression<Func<T, T>> columns, Expression<Func<T, bool>> whereExpression, bool ignoreNullColumns = true, CancellationToken cancellationToken = default)
        {
            // The body must be a member-init expression such as x => new FileItem { FileName =
            // "a.png", IsPublic = true }, giving [FileName, IsPublic]; any other body fails this
            // cast, and a binding to a field fails the PropertyInfo cast.
            var properties = ((MemberInitExpression)columns.Body).Bindings.Select(b => (PropertyInfo)b.Member).ToList();
            // Compiled once and then run per row, so bindings that read x, such as SizeKb =
            // x.SizeKb + 1, see each row's own value.
            var newValues = columns.Compile();
            var rows = await AsQueryable().Where(whereExpression).ToListAsync(cancellationToken);
            foreach (var row in rows)
            {
                // Only the listed properties are copied from this result, so properties left out
                // of the initializer keep the row's values.
                var values = newValues(row);
                foreach (var property in properties)
                {
                    var value = property.GetValue(values);
                    // With ignoreNullColumns true, which is the default, a binding that evaluates
                    // to null leaves the row untouched. Non-nullable value types are never null
                    // here, so IsPublic = false still overwrites.
                    if (value != null || !ignoreNullColumns)
                    {
                        property.SetValue(row, value);
                    }
                }
            }
            // True whenever at least one row matched, even if no value actually changed.
            return rows.Count > 0;
        }
    }

    /// <summary>分页扩展</summary>
    public static class PagedQueryableExtensions
    {
        /// <summary>取一页并映射为 TResult</summary>
        public static async Task<PagedList<TResult>> ToPagedListAsync<TEntity, TResult>(this SugarQueryable<TEntity> queryable, PageRequest request, CancellationToken cancellationToken = default)
        {
            // Runs the count and the page as two queries on the same queryable, so Total counts
            // all matches and not just this page. Page goes straight to ToPageListAsync.
            return new PagedList<TResult>
            {
                Page = request.Page,
                PageSize = request.PageSize,
                Total = await queryable.CountAsync(cancellationToken),
                Items = (await queryable.ToPageListAsync(request.Page, request.PageSize, cancellationToken)).Adapt<List<TResult>>()
            };
        }
    }
}
